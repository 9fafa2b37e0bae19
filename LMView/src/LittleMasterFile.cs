/*
 * Writes big-endian values through a BinaryWriter and keeps an MD5 digest of the file body in the
 * first 16 bytes. The writer and the BinaryReader share one FileStream, so every seek or read
 * moves the position for both. Each typed write and write(byte[]) calls writeMD5, which hashes
 * from offset 18 to the end, stores the digest at offset 0 and restores the write position;
 * write(int) does not rehash. checkMD5 rebuilds the same hash, compares it with the stored digest
 * and closes the stream either way.
 */
using System;

using System.Text;
using System.Windows.Forms;
using System.IO;

namespace LMView
{
    public class LittleMasterFile
    {
        /// <summary>
        /// Null in "r" mode; every write method, seek and writeMD5 go through it.
        /// </summary>
        private BinaryWriter aqwireFile = null;
        private BinaryReader br = null;
        private FileStream fs = null;
        private string fileName = "";

        private Stream s = new MemoryStream();
        /// <summary>
        /// Any mode other than "r" opens read-write and creates the file when absent; in "r" mode
        /// the writer stays null, so write and seek will fail.
        /// </summary>
        public LittleMasterFile(string fileName, string mode)
        {
            // Checked before File.Open, because OpenOrCreate would make the file exist and hide
            // that it is new.
            bool existingFile = System.IO.File.Exists(fileName);

            if (mode == "r")
            {
                fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                br = new BinaryReader(fs);
            }
            else
            {
                fs = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                aqwireFile = new BinaryWriter(fs);
                br = new BinaryReader(fs);
            }

            if (!existingFile)
            {
                // New files get a 16-byte header, then the same digest at offset 0 and again at
                // 16, leaving 32 bytes. This digest is of the literal text "MD5", and it stays
                // until a write method calls writeMD5.
                fs.SetLength(16);

                // place md5
                byte[] b = new byte[16];

                //Compute MD5
                System.Security.Cryptography.MD5CryptoServiceProvider md5 = null;
                
                try
                {
                    md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                }
                catch(Exception e )
                {
                    MessageBox.Show(e.StackTrace);
                }

                b = md5.ComputeHash(System.Text.Encoding.Default.GetBytes("MD5"));
                aqwireFile.Seek(0,SeekOrigin.Begin);
                aqwireFile.Write(b);
                // fs.Length is 16 at this point, so the second copy lands directly after the
                // first.
                aqwireFile.Seek((int)fs.Length,SeekOrigin.Begin);
                aqwireFile.Write(b);
            }

             
        }

        /// <summary>
        /// Closes the writer, or the file itself when it was opened in "r" mode without one.
        /// </summary>
        public void close()
        {
            if (aqwireFile != null)
                aqwireFile.Close();
            fs.Close();
        }

        public void seek(long pos)
        {
            // Goes through the writer, which flushes its buffer before moving the shared stream
            // position.
            aqwireFile.Seek((int)pos, SeekOrigin.Begin);
        }

        public void setLength(long newLength)
        {
            fs.SetLength(newLength);
        }

        public long getLength()
        {
            return fs.Length;
        }

        public void write(int b)
        {
            // BitConverter gives machine byte order; reversing gives big-endian on a little-endian
            // machine, so 1 is written as 00 00 00 01.
            byte[] i = BitConverter.GetBytes(b);
            Array.Reverse(i);
            aqwireFile.Write(i);
        }

        public void write(byte[] b)
        {
            aqwireFile.Write(b);
            
            writeMD5();
        }

        public short readShort()
        {
            // Reads most-significant byte first on a little-endian machine: bytes 01 02 give 258.
            byte[] sh = br.ReadBytes(2);
            Array.Reverse(sh);
            return BitConverter.ToInt16(sh, 0);
        }

        public short readShortLittleEndian()
        {
            byte[] sh = br.ReadBytes(2);
            // No reversal, so on a little-endian machine bytes 01 02 give 513.
            return BitConverter.ToInt16(sh, 0);
        }

        public void writeShort(short v)
        {
            byte[] sh = BitConverter.GetBytes(v);
            Array.Reverse(sh);
            aqwireFile.Write(sh);
            writeMD5();
        }

        public void writeChar(char v)
        {
            // A char is two bytes, written high byte first after the reversal.
            byte[] sh = BitConverter.GetBytes(v);
            Array.Reverse(sh);
            aqwireFile.Write(sh);
            writeMD5();
        }

        public void writeLong(long v)
        {
            byte[] lng = BitConverter.GetBytes(v);
            Array.Reverse(lng);
            aqwireFile.Write(lng);
            writeMD5();
        }

        public void writeDouble(double v)
        {
            byte[] d = BitConverter.GetBytes(v);
            Array.Reverse(d);
            aqwireFile.Write(d);
            writeMD5();
        }

        public bool checkMD5()
        {
            long len = fs.Length;

            if (len < 16)
                return false;

            // The hash covers offset 18 to the end, so bytes 16-17, which LittleMasterFileData
            // reads as the device count, are not covered. The buffer is len-16 long but receives
            // only len-18 file bytes: a 100-byte file hashes 82 file bytes followed by two zero
            // bytes. writeMD5 builds the same buffer, so the two results agree.
            byte[] d = new byte[len - 16];
            byte[] b = new byte[16];
            byte[] computedB = new byte[16];

            //Compute MD5
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = null;

            try
            {
                md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.StackTrace);
            }

            fs.Seek(0, SeekOrigin.Begin);
            br.Read(b, 0, b.Length);
            fs.Seek(18, SeekOrigin.Begin);
            br.Read(d, 0, d.Length-1);
            

            computedB = md5.ComputeHash(d);

            for(int i = 0; i < computedB.Length && i<b.Length; i ++)
            {
                if(computedB[i]!=b[i])
                {
                    // The stream is closed on both outcomes, so the object cannot be used
                    // afterwards.
                    fs.Close();
                    return false;
                }
            }

            fs.Close();
            
            return true;
        }

        public void writeMD5()
        {
            long len = fs.Length;
            // Saved because hashing and writing the digest move the shared position.
            long pos = fs.Position;

            byte[] d = new byte[len - 16];
            byte[] b = new byte[16];

            //Compute MD5
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = null;

            try
            {
                md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.StackTrace);
            }

            // Same buffer and read as checkMD5, so a later check compares like with like.
            fs.Seek(18, SeekOrigin.Begin);
            br.Read(d, 0, d.Length-1);
            b = md5.ComputeHash(d);
            // The digest overwrites bytes 0-15, and the second seek returns the writer to where
            // the caller left it.
            this.seek(0);
            aqwireFile.Write(b);
            this.seek(pos);
        }
    }
}
