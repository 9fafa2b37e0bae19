namespace LMView.Class
{
    /// <summary>
    /// One day's summary record from the logger's history: day number (255 when the day was not
    /// recorded), minimum and maximum in C, hour and minute pairs of each alarm's duration and
    /// trigger time (255 when not available), and the alarm status.
    /// </summary>
    public class PDFData
    {
        public short Day { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public short Alarmduration1Hr { get; set; }
        public short Alarmduration1Min { get; set; }
        public short AlarmTrigger1Hr { get; set; }
        public short AlarmTrigger1Min { get; set; }
        public short Alarmduration2Hr { get; set; }
        public short Alarmduration2Min { get; set; }
        public short AlarmTrigger2Hr { get; set; }
        public short AlarmTrigger2Min { get; set; }
        public short Alarmduration3Hr { get; set; }
        public short Alarmduration3Min { get; set; }
        public short AlarmTrigger3Hr { get; set; }
        public short AlarmTrigger3Min { get; set; }
        public short AlarmStatus { get; set; }
    }
}
