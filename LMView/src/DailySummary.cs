/*
 * Holds one day's summary for display: the day, its average as text, a list of events, high and
 * low alarm records, a sensor error record and a remark. Text fields start as "-", so a day that
 * is never filled in shows dashes. NoOfRow and AlarmStatus are worked out from the other members
 * on each read.
 */
using System;
using System.Collections.Generic;

namespace LMView
{
    class EventData
    {
        public string Event { get; set; }
        public string Description { get; set; }
    }
    class AlarmData
    {
        public string StartData { get; set; } = "-";
        public string StartTime { get; set; } = "-";
        public bool IsAlarm { get; set; } = false;
        public string CumulativeTime { get; set; } = "-";
    }
    class SensorErrorData
    {
        public string StartTime  { get; set; } = "-";
        public bool IsError { get; set; } = false;
        public string CumulativeTime { get; set; } = "-";
    }
    class DailySummary
    {
        private static readonly string _average = "-";

        public DateTime CurrentDay { get; set; }
        public String Average { get; set; } = _average;
        /// <summary>
        /// Never less than 1, so a day with no events still takes one row; a day with three events
        /// gives 3.
        /// </summary>
        public int NoOfRow  {
            get {
                int count = 1;
                if (EventData.Count > count) return EventData.Count;
                else return count;
            }
        }
        public List<EventData> EventData { get; set; } = new List<EventData>();
        public AlarmData AlarmHighData { get; set; } = new AlarmData();
        public AlarmData AlarmLowData { get; set; } = new AlarmData();
        public SensorErrorData SensoerErrorData { get; set; } = new SensorErrorData();
        public String Remark { get; } = string.Empty;
        public String AlarmStatus
        {
            get
            {
                // An Average still equal to "-" means the day has no data, so the status is "-"
                // whatever the flags say; otherwise any one of the three flags gives "ALARM".
                if(Average == _average) return "-";
                else if (AlarmLowData.IsAlarm || AlarmHighData.IsAlarm || SensoerErrorData.IsError)  return "ALARM";
                else  return "OK";
            }
        }
    }
}
