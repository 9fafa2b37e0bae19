// Stand-in for the Little Master logger behind the maker's Modbus library (com.dalrodor.modbus.util),
// neither of which can be had. There is no serial port: two simulated loggers are kept in memory, at the
// register addresses and in the byte layouts LittleMasterDevice reads and writes. Each keeps a clock set
// by the RTC write, a batch configuration, scale and offset, error flags, and a log filled from a
// simulated sensor at the batch interval since the batch start. Closing the port unplugs the logger; the
// next connection finds the other one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace com.dalrodor.modbus.util
{
    public class modbus
    {
        /// <summary>
        /// Identity block a logger reports through GetMEIInfo. Battery volts and temperatures are
        /// in hundredths.
        /// </summary>
        public struct DeviceIdentification
        {
            public string ProductCode;
            public string Version;
            public string SerialNumber;
            public int MaxChannel;
            public int MemorySize;
            public int BatteryVoltageHigh;
            public int BatteryVoltageMedium;
            public int BatteryVoltageLow;
            public int TemperatureHigh;
            public int TemperatureLow;
        }

        // Register map of the logger.
        private const ushort CURRENT_DATA_ADDRESS = 0;
        private const ushort RTC_ADDRESS = 8;
        private const ushort ERROR_FLAGS_ADDRESS = 16;
        private const ushort FACTORY_CALIBRATION_ADDRESS = 32;
        private const ushort SCALE_AND_OFFSET_ADDRESS = 40;
        private const ushort STOP_BATCH_ADDRESS = 48;
        private const ushort RESTORE_FACTORY_SETTINGS_ADDRESS = 49;
        private const ushort BATCH_CONFIGURATION_ADDRESS = 64;
        private const int BATCH_CONFIGURATION_SIZE = 58;
        private const ushort HISTORY_ADDRESS = 1024;
        private const int HISTORY_DAYS = 40;
        private const int MEMORY_ENTRIES = 57600;
        private const string RTC_FORMAT = "yyMMddHHmmss";

        // The two alarm set and reset markers of each alarm, as the log stores them.
        private static readonly byte[] ALARM_SET = { 161, 177, 193 };
        private static readonly byte[] ALARM_RESET = { 162, 178, 194 };

        public DeviceIdentification structDeciceId_1;

        private readonly Logger[] arrLoggers = { new Logger("LM100001", 3, 300), new Logger("LM100002", 2, 600) };
        private int iLogger = 0;
        private bool bPortOpen = false;

        /// <summary>
        /// Opens the port and reads the identity of the logger plugged in. The object id is the
        /// MEI object the real library asks for; the whole identity comes back whatever it is.
        /// </summary>
        public void GetMEIInfo(string objectId)
        {
            bPortOpen = true;
            structDeciceId_1 = arrLoggers[iLogger].Identification;
        }

        public byte[] readMultipleRegisters(ushort address, ushort count)
        {
            Logger logger = getLogger();
            byte[] data = new byte[count * 2];
            if (address >= HISTORY_ADDRESS && address < HISTORY_ADDRESS + HISTORY_DAYS * 16)
                Buffer.BlockCopy(logger.getHistoryBlock((address - HISTORY_ADDRESS) / 16), 0, data, 0, Math.Min(32, data.Length));
            else
            {
                byte[] block = logger.getBlock(address);
                Buffer.BlockCopy(block, 0, data, 0, Math.Min(block.Length, data.Length));
            }
            return data;
        }

        public string WriteMultipleRegisters(ushort address, byte[] data)
        {
            getLogger().write(address, data);
            return "Wrote " + ((data.Length + 1) / 2) + " registers at " + address;
        }

        public void WriteSingleRegister(ushort address, byte[] data)
        {
            getLogger().write(address, data);
        }

        /// <summary>
        /// The reply holds 3 header bytes (length, reference type 6, file number) and count words
        /// of the log. File 0 starts at record 256 and each file holds 10000 records; memory past the
        /// log reads 0xFF.
        /// </summary>
        public byte[] readFileRecord(ushort file, ushort record, ushort count)
        {
            byte[] log = getLogger().getLog();
            byte[] reply = new byte[3 + count * 2];
            reply[0] = (byte)(count * 2 + 1);
            reply[1] = 6;
            reply[2] = (byte)file;
            long start = ((long)file * 10000 + record - 256) * 2;
            for (int i = 0; i < count * 2; i++)
                reply[3 + i] = (start + i < log.Length) ? log[start + i] : (byte)0xFF;
            return reply;
        }

        /// <summary>
        /// Makes the plugged-in logger report another identity, as a logger of another model or
        /// firmware would. Only tests call it; the program never does.
        /// </summary>
        public void setIdentification(DeviceIdentification identification)
        {
            arrLoggers[iLogger].Identification = identification;
        }

        /// <summary>
        /// Unplugs the logger; the next GetMEIInfo connects the other one.
        /// </summary>
        public void closeCommPort()
        {
            bPortOpen = false;
            iLogger = (iLogger + 1) % arrLoggers.Length;
        }

        /// <summary>
        /// Runs the sensor over its range in ten steps with the current scale and offset, and tells
        /// whether each measured step rose above the one before.
        /// </summary>
        public string RampTest()
        {
            Logger logger = getLogger();
            double low = structDeciceId_1.TemperatureLow / 100d, high = structDeciceId_1.TemperatureHigh / 100d;
            double previous = double.MinValue;
            int passed = 0;
            for (int step = 0; step <= 10; step++)
            {
                double measured = logger.calibrate(low + (high - low) * step / 10);
                if (measured > previous)
                    passed++;
                previous = measured;
            }
            return "Ramp test " + (passed == 11 ? "passed" : "failed") + ": " + passed + " of 11 steps rose, "
                + logger.calibrate(low).ToString("0.00") + " to " + logger.calibrate(high).ToString("0.00") + " C";
        }

        private Logger getLogger()
        {
            if (!bPortOpen)
                throw new IOException("Port is closed.");
            return arrLoggers[iLogger];
        }

        /// <summary>
        /// One simulated logger: its memory blocks, clock and sensor.
        /// </summary>
        private class Logger
        {
            public DeviceIdentification Identification;
            private TimeSpan tsClockOffset = TimeSpan.Zero;
            private byte[] arrBatchConfiguration = new byte[BATCH_CONFIGURATION_SIZE];
            private byte[] arrScaleAndOffset;
            private readonly byte[] arrFactoryCalibration = words(0, 1000, 0, 1000);
            private readonly byte[] arrErrorFlags = words(0, 0, 0, 0);

            public Logger(string serialNumber, int runningDays, int interval)
            {
                Identification = new DeviceIdentification
                {
                    ProductCode = "21010",
                    Version = "V1.05",
                    SerialNumber = serialNumber,
                    MaxChannel = 1,
                    MemorySize = 65536,
                    BatteryVoltageHigh = 360,
                    BatteryVoltageMedium = 330,
                    BatteryVoltageLow = 300,
                    TemperatureHigh = 5000,
                    TemperatureLow = -2000
                };
                arrScaleAndOffset = (byte[])arrFactoryCalibration.Clone();
                // A batch started some days ago, on a whole interval, and running for thirty days.
                DateTime now = getNow();
                DateTime start = new DateTime(now.Ticks - now.Ticks % TimeSpan.FromSeconds(interval).Ticks).AddDays(-runningDays);
                setConfiguration("COLD CHAIN", "OPERATOR 1", start, start.AddDays(30), interval, 8, 6, 2);
            }

            private static byte[] words(params int[] values)
            {
                byte[] data = new byte[values.Length * 2];
                for (int i = 0; i < values.Length; i++)
                    Buffer.BlockCopy(BitConverter.GetBytes((short)values[i]), 0, data, i * 2, 2);
                return data;
            }

            public DateTime getNow()
            {
                return DateTime.Now + tsClockOffset;
            }

            private void setConfiguration(string batchName, string operatorName, DateTime start, DateTime stop, int interval, double alarm1, double alarm2, double alarm3)
            {
                MemoryStream ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Encoding.ASCII.GetBytes(batchName.PadRight(10)));
                bw.Write(Encoding.ASCII.GetBytes(operatorName.PadRight(10)));
                bw.Write(packTime(start));
                bw.Write(packTime(stop));
                bw.Write((short)interval);
                bw.Write((int)((stop - start).Ticks / TimeSpan.FromSeconds(interval).Ticks) + 1);
                bw.Write((short)(alarm1 * 100));
                bw.Write((short)(alarm2 * 100));
                bw.Write((short)(alarm3 * 100));
                bw.Write(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0x55, 0xFF });
                arrBatchConfiguration = ms.ToArray();
            }

            /// <summary>
            /// "00" + twelve clock digits + two-digit weekday, packed two digits a byte.
            /// </summary>
            private static byte[] packTime(DateTime dt)
            {
                int discarded;
                return HexEncoding.GetBytes("00" + dt.ToString(RTC_FORMAT) + ((int)dt.DayOfWeek).ToString("00"), out discarded);
            }

            private static DateTime unpackTime(byte[] data, int offset)
            {
                byte[] packed = new byte[8];
                Buffer.BlockCopy(data, offset, packed, 0, 8);
                return DateTime.ParseExact(HexEncoding.ToString(packed).Substring(2, 12), RTC_FORMAT, null);
            }

            private short getShort(byte[] data, int offset)
            {
                return BitConverter.ToInt16(data, offset);
            }

            /// <summary>
            /// The block a register read starts at; any other address reads as zeros.
            /// </summary>
            public byte[] getBlock(ushort address)
            {
                switch (address)
                {
                    case CURRENT_DATA_ADDRESS:
                        double temp = calibrate(sensor(getNow()));
                        return words((int)Math.Round(temp * 100), 4500, 345, (int)Math.Round((temp * 1.8 + 32) * 100));
                    case RTC_ADDRESS:
                        return packTime(getNow());
                    case ERROR_FLAGS_ADDRESS:
                        return arrErrorFlags;
                    case FACTORY_CALIBRATION_ADDRESS:
                        return arrFactoryCalibration;
                    case SCALE_AND_OFFSET_ADDRESS:
                        return arrScaleAndOffset;
                    case BATCH_CONFIGURATION_ADDRESS:
                        return arrBatchConfiguration;
                    default:
                        return new byte[0];
                }
            }

            /// <summary>
            /// Setting the clock keeps its offset from the PC clock. A new batch configuration starts a
            /// new log. Stopping the batch moves its stop time to now. Restoring factory settings puts
            /// back the factory calibration and leaves no batch running.
            /// </summary>
            public void write(ushort address, byte[] data)
            {
                switch (address)
                {
                    case RTC_ADDRESS:
                        tsClockOffset = unpackTime(data, 0) - DateTime.Now;
                        break;
                    case SCALE_AND_OFFSET_ADDRESS:
                        arrScaleAndOffset = (byte[])data.Clone();
                        break;
                    case BATCH_CONFIGURATION_ADDRESS:
                        byte[] config = new byte[BATCH_CONFIGURATION_SIZE];
                        Buffer.BlockCopy(data, 0, config, 0, Math.Min(data.Length, config.Length));
                        arrBatchConfiguration = config;
                        break;
                    case STOP_BATCH_ADDRESS:
                        DateTime now = getNow();
                        if (unpackTime(arrBatchConfiguration, 28) > now)
                            Buffer.BlockCopy(packTime(now), 0, arrBatchConfiguration, 28, 8);
                        break;
                    case RESTORE_FACTORY_SETTINGS_ADDRESS:
                        arrScaleAndOffset = (byte[])arrFactoryCalibration.Clone();
                        DateTime dtNow = getNow();
                        setConfiguration("", "", dtNow, dtNow, 60, 50, 40, -20);
                        break;
                }
            }

            /// <summary>
            /// A cold room that swings about 5 C over a day, crossing 8 C and 2 C.
            /// </summary>
            private static double sensor(DateTime dt)
            {
                double hours = dt.Ticks / (double)TimeSpan.TicksPerHour;
                return Math.Round(5 + 3.6 * Math.Sin(2 * Math.PI * hours / 24) + 0.8 * Math.Sin(2 * Math.PI * hours / 5.3), 2);
            }

            /// <summary>
            /// Applies the temperature scale (thousandths) and offset (hundredths).
            /// </summary>
            public double calibrate(double value)
            {
                return value * getShort(arrScaleAndOffset, 2) / 1000d + getShort(arrScaleAndOffset, 0) / 100d;
            }

            /// <summary>
            /// The readings of the batch so far: from the start at the interval, up to the stop time
            /// or the clock, whichever is first, and no more than the memory holds.
            /// </summary>
            private List<KeyValuePair<DateTime, double>> getReadings()
            {
                List<KeyValuePair<DateTime, double>> lstReadings = new List<KeyValuePair<DateTime, double>>();
                DateTime start = unpackTime(arrBatchConfiguration, 20);
                DateTime stop = unpackTime(arrBatchConfiguration, 28);
                DateTime now = getNow();
                DateTime end = stop < now ? stop : now;
                int interval = getShort(arrBatchConfiguration, 36);
                for (DateTime dt = start; dt <= end && interval > 0 && lstReadings.Count < MEMORY_ENTRIES; dt = dt.AddSeconds(interval))
                    lstReadings.Add(new KeyValuePair<DateTime, double>(dt, sensor(dt)));
                return lstReadings;
            }

            /// <summary>
            /// Whether a reading is beyond alarm n: above the limit for alarms 1 and 2, below it for
            /// alarm 3.
            /// </summary>
            private bool isBeyond(int alarm, double value)
            {
                double limit = getShort(arrBatchConfiguration, 42 + alarm * 2) / 100d;
                return alarm == 2 ? value < limit : value > limit;
            }

            /// <summary>
            /// The log as memory holds it: each reading as a little-endian word in hundredths, and
            /// after a reading that sets or resets an alarm, a 10-byte tag: the marker twice, the
            /// time as five packed bytes (yyMMddHHmm), the reading, and a spare byte. An alarm sets
            /// once its limit has been passed for its delay.
            /// </summary>
            public byte[] getLog()
            {
                MemoryStream ms = new MemoryStream();
                bool[] arrAlarmOn = new bool[3];
                DateTime?[] arrBeyondSince = new DateTime?[3];
                foreach (KeyValuePair<DateTime, double> reading in getReadings())
                {
                    short value = (short)Math.Round(reading.Value * 100);
                    ms.Write(BitConverter.GetBytes(value), 0, 2);
                    for (int alarm = 0; alarm < 3; alarm++)
                    {
                        bool beyond = isBeyond(alarm, reading.Value);
                        arrBeyondSince[alarm] = beyond ? (arrBeyondSince[alarm] ?? reading.Key) : (DateTime?)null;
                        int delay = arrBatchConfiguration[48 + alarm * 2] * 60 + arrBatchConfiguration[49 + alarm * 2];
                        bool set = beyond && reading.Key - arrBeyondSince[alarm].Value >= TimeSpan.FromMinutes(delay);
                        if (set == arrAlarmOn[alarm])
                            continue;
                        arrAlarmOn[alarm] = set;
                        byte marker = set ? ALARM_SET[alarm] : ALARM_RESET[alarm];
                        ms.Write(new byte[] { marker, marker }, 0, 2);
                        ms.Write(packTime(reading.Key), 1, 5);
                        ms.Write(BitConverter.GetBytes(value), 0, 2);
                        ms.WriteByte(0);
                    }
                }
                return ms.ToArray();
            }

            /// <summary>
            /// Day n's summary (n from 0): day number, minimum and maximum in hundredths, then for each
            /// alarm the time beyond its limit and the time of day it first set, as hour and minute
            /// bytes, and the status (1 when any alarm set that day). A day not yet logged, or one
            /// with no readings, is all 0xFF.
            /// </summary>
            public byte[] getHistoryBlock(int day)
            {
                byte[] block = new byte[32];
                for (int i = 0; i < block.Length; i++)
                    block[i] = 0xFF;
                List<KeyValuePair<DateTime, double>> lstReadings = getReadings();
                if (lstReadings.Count == 0)
                    return block;
                DateTime dayStart = lstReadings[0].Key.AddDays(day);
                List<KeyValuePair<DateTime, double>> lstDay = lstReadings.FindAll(r => r.Key >= dayStart && r.Key < dayStart.AddDays(1));
                if (lstDay.Count == 0)
                    return block;
                int interval = getShort(arrBatchConfiguration, 36);
                double min = double.MaxValue, max = double.MinValue;
                foreach (KeyValuePair<DateTime, double> reading in lstDay)
                {
                    min = Math.Min(min, reading.Value);
                    max = Math.Max(max, reading.Value);
                }
                block[0] = (byte)(day + 1);
                Buffer.BlockCopy(words((int)Math.Round(min * 100), (int)Math.Round(max * 100)), 0, block, 1, 4);
                block[17] = 0;
                for (int alarm = 0; alarm < 3; alarm++)
                {
                    List<KeyValuePair<DateTime, double>> lstBeyond = lstDay.FindAll(r => isBeyond(alarm, r.Value));
                    if (lstBeyond.Count == 0)
                        continue;
                    TimeSpan duration = TimeSpan.FromSeconds(lstBeyond.Count * interval);
                    block[5 + alarm * 4] = (byte)duration.Hours;
                    block[6 + alarm * 4] = (byte)duration.Minutes;
                    block[7 + alarm * 4] = (byte)lstBeyond[0].Key.Hour;
                    block[8 + alarm * 4] = (byte)lstBeyond[0].Key.Minute;
                    block[17] = 1;
                }
                return block;
            }
        }
    }
}
