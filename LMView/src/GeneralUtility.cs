using System;
using System.IO;
using System.Windows.Forms;
using com.dalrodor.reportutil;

namespace LMView
{
    public class GeneralUtility
    {
        /// <summary>
        /// Appends one timestamped line to the named log file beside the program. Like Logger.Log,
        /// an IO failure is swallowed so tracing never stops the caller.
        /// </summary>
        public static void TraceService(string logFile, string text)
        {
            try
            {
                File.AppendAllText(Path.Combine(Application.StartupPath, logFile), DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss:fff") + " " + text + Environment.NewLine);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The [Description] text of an enum member, e.g. "A1" for ALARM1_SET.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            return ReportConstants.GetEnumDescription(value);
        }
    }
}
