/*
 * Holds one device's identity, data format and calibration details as settable properties for the
 * report to read.
 */
namespace com.dalrodor.reportutil
{
    public class DeviceInfo
    {
        /// <summary>
        /// Sensor type stays TYPE_UNIVERSAL until a caller sets SensorType.
        /// </summary>
        ReportConstants.enumSensorType enumSensorType = ReportConstants.enumSensorType.TYPE_UNIVERSAL;

        public DeviceInfo()
        { }

        public string DeviceName { get; set; }
        public string CompanyName { get; set; }
        public string ProductCode { get; set; }
        public string SerialNumber { get; set; }
        public string VersionNumber { get; set; }
        public char DataFormat { get; set; }
        public string Accuracy { get; set; }
        public string CalibrationCertificateNumber { get; set; }
        public string CalibrationCertificateValidityUpto { get; set; }
        public string CalibratedBy { get; set; }
        public ReportConstants.enumSensorType SensorType { get { return enumSensorType; } set { enumSensorType = value; } }

        /// <summary>
        /// Display text for SensorType, taken from ReportConstants.GetEnumDescription.
        /// </summary>
        internal string GetSensorType
        {
            get
            {
                return ReportConstants.GetEnumDescription(SensorType);
            }
        }


    }
}
