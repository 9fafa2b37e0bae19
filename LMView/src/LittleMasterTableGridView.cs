/*
 * Exports prepared DataTables to a CSV file and computes summary statistics over a
 * LittleMasterDataTable within its filter window. setLittleMasterTableModel must be called first:
 * it stores the model and the stop time, and every statistic reads device 0's rows through the
 * model's getValueAt. getMinimum and getMaximum also record when the extreme occurred, in state
 * that minmaxDateTime reads back, so that value reflects whichever of the two ran last.
 * exportToCSV writes batch settings, the data grid and a labelled min/max block in that order.
 */
using System;
using System.Data;

namespace LMView
{
    public class LittleMasterTableGridView
    {
        private LittleMasterDataTable littleMasterTableModel;
        /// <summary>
        /// Stop time in DateTime ticks; the fallback for minMaxDateTime when no row in the window
        /// sets it.
        /// </summary>
        private long stopDateTime;
        /// <summary>
        /// Ticks of the row holding the last extreme found by getMinimum or getMaximum.
        /// </summary>
        private long minMaxDateTime; 

        public LittleMasterTableGridView()
        {
              
        }

        public void setLittleMasterTableModel(LittleMasterDataTable lmTableMode)
        {
            littleMasterTableModel = lmTableMode;
            // Uses the same millisecond-to-tick arithmetic as LittleMasterDataTable.getDateTime.
            stopDateTime = littleMasterTableModel.getEndDate() * TimeSpan.TicksPerMillisecond + 621356166000000000;
        }

        public void exportToCSV(DataTable batchTable, DataTable dataTable, DataTable minmaxTable, double activationEnergy, string csvFileName)
        {
            System.IO.StreamWriter file = null;
            try
            {
                // Passing false overwrites any existing file.
                file = new System.IO.StreamWriter(csvFileName, false);

                //Batch setting table fields
                int columnCount = batchTable.Columns.Count;
                // Batch settings are written as rows only, with no header line; DBNull cells
                // become empty fields between commas.
                foreach (DataRow dataRow in batchTable.Rows)
                {
                    for (int i = 0; i < columnCount; i++)
                    {
                        if (!Convert.IsDBNull(dataRow[i]))
                            file.Write(dataRow[i].ToString());
                        if (i < columnCount - 1)
                            file.Write(",");
                    }

                    file.Write(file.NewLine);
                }

                file.Write(file.NewLine);
                // Header
                int dataColumnCount = dataTable.Columns.Count;
                for (int i = 0; i < dataColumnCount; i++)
                {
                    // Column names carry a newline between serial number and caption, which would
                    // split the CSV line, so newlines become spaces and carriage returns are
                    // dropped.
                    string coloumname = dataTable.Columns[i].ColumnName?.Replace("\n", " ")?.Replace("\r", "");
                    file.Write(coloumname);
                    if (i < dataColumnCount - 1)
                        file.Write(",");
                }
                file.Write(file.NewLine);
                columnCount = dataTable.Columns.Count;
                // data
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    for (int i = 0; i < columnCount; i++)
                    {
                        if (!Convert.IsDBNull(dataRow[i]))
                            file.Write(dataRow[i].ToString());
                        if (i < columnCount - 1)
                            file.Write(",");
                    }

                    file.Write(file.NewLine);
                }

                // WriteLine plus NewLine leaves two blank lines before the min/max block.
                file.WriteLine();
                columnCount = minmaxTable.Columns.Count;
                file.Write(file.NewLine);
                int count = 0;
                foreach (DataRow dataRow in minmaxTable.Rows)
                {
                    // Only the first six rows get a label from getRowHeader. Column 0 of every
                    // min/max row is never written; the label takes its place.
                    if (count < 6)
                    {
                        file.Write(getRowHeader(count));
                        file.Write(",");
                    }

                    for (int i = 1; i < columnCount; i++)
                    {
                        if (!Convert.IsDBNull(dataRow[i]))
                            file.Write(dataRow[i].ToString());
                        if (i < columnCount - 1)
                            file.Write(",");
                    }

                    file.Write(file.NewLine);
                    count++;
                }

                // Closing before the message box flushes the file, so it is complete when the user
                // is told.
                file.Close();
                MyMessageBox.ShowBox(csvFileName + " \ncsv File Created.", "CSV Report", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Information);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                if (file != null)
                    file.Close();
                Logger.Log(ex.Message);
                MyMessageBox.ShowBox("CSV report is not generated due to Error.", "Error", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Error);
            }
        }

        public string getRowHeader(int row)
        {
            // Rows 1, 3 and any past 5 get an empty label.
            switch (row)
            {
                case 0:
                    return ("Minimum");
                case 1:
                    return ("");
                case 2:
                    return ("Maximum");
                case 3:
                    return ("");
                case 4:
                    return ("Average");
                case 5:
                    return ("MKT");
                default:
                    return ("");
            }
        }

        /// <summary>
        /// MKT = (-Ea/R) / ln(mean of exp(-Ea/(value·R))) over rows in the filter window. The
        /// column value enters as it stands, with no unit conversion. With a single row of 300 the
        /// logarithm cancels the exponent and the result is 300.
        /// </summary>
        public double calculateMKT(double activationEnergy, int column)
        {
            double Ea = activationEnergy;           // activation energy (can be different for different products)
            double R = 0.0083144;                   // Universal Gas Constant
            int rows = littleMasterTableModel.getRowCount();
            int count = 0;
            double firstValue = -Ea / R;
            double numerator = 0;
            double mkt = 0;

            // Rows are bounded by the shortest device, and timestamps come from device 0; both
            // window bounds are inclusive.
            for (int rowIndex = 0; rowIndex < rows; rowIndex++)
            {
                DateTime tempDateTime = (DateTime)littleMasterTableModel.getValueAt(rowIndex, 0);
                if ((tempDateTime.Ticks >= littleMasterTableModel.filterMinDateTime.Ticks) && (tempDateTime.Ticks <= littleMasterTableModel.filterMaxDateTime.Ticks))
                {
                    double tempValue = (double)littleMasterTableModel.getValueAt(rowIndex, column);
                    numerator = numerator + Math.Exp(-Ea / (tempValue * R));
                    count++;
                }
            }
            mkt = firstValue / Math.Log(numerator / count);

            // Rounds by formatting with "F" and parsing back under the current culture, e.g.
            // 287.204 becomes 287.20 where two decimals are the default.
            mkt = Double.Parse(string.Format("{0:F}", mkt));
            return mkt;
        }

        public double getMinimum(int column)
        {
            // An empty model returns 0; if rows exist but none falls in the window,
            // Double.MaxValue is returned and minMaxDateTime stays at the stop time.
            if (littleMasterTableModel.getRowCount() == 0)
                return 0;

            double minimum = Double.MaxValue;
            minMaxDateTime = stopDateTime;
            for (int rowIndex = 0; rowIndex < littleMasterTableModel.getRowCount(); rowIndex++)
            {
                DateTime tempDateTime = (DateTime)littleMasterTableModel.getValueAt(rowIndex, 0);
                if ((tempDateTime.Ticks >= littleMasterTableModel.filterMinDateTime.Ticks) && (tempDateTime.Ticks <= littleMasterTableModel.filterMaxDateTime.Ticks))
                {
                    double tempValue = (double)littleMasterTableModel.getValueAt(rowIndex, column);
                    // The strict less-than keeps the earliest row among equal minima.
                    if (tempValue < minimum)
                    {
                        minimum = tempValue;
                        minMaxDateTime = tempDateTime.Ticks;
                    }
                }
            }
            return minimum;
        }

        public double getMaximum(int column)
        {
            // An empty model returns 0; if no row falls in the window, Double.MinValue is returned
            // and minMaxDateTime stays at the stop time.
            if (littleMasterTableModel.getRowCount() == 0)
                return 0;

            double maximum = Double.MinValue;
            minMaxDateTime = stopDateTime;
            for (int rowIndex = 0; rowIndex < littleMasterTableModel.getRowCount(); rowIndex++)
            {
                DateTime tempDateTime = (DateTime)littleMasterTableModel.getValueAt(rowIndex, 0);
                if ((tempDateTime.Ticks >= littleMasterTableModel.filterMinDateTime.Ticks) && (tempDateTime.Ticks <= littleMasterTableModel.filterMaxDateTime.Ticks))
                {
                    double tempValue = (double)littleMasterTableModel.getValueAt(rowIndex, column);
                    // The strict greater-than keeps the earliest row among equal maxima.
                    if (tempValue > maximum)
                    {
                        maximum = tempValue;
                        minMaxDateTime = tempDateTime.Ticks;
                    }
                }
            }
            return maximum;
        }

        public double getAverage(int column)
        {
            int count = 0;
            if (littleMasterTableModel.getRowCount() == 0)
                return 0;

            double total = 0;

            for (int rowIndex = 0; rowIndex < littleMasterTableModel.getRowCount(); rowIndex++)
            {
                DateTime tempDateTime = (DateTime)littleMasterTableModel.getValueAt(rowIndex, 0);
                if ((tempDateTime.Ticks >= littleMasterTableModel.filterMinDateTime.Ticks) && (tempDateTime.Ticks <= littleMasterTableModel.filterMaxDateTime.Ticks))
                {
                    double tempValue = (double)littleMasterTableModel.getValueAt(rowIndex, column);
                    total = total + tempValue;
                    count++;
                }
            }
            // E.g. 20.0, 21.5 and 22.0 total 63.5, divide to 21.1666… and round to 21.17.
            total = total / count;
            return Double.Parse(string.Format("{0:F}", total));
        }

        /// <summary>
        /// Returns the time recorded by whichever of getMinimum or getMaximum ran last.
        /// </summary>
        public DateTime minmaxDateTime()
        {
            return new DateTime(minMaxDateTime);
        }
    }
}
