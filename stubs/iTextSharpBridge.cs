// Stand-in: bridges the iTextSharp 4.1.6 API that the project is written for to its served port,
// iTextSharp.LGPLv2.Core, which calls the colour class BaseColor and renames or drops a few members.
using iTextSharp.text.pdf;

namespace iTextSharp.text
{
    /// <summary>
    /// The 4.1.6 colour class, with the upper-case colours the project uses.
    /// </summary>
    public class Color : BaseColor
    {
        public static readonly Color GRAY = new Color(Gray.ToArgb());
        public static readonly Color LIGHT_GRAY = new Color(LightGray.ToArgb());
        public static readonly Color BLACK = new Color(Black.ToArgb());
        public static readonly Color WHITE = new Color(White.ToArgb());

        public Color(int argb) : base(argb)
        {
        }
    }

    public static class PhraseBridge
    {
        /// <summary>
        /// Adds the text as a chunk in the phrase's own font, as 4.1.6 did.
        /// </summary>
        public static bool Add(this Phrase phrase, string text)
        {
            return phrase.Add(new Chunk(text, phrase.Font));
        }
    }
}

namespace iTextSharp.text.pdf
{
    public static class PdfContentByteBridge
    {
        public static void SetRGBColorFill(this PdfContentByte contentByte, int red, int green, int blue)
        {
            contentByte.SetRgbColorFill(red, green, blue);
        }
    }
}
