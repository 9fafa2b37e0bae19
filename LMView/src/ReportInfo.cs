using System.Collections.Generic;
using System.Data;

namespace LMView.Class
{
    /// <summary>
    /// What the summary PDF (PDFReport.GenerateReport) is made from: the device, the output
    /// path and title, the date-time format ("date time", one space between), the batch
    /// information rows, the graph's combined table (day and time, date-time text, temperature,
    /// tag name), its alarm limits and the activation energy of the MKT.
    /// </summary>
    public class ReportInfo
    {
        public LMDevice LMDevice { get; set; }
        public string ReportPath { get; set; }
        public string ReportTittle { get; set; }
        public string DateTimeFormat { get; set; }
        public Dictionary<string, string> BatchInfo { get; set; }
        public DataTable CombineDataTable { get; set; }
        public DataTable AlarmDataTable { get; set; }
        public double ActivationEnergy { get; set; }
    }
}
