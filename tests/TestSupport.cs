using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using Xunit;

// The program's forms share one display and its static settings: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LMView.Tests
{
    /// <summary>
    /// What the tests share: modal boxes closed from the test, logger files made with the
    /// program's own writers (a download from the stand-in logger, or LittleMasterFile with the
    /// layout the download writes), and PDFs read back as text.
    /// </summary>
    internal static class TestSupport
    {
        /// <summary>
        /// Runs the action and closes every modal box it shows, returning their captions and texts.
        /// </summary>
        public static List<string> closeModalBoxes(Action action)
        {
            List<string> lstBoxes = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    lstBoxes.Add(form.Text + ": " + string.Join(" ", form.Controls.OfType<Label>().Select(l => l.Text)));
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return lstBoxes;
        }

        /// <summary>
        /// Runs the action; when a modal form that matches shows, hands it to onShown, which must
        /// close it.
        /// </summary>
        public static void onModalForm(Func<Form, bool> match, Action<Form> onShown, Action action)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && match(f));
                if (form == null)
                    return;
                timer.Stop();
                onShown(form);
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// Connects the stand-in logger and downloads its batch into the file, or after the batches
        /// already in it. Returns the device.
        /// </summary>
        public static LittleMasterDevice download(string sFileName, bool bAppend)
        {
            LittleMasterDevice device = new LittleMasterDevice();
            device.IsMultipleDeviceFile = bAppend;
            device.downloadDataFromLittleMaster(sFileName);
            return device;
        }

        /// <summary>
        /// Writes a one-device temperature logger file in the layout the download writes: readings
        /// in hundredths at the interval from the start, each tag (marker byte, time, value in
        /// hundredths) after the reading at its index, the alarm limits in C, no day recorded in the
        /// daily history.
        /// </summary>
        public static void writeLoggerFile(string sFileName, DateTime dtStart, int interval, short[] arrReadings, double[] arrAlarms, params Tuple<int, byte, DateTime, short>[] arrTags)
        {
            File.Delete(sFileName);
            LittleMasterFile f = new LittleMasterFile(sFileName, "rw");
            Encoding encoding = Encoding.GetEncoding("ISO-8859-1");
            f.seek(16);
            f.writeShort(1);
            f.writeShort(2524);
            f.writeShort(2);
            f.writeShort(2);
            f.seek(26);
            f.write(encoding.GetBytes("LMD1.0.1"));
            f.seek(31);
            f.writeChar('T');
            f.seek(34);
            f.write(encoding.GetBytes("TESTER    BATCH 1   "));
            f.seek(62);
            f.writeLong((dtStart.Ticks - 621356166000000000L) / 10000);
            f.writeLong((dtStart.AddSeconds(interval * (arrReadings.Length - 1)).Ticks - 621356166000000000L) / 10000);
            f.writeShort((short)interval);
            f.seek(114);
            foreach (double alarm in arrAlarms)
                f.writeDouble(alarm);
            f.seek(158);
            f.write(encoding.GetBytes("21010 LM000042V1.05 "));
            // Forty daily records as the download writes a day the logger did not record.
            f.seek(302);
            for (int day = 0; day < 40; day++)
            {
                f.writeShort(255);
                f.writeDouble(-0.01);
                f.writeDouble(-0.01);
                for (int i = 0; i < 13; i++)
                    f.writeShort(255);
            }
            f.seek(2524);
            MemoryStream ms = new MemoryStream();
            for (int i = 0; i < arrReadings.Length; i++)
            {
                ms.Write(BitConverter.GetBytes(arrReadings[i]), 0, 2);
                foreach (Tuple<int, byte, DateTime, short> tag in arrTags.Where(t => t.Item1 == i))
                {
                    int discarded;
                    ms.Write(new byte[] { tag.Item2, tag.Item2 }, 0, 2);
                    ms.Write(com.dalrodor.modbus.util.HexEncoding.GetBytes(tag.Item3.ToString("yyMMddHHmm"), out discarded), 0, 5);
                    ms.Write(BitConverter.GetBytes(tag.Item4), 0, 2);
                    ms.WriteByte(0);
                }
            }
            ms.Write(Enumerable.Repeat((byte)0xFF, 2 * Constants.FileEndMarkerCount).ToArray(), 0, 2 * Constants.FileEndMarkerCount);
            f.write(ms.ToArray());
            f.close();
        }

        /// <summary>
        /// A PDF read back as one string per page: "|"-separated text runs, a run in a bold font as
        /// *run*, and after "#" the runs of the forms the page draws (the N of "Page n of N" is one)
        /// and |IMAGE| for each picture.
        /// </summary>
        public static List<string> readPdf(string sPath)
        {
            List<string> pages = new List<string>();
            PdfReader reader = new PdfReader(sPath);
            for (int page = 1; page <= reader.NumberOfPages; page++)
            {
                PdfDictionary resources = reader.GetPageN(page).GetAsDict(PdfName.Resources);
                StringBuilder text = new StringBuilder(readRuns(reader.GetPageContent(page), resources)).Append("#");
                PdfDictionary forms = resources.GetAsDict(PdfName.Xobject);
                foreach (PdfName name in forms == null ? new PdfName[0] : forms.Keys.ToArray())
                {
                    PrStream form = (PrStream)PdfReader.GetPdfObject(forms.Get(name));
                    if (PdfName.Form.Equals(form.Get(PdfName.Subtype)))
                        text.Append(readRuns(PdfReader.GetStreamBytes(form), form.GetAsDict(PdfName.Resources) ?? resources));
                    else if (PdfName.Image.Equals(form.Get(PdfName.Subtype)))
                        text.Append("|IMAGE|");
                }
                pages.Add(text.ToString());
            }
            reader.Close();
            return pages;
        }

        private static string readRuns(byte[] content, PdfDictionary resources)
        {
            PdfDictionary fonts = resources?.GetAsDict(PdfName.Font);
            StringBuilder runs = new StringBuilder("|");
            bool bBold = false;
            foreach (Match token in Regex.Matches(Encoding.GetEncoding("ISO-8859-1").GetString(content), @"/(?<font>[^\s/]+)\s+[-\d.]+\s+Tf|\((?<text>(?:\\.|[^\\)])*)\)\s*Tj"))
            {
                if (token.Groups["font"].Success)
                    bBold = fonts != null && fonts.GetAsDict(new PdfName(token.Groups["font"].Value)).Get(PdfName.Basefont).ToString().Contains("Bold");
                else
                {
                    string run = Regex.Replace(token.Groups["text"].Value, @"\\(.)", "$1");
                    runs.Append(bBold ? "*" + run + "*" : run).Append("|");
                }
            }
            return runs.ToString();
        }
    }
}
