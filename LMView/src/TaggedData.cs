/*
 * Holds one tagged reading: device number, time, temperature and humidity values, a remark and a
 * tag type. The type is set from a single character through SetTagType and read back as the enum
 * through GetTagType or as text through TagName.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using com.dalrodor.util;

namespace LMView
{
    public class TaggedData
    {
        int iDeviceNumber;
        DateTime dtTagTime;
        double dTagTempValue;
        double dTagHumValue;               
        string sTagName;
        /// <summary>
        /// Holds 0 until SetTagType runs, and 0 matches no named enumTagType member.
        /// </summary>
        enumTagType eTagType;
        string sRemark;
        
        public int DeviceNumber
        {
            get { return iDeviceNumber; }
            set { iDeviceNumber = value; }
        }

        public DateTime TagTime
        {
            get { return dtTagTime; }
            set { dtTagTime = value; }
        }

        public double TagTempValue
        {
            get { return dTagTempValue; }
            set { dTagTempValue = value; }
        }

        public double TagHumValue
        {
            get { return dTagHumValue; }
            set { dTagHumValue = value; }
        }

        public string  TagName
        {
            // The name comes from eTagType through GeneralUtility.GetEnumDescription, so it
            // follows SetTagType rather than the value assigned to this property.
            get { return GeneralUtility.GetEnumDescription(eTagType); }
            set { sTagName = value; }
        }
        public void SetTagType(char tagChar)
        {
            // Case-sensitive: only uppercase D, T, E, A and R select a specific type; 'N',
            // lowercase letters and any other character map to NORMAL.
            switch (tagChar)
            {
                case 'D':
                    eTagType = enumTagType.DATE_TIME_SET;
                    break;
                case 'T':
                    eTagType = enumTagType.TIME_SET;
                    break;
                case 'E':
                    eTagType = enumTagType.SENSOR_ERROR;
                    break;
                case 'A':
                    eTagType = enumTagType.ALARM_SET;
                    break;
                case 'R':
                    eTagType = enumTagType.ALARM_RESET;
                    break;
                default:
                    eTagType = enumTagType.NORMAL;
                    break;
            }

        }
        public enumTagType GetTagType()
        {
            return eTagType;
        }
        public string Remark
        {
            get { return sRemark; }
            set { sRemark = value; }
        }

        /// <summary>
        /// Each member's value is the character code of its Description letter, e.g. 'D' is 68 and
        /// 'A' is 65, matching the characters SetTagType accepts.
        /// </summary>
        public enum enumTagType : int
        {
            [Description("D")]
            DATE_TIME_SET = 68,
            [Description("T")]
            TIME_SET = 84,
            [Description("E")]
            SENSOR_ERROR = 69,
            [Description("A")]
            ALARM_SET = 65,
            [Description("R")]
            ALARM_RESET = 82,
            [Description("N")]
            NORMAL = 78,
        }
    }
}
