/*
 * Holds the shared settings for building reports: paging limits, page margins, colours, iTextSharp
 * fonts, date and number format strings, image file names and app-setting keys. All of these are
 * static fields, and most are not readonly, so any code in the process can read them and reassign
 * them. Enums name the report kinds, templates, precisions and statistic columns, and small switch
 * methods turn those enum values into display labels and format strings. getReportTitle and
 * getReportType map between a ReportType and its display name in both directions.
 * updateAppSettings writes one key to the library's configuration file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using System.ComponentModel;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace com.dalrodor.reportutil
{
    /// <summary>
    /// Every member is static, a const or a nested enum, so nothing here needs an instance.
    /// </summary>
    public class ReportConstants
    {
        /// <summary>
        /// Channel and row limits used when paging a data table. The portrait limit is the lower of
        /// the two channel counts. The paged reports set 20 channels per page before each page and
        /// count their pages before that, so the limit starts at 20 for the count to agree.
        /// </summary>
        internal static int MAXIMUM_CHANNELS_FOR_PAGE = 20;
        internal static int MAXIMUM_CHANNELS_FOR_PORTRAIT = 16;
        /// <summary>
        /// Row limit for one page of a data table: at 45 rows a page, 100 rows fill three pages
        /// (45, 45 and 10).
        /// </summary>
        internal static int MAX_RECORDS_PER_PAGE = 45;

        internal static int REPORT_TABLE_FONT_SIZE = 7;
        internal static int REPORT_TABLE_HEADER_FONT_SIZE = 8;
        internal static float REPORT_TABLE_LEADING = 8f;
        /// <summary>
        /// Each margin array is read through the index fields below, in the order left, right, top,
        /// bottom. The title page differs from the other two only in its left entry.
        /// </summary>
        internal static float[] TITLE_PAGE_MARGINS = new float[] { 0.08f, 0.03f, 0.02f, 0.02f };
        internal static float[] PORTRAIT_PAGE_MARGINS = new float[] { 0.05f, 0.03f, 0.02f, 0.02f };
        internal static float[] LANDSCAPE_PAGE_MARGINS = new float[] { 0.05f, 0.03f, 0.02f, 0.02f };

        /// <summary>
        /// These positions must match the element order of the margin arrays above.
        /// </summary>
        internal static int LEFT_MARGIN_INDEX = 0;
        internal static int RIGHT_MARGIN_INDEX = 1;
        internal static int TOP_MARGIN_INDEX = 2;
        internal static int BOTTOM_MARGIN_INDEX = 3;

        /// <summary>
        /// These use iTextSharp's own Color type. Header and timestamp cells share the same grey.
        /// </summary>
        internal static Color HEADER_CELL_BACKGROUND = Color.GRAY;
        internal static Color BLOCK_CELL_BACKGROUND = Color.LIGHT_GRAY;
        internal static Color TIMESTAMP_CELL_BACKGROUND = Color.GRAY;

        /// <summary>
        /// Each font is created once, when the class is first used, and the same instance is then
        /// shared by every report.
        /// </summary>
        internal static Font REPORT_TITLE_FONT = FontFactory.GetFont(FontFactory.HELVETICA, 22, Font.NORMAL);
        internal static Font REPORT_SUB_TITLE_FONT = FontFactory.GetFont(FontFactory.HELVETICA, 16, Font.BOLD);
        internal static Font TITLE_PAGE_TOPIC_FONT = FontFactory.GetFont(FontFactory.HELVETICA, 14, Font.BOLD);
        internal static Font TITLE_PAGE_SUB_TOPIC_FONT = FontFactory.GetFont(FontFactory.TIMES_ROMAN, 12, Font.BOLD);
        internal static Font TITLE_PAGE_TEXT_FONT = FontFactory.GetFont(FontFactory.TIMES_ROMAN, 12, Font.NORMAL);
        internal static Font PAGE_HEADER_TITLE_FONT = FontFactory.GetFont(FontFactory.HELVETICA, 10, Font.BOLD);
        internal static Font PAGE_HEADER_TEXT_FONT = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.NORMAL);
        internal static Font PAGE_FOOTER_FONT = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.NORMAL);
        internal static Font TABLE_HEADER_FONT = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.NORMAL);
        internal static Font TABLE_TEXT_FONT = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.NORMAL);
        /// <summary>
        /// These read the size fields declared above them. Static initializers run in textual
        /// order, so moving the size fields below these lines would build the fonts with size 0.
        /// </summary>
        internal static Font DATA_TABLE_HEADER_FONT = FontFactory.GetFont(FontFactory.HELVETICA, REPORT_TABLE_HEADER_FONT_SIZE, Font.BOLD);
        internal static Font DATA_TABLE_TIME_STAMP_FONT = FontFactory.GetFont(FontFactory.HELVETICA, REPORT_TABLE_FONT_SIZE, Font.BOLD);
        internal static Font DATA_TABLE_TEXT_FONT = FontFactory.GetFont(FontFactory.HELVETICA, REPORT_TABLE_FONT_SIZE, Font.NORMAL);
        internal static Font DATA_TABLE_ALARM_TEXT_FONT = FontFactory.GetFont(FontFactory.HELVETICA, REPORT_TABLE_FONT_SIZE, Font.BOLD);
        internal static Font INDEX_HEADER_FONT = FontFactory.GetFont("Arial", 13, Font.BOLD);
        internal static Font INDEX_TABLE_HEADER_FONT = FontFactory.GetFont("Arial", 11, Font.BOLD);
        internal static Font INDEX_TABLE_FONT = FontFactory.GetFont("Arial", 10, Font.NORMAL);

        /// <summary>
        /// Unlike the channel formats below, these are DateTime patterns for ToString and not
        /// composite format strings. HH gives a 24-hour clock, so half past two in the afternoon
        /// prints as 14:30:00.
        /// </summary>
        internal static string DATE_TIME_FORMAT = "dd-MM-yyyy HH:mm:ss";
        internal static string DATE_STAMP_FORMAT = "dd-MM-yyyy";
        internal static string TIME_STAMP_FORMAT = "HH:mm:ss";
        /// <summary>
        /// This takes the value DATE_TIME_FORMAT holds at initialization. Reassigning
        /// DATE_TIME_FORMAT later does not change this field.
        /// </summary>
        internal static string AVERAGE_SUMMARY_REPORT_TIME_STAMP_FORMAT = DATE_TIME_FORMAT;

        /// <summary>
        /// Composite format strings for string.Format: 3.14159 prints as "3.1" with FORMAT_1 and
        /// "3.14" with FORMAT_2. The decimal separator follows the current culture.
        /// </summary>
        internal static string CHANNEL_DATA_FORMAT_1 = "{0:0.0}";
        internal static string CHANNEL_DATA_FORMAT_2 = "{0:0.00}";

        /// <summary>
        /// As consts, these names are copied into the code that uses them when that code is
        /// compiled.
        /// </summary>
        public const string strDataGraphName = "DataGraph.PNG";
        public const string strTagDataGraphName = "TagDataGraph.PNG";
        public const string strF0FhChartName = "F0FhChart.PNG";
        public const string strFhFormulaName = "Fh.PNG";
        public const string strFdFormulaName = "Fd.PNG";
        public const string strF0FormulaName = "F0.PNG";



        /// <summary>
        /// Process-wide defaults that callers may reassign before a report is built.
        /// </summary>
        public static ReportTemplates REPORT_TEMPLATES = ReportTemplates.FORMAT_1;
        public static ReportForIndustry REPORT_FOR_INDUSTRY = ReportForIndustry.Pharma;

        /// <summary>
        /// ReportInputs reads and writes these two fields through its IsCumulativeCalculation and
        /// ReportGeneratedBy properties, so a value set through one ReportInputs instance is seen
        /// by all of them.
        /// </summary>
        internal static bool IsCumulativeCalculation = true;
        internal static string sReportGeneratedBy = "-";

        /// <summary>
        /// Lists each ReportType member once, in the same order as the enum declaration.
        /// </summary>
        public static ReportType[] reportTypes = new ReportType[]
                    {
                        ReportType.DATA_REPORT,
                        ReportType.DATA_GRAPH,

                        ReportType.ALARM_REPORT,
                        ReportType.ALARM_DATA_REPORT,

                        ReportType.AVERAGE_REPORT,
                        ReportType.AVERAGE_SUMMARY_REPORT,

                        ReportType.STABILITY_UNIFORMITY_REPORT,

                        ReportType.MKT_REPORT,
                        ReportType.F0_FH_REPORT,
                        ReportType.HOLD_TIME_REPORT,

                        ReportType.CUSTOM_REPORT,
                        ReportType.OBSERVATION_CONCLUSION,

                        ReportType.EVENT_REPORT,
                        ReportType.AUDITTRAIL_REPORT
                    };

        public enum ReportTemplates
        {
            FORMAT_1,
            FORMAT_2,
            FORMAT_3,
            FORMAT_4
        };
        public enum ReportInfoOn
        {
            AllPage,
            LastPage
        };

        public enum ReportFormat
        {
            CSV,
            PDF,
            HTML
        };
        public enum ReportForIndustry
        {
            Pharma,
            Tyre,
            Rubber
        };

        /// <summary>
        /// These are null until something assigns them; nothing in this class does.
        /// </summary>
        public static string REPORT_TITLE;
        public static string COMPANY_NAME;
        public static string CALIBRATION_CERTIFICATE_NUMBER;
        public static string CALIBRATION_CERTIFICATE_VALIDITY;
        public static string ACCURACY;
        public static string CALIBRATION_CERTIFICATE_AGENCY;
        public static string FOOTER;
        public static string HEADER;

        /// <summary>
        /// Configuration keys for the fields above. The three certificate keys differ from their
        /// field names, for example CERTIFICATE_NUMBER for CALIBRATION_CERTIFICATE_NUMBER.
        /// </summary>
        public static readonly string REPORT_TITLE_KEY = "REPORT_TITLE";
        public static readonly string COMPANY_NAME_KEY = "COMPANY_NAME";
        public static readonly string CALIBRATION_CERTIFICATE_NUMBER_KEY = "CERTIFICATE_NUMBER";
        public static readonly string CALIBRATION_CERTIFICATE_VALIDITY_KEY = "CERTIFICATE_VALIDITY";
        public static readonly string ACCURACY_KEY = "ACCURACY";
        public static readonly string CALIBRATION_CERTIFICATE_AGENCY_KEY = "CERTIFYING_AGENCY";
        public static readonly string FOOTER_KEY = "FOOTER";
        public static readonly string HEADER_KEY = "HEADER";

        /// <summary>
        /// Column positions 0 to 4 used to index rows of the channel table.
        /// </summary>
        public static int CHANNELDATATABLE_DEVICE_INDEX = 0;
        public static int CHANNELDATATABLE_CHANNELNUMBER_INDEX = 1;
        public static int CHANNELDATATABLE_CHANNELNAME_INDEX = 2;
        public static int CHANNELDATATABLE_CHANNELTAG_INDEX = 3;
        public static int CHANNELDATATABLE_CHANNELUNIT_INDEX = 4;

        /// <summary>
        /// The members take the values 0 to 3, which match the cases of GetPrecision(int). For
        /// example, (int)TWO_DECIMAL_PLACE is 2, and GetPrecision(2) returns "{0:0.00}".
        /// </summary>
        public enum Precision
        {
            ZERO_DECIMAL_PLACE,
            ONE_DECIMAL_PLACE,
            TWO_DECIMAL_PLACE,
            THREE_DECIMAL_PLACE
        };

        public enum PickReportParameter
        {
            QUALITY,
            BATCH_NO,
            VISCOSITY,
            TEMPERATURE,
            PRESSURE
        }

        public enum ReportType
        {
            DATA_REPORT,
            DATA_GRAPH,
            ALARM_REPORT,
            ALARM_DATA_REPORT,
            AVERAGE_REPORT,
            AVERAGE_SUMMARY_REPORT,
            STABILITY_UNIFORMITY_REPORT,
            MKT_REPORT,
            F0_FH_REPORT,
            HOLD_TIME_REPORT,
            CUSTOM_REPORT,
            OBSERVATION_CONCLUSION,
            EVENT_REPORT,
            AUDITTRAIL_REPORT
        }

        /// <summary>
        /// Replaces the value stored under sKey in the configuration file and saves the file. The
        /// static fields above are not refreshed by this call.
        /// </summary>
        public static void updateAppSettings(string sKey, string sValue)
        {
            // Opens the configuration that belongs to the file ReportUtility.dll, not the running
            // application's own configuration.
            Configuration config = ConfigurationManager.OpenExeConfiguration("ReportUtility.dll");
            
            // Removing the key before adding it leaves exactly one entry for sKey, holding sValue.
            config.AppSettings.Settings.Remove(sKey);
            config.AppSettings.Settings.Add(sKey, sValue);

            // Modified mode writes only the settings that changed.
            config.Save(ConfigurationSaveMode.Modified);
        }

        internal enum ChannelStatisticsParameter
        {
            MINIMUM_VALUE,
            MINIMUM_VALUE_TIME,
            MAXIMUM_VALUE,
            MAXIMUM_VALUE_TIME,
            AVERAGE
        }

        public enum HoldTimeStatisticsParameter
        {
            HOLD_START_TIME,
            HOLD_STOP_TIME,
            HOLD_DURATION,
            MINIMUM_VALUE,
            MAXIMUM_VALUE,
            AVERAGE,
            MAXIMUM_FLUCTUATION,
            F0_VALUE
        }
        public enum HeaderType
        {
            BLANK,
            CUSTOM,
            IMAGE
        }

        /// <summary>
        /// This must stay the exact inverse of getReportType. If you change a title here, change
        /// the matching string there too.
        /// </summary>
        public static string getReportTitle(ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.DATA_REPORT:
                    return "Data Report";

                case ReportType.DATA_GRAPH:
                    return "Data Graph";

                case ReportType.ALARM_REPORT:
                    return "Alarm Report";

                case ReportType.ALARM_DATA_REPORT:
                    return "Alarm Data Report";

                case ReportType.AVERAGE_REPORT:
                    return "Statistical Calculations";

                case ReportType.AVERAGE_SUMMARY_REPORT:
                    return "Interval Calculations";

                case ReportType.STABILITY_UNIFORMITY_REPORT:
                    return "Stability & Uniformity";

                case ReportType.MKT_REPORT:
                    return "MKT Calculation";

                case ReportType.F0_FH_REPORT:
                    return "Lethality Calculations";

                case ReportType.HOLD_TIME_REPORT:
                    return "Hold Time Report";

                case ReportType.CUSTOM_REPORT:
                    return "Custom Report";

                case ReportType.OBSERVATION_CONCLUSION:
                    return "Observation & Conclusion";

                case ReportType.EVENT_REPORT:
                    return "Event Report";

                case ReportType.AUDITTRAIL_REPORT:
                    return "Audittrail Report";

                // Reached only for an integer cast to ReportType that names no member.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any unrecognised name, including "data report" in
        /// lower case, returns DATA_REPORT, so a caller cannot tell an unknown name from a real
        /// Data Report.
        /// </summary>
        public static ReportType getReportType(string reportName)
        {
            switch (reportName)
            {
                case "Data Report":
                    return ReportType.DATA_REPORT;

                case "Data Graph":
                    return ReportType.DATA_GRAPH;

                case "Alarm Report":
                    return ReportType.ALARM_REPORT;

                case "Alarm Data Report":
                    return ReportType.ALARM_DATA_REPORT;

                case "Statistical Calculations":
                    return ReportType.AVERAGE_REPORT;

                case "Interval Calculations":
                    return ReportType.AVERAGE_SUMMARY_REPORT;

                case "Stability & Uniformity":
                    return ReportType.STABILITY_UNIFORMITY_REPORT;

                case "MKT Calculation":
                    return ReportType.MKT_REPORT;

                case "Lethality Calculations":
                    return ReportType.F0_FH_REPORT;

                case "Hold Time Report":
                    return ReportType.HOLD_TIME_REPORT;

                case "Custom Report":
                    return ReportType.CUSTOM_REPORT;

                case "Observation & Conclusion":
                    return ReportType.OBSERVATION_CONCLUSION;

                case "Event Report":
                    return ReportType.EVENT_REPORT;

                case "Audittrail Report":
                    return ReportType.AUDITTRAIL_REPORT;

                default:
                    return ReportType.DATA_REPORT;
            }
        }
        
        /// <summary>
        /// Turns a decimal count into a composite format string: 3 gives "{0:0.000}", so 12.3456
        /// prints as "12.346". Negative counts and counts above 3 fall back to two decimals.
        /// </summary>
        public static string GetPrecision(int iResolution)
        {
            switch (iResolution)
            {
                case 0:
                    return "{0:0}";

                case 1:
                    return "{0:0.0}";

                case 2:
                    return "{0:0.00}";

                case 3:
                    return "{0:0.000}";

                default:
                    return "{0:0.00}";
            }
        }

        /// <summary>
        /// Short column labels for the channel statistics that a report prints.
        /// </summary>
        internal static string getChannelStatisticsLabel(ReportConstants.ChannelStatisticsParameter channelStatisticsParameter)
        {
            switch (channelStatisticsParameter)
            {
                case ReportConstants.ChannelStatisticsParameter.MINIMUM_VALUE:
                    return "Min";

                case ReportConstants.ChannelStatisticsParameter.MINIMUM_VALUE_TIME:
                    return "Time of Min";

                case ReportConstants.ChannelStatisticsParameter.MAXIMUM_VALUE:
                    return "Max";

                case ReportConstants.ChannelStatisticsParameter.MAXIMUM_VALUE_TIME:
                    return "Time of Max";

                case ReportConstants.ChannelStatisticsParameter.AVERAGE:
                    return "Avg";
                default :
                    return "";
            }
        }

        /// <summary>
        /// Returns two kinds of strings: a composite number format for the values, and a DateTime
        /// pattern for the two time entries. Callers must apply each kind in the matching way, for
        /// example 23.456 formats to "23.46".
        /// </summary>
        internal static string getChannelStatisticsFormat(ReportConstants.ChannelStatisticsParameter channelStatisticsParameter)
        {
            switch (channelStatisticsParameter)
            {
                case ReportConstants.ChannelStatisticsParameter.MINIMUM_VALUE:
                    return CHANNEL_DATA_FORMAT_2;

                case ReportConstants.ChannelStatisticsParameter.MINIMUM_VALUE_TIME:
                    return DATE_TIME_FORMAT;

                case ReportConstants.ChannelStatisticsParameter.MAXIMUM_VALUE:
                    return CHANNEL_DATA_FORMAT_2;

                case ReportConstants.ChannelStatisticsParameter.MAXIMUM_VALUE_TIME:
                    return DATE_TIME_FORMAT;

                case ReportConstants.ChannelStatisticsParameter.AVERAGE:
                    return CHANNEL_DATA_FORMAT_2;
                default:
                    return "";
            }
        }
        /// <summary>
        /// The start and stop times get the full date-and-time pattern. The duration gets the
        /// time-only pattern, and every numeric statistic gets two decimals.
        /// </summary>
        internal static string getHoldTimeStatisticsFormat(HoldTimeStatisticsParameter holdTimeStatisticsParameter)
        {
            switch (holdTimeStatisticsParameter)
            {
                case ReportConstants.HoldTimeStatisticsParameter.HOLD_START_TIME:
                    return DATE_TIME_FORMAT;

                case ReportConstants.HoldTimeStatisticsParameter.HOLD_STOP_TIME:
                    return DATE_TIME_FORMAT;

                case ReportConstants.HoldTimeStatisticsParameter.HOLD_DURATION:
                    return TIME_STAMP_FORMAT;

                case ReportConstants.HoldTimeStatisticsParameter.MINIMUM_VALUE:
                    return CHANNEL_DATA_FORMAT_2;

                case ReportConstants.HoldTimeStatisticsParameter.MAXIMUM_VALUE:
                    return CHANNEL_DATA_FORMAT_2;

                case ReportConstants.HoldTimeStatisticsParameter.AVERAGE:
                    return CHANNEL_DATA_FORMAT_2;

                case ReportConstants.HoldTimeStatisticsParameter.MAXIMUM_FLUCTUATION:
                    return CHANNEL_DATA_FORMAT_2;
                
                case ReportConstants.HoldTimeStatisticsParameter.F0_VALUE:
                    return CHANNEL_DATA_FORMAT_2;
                default :
                     return "";
            }
        }

        /// <summary>
        /// The start and stop labels end in two spaces, and those spaces are carried into whatever
        /// text shows them.
        /// </summary>
        internal static string getHoldTimeStatisticsLabel(HoldTimeStatisticsParameter holdTimeStatisticsParameter)
        {
            switch (holdTimeStatisticsParameter)
            {
                case ReportConstants.HoldTimeStatisticsParameter.HOLD_START_TIME:
                    return "Hold Start Time  ";

                case ReportConstants.HoldTimeStatisticsParameter.HOLD_STOP_TIME:
                    return "Hold Stop Time  ";

                case ReportConstants.HoldTimeStatisticsParameter.HOLD_DURATION:
                    return "Duration";

                case ReportConstants.HoldTimeStatisticsParameter.MINIMUM_VALUE:
                    return "Min.";

                case ReportConstants.HoldTimeStatisticsParameter.MAXIMUM_VALUE:
                    return "Max.";

                case ReportConstants.HoldTimeStatisticsParameter.AVERAGE:
                    return "Avg.";

                case ReportConstants.HoldTimeStatisticsParameter.MAXIMUM_FLUCTUATION:
                    return "Max.Fluctuation";

                case ReportConstants.HoldTimeStatisticsParameter.F0_VALUE:
                    return "F0 Value";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Looks up the enum field whose name matches the value and returns its Description
        /// attribute text, or the member name if the field has none. TYPE_TC_J gives "Tc J", while
        /// PickReportParameter.BATCH_NO gives "BATCH_NO". Pass a defined member: for any other
        /// number, GetField finds no field and GetCustomAttribute is handed null.
        /// </summary>
        internal static string GetEnumDescription(Enum value)
        {
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) as DescriptionAttribute;

            return attribute == null ? value.ToString() : attribute.Description;
        }
        /// <summary>
        /// The explicit values 0 to 9 let a stored integer be cast straight to a member, whose
        /// display text then comes from GetEnumDescription.
        /// </summary>
        public enum enumSensorType
        {
            [Description("Universal")]
            TYPE_UNIVERSAL = 0,
            [Description("Rtd Pt 100")]
            TYPE_RTD_PT_100 = 1,
            [Description("4-20 mA")]
            TYPE_4_20mA = 2,
            [Description("0-20 mA")]
            TYPE_0_20mA = 3,
            [Description("Tc J")]
            TYPE_TC_J = 4,
            [Description("Tc K")]
            TYPE_TC_K = 5,
            [Description("Tc R")]
            TYPE_TC_R = 6,
            [Description("Tc S")]
            TYPE_TC_S = 7,
            [Description("Tc T")]
            TYPE_TC_T = 8,
            [Description("0-10V Dc")]
            TYPE_0_10V_DC = 9
        }
        
        /// <summary>
        /// Display labels for the pick-report parameters. Any value outside the five members gives
        /// an empty string.
        /// </summary>
        internal static string getPickReportLabel(PickReportParameter pickReportParameter)
        {
            switch (pickReportParameter)
            {
                case ReportConstants.PickReportParameter.QUALITY:
                    return "Quality";

                case ReportConstants.PickReportParameter.BATCH_NO:
                    return "Batch No";

                case ReportConstants.PickReportParameter.VISCOSITY:
                    return "Viscosity";

                case ReportConstants.PickReportParameter.TEMPERATURE:
                    return "Temperature";

                case ReportConstants.PickReportParameter.PRESSURE:
                    return "Pressure";
                default:
                    return "";
            }
        }

    }
}
