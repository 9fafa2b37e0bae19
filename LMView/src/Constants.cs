using System;
using System.Configuration;
using System.Data;

namespace LMView
{
    /// <summary>
    /// Program-wide flags, the logger's register map, formats and limits, and the value helpers
    /// the tables and reports share. The flags and limits are set while a device connects.
    /// </summary>
    internal class Constants
    {
        // true until the first connection attempt has run, which then fails silently.
        public static bool APPS_FIRST_TIME_RUN = true;
        public static bool LMDISPO = false;
        public static bool OFFLINE = true;
        public static bool PC_INTERFACE_USB = true;

        // Register map of the logger. Each count is in 16-bit registers.
        public const ushort CURRENT_DATA_REGISTER_ADDRESS = 0;
        public const ushort CURRENT_DATA_REGISTER_COUNT = 4;
        public const ushort DEVICE_RTC_REGISTER_ADDRESS = 8;
        public const ushort DEVICE_RTC_REGISTER_COUNT = 4;
        public const ushort ERROR_FLAGS_REGISTER_ADDRESS = 16;
        public const ushort ERROR_FLAGS_REGISTER_COUNT = 4;
        public const ushort SCALE_AND_OFFSET_REGISTER_ADDRESS = 40;
        public const ushort STOP_BATCH_REGISTER_ADDRESS = 48;
        public const ushort RESTORE_FACTORY_SETTINGS_REGISTER_ADDRESS = 49;
        public const ushort BATCH_CONFIGURATION_REGISTER_ADDRESS = 64;
        // 58 bytes: names, times, interval, count, alarms, delays, unit, display, format, end.
        public const ushort BATCH_CONFIGURATION_REGISTER_COUNT = 29;

        public static string DATE_AND_TIME_FORMAT = "dd-MM-yyyy HH:mm:ss";
        // Twelve digits, as the logger keeps its clock and batch times.
        public static string RTC_FORMAT = "yyMMddHHmmss";
        // Applied to a DateTime made from a duration's ticks.
        public static string INTERVAL_FORMAT = "HH:mm:ss";
        public static string TEMP_FILENAME = "LMViewTemp";

        // Battery levels as fractions of the maximum voltage, and the levels worked out from them.
        public static double EIGHTY_PERCENT = 0.8;
        public static double NINTY_PERCENT = 0.9;
        public static double EIGHTY_PERCENT_BATTERY_LEVEL;
        public static double NINTY_PERCENT_BATTERY_LEVEL;
        public static double FIFTY_PERCENT_BATTERY_LEVEL;
        public static double TEN_PERCENT_BATTERY_LEVEL;
        public static double LOW_BATTERY_LEVEL;

        // Sensor range in C, and the same range in F.
        public static double TEMPERATURE_HIGH_RANGE = 50;
        public static double TEMPERATURE_LOW_RANGE = -40;
        public static double TEMPERATURE_F_HIGH_RANGE = 122;
        public static double TEMPERATURE_F_LOW_RANGE = -40;

        // The end of a device's readings in a file: FileEndMarkerCount words of 0xFFFF.
        public static ushort FileEndMarkerValue = 0xFFFF;
        public static int FileEndMarkerCount = 4;
        // A reading the sensor gives when it has no value (0x7FFF hundredths).
        public static double dSkipLimit = 327.67;

        public static TimeZoneInfo objTimeZoneInfo = TimeZoneInfo.Local;
        public static string offlineTimezoneID;

        /// <summary>
        /// Rounds to two decimals, the precision the logger records.
        /// </summary>
        public static double GetFormatedValue(double value)
        {
            return Math.Round(value, 2);
        }

        /// <summary>
        /// The number as text with two decimals, e.g. "25" gives "25.00".
        /// </summary>
        public static string GetFormatedValue(string value)
        {
            return double.Parse(value).ToString("0.00");
        }

        /// <summary>
        /// A stored Celsius value in the given unit: 'F' gives C*1.8+32, any other unit keeps C.
        /// </summary>
        public static double GetUnitConvertedTempValue(char unit, double value)
        {
            return unit == 'F' ? value * 1.8 + 32 : value;
        }

        /// <summary>
        /// Mean kinetic temperature in C of the Celsius values in column 2, with the activation
        /// energy in kJ/mol: (-Ea/R) / ln(mean of exp(-Ea/(R*T))), T in kelvin.
        /// </summary>
        public static double calculateMKT(DataTable dataTable, double activationEnergy)
        {
            double R = 0.0083144;
            double sum = 0;
            int count = 0;
            foreach (DataRow row in dataTable.Rows)
            {
                double temp = double.Parse(row[2].ToString());
                if (double.IsNaN(temp))
                    continue;
                sum += Math.Exp(-activationEnergy / (R * (temp + 273.15)));
                count++;
            }
            return Math.Round((-activationEnergy / R) / Math.Log(sum / count) - 273.15, 2);
        }

        /// <summary>
        /// Stores one appSettings entry in the program's configuration file and reloads the section.
        /// </summary>
        public static void UpdateAppSettings(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
