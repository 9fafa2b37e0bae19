/*
 * Exercises the logger connection end to end: readings are downloaded into a file and read back
 * through LittleMasterFile and LittleMasterFileData, a batch is set up through the BatchSetUp
 * dialog and read back from a fresh device, a running batch is stopped, and connections with
 * altered identification are refused. Each test gets its own temporary folder, created in the
 * constructor and deleted with its contents by Dispose. The refusal theory changes the
 * identification objModbus reports and restores it in a finally block, so tests that run after it
 * can still connect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using com.dalrodor.modbus.util;
using LMView.Class;
using LMView.Common;
using Xunit;

namespace LMView.Tests
{
    /// <summary>
    /// The logger through LittleMasterDevice and the stand-in behind it: download and append,
    /// batch set-up, stop, and the refusals of the connection.
    /// </summary>
    public class DeviceTests : refObject, IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test writes under its own uniquely
        /// named folder.
        /// </summary>
        private readonly string sFolder = Path.Combine(Path.GetTempPath(), "DeviceTests-" + Guid.NewGuid().ToString("N"));

        public DeviceTests()
        {
            Directory.CreateDirectory(sFolder);
        }

        public void Dispose()
        {
            // The recursive delete removes the downloaded files along with the folder.
            Directory.Delete(sFolder, true);
        }

        private static DateTime getDateTime(long lDateTime)
        {
            // Configuration times are taken here as milliseconds: multiplying by 10000 gives ticks
            // of 100 ns, and the fixed tick offset is added to build the DateTime.
            return new DateTime(lDateTime * 10000 + 621356166000000000L);
        }

        [Fact]
        public void Download_WritesReadingsTagsAndDailyHistoryUnderAMatchingChecksum()
        {
            string sFile = Path.Combine(sFolder, "a.lmd");
            // The second argument is false here and true in the append test, where a second logger
            // goes into the same file.
            LittleMasterDevice device = TestSupport.download(sFile, false);

            Assert.True(new LittleMasterFile(sFile, "r").checkMD5());
            LittleMasterFileData fileData = new LittleMasterFileData(sFile);
            LMDevice lmDevice = fileData.getLMDevices().Single();
            BatchConfiguration config = lmDevice.BatchConfiguration;
            Assert.Equal(device.getSerialNumber(), lmDevice.SerialNumber);
            Assert.Equal(device.getBatchConfiguration().getAlarmTemp1(), config.getAlarmTemp1());

            // One reading an interval from the start to the download, each at its own time.
            double[] arrReadings = lmDevice.BatchData[0];
            // Start and stop are in milliseconds and the interval is in seconds. For example, a
            // one-hour batch at 60 s gives 3,600,000 / 60,000 + 1 = 61 readings; the +1 counts the
            // reading at the start.
            Assert.Equal((config.getStopTime() - config.getStartTime()) / (config.getInterval() * 1000L) + 1, arrReadings.Length);
            // Reading 10 is stamped ten intervals after the start.
            Assert.Equal(getDateTime(config.getStartTime()).AddSeconds(config.getInterval() * 10), lmDevice.BatchDateTime[10]);

            // An alarm 1 tag where a reading passes alarm limit 1, a reset tag where it comes back.
            Assert.Contains(lmDevice.TaggedData, t => t.GetDataType() == BatchData.enumDataType.ALARM1_SET && t.TempValue > config.getAlarmTemp1());
            Assert.Contains(lmDevice.TaggedData, t => t.GetDataType() == BatchData.enumDataType.ALARM1_RESET && t.TempValue <= config.getAlarmTemp1());

            // Day 1 of the history holds that day's lowest and highest reading; unrecorded days are 255.
            int iDayReadings = (int)(TimeSpan.FromDays(1).TotalSeconds / config.getInterval());
            PDFData day1 = lmDevice.PDFData[0];
            Assert.Equal(1, day1.Day);
            Assert.Equal(arrReadings.Take(iDayReadings).Min(), day1.MinValue, 2);
            Assert.Equal(arrReadings.Take(iDayReadings).Max(), day1.MaxValue, 2);
            Assert.Equal(255, lmDevice.PDFData[39].Day);
        }

        /// <summary>
        /// A first download that fails while the file's header is written leaves no part file.
        /// </summary>
        [Fact]
        public void Download_FailingInTheHeader_LeavesNoFile()
        {
            string sFile = Path.Combine(sFolder, "c.lmd");
            LittleMasterDevice device = new LittleMasterDevice();
            device.getBatchConfiguration().setOperatorName(null);

            Assert.Throws<ArgumentNullException>(() => device.downloadDataFromLittleMaster(sFile));
            Assert.False(File.Exists(sFile));
        }

        [Fact]
        public void DownloadAndAppend_KeepsBothLoggersBatchesInOneFile()
        {
            string sFile = Path.Combine(sFolder, "b.lmd");
            LittleMasterDevice first = TestSupport.download(sFile, false);
            // The first connection is closed before the second logger is downloaded into the same
            // file.
            first.disconnectDevice();
            LittleMasterDevice second = TestSupport.download(sFile, true);

            Assert.True(new LittleMasterFile(sFile, "r").checkMD5());
            List<LMDevice> lstDevices = null;
            // No message box may appear while the two-logger file is read; closeModalBoxes returns
            // the text of each box it closed.
            Assert.Empty(TestSupport.closeModalBoxes(() => lstDevices = new LittleMasterFileData(sFile).getLMDevices()));
            Assert.Equal(new[] { first.getSerialNumber(), second.getSerialNumber() }, lstDevices.Select(d => d.SerialNumber));
            // The second batch keeps its own configuration, checked here through its interval.
            Assert.Equal(second.getBatchConfiguration().getInterval(), lstDevices[1].BatchConfiguration.getInterval());
            Assert.All(lstDevices, d => Assert.True(d.BatchData[0].Length > 100));
            // A new connection reports a serial number other than the first logger's, so the two
            // batches in the file belong to different loggers.
            Assert.NotEqual(first.getSerialNumber(), new LittleMasterDevice().getSerialNumber());
        }

        [Fact]
        public void SetUpBatch_SendsTheDialogsFieldsAndReadsThemBack()
        {
            LittleMasterMain main = new LittleMasterMain();
            main.littleMasterDevice = new LittleMasterDevice();
            DateTime dtStart = new DateTime(2026, 5, 4, 8, 30, 0);
            clsSetUpBatchOnLM setUpBatch = new clsSetUpBatchOnLM(main);
            setUpBatch.operatorNameField_ = "ANNA";
            setUpBatch.batchNameField_ = "FREEZER A";
            setUpBatch.startDateField_ = dtStart;
            setUpBatch.stopDateField_ = dtStart.AddDays(2);
            setUpBatch.alarmTemp1Field_ = "7.5";
            setUpBatch.alarmTemp2Field_ = "5";
            setUpBatch.alarmTemp3Field_ = "-1.25";
            setUpBatch.alarmDelay1Field_ = 90;
            setUpBatch.alarmDelay3Field_ = 5;
            BatchSetUp dialog = new BatchSetUp(setUpBatch);
            dialog.Show();
            ((ComboBox)dialog.Controls["tempUnit_"]).SelectedItem = 'F';

            // Clicking the accept button sends the batch; the boxes this raises are closed and
            // their texts collected.
            List<string> lstBoxes = TestSupport.closeModalBoxes(dialog.AcceptButton.PerformClick);
            dialog.Close();

            Assert.Contains(lstBoxes, b => b.Contains("Batch is Configured Successfully."));
            // A new device reads the configuration back, so these checks see what the logger now
            // holds, not the dialog's fields.
            BatchConfiguration config = new LittleMasterDevice().getBatchConfiguration();
            Assert.Equal("ANNA", config.getOperatorName());
            // The batch name comes back with a trailing space added.
            Assert.Equal("FREEZER A ", config.getBatchName());
            // Start and stop come back as DateTime ticks of the dialog's dates.
            Assert.Equal(dtStart.Ticks, config.getStartTime());
            Assert.Equal(dtStart.AddDays(2).Ticks, config.getStopTime());
            Assert.Equal(new[] { 7.5, 5, -1.25 }, new[] { config.getAlarmTemp1(), config.getAlarmTemp2(), config.getAlarmTemp3() });
            // The second delay was never set and reads back as 0.
            Assert.Equal(new[] { 90, 0, 5 }, new[] { config.getAlarmDelay1(), config.getAlarmDelay2(), config.getAlarmDelay3() });
            Assert.Equal('F', config.getUnit());

            // A name longer than the logger keeps is refused before anything is sent.
            setUpBatch.batchNameField_ = "FREEZER ROOM 2";
            // configureBatch is called directly, so the refusal does not depend on the dialog.
            Assert.Throws<ArgumentOutOfRangeException>(() => setUpBatch.configureBatch());
        }

        [Fact]
        public void StopBatch_EndsTheBatchAtTheDeviceClock()
        {
            LittleMasterDevice device = new LittleMasterDevice();
            device.stopBatch();
            device.readBatchConfiguration();

            // The stop time is read as DateTime ticks after the configuration is read again.
            DateTime dtStop = new DateTime(device.getBatchConfiguration().getStopTime());
            // The stop must lie at most five seconds before the logger clock as read afterwards.
            Assert.InRange((device.getDeviceRTC() - dtStop).TotalSeconds, 0, 5);
        }

        [Theory]
        [InlineData("V0.95", 1, 65536, "Device version is lower than software version.")]
        [InlineData("V1.05", 3, 65536, "Incompatible Device.")]
        [InlineData("V1.05", 1, 131072, "Incompatible Device.")]
        public void Connect_RefusesAnOlderOrIncompatibleLogger(string sVersion, int maxChannel, int memorySize, string sMessage)
        {
            // Loads the logger's identification, so that a changed copy can be set and the
            // original restored.
            objModbus.GetMEIInfo("60");
            modbus.DeviceIdentification identification = objModbus.structDeciceId_1;
            modbus.DeviceIdentification refused = identification;
            // Each case moves one field: an older version, or a newer version with three channels
            // or with twice the memory.
            refused.Version = sVersion;
            refused.MaxChannel = maxChannel;
            refused.MemorySize = memorySize;
            objModbus.setIdentification(refused);
            try
            {
                Exception exception = null;
                // The constructor's exception is recorded instead of thrown, while the boxes it
                // shows are closed and collected.
                List<string> lstBoxes = TestSupport.closeModalBoxes(() => exception = Record.Exception(() => new LittleMasterDevice()));

                Assert.Equal("errorDeviceInfo", exception.Message);
                Assert.Contains(lstBoxes, b => b.Contains(sMessage));
                // After a refusal the program is left offline.
                Assert.True(Constants.OFFLINE);
            }
            finally
            {
                // This runs even when an assertion fails, so later connections see the logger's
                // own identification.
                objModbus.setIdentification(identification);
            }
        }
    }
}
