/*
 * Appends one line to a fixed-name file in the application's startup folder, opening or creating
 * the file on each call and seeking to its end. Each line starts with a millisecond timestamp. Any
 * exception is caught, and the stream is closed if it was opened, so Log does not throw to its
 * caller.
 */
using System.IO;
using System.Windows.Forms;
using System;

namespace LMView
{
    public class Logger
    {
        public static void Log(string strContent)
        {
            string strFile = Application.StartupPath + "\\LmViewIN074.bin";

            FileStream fs = null;
            try
            {
                fs = new FileStream(strFile, FileMode.OpenOrCreate, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);

                // Move to the end of the file
                sw.BaseStream.Seek(0, SeekOrigin.End);

                // Add some text to the file.
                sw.WriteLine(DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss:fff") + " " + strContent);

                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                if (fs != null)
                    fs.Close();
            }
        }
    }
}
