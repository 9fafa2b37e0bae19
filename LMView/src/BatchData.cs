/*
 * Holds one logged record for a device: its number, time, temperature, humidity, tag text, remark
 * and record type. The type is chosen by SetTagType from a raw byte.
 */
using System;

namespace LMView
{
    public class BatchData
    {

        /// <summary>
        /// Each member's value is the character code of one letter, so a char can be cast straight
        /// to this enum. The Description labels are separate, and for alarms they are two
        /// characters.
        /// </summary>
        public enum enumDataType : int
        {
            [System.ComponentModel.Description("D")]
            DATE_TIME_SET = (int)'D',
            [System.ComponentModel.Description("E")]
            SENSOR_ERROR = (int)'E',
            [System.ComponentModel.Description("N")]
            NORMAL = (int)'N',
            [System.ComponentModel.Description("P")]
            PAUSE_DATA = (int)'P',
            [System.ComponentModel.Description("A1")]
            ALARM1_SET = (int)'A',
            [System.ComponentModel.Description("R1")]
            ALARM1_RESET = (int)'R',
            [System.ComponentModel.Description("A2")]
            ALARM2_SET = (int)'U',
            [System.ComponentModel.Description("R2")]
            ALARM2_RESET = (int)'V',
            [System.ComponentModel.Description("A3")]
            ALARM3_SET = (int)'W',
            [System.ComponentModel.Description("R3")]
            ALARM3_RESET = (int)'X'

        }
        private int iDeviceNumber;
        private DateTime dtDataTime;
        private double dTempValue;
        private double dHumValue;
        private enumDataType eDataType;
        private string sTagValue;
        private string sRemark;
        private bool bIsTagData;
        public int DeviceNumber
        {
            set { iDeviceNumber = value; }
            get { return iDeviceNumber; }
        }

        public DateTime DataTime
        {
            set { dtDataTime = value; }
            get { return dtDataTime; }
        }

        public double TempValue
        {
            set { dTempValue = value; }
            get { return dTempValue; }
        }
        public double HumValue
        {
            set { dHumValue = value; }
            get { return dHumValue; }
        }

        public string TagValue
        {
            set { sTagValue = value; }
            get { return sTagValue; }
        }

        /// <summary>
        /// Six byte values map to the alarm set and reset types and mark the record as tag data.
        /// Any other byte makes the record NORMAL and clears that flag, replacing any earlier type.
        /// </summary>
        public void SetTagType(byte tagChar)
        {
            switch (tagChar)
            {
                case 161:
                    eDataType = enumDataType.ALARM1_SET;
                    bIsTagData = true;
                    break;
                case 162:
                    eDataType = enumDataType.ALARM1_RESET;
                    bIsTagData = true;
                    break;
                case 177:
                    eDataType = enumDataType.ALARM2_SET;
                    bIsTagData = true;
                    break;
                case 178:
                    eDataType = enumDataType.ALARM2_RESET;
                    bIsTagData = true;
                    break;
                case 193:
                    eDataType = enumDataType.ALARM3_SET;
                    bIsTagData = true;
                    break;
                case 194:
                    eDataType = enumDataType.ALARM3_RESET;
                    bIsTagData = true;
                    break;
                default:
                    eDataType = enumDataType.NORMAL;
                    bIsTagData = false;
                    break;
            }
        }

        /// <summary>
        /// Before SetTagType is called this returns the default value 0, which matches no named
        /// member.
        /// </summary>
        public enumDataType GetDataType()
        {
            return eDataType;
        }

        public String Remark
        {
            set { sRemark = value; }
            get { return sRemark; }
        }
    }
}
