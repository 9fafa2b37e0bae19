/*
 * Finds the periods in which a logged temperature is outside the alarm limits and shows them in a
 * modal grid. showAnalysis creates the window, and showBatchData fills it from AnalysisData.
 * AnalysisData adds a column for each selected field and one row for each period found by
 * AnalysisData_. AnalysisData_ walks the LittleMasterDataTable rows inside its filter time window
 * and classifies each temperature with checkStatus as Min, Max or In. It opens an entry when a Min
 * or Max period starts and sets the entry's end time and length when the period ends. The field
 * list and the filter times come from the LittleMasterDataTable, and the limits come from the
 * LittleMasterFileData.
 */
using System;
using System.Windows.Forms;

using System.Data;
using System.Collections;
using System.Drawing;

using ZedGraph;

namespace LMView{
    public class Analysis
    {
        /// <summary>
        /// One out-of-limit period: its number, Min or Max, when it began and ended, its length as
        /// formatted text, and the field values of the row where it began.
        /// </summary>
        public struct Analysis_Data
        {
            public int srNo;
            public string OutOfLimit;
            public DateTime startTime;
            public DateTime endTime;
            public string Intervel;
            public double dTempC;
            public double dHum;
            public double dTempF;
            public double dTempK;
            public double dDewPointC;
            public double dDewPointF;
        }

        // Table model reference
        private LittleMasterDataTable littleMasterTableModel;
        private LittleMasterFileData littleMasterFileData;
        private LMView lmDisp;
        private Form frmAnalysis;
        private int tableCount;
        private long dataCount;


        private const int DATE_AND_TIME_FIELD = 0;
        private const int TEMPERATURE_DEGC_FIELD = 1;
        private const int HUMIDITY_FIELD = 2;
        private const int TEMPERATURE_DEGF_FIELD = 3;
        private const int TEMPERATURE_DEGK_FIELD = 4;
        private const int DEW_POINT_DEGC_FIELD = 5;
        private const int DEW_POINT_DEGF_FIELD = 6;

        public Analysis_Data structAnalysis_Data;
        /// <summary>
        /// Holds the result of the latest AnalysisData_ call; each call replaces it.
        /// </summary>
        public Analysis_Data[] arrAnalysis_Data;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objLittleMasterTableModel"></param>
        /// <param name="objLittleMasterFileData"></param>
        public Analysis(LittleMasterDataTable objLittleMasterTableModel, LittleMasterFileData objLittleMasterFileData)
        {
            littleMasterTableModel = objLittleMasterTableModel;
            littleMasterFileData = objLittleMasterFileData;
        }

        /// <summary>
        /// Builds a form at three quarters of the main window's size (750 by 600 for a 1000 by 800
        /// window), fills it and shows it modally. ShowDialog blocks until the user closes the
        /// form, which is then disposed.
        /// </summary>
        public void showAnalysis(LMView lmdisp)
        {
            lmDisp = lmdisp;
            frmAnalysis = new Form();
            frmAnalysis.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            frmAnalysis.Size = new System.Drawing.Size((lmdisp.Width * 75 / 100), (lmdisp.Height * 75 / 100));
            frmAnalysis.StartPosition = FormStartPosition.CenterScreen;
            frmAnalysis.AutoScaleMode = AutoScaleMode.Font;
            frmAnalysis.Name = "Analysis";
            frmAnalysis.Text = "Analysis";
            frmAnalysis.ResumeLayout(false);

            showBatchData();
            frmAnalysis.ShowDialog();
            frmAnalysis.Dispose();
        }

        /// <summary>
        /// frmAnalysis must already be set by showAnalysis, or adding the grid throws. The analysis
        /// runs once here, when the data source is assigned.
        /// </summary>
        public void showBatchData()
        {
            DataGridView dataGridView = new DataGridView();
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.ReadOnly = true;
            setDataGridViewControl(dataGridView);
            dataGridView.DataSource = AnalysisData();
            frmAnalysis.Controls.Add(dataGridView);
        }

        /// <summary>
        /// Styles a DataGrid and its table style with fixed colours and Tahoma fonts.
        /// </summary>
        private void setDataGridControl(DataGrid dataGrid, DataGridTableStyle aGridTableStyle)
        {
            aGridTableStyle.AllowSorting = true;
            aGridTableStyle.AlternatingBackColor = Color.LightGoldenrodYellow;
            aGridTableStyle.BackColor = Color.White;
            dataGrid.BackgroundColor = Color.LightGoldenrodYellow;
            dataGrid.CaptionBackColor = Color.LightGoldenrodYellow;
            dataGrid.CaptionFont = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            dataGrid.CaptionForeColor = System.Drawing.Color.DarkSlateBlue;
            dataGrid.FlatMode = true;
            dataGrid.Font = new System.Drawing.Font("Tahoma", 8F);
            aGridTableStyle.HeaderBackColor = Color.Maroon;
            aGridTableStyle.HeaderFont = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            aGridTableStyle.HeaderForeColor = Color.LightGoldenrodYellow;
            dataGrid.ParentRowsBackColor = System.Drawing.Color.BurlyWood;
            dataGrid.ParentRowsForeColor = System.Drawing.Color.DarkSlateBlue;
            aGridTableStyle.SelectionBackColor = Color.DarkSlateBlue;
            aGridTableStyle.SelectionForeColor = Color.GhostWhite;
            aGridTableStyle.RowHeadersVisible = false; //No arrow head at first column
        }

        /// <summary>
        /// With header visual styles off, header cell styles set on the grid are drawn instead of
        /// the system theme.
        /// </summary>
        private void setDataGridViewControl(DataGridView dataGridView)
        {
            dataGridView.AllowUserToAddRows = false;
            dataGridView.RowHeadersVisible = false;//No arrow head at first column
            dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
            dataGridView.MultiSelect = false;

            dataGridView.EnableHeadersVisualStyles = false;
        }

        /// <summary>
        /// Adds the five fixed columns, then one column per selected field in the order the
        /// LittleMasterDataTable lists them. Columns.Add with only a name makes a string column, so
        /// every value is stored as text.
        /// </summary>
        public DataTable AnalysisData()
        {
            DataTable batchDataAnalysisTable = new DataTable("DATA_ANALYSIS" + tableCount.ToString());

            batchDataAnalysisTable.Columns.Add("Sr.No");
            batchDataAnalysisTable.Columns.Add("Out of Limit");
            batchDataAnalysisTable.Columns.Add("Start Time");
            batchDataAnalysisTable.Columns.Add("End Time");
            batchDataAnalysisTable.Columns.Add("Intervel");

            DataRow row;
            Analysis_Data[] arrAnalysisData;

            // The date and time field is skipped because the start and end columns already give
            // times. A field listed twice would make Columns.Add throw on the duplicate name.
            foreach (int column in littleMasterTableModel.getColmunList())
            {
                        switch (column) {
                            case DATE_AND_TIME_FIELD:  break;
                            case TEMPERATURE_DEGC_FIELD: batchDataAnalysisTable.Columns.Add("Temperature (C)");
                        	                                break;
                            case HUMIDITY_FIELD: batchDataAnalysisTable.Columns.Add("Humidity (%RH)");
                                        break;
                            case TEMPERATURE_DEGF_FIELD: batchDataAnalysisTable.Columns.Add("Temperature (F)");
                                        break;
                            case TEMPERATURE_DEGK_FIELD: batchDataAnalysisTable.Columns.Add("Temperature (K)");
                                         break;
                            case DEW_POINT_DEGC_FIELD: batchDataAnalysisTable.Columns.Add("Dew Point (C)");
                                         break;
                            case DEW_POINT_DEGF_FIELD: batchDataAnalysisTable.Columns.Add("Dew Point (F)");
                        	            break;
		                        
                        }
            }
            
           // Runs the period search, which also refreshes arrAnalysis_Data.
           arrAnalysisData = AnalysisData_(); 
            foreach(Analysis_Data strAnalysisData in arrAnalysisData)
            {
                row = batchDataAnalysisTable.NewRow();
                
                row["Sr.No"] =  strAnalysisData.srNo;
                row["Out of Limit"] = strAnalysisData.OutOfLimit;
                row["Start Time"] =   strAnalysisData.startTime ; 
                row["End Time"] = strAnalysisData.endTime;;  
                row["Intervel"] = strAnalysisData.Intervel; 

                // Writes only the columns added above; struct values for unselected fields stay at
                // zero and are not written.
                foreach (int column in littleMasterTableModel.getColmunList())
                {
                    switch (column)
                    {
                        case TEMPERATURE_DEGC_FIELD:   
                                            row["Temperature (C)"] =  strAnalysisData.dTempC;
                    	                                break;
                        case HUMIDITY_FIELD:
                                            row["Humidity (%RH)"] =  strAnalysisData.dHum;
                                    break;
                        case TEMPERATURE_DEGF_FIELD:
                                            row["Temperature (F)"] = strAnalysisData.dTempF;
                                    break;
                        case TEMPERATURE_DEGK_FIELD:
                                           row["Temperature (K)"] = strAnalysisData.dTempK;
                                     break;
                        case DEW_POINT_DEGC_FIELD:
                                            row["Dew Point (C)"] = strAnalysisData.dDewPointC;
                                     break;
                        case DEW_POINT_DEGF_FIELD:
                                            row["Dew Point (F)"] = strAnalysisData.dDewPointF;
                    	            break;
		                        
                    }
                }

                batchDataAnalysisTable.Rows.Add(row);
            }

            return batchDataAnalysisTable;
            
        }

        /// <summary>
        /// Returns an empty array when no row in the window is out of limits. For statuses In, Max,
        /// Max, In, Min, Max, In at times t0 to t6, the result is period 1 Max from t1 to t3,
        /// period 2 Min from t4 to t5 and period 3 Max from t5 to t6.
        /// </summary>
        public Analysis_Data[] AnalysisData_()
        {
            arrAnalysis_Data = new Analysis_Data[0];

            DateTime dtAlarmStartTime = littleMasterTableModel.filterMinDateTime; //Alarm Start Time
            DateTime dtAlarmEndTime = littleMasterTableModel.filterMaxDateTime; //Alarm End Time
            DateTime tempDateTime = dtAlarmStartTime;
            
            // The walk starts as if the previous row were in limits, so a window that opens out of
            // limits starts a period at its first row.
            String oldStatus = "In", newStatus;
            // Together with slNo == 1, this flag lets the first period be closed once by the first
            // block below, because the general closing block skips slNo 1.
            bool bFirstStatus = true;
            int slNo = 0;
            int j = -1;

            double tempData;
            
		for ( int index=0;index <littleMasterTableModel.getDataLength(); index++)
		{
            // The unboxing casts need the table to return a boxed DateTime and boxed doubles for
            // these fields; otherwise an InvalidCastException ends the walk.
            tempDateTime = (DateTime) littleMasterTableModel.getValueAt(index, DATE_AND_TIME_FIELD);
            // Both ends of the filter window are inclusive. Rows outside it are skipped and do not
            // change oldStatus.
            if ((tempDateTime.Ticks >= littleMasterTableModel.filterMinDateTime.Ticks) 
                && (tempDateTime.Ticks <= littleMasterTableModel.filterMaxDateTime.Ticks))
            {
								/* Check Alrams */
                if (littleMasterFileData.getUnit() == 'C')
                {
                    // The limits are compared with the Celsius column when the file's unit is 'C',
                    // and with the Fahrenheit column otherwise.
                    tempData = (double)littleMasterTableModel.getValueAt(index, TEMPERATURE_DEGC_FIELD);
                    newStatus = checkStatus(tempData);
                }//Calc Status Code
                else
                {
                    tempData = (double)littleMasterTableModel.getValueAt(index, TEMPERATURE_DEGF_FIELD);
                    newStatus = checkStatus(tempData);
                }//Calc Status Code
        						
                // Nothing happens while the status stays the same, so a run of rows outside the
                // limits forms one period.
                if (!newStatus.Equals(oldStatus))
                {
                                // Closes the first period at the first change after it opened. j
                                // is 0 here, so index 0 and j name the same entry.
                                if(slNo==1 && bFirstStatus)
                                {
                                    arrAnalysis_Data[j].endTime = tempDateTime;
                                    // The gap in ticks becomes a DateTime counted from year 1 so
                                    // it can be formatted with Constants.INTERVAL_FORMAT; a 90
                                    // minute gap becomes 01:30 on the first day.
                                    arrAnalysis_Data[j].Intervel = new DateTime  (tempDateTime.Ticks - arrAnalysis_Data[0].startTime.Ticks).ToString(Constants.INTERVAL_FORMAT);
                                    bFirstStatus = false;
                                }
                                
                                // A new entry opens on any change into Min or Max, including a
                                // direct change from one to the other, and the array grows by one
                                // each time.
                                if (newStatus.Equals("Min") || newStatus.Equals("Max"))
                                {
                                    Array.Resize(ref arrAnalysis_Data, arrAnalysis_Data.Length + 1);
                                    j++;
                                    arrAnalysis_Data[j].srNo = ++slNo;
                                    arrAnalysis_Data[j].OutOfLimit = newStatus;
                                    arrAnalysis_Data[j].startTime = tempDateTime;

                                    // Records the selected field values of the row where the
                                    // period starts; the date and time field has no case here.
                                    foreach (int  column in   littleMasterTableModel.getColmunList())
                                    {
                                        switch (column)
                                        {
                                            case TEMPERATURE_DEGC_FIELD:
                                                arrAnalysis_Data[j].dTempC = (double)littleMasterTableModel.getValueAt(index, column);
                                                break;
                                            case HUMIDITY_FIELD:
                                                arrAnalysis_Data[j].dHum = (double)littleMasterTableModel.getValueAt(index, column);
                                                break;
                                            case TEMPERATURE_DEGF_FIELD:
                                                arrAnalysis_Data[j].dTempF = (double)littleMasterTableModel.getValueAt(index, column);
                                                break;
                                            case TEMPERATURE_DEGK_FIELD:
                                                arrAnalysis_Data[j].dTempK = (double)littleMasterTableModel.getValueAt(index, column);
                                                break;
                                            case DEW_POINT_DEGC_FIELD:
                                                arrAnalysis_Data[j].dDewPointC = (double)littleMasterTableModel.getValueAt(index, column);
                                                break;
                                            case DEW_POINT_DEGF_FIELD:
                                                arrAnalysis_Data[j].dDewPointF = (double)littleMasterTableModel.getValueAt(index, column);
                                                break;
                                        }
                                    }
                                }

                                // From the second period on, every status change out of Min or Max
                                // writes the end time to the entry that was open: the latest one,
                                // or the one before it when going straight from Min to Max or back.
                                if (slNo != 1 && !oldStatus.Equals("In"))
                                {
                                    int k = newStatus.Equals("In") ? j : j - 1;
                                    arrAnalysis_Data[k].endTime = tempDateTime;
                                    arrAnalysis_Data[k].Intervel = new DateTime (tempDateTime.Ticks -  arrAnalysis_Data[k].startTime.Ticks).ToString(Constants.INTERVAL_FORMAT);
                                }
                }
                oldStatus = newStatus;

            }
        }

        // A period still open when the window ends is closed at the filter's end time, not at the
        // last row's time.
        if (oldStatus.Equals("Min") || oldStatus.Equals("Max"))
        {
           arrAnalysis_Data[j].endTime = dtAlarmEndTime; ;
           arrAnalysis_Data[j].Intervel = new DateTime (dtAlarmEndTime.Ticks -  arrAnalysis_Data[j].startTime.Ticks).ToString(Constants.INTERVAL_FORMAT);

        }
            return arrAnalysis_Data;
        }

	/// <summary>
	/// The lower limit is alarm temperature 3 and the upper limit is alarm temperature 1, and
	/// values equal to either count as In: with limits 2 and 8, 1.9 is Min, 8.0 is In and 8.1 is
	/// Max.
	/// </summary>
	public String checkStatus(double value)
        {
            double minLimit = littleMasterFileData.getAlarmTemp3();
            double maxLimit = littleMasterFileData.getAlarmTemp1();

            if (value < minLimit)
                return "Min";
            else if (value > maxLimit)
                return "Max";
            else
                return "In";
        }
    }
}
