/*
 * Main window of the viewer. The constructor builds the menus, the From/To pickers, the grids and
 * the tabs, then disables every file-dependent item listed in lstFileItems. OnShown tries the
 * device connection first and then opens the start file. openFile checks the file's checksum and
 * reads its data. loadTables then builds and binds the readings, tag, min-max, alarm, MKT and
 * batch tables and sets the picker range. applyWindow pushes the From/To window into the tables,
 * reloads the ones that depend on it, and rebuilds the graph from getCombineDataTable. The PDF
 * reports use getReportInfo, which hands over the combined table made by the last loadGraph, so
 * reports follow the current window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using LMView.Common;
using ZedGraph;

namespace LMView
{
    /// <summary>
    /// The main window: opens a logger file and shows its batch information, readings, tagged
    /// events, statistics and graph for a From/To window, and exports them.
    /// </summary>
    public class LMView : LittleMasterMain
    {
        /// <summary>
        /// Field indices passed to the tables' setColumnList and getColumnName. The tag table uses
        /// them shifted by one, and the literals 7 and 9 in loadTables are passed the same way.
        /// </summary>
        private const int DATE_AND_TIME_FIELD = 0;
        private const int TEMPERATURE_DEGC_FIELD = 1;
        private const int HUMIDITY_FIELD = 2;
        private const int TEMPERATURE_DEGF_FIELD = 3;
        private const int TEMPERATURE_DEGK_FIELD = 4;
        private const int DEW_POINT_DEGC_FIELD = 5;
        private const int DEW_POINT_DEGF_FIELD = 6;
        /// <summary>
        /// These two index the tag table's own column names. In that table the date-time and value
        /// fields are taken one higher.
        /// </summary>
        private const int TAG_NAME = 0;
        private const int REMARKS = 8;

        /// <summary>
        /// Held until OnShown, so the file opens only after the window is up and the connection has
        /// been tried.
        /// </summary>
        private string sStartFileName;
        /// <summary>
        /// Stays null until a file opens successfully. applyWindow tests littleMasterDataTable for
        /// null, so picker changes before any file is open do nothing.
        /// </summary>
        internal LittleMasterFileData littleMasterFileData = null;
        internal LittleMasterDataTable littleMasterDataTable = null;
        internal TagDataTable tagDataTable = null;
        internal MinMaxDataTable minMaxDataTable = null;
        internal AlarmDataTable alarmDataTable = null;
        internal MKTDataTable mktDataTable = null;
        internal DataTable batchDataTable = null;
        internal DataTable combineDataTable = null;
        /// <summary>
        /// Replaced on each loadGraph. The zoom and axis menu items act on whichever chart was
        /// built last.
        /// </summary>
        internal LineChart lineChart = null;
        /// <summary>
        /// Activation energy in kJ/mol. Only Apply with a positive number replaces it. It goes to
        /// the min-max table, the CSV export and the reports.
        /// </summary>
        internal double activationEnergy = 83.144;

        private DataGridView grdBatch, grdReadings, grdTags, grdMinMax, grdAlarm, grdMKT;
        internal DateTimePicker dtpFrom, dtpTo;
        private TextBox txtActivationEnergy;
        private TabPage tabGraph;
        internal ZedGraphControl zedGraph;
        private ToolStripMenuItem mnuAlarmBands;
        /// <summary>
        /// Menu items, both pickers and the Apply button; setFileOpen enables them only while a
        /// file is open.
        /// </summary>
        private List<object> lstFileItems = new List<object>();

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Only the first command-line argument is used, as a file to open.
            Application.Run(new LMView(args.Length > 0 ? args[0] : null));
        }

        /// <summary>
        /// The window registers itself as the program's one LMView; a file name given here opens
        /// once the window is shown and the first connection has been tried.
        /// </summary>
        public LMView(string sFileName)
        {
            sStartFileName = sFileName;
            LMViewContainer.Set(this);
            refObject.lmView = this;
            this.Text = "LMView";
            this.Size = new Size(1100, 720);
            this.StartPosition = FormStartPosition.CenterScreen;

            ToolStripMenuItem mnuFile = new ToolStripMenuItem("&File");
            mnuFile.DropDownItems.Add(new ToolStripMenuItem("&Open...", null, mnuOpen_Click));
            mnuFile.DropDownItems.Add(fileItem(new ToolStripMenuItem("Export &CSV...", null, mnuExportCSV_Click)));
            mnuFile.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (s, e) => this.Close()));
            ToolStripMenuItem mnuView = new ToolStripMenuItem("&View");
            mnuAlarmBands = new ToolStripMenuItem("&Alarm Bands", null, mnuAlarmBands_Click);
            mnuAlarmBands.Checked = true;
            mnuView.DropDownItems.Add(fileItem(mnuAlarmBands));
            // The lambdas read lineChart when clicked, not when built, so they zoom the chart made
            // by the latest loadGraph.
            mnuView.DropDownItems.Add(fileItem(new ToolStripMenuItem("Zoom In X", null, (s, e) => redrawGraph(lineChart.xAxisZoomIn))));
            mnuView.DropDownItems.Add(fileItem(new ToolStripMenuItem("Zoom Out X", null, (s, e) => redrawGraph(lineChart.xAxisZoomOut))));
            mnuView.DropDownItems.Add(fileItem(new ToolStripMenuItem("Zoom In Y", null, (s, e) => redrawGraph(lineChart.yAxisZoomIn))));
            mnuView.DropDownItems.Add(fileItem(new ToolStripMenuItem("Zoom Out Y", null, (s, e) => redrawGraph(lineChart.yAxisZoomOut))));
            mnuView.DropDownItems.Add(fileItem(new ToolStripMenuItem("&Transfer Axis...", null, (s, e) => redrawGraph(lineChart.transferAxis))));
            mnuView.DropDownItems.Add(fileItem(new ToolStripMenuItem("A&nalysis...", null, mnuAnalysis_Click)));
            // Inserting at 0, 1 and 2 puts File, View and Report ahead of the items
            // LittleMasterMain already put on the strip.
            menuStrip.Items.Insert(0, mnuFile);
            menuStrip.Items.Insert(1, mnuView);
            ToolStripMenuItem mnuReport = new ToolStripMenuItem("&Report");
            mnuReport.DropDownItems.Add(fileItem(new ToolStripMenuItem("&Generate PDF Report...", null, mnuGeneratePDFReport_Click)));
            mnuReport.DropDownItems.Add(fileItem(new ToolStripMenuItem("&Summary PDF...", null, mnuSummaryPDF_Click)));
            menuStrip.Items.Insert(2, mnuReport);

            FlowLayoutPanel pnlWindow = new FlowLayoutPanel();
            pnlWindow.Dock = DockStyle.Top;
            pnlWindow.AutoSize = true;
            dtpFrom = newWindowPicker();
            dtpTo = newWindowPicker();
            pnlWindow.Controls.Add(newLabel("From"));
            pnlWindow.Controls.Add(dtpFrom);
            pnlWindow.Controls.Add(newLabel("To"));
            pnlWindow.Controls.Add(dtpTo);
            lstFileItems.Add(dtpFrom);
            lstFileItems.Add(dtpTo);

            grdBatch = newGrid();
            grdBatch.Dock = DockStyle.Left;
            grdBatch.Width = 330;
            grdBatch.ColumnHeadersVisible = false;
            grdBatch.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grdReadings = newGrid();
            grdTags = newGrid();
            grdMinMax = newGrid();
            grdAlarm = newGrid();
            grdMKT = newGrid();

            TabControl tabControl = new TabControl();
            tabControl.Dock = DockStyle.Fill;
            tabControl.TabPages.Add(newTab("Readings", grdReadings));
            tabControl.TabPages.Add(newTab("Tagged Events", grdTags));
            tabControl.TabPages.Add(newStatisticsTab());
            tabGraph = new TabPage("Graph");
            tabControl.TabPages.Add(tabGraph);

            this.Controls.Add(tabControl);
            this.Controls.Add(grdBatch);
            this.Controls.Add(pnlWindow);
            // The menu and status bar were added by LittleMasterMain; bringing them to the front
            // docks them outside the panels added here.
            menuStrip.SendToBack();
            lblStatus.Owner.SendToBack();
            // Disables every item in lstFileItems until openFile succeeds.
            setFileOpen(false);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            connectDevice();
            if (sStartFileName != null)
                openFile(sStartFileName);
        }

        /// <summary>
        /// Returns the item unchanged, so a menu item can be registered inline where it is added.
        /// </summary>
        private ToolStripItem fileItem(ToolStripItem item)
        {
            lstFileItems.Add(item);
            return item;
        }

        private void setFileOpen(bool bOpen)
        {
            foreach (object item in lstFileItems)
            {
                // A ToolStripItem is not a Control, so each kind is enabled through its own type.
                if (item is ToolStripItem)
                    ((ToolStripItem)item).Enabled = bOpen;
                else
                    ((Control)item).Enabled = bOpen;
            }
        }

        private System.Windows.Forms.Label newLabel(string sText)
        {
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            label.Text = sText;
            label.AutoSize = true;
            label.Margin = new Padding(8, 8, 4, 0);
            return label;
        }

        private DateTimePicker newWindowPicker()
        {
            DateTimePicker picker = new DateTimePicker();
            picker.Format = DateTimePickerFormat.Custom;
            picker.CustomFormat = Constants.DATE_AND_TIME_FORMAT;
            picker.Width = 160;
            // Setting Value, or a MinDate or MaxDate that moves the value, in loadTables also
            // raises this, so applyWindow can run several times while a file loads.
            picker.ValueChanged += (s, e) => applyWindow();
            return picker;
        }

        private DataGridView newGrid()
        {
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            grid.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
            grid.DataBindingComplete += grid_DataBindingComplete;
            return grid;
        }

        /// <summary>
        /// Shows a bound table's serial-and-field column names on one line each, and hides the
        /// date-time text that only the program reads.
        /// </summary>
        private void grid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            foreach (DataGridViewColumn column in grid.Columns)
            {
                // Column names hold a newline between the serial number and the field name; the
                // header shows it as a space, e.g. "serial\nfield" becomes "serial field".
                column.HeaderText = column.Name.Replace("\n", " ");
                // The "Datetime" column is hidden in every grid. The first min-max column is
                // hidden too; that grid's rows are labelled through getRowHeader instead.
                column.Visible = column.Name != "Datetime" && !(grid == grdMinMax && column.Index == 0);
            }
            if (grid == grdMinMax)
                for (int i = 0; i < grid.Rows.Count; i++)
                    grid.Rows[i].HeaderCell.Value = minMaxDataTable.getRowHeader(i);
        }

        private TabPage newTab(string sTitle, Control control)
        {
            TabPage tab = new TabPage(sTitle);
            tab.Controls.Add(control);
            return tab;
        }

        private TabPage newStatisticsTab()
        {
            TableLayoutPanel pnlStatistics = new TableLayoutPanel();
            pnlStatistics.Dock = DockStyle.Fill;
            pnlStatistics.ColumnCount = 1;
            pnlStatistics.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            // Rows fill in the order controls are added below: the energy row sizes to fit, the
            // min-max grid gets 190, the alarm grid 110, and the MKT grid the rest.
            pnlStatistics.RowStyles.Add(new RowStyle(SizeType.Absolute, 190));
            pnlStatistics.RowStyles.Add(new RowStyle(SizeType.Absolute, 110));
            pnlStatistics.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            FlowLayoutPanel pnlEnergy = new FlowLayoutPanel();
            pnlEnergy.AutoSize = true;
            pnlEnergy.Controls.Add(newLabel("Activation Energy (kJ/mol)"));
            txtActivationEnergy = new TextBox();
            txtActivationEnergy.Text = activationEnergy.ToString();
            pnlEnergy.Controls.Add(txtActivationEnergy);
            Button btnApply = new Button();
            btnApply.Text = "Apply";
            btnApply.Click += btnApplyActivationEnergy_Click;
            pnlEnergy.Controls.Add(btnApply);
            // Apply stays disabled until a file is open, because it uses minMaxDataTable.
            lstFileItems.Add(btnApply);
            // Only the min-max grid shows row headers; grid_DataBindingComplete writes them.
            grdMinMax.RowHeadersVisible = true;
            grdMinMax.RowHeadersWidth = 90;

            pnlStatistics.Controls.Add(pnlEnergy);
            pnlStatistics.Controls.Add(grdMinMax);
            pnlStatistics.Controls.Add(grdAlarm);
            pnlStatistics.Controls.Add(grdMKT);
            return newTab("Statistics", pnlStatistics);
        }

        private void mnuOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Open Logger File";
            openFileDialog.Filter = "Little Master File|*.lmd|All Files|*.*";
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                openFile(openFileDialog.FileName);
        }

        /// <summary>
        /// Opens a logger file: a file whose checksum does not match its contents is refused;
        /// otherwise its devices are read and every table is built for the whole batch.
        /// </summary>
        public void openFile(string sFileName)
        {
            try
            {
                LittleMasterFile objLittleMasterFile = new LittleMasterFile(sFileName, "r");
                // A refused file returns before any field changes, so the file already open stays
                // shown.
                if (!objLittleMasterFile.checkMD5())
                {
                    MyMessageBox.ShowBox("The file " + sFileName + " has been changed or is damaged.\nIt cannot be opened.", "Open File", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                    return;
                }
                LittleMasterFileData objFileData = new LittleMasterFileData(sFileName);
                // A file with no enabled device returns without a message and keeps the current
                // file's tables and title.
                if (objFileData.getEnableLMDevices().Count == 0)
                    return;
                // Assigned only after both checks pass, because loadTables reads the file data
                // from this field.
                littleMasterFileData = objFileData;
                loadTables();
                this.Text = "LMView - " + sFileName;
                // The title and the file items change only after loadTables returns; an exception
                // skips both.
                setFileOpen(true);
            }
            catch (Exception ex)
            {
                Logger.Log("LMView @ openFile Exception : " + ex.ToString());
                MyMessageBox.ShowBox("The file " + sFileName + " cannot be opened.\n" + ex.Message, "Open File", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Error);
            }
        }

        /// <summary>
        /// The fields shown for the file's sensor: temperature in C, F and K, and for a humidity
        /// logger also humidity and dew point.
        /// </summary>
        private List<int> getFields()
        {
            // The date-time field must be first, because loadTables takes the rest of the list as
            // the value fields.
            List<int> lstFields = new List<int> { DATE_AND_TIME_FIELD, TEMPERATURE_DEGC_FIELD, TEMPERATURE_DEGF_FIELD, TEMPERATURE_DEGK_FIELD };
            // Sensor code 'B' adds the humidity and dew-point fields; any other code keeps
            // temperature only. For 'B' the list is 0, 1, 3, 4, 2, 5, 6.
            if (littleMasterFileData.getSupportedSensors() == 'B')
                lstFields.AddRange(new int[] { HUMIDITY_FIELD, DEW_POINT_DEGC_FIELD, DEW_POINT_DEGF_FIELD });
            return lstFields;
        }

        /// <summary>
        /// One column per device and name, named as the tables write them: serial number, a
        /// newline, then the field name.
        /// </summary>
        private void addDeviceColumns(DataTable table, List<LMDevice> lstDevices, IEnumerable<string> names)
        {
            foreach (LMDevice lmDevice in lstDevices)
                foreach (string name in names)
                    table.Columns.Add(lmDevice.SerialNumber + "\n" + name);
        }

        private void loadTables()
        {
            List<LMDevice> lstDevices = littleMasterFileData.getEnableLMDevices();
            List<int> lstFields = getFields();
            // The list without the date-time field; for temperature only, this is 1, 3, 4.
            List<int> lstValueFields = lstFields.GetRange(1, lstFields.Count - 1);

            littleMasterDataTable = new LittleMasterDataTable(littleMasterFileData);
            littleMasterDataTable.initColumnList();
            lstFields.ForEach(littleMasterDataTable.setColumnList);
            // The two shared columns come before the device columns. getCombineDataTable reads
            // them by position as row[0] and row[1].
            littleMasterDataTable.Columns.Add(littleMasterDataTable.getColumnName(7));
            littleMasterDataTable.Columns.Add(littleMasterDataTable.getColumnName(DATE_AND_TIME_FIELD));
            addDeviceColumns(littleMasterDataTable, lstDevices, lstValueFields.ConvertAll(littleMasterDataTable.getColumnName));
            // The readings table is loaded once per file. applyWindow sets its filter fields but
            // does not reload it, and getCombineDataTable tests the window itself.
            littleMasterDataTable.loadDataTable();

            tagDataTable = new TagDataTable(littleMasterFileData);
            tagDataTable.initColumnList();
            // The tag table's indices are one above the readings fields: date-time becomes 1, and
            // value fields 1, 3, 4 become 2, 4, 5. TAG_NAME comes first.
            List<int> lstTagFields = new List<int> { TAG_NAME, DATE_AND_TIME_FIELD + 1 };
            lstTagFields.AddRange(lstValueFields.ConvertAll(field => field + 1));
            lstTagFields.ForEach(tagDataTable.setColumnList);
            tagDataTable.Columns.Add(tagDataTable.getColumnName(TAG_NAME));
            tagDataTable.Columns.Add(tagDataTable.getColumnName(DATE_AND_TIME_FIELD + 1));
            // Only devices with tagged data get columns. This is why getCombineDataTable checks
            // Contains before reading the first device's tag column.
            addDeviceColumns(tagDataTable, lstDevices.FindAll(d => d.TaggedData.Count > 0), lstTagFields.GetRange(2, lstTagFields.Count - 2).ConvertAll(tagDataTable.getColumnName));
            // The remarks column and the column of index 9 follow all the device columns.
            tagDataTable.Columns.Add(tagDataTable.getColumnName(REMARKS));
            tagDataTable.Columns.Add(tagDataTable.getColumnName(9));

            minMaxDataTable = new MinMaxDataTable(littleMasterFileData, littleMasterDataTable);
            minMaxDataTable.initColumnList();
            lstFields.ForEach(minMaxDataTable.setColumnList);
            minMaxDataTable.Columns.Add(minMaxDataTable.getColumnName(DATE_AND_TIME_FIELD));
            addDeviceColumns(minMaxDataTable, lstDevices, lstValueFields.ConvertAll(minMaxDataTable.getColumnName));
            // Set before the first load, which happens in applyWindow.
            minMaxDataTable.setActivationEnergy(activationEnergy);

            // The alarm limits are kept in C only, as the graph's readings are, so its Y range and
            // alarm bands read one scale.
            alarmDataTable = new AlarmDataTable(littleMasterFileData);
            alarmDataTable.initColumnList();
            alarmDataTable.setColumnList(TEMPERATURE_DEGC_FIELD);
            addDeviceColumns(alarmDataTable, lstDevices, new string[] { alarmDataTable.getColumnName(TEMPERATURE_DEGC_FIELD) });
            // Loaded once per file; the From/To window is not applied to alarms.
            alarmDataTable.loadDataTable();

            mktDataTable = new MKTDataTable(littleMasterFileData);
            // The MKT table gets only one Celsius column per device here, with no column list set.
            addDeviceColumns(mktDataTable, lstDevices, new string[] { mktDataTable.getColumnName(TEMPERATURE_DEGC_FIELD) });

            // Built with the readings table's date-time format, so the batch times match the
            // grids.
            batchDataTable = littleMasterFileData.BatchConfigurationDataTable(littleMasterDataTable.DateTimeFormat);

            grdBatch.DataSource = batchDataTable;
            grdReadings.DataSource = littleMasterDataTable;
            grdTags.DataSource = tagDataTable;
            grdMinMax.DataSource = minMaxDataTable;
            grdAlarm.DataSource = alarmDataTable;
            grdMKT.DataSource = mktDataTable;

            // The window starts as every row of readings, from the first to the last; with several
            // devices the rows stop at the shortest device's readings.
            int iRows = littleMasterDataTable.getDataLength();
            // With no readings, both ends are DateTime.Now, so the window is a single instant.
            DateTime dtFirst = iRows > 0 ? (DateTime)littleMasterDataTable.getValueAt(0, DATE_AND_TIME_FIELD) : DateTime.Now;
            DateTime dtLast = iRows > 0 ? (DateTime)littleMasterDataTable.getValueAt(iRows - 1, DATE_AND_TIME_FIELD) : dtFirst;
            // The range is opened fully first, so setting Value cannot fall outside the previous
            // file's limits and throw. The range is then narrowed to this file.
            dtpFrom.MinDate = dtpTo.MinDate = DateTimePicker.MinimumDateTime;
            dtpFrom.MaxDate = dtpTo.MaxDate = DateTimePicker.MaximumDateTime;
            dtpFrom.Value = dtFirst;
            dtpTo.Value = dtLast;
            dtpFrom.MinDate = dtpTo.MinDate = dtFirst;
            dtpFrom.MaxDate = dtpTo.MaxDate = dtLast;
            // ValueChanged is raised only when a value actually changes, so this call makes sure
            // the tables and graph load even if the window stayed the same.
            applyWindow();
        }

        /// <summary>
        /// Sets the From/To window on every table that has one, then reloads the tables and the
        /// graph that depend on it.
        /// </summary>
        private void applyWindow()
        {
            if (littleMasterDataTable == null)
                return;
            // The readings, tag, min-max and MKT tables share one window; the alarm table has
            // none.
            littleMasterDataTable.filterMinDateTime = tagDataTable.filterMinDateTime = minMaxDataTable.filterMinDateTime = mktDataTable.filterMinDateTime = dtpFrom.Value;
            littleMasterDataTable.filterMaxDateTime = tagDataTable.filterMaxDateTime = minMaxDataTable.filterMaxDateTime = mktDataTable.filterMaxDateTime = dtpTo.Value;
            // The tag table is rebuilt from the readings table under the new window.
            tagDataTable.loadDataTable(littleMasterDataTable);
            minMaxDataTable.loadDataTable();
            mktDataTable.loadDataTable();
            loadGraph();
        }

        /// <summary>
        /// The graph's table: the first device's readings and the tags inside the window, in time
        /// order. Columns: day and time, date-time text in the device's format, temperature in C
        /// (the stored unit the summary PDF converts from), and the tag's name (empty on a reading).
        /// </summary>
        private DataTable getCombineDataTable()
        {
            // Only the first enabled device is graphed. Its serial number and the newline form the
            // prefix of its column names.
            string sSerial = littleMasterFileData.getEnableLMDevices()[0].SerialNumber + "\n";
            string sTemperatureColumn = littleMasterDataTable.getColumnName(TEMPERATURE_DEGC_FIELD);
            DataTable table = new DataTable();
            table.Columns.Add(littleMasterDataTable.getColumnName(DATE_AND_TIME_FIELD));
            table.Columns.Add(littleMasterDataTable.getColumnName(7));
            table.Columns.Add(sTemperatureColumn);
            table.Columns.Add(tagDataTable.getColumnName(TAG_NAME));
            List<KeyValuePair<DateTime, object[]>> lstRows = new List<KeyValuePair<DateTime, object[]>>();
            foreach (DataRow row in littleMasterDataTable.Rows)
            {
                // Parsed with the table's own format in the invariant culture, then compared with
                // both picker values, inclusive at both ends.
                DateTime dt = DateTime.ParseExact(row["Datetime"].ToString(), littleMasterDataTable.DateTimeFormat, CultureInfo.InvariantCulture);
                if (dt >= dtpFrom.Value && dt <= dtpTo.Value)
                    lstRows.Add(new KeyValuePair<DateTime, object[]>(dt, new object[] { row[1], row[0], row[sSerial + sTemperatureColumn], "" }));
            }
            // The first device has a tag column only if it has tagged data.
            if (tagDataTable.Columns.Contains(sSerial + sTemperatureColumn))
            {
                foreach (DataRow row in tagDataTable.Rows)
                {
                    // Tags whose first-device temperature text is "-" are left out. The others are
                    // taken as the tag table holds them, with no window test here.
                    if (row[sSerial + sTemperatureColumn].ToString() != "-")
                        lstRows.Add(new KeyValuePair<DateTime, object[]>(DateTime.ParseExact(row["Datetime"].ToString(), tagDataTable.DateTimeFormat, CultureInfo.InvariantCulture),
                            new object[] { row[1], row["Datetime"], row[sSerial + sTemperatureColumn], row[0] }));
                }
            }
            // OrderBy is a stable sort: each tag stays after the reading logged at the same time.
            foreach (KeyValuePair<DateTime, object[]> row in lstRows.OrderBy(r => r.Key))
                table.Rows.Add(row.Value);
            return table;
        }

        private void loadGraph()
        {
            combineDataTable = getCombineDataTable();
            // A new control and a new LineChart are made on each load, so zoom and axis changes
            // from before are not kept.
            tabGraph.Controls.Clear();
            zedGraph = new ZedGraphControl();
            zedGraph.Dock = DockStyle.Fill;
            tabGraph.Controls.Add(zedGraph);
            // Alarm bands follow the menu check, the legend is on, there are no annotations, and
            // the Y axis is titled in °C to match the Celsius column.
            lineChart = new LineChart(zedGraph, combineDataTable, alarmDataTable, mnuAlarmBands.Checked, true, null, littleMasterDataTable.DateTimeFormat, "°C");
            // AxisChange recomputes the axis ranges for the new curves before the repaint.
            zedGraph.AxisChange();
            zedGraph.Invalidate();
        }

        private void redrawGraph(Action action)
        {
            // The action changes the current chart in place; only a repaint follows, with no
            // AxisChange.
            action();
            zedGraph.Invalidate();
        }

        private void mnuAlarmBands_Click(object sender, EventArgs e)
        {
            mnuAlarmBands.Checked = !mnuAlarmBands.Checked;
            // The check is flipped first, so the branch follows the new state. loadGraph reads the
            // same check, so later graphs keep the choice.
            if (mnuAlarmBands.Checked)
                redrawGraph(() => lineChart.setAlarmOn(0));
            else
                redrawGraph(lineChart.setAlarmOff);
        }

        private void btnApplyActivationEnergy_Click(object sender, EventArgs e)
        {
            double dActivationEnergy;
            // Rejects text that does not parse in the current culture, and zero or negative
            // values. The box is put back to the value in use.
            if (!double.TryParse(txtActivationEnergy.Text, out dActivationEnergy) || dActivationEnergy <= 0)
            {
                MyMessageBox.ShowBox("Enter valid Activation Energy.", "Statistics", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Information);
                txtActivationEnergy.Text = activationEnergy.ToString();
                return;
            }
            activationEnergy = dActivationEnergy;
            // Only the min-max table is given the energy here; applyWindow then reloads the tables
            // and the graph.
            minMaxDataTable.setActivationEnergy(activationEnergy);
            applyWindow();
        }

        private void mnuAnalysis_Click(object sender, EventArgs e)
        {
            // The analysis gets the whole readings table, not only the window.
            new Analysis(littleMasterDataTable, littleMasterFileData).showAnalysis(this);
        }

        private void mnuExportCSV_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Export CSV";
            saveFileDialog.Filter = "CSV File|*.csv";
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                new LittleMasterTableGridView().exportToCSV(batchDataTable, littleMasterDataTable, minMaxDataTable, activationEnergy, saveFileDialog.FileName);
        }

        private void mnuGeneratePDFReport_Click(object sender, EventArgs e)
        {
            // The dialog is disposed when it closes.
            using (PDFReport frmPDFReport = new PDFReport(this))
                frmPDFReport.ShowDialog(this);
        }

        /// <summary>
        /// The summary PDF of the first device: title page, daily summary and graph.
        /// </summary>
        private void mnuSummaryPDF_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Summary PDF";
            saveFileDialog.Filter = "PDF File|*.pdf";
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
                return;
            try
            {
                // Built from the combined table of the last loadGraph, so the summary follows the
                // current window.
                Class.ReportInfo objReportInfo = getReportInfo();
                objReportInfo.ReportPath = saveFileDialog.FileName;
                objReportInfo.ReportTittle = "Summary Report";
                new PDFReport(objReportInfo).GenerateReport();
            }
            catch (Exception ex)
            {
                // Under Mono, opening the finished PDF with its viewer throws.
                Logger.Log("LMView @ mnuSummaryPDF_Click Exception : " + ex.ToString());
            }
        }

        /// <summary>
        /// What the PDF reports are made from: the first device with its date-time format, the
        /// batch information rows, the graph's table and alarm limits, and the activation energy.
        /// </summary>
        internal Class.ReportInfo getReportInfo()
        {
            Class.ReportInfo objReportInfo = new Class.ReportInfo();
            // Reports cover the first enabled device only.
            objReportInfo.LMDevice = littleMasterFileData.getEnableLMDevices()[0];
            objReportInfo.DateTimeFormat = littleMasterDataTable.DateTimeFormat;
            objReportInfo.BatchInfo = new Dictionary<string, string>();
            foreach (DataRow row in batchDataTable.Rows)
                objReportInfo.BatchInfo[row[0].ToString()] = row[1].ToString();
            objReportInfo.CombineDataTable = combineDataTable;
            objReportInfo.AlarmDataTable = alarmDataTable;
            objReportInfo.ActivationEnergy = activationEnergy;
            return objReportInfo;
        }

        /// <summary>
        /// Returns the readings table as a plain DataTable; it is null until a file opens.
        /// </summary>
        public DataTable littleMasterTable()
        {
            return littleMasterDataTable;
        }

        public DataTable minMaxTable()
        {
            return minMaxDataTable;
        }
    }
}
