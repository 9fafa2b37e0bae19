using System;
using System.Collections.Generic;

namespace LMView
{
    /// <summary>
    /// Holds one logger's readings and identity. Every channel array in BatchData is expected to
    /// match BatchDateTime index for index, with column i of every channel taken at
    /// BatchDateTime[i].
    /// </summary>
    public class LMDevice
    {
        //batch data column header name(date & time)
        private DateTime[] arrDateTime = null;

        // batch data.
        private List<double[]> lsBatchData = new List<double[]>();

        // tag data
        private List<BatchData> lsTaggedData = new List<BatchData>();

        private List<BatchData> lsBatchData1 = new List<BatchData>();

        private List<Class.PDFData> lsPDFData = new List<Class.PDFData>();
        //batch configuration
        private BatchConfiguration objBatchConfiguration = null;

        /// <summary>
        /// property of productcode
        /// </summary>
        private string sProductCode = null;

        /// <summary>
        /// property of serial number
        /// </summary>
        private string sSerialNumber = null;

        /// <summary>
        /// property of version number
        /// </summary>
        private string sVersionNumber = null;

        /// <summary>
        /// property of supported sensors
        /// </summary>
        private char cSupportedSensors;

        /// <summary>
        /// property to enable / disable lm device for displaying in list and exporting.
        /// </summary>
        private bool bEnable = false;


        public LMDevice() { }

        /// <summary>
        /// One array per channel, so the list count is the channel count and each array length is
        /// the number of readings.
        /// </summary>
        public List<double[]> BatchData
        {
            get { return lsBatchData; }
            set { lsBatchData = value; }
        }

        /// <summary>
        /// property for batch data column header name(date & time)
        /// </summary>
        public DateTime[] BatchDateTime
        {
            get { return arrDateTime; }
            set { arrDateTime = value; }
        }

        /// <summary>
        /// method to get batch channel count
        /// </summary>
        /// <returns>no of channel count</returns>
        public int getBatchChannelCount()
        {
            return lsBatchData.Count;
        }

        /// <summary>
        /// method to get batch data count
        /// </summary>
        /// <returns>no of data count</returns>
        public int getBatchDataCount()
        {
            // Assumes at least one channel. An empty BatchData list throws
            // ArgumentOutOfRangeException here instead of returning zero.
            return lsBatchData[0].Length;
        }
        /// <summary>
        /// property to set or get the batch configuration
        /// </summary>
        public BatchConfiguration BatchConfiguration
        {
            set { objBatchConfiguration = value; }
            get { return objBatchConfiguration; }

        }
        /// <summary>
        /// property to set or get tagged data
        /// </summary>
        public List<BatchData> TaggedData
        {
            set { lsTaggedData = value; }
            get { return lsTaggedData; }
        }
        public List<Class.PDFData> PDFData
        {
            set { lsPDFData = value; }
            get { return lsPDFData; }
        }
        public List<BatchData> BatchData1
        {
            set { lsBatchData1 = value; }
            get { return lsBatchData1; }
        }


        /// <summary>
        /// method to get or set the productcode
        /// </summary>
        /// <returns>string of product code</returns>
        public string ProductCode
        {
            get { return sProductCode; }
            set { sProductCode = value; }
        }

        /// <summary>
        /// method to get or set the serialnumber
        /// </summary>
        /// <returns>string of serial number</returns>
        public string SerialNumber
        {
            get { return sSerialNumber; }
            set { sSerialNumber = value; }
        }

        /// <summary>
        /// method to get or set the versionnumber
        /// </summary>
        /// <returns>string of version number</returns>
        public string VersionNumber
        {
            get { return sVersionNumber; }
            set { sVersionNumber = value; }
        }

        /// <summary>
        /// method to get or set the supportedsensors
        /// </summary>
        /// <returns>character of supported sensors</returns>
        public char SupportedSensors
        {
            get { return cSupportedSensors; }
            set { cSupportedSensors = value; }
        }

        /// <summary>
        /// method to get or set the enable flag to select or unselect the lm device's batch data
        /// display in list and exporting.
        /// </summary>
        /// <returns>flag - enable or not</returns>
        public bool Enable
        {
            get { return bEnable; }
            set { bEnable = value; }
        }

        /// <summary>
        /// to check if the device is with display or without display.
        /// return true- with display
        /// return false - without display
        ///  Second character indicates if the device have display. 0-Without display 1-With display
        /// </summary>
        public bool IsDeviceWithDisplay()
        {
            // Reads only the second character of the product code. A null code throws
            // NullReferenceException, and a code shorter than two characters throws
            // ArgumentOutOfRangeException.
            String sType = this.ProductCode.Substring(1, 1);

            switch (sType)
            {
                case "0": //0 - no display
                    return false;
                case "1": //1- with display
                    return true;
                // Any character other than '0' or '1' is treated as a device without a display.
                default:
                    return false;

            }
        }

    }
}
