/*
 * Carries the options a report run is built from: numeric precision, text encoding, titles,
 * lethality calculation parameters, page and layout switches, and the report time range. Most
 * members are plain auto-properties. IsCumulativeCalculation and ReportGeneratedBy are different:
 * they read and write static fields of ReportConstants, so they are shared by every instance in
 * the process.
 */
using System;
using System.Text;

namespace com.dalrodor.reportutil
{
    public class ReportInputs
    {
        /// <summary>
        /// Defaults to two decimals until SetPrecision is assigned.
        /// </summary>
        private ReportConstants.Precision enumPrecision = ReportConstants.Precision.TWO_DECIMAL_PLACE;
        private System.Text.Encoding encoding = System.Text.Encoding.UTF8;
        public ReportConstants.Precision SetPrecision
        {
            get
            {
                return enumPrecision;
            }
            set
            {
                enumPrecision = value;
            }
        }

        /// <summary>
        /// Maps the chosen precision to a composite format string. With ONE_DECIMAL_PLACE,
        /// string.Format(GetPrecision, 7.25) gives "7.3" under the default rounding. For each named
        /// member this returns the same string as ReportConstants.GetPrecision((int)member).
        /// </summary>
        internal string GetPrecision
        {
            get
            {
                switch (enumPrecision)
                {
                    case ReportConstants.Precision.ZERO_DECIMAL_PLACE:
                        return "{0:0}";

                    case ReportConstants.Precision.ONE_DECIMAL_PLACE:
                        return "{0:0.0}";

                    case ReportConstants.Precision.TWO_DECIMAL_PLACE:
                        return "{0:0.00}";

                    case ReportConstants.Precision.THREE_DECIMAL_PLACE:
                        return "{0:0.000}";

                    // Reached only when an integer that names no member has been cast to
                    // Precision.
                    default:
                        return "{0:0.00}";
                }
            }
        }
        
#region Properties
        public string ReportTitle { get; set; }
        public string CompanyName { get; set; }
        public string AdditionalInformation { get; set; }

        public long VersionNo { get; set; }

        public string ControlChannel { get; set; }

        public double BaseTemperature { get; set; }

        public double ZValue { get; set; }

        public double CalculationTemperature { get; set; }

        public double BaseTemperatureForFd { get; set; }

        public double ZValueForFd { get; set; }

        public double CalculationTemperatureForFd { get; set; }

        public double SterilizationTemperatureMin { get; set; }

        public double SterilizationTemperatureMax { get; set; }

        public string SterilizationHoldTime { get; set; }

        public double F0_FhValueMin { get; set; }

        public bool IsF0FhReport { get; set; }
        public bool IsF0Report { get; set; }
        public bool IsFdReport { get; set; }

        public bool IsF0FDCalcIndividual { get; set; }
        public bool IsFilteredF0Calculation { get; set; }
        public bool IsHoleBatchF0Calculation { get; set; }

        public double ActivityEnergy { get; set; }

        public bool IsFixedPageFooterWithReportInfo { get; set; }

        public string UserName { get; set; }
        
        public bool IsBatchInfoInReport { get; set; }
        public bool IsDeviceInfoInReport { get; set; }
       
        public bool IsFixedHeader { get; set; }
        public bool IsCombineReport { get; set; }
        public bool IsIndexSkip { get; set; }
        public bool IsTittlePageSkip { get; set; }
        public bool IsAuditTrailDLLReport { get; set; }
        
        /// <summary>
        /// Starts as UTF-8. The setter stores any value it is given, including null.
        /// </summary>
        public Encoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }

        /// <summary>
        /// This is not per-instance. Setting it on one ReportInputs changes the value every other
        /// instance and ReportConstants see.
        /// </summary>
        public bool IsCumulativeCalculation
        {
            get { return ReportConstants.IsCumulativeCalculation; }
            set { ReportConstants.IsCumulativeCalculation = value; }
        }
        
        /// <summary>
        /// Shared in the same way: it reads and writes the static field in ReportConstants, whose
        /// starting value is "-".
        /// </summary>
        public string ReportGeneratedBy
        {
            get{ return ReportConstants.sReportGeneratedBy;}
            set { ReportConstants.sReportGeneratedBy = value; }
        }
        public bool IsSecureVersion { get; set; }

        /// <summary>
        /// If these are left unset, both hold DateTime.MinValue.
        /// </summary>
        public DateTime ReportStartTime { get; set; }
        public DateTime ReportEndTime { get; set; }
    #endregion
    }
}
