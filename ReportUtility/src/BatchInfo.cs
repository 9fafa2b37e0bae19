using System.Collections.Generic;

namespace com.dalrodor.reportutil
{
    /// <summary>
    /// The batch a report covers: six labelled fields (Key is the label, Value the text), the
    /// start and stop as DateTime ticks, the storage interval in seconds and the batch (area)
    /// name. Unset fields are empty, so the title pages leave them out.
    /// </summary>
    public class BatchInfo
    {
        public BatchInfo()
        {
            Field1 = Field2 = Field3 = Field4 = Field5 = Field6 = new KeyValuePair<string, string>("", "");
        }

        public KeyValuePair<string, string> Field1 { get; set; }
        public KeyValuePair<string, string> Field2 { get; set; }
        public KeyValuePair<string, string> Field3 { get; set; }
        public KeyValuePair<string, string> Field4 { get; set; }
        public KeyValuePair<string, string> Field5 { get; set; }
        public KeyValuePair<string, string> Field6 { get; set; }

        public long BatchStartTime { get; set; }
        public long BatchStopTime { get; set; }

        public int StoreInterval { get; set; }

        public string BatchName { get; set; }
    }

    /// <summary>
    /// One item of the custom page header, written as "Name : Value". Set fluently, e.g.
    /// new HeaderField().Name("Batch No").Value("B-17").Visible(true); a hidden item keeps its
    /// place in the header as a blank cell.
    /// </summary>
    public class HeaderField
    {
        private string sName = "";
        private string sValue = "";
        private bool bVisible = true;

        public HeaderField Name(string name) { sName = name; return this; }
        public string Name() { return sName; }

        public HeaderField Value(string value) { sValue = value; return this; }
        public string Value() { return sValue; }

        public HeaderField Visible(bool visible) { bVisible = visible; return this; }
        public bool Visible() { return bVisible; }
    }
}
