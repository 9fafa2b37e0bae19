/*
 * Holds the settings of one logging batch: the operator and batch names, start and stop times as
 * tick counts, the sampling interval in seconds, three alarm temperatures with their delays, the
 * temperature unit and a date format. The current time is kept as an offset from the PC clock, so
 * it keeps running after it is set. The number of readings is worked out from the start time, the
 * stop time and the interval.
 */
using System;

namespace LMView
{
    public class BatchConfiguration
    {
        private String operatorName;
        private String batchName;
        private long currentTime;
        private long startTime;
        private long stopTime;
        private long lastEntryTime;
        private int interval;
        private int numberOfReadingsRemaining;
        private int numberOfReadings;
        private double alarmTemp1;
        private double alarmTemp2;
        private double alarmTemp3;
        private char unit;
        private long currentTimeOffset;
        private bool displayPermenantOn;
        private int alarmDelay1;
        private int alarmDelay2;
        private int alarmDelay3;

        private string dateTimeFormat;

        private LittleMasterFile lmFile;

        /// <summary>
        /// Returns a new object on each call, not a shared one.
        /// </summary>
        public static BatchConfiguration getInstance()
        {
            return new BatchConfiguration();
        }

        public BatchConfiguration()
        {
            // Defaults: Celsius and a day-first date format.
            this.unit = 'C';
            this.dateTimeFormat = "dd-MM-yyyy HH:mm:ss";

        }



        public int getAlarmDelay1()
        {
            return alarmDelay1; ;
        }
        public int getAlarmDelay2()
        {
            return alarmDelay2; ;
        }

        public int getAlarmDelay3()
        {
            return alarmDelay3; ;
        }

        public double getAlarmTemp1()
        {
            return alarmTemp1;
        }

        public double getAlarmTemp2()
        {
            return alarmTemp2;
        }

        public double getAlarmTemp3()
        {
            return alarmTemp3;
        }

        public String getBatchName()
        {
            return batchName;
        }

        /// <summary>
        /// Adds the stored offset to the PC's current ticks, so the value advances with the local
        /// clock.
        /// </summary>
        public long getCurrentTime()
        {
            return DateTime.Now.Ticks + currentTimeOffset;
        }

        public int getInterval()
        {
            return interval;
        }

        public long getLastEntryTime()
        {
            return lastEntryTime;
        }

        public int getNumberOfReadings()
        {
            return this.numberOfReadings;
        }

        public int getTotalNumberOfReadings()
        {

		// Whole intervals between start and stop, plus one for the first reading: one hour at 60 s
		// gives 36,000,000,000 / 600,000,000 = 60, so 61 readings. The result is never below 1,
		// and an interval of 0 makes the division throw.
		int totalNumberOfReadings = (int)((getStopTime() - getStartTime()) /
				TimeSpan.FromSeconds(getInterval()).Ticks) + 1;
            return totalNumberOfReadings > 0 ? totalNumberOfReadings : 1;
    }

        public String getOperatorName()
        {
            return operatorName;
        }

        public long getStartTime()
        {
            return startTime;
        }

        public long getStopTime()
        {
            return stopTime;
        }

        public char getUnit()
        {
            return unit;
        }

        public bool getDisplayPermenantOn()
        {
            return displayPermenantOn;
        }

        public string GetDateTimeFormat()
        {
            return dateTimeFormat;
        }

        public void setAlarmDelay1(int alarmDelay1)
        {
            this.alarmDelay1 = alarmDelay1;
        }

        public void setAlarmDelay2(int alarmDelay2)
        {
            this.alarmDelay2 = alarmDelay2;
        }

        public void setAlarmDelay3(int alarmDelay3)
        {
            this.alarmDelay3 = alarmDelay3;
        }

        public void setAlarmTemp1(double alarmTemp1)
        {
            this.alarmTemp1 = alarmTemp1;
        }

        public void setAlarmTemp2(double alarmTemp2)
        {
            this.alarmTemp2 = alarmTemp2;
        }

        public void setAlarmTemp3(double alarmTemp3)
        {
            this.alarmTemp3 = alarmTemp3;
        }


        public void setBatchName(string batchName)
        {
            this.batchName = batchName;
        }

        /// <summary>
        /// Stores only the difference from the PC clock; getCurrentTime adds it back.
        /// </summary>
        public void setCurrentTime(long currentTime)
        {
            this.currentTimeOffset = currentTime - DateTime.Now.Ticks;
        }

        public void setInterval(int interval)
        {
            this.interval = interval;
        }

        public void setLastEntryTime(long lastEntryTime)
        {
            this.lastEntryTime = lastEntryTime;
        }

        public void setNumberOfReadingsRemaining(int numberOfReadingsRemaining)
        {
            this.numberOfReadingsRemaining = numberOfReadingsRemaining;
        }

        public void setOperatorName(string operatorName)
        {
            this.operatorName = operatorName;
        }


        public void setStartTime(long startTime)
        {
            this.startTime = startTime;
        }

        /// <summary>
        /// Computes numberOfReadings from the current start time and interval, so setStartTime and
        /// setInterval must run first. Unlike getTotalNumberOfReadings, this value is not held at 1
        /// or more.
        /// </summary>
        public void setStopTime(long stopTime)
        {
            this.stopTime = stopTime;
            this.numberOfReadings =  (int)((stopTime - startTime) / TimeSpan.FromSeconds(getInterval()).Ticks) + 1;
        }

        public void setUnit(char unit)
        {
            this.unit = unit;
        }

        public void setDisplayPermenantOn(bool bDisplay)
        {
            this.displayPermenantOn = bDisplay;
        }

        public void SetDateTimeFormat(string dateTimeFormat)
        {
            this.dateTimeFormat = dateTimeFormat;
        }

        /// <summary>
        /// Multi-line text with CRLF breaks. It recomputes the current time and the reading count
        /// instead of using numberOfReadings.
        /// </summary>
        public string toLongString()
        {

            return "Operator:" + operatorName
            + "\r\nBatchName:" + batchName
                    + "\r\nCurrentTime:"
                    + getCurrentTime()
                    + "\r\nStartTime:"
                    + startTime
                    + "\r\nStopTime:"
                    + getStopTime()
                    + "\r\nInterval:"
                    + interval
                    + "\r\nNumber of Readings:"
                    + getTotalNumberOfReadings()
                    + "\r\nUnit for Temperature:"
                    + unit
                    + "\r\nDateTime Format:"
                    + dateTimeFormat;
        }

        /// <summary>
        /// A short summary with the start time as raw ticks; it is a separate method, not an
        /// override of Object.ToString.
        /// </summary>
        public String toString()
        {
            return "BatchName:" + batchName + ", StartTime:" + startTime;
        }
    }
}
