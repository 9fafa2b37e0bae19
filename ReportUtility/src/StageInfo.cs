/*
 * Public settable inputs for a stage (time window, row interval, note and report list), with the
 * same properties as the internal Stage class but no table handling.
 */
using System;
using System.Collections.Generic;

namespace com.dalrodor.reportutil
{
    public class StageInfo
    {
        #region Properties

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int Interval { set; get; }

        public string Note { set; get; }

        public List<ReportTypes> ReportTypes { set; get; }
        
        #endregion
    }
}
