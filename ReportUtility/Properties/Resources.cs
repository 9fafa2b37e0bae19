/*
 * Reads each HTML page template as text from a resource embedded in this assembly, opening and
 * reading the resource again on every property access.
 */
using System.IO;

namespace ReportUtility.Properties
{
    /// <summary>
    /// The HTML page templates, embedded in the assembly from Resources/*.html.
    /// </summary>
    internal class Resources
    {
        internal static string HtmlReportTemplate_1
        {
            get { return getTemplate("HtmlReportTemplate_1.html"); }
        }

        internal static string HtmlReportTemplate_3
        {
            get { return getTemplate("HtmlReportTemplate_3.html"); }
        }

        private static string getTemplate(string sName)
        {
            // The name must match the manifest resource name exactly; an unknown name gives a null
            // stream, which StreamReader rejects with ArgumentNullException.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(sName))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
