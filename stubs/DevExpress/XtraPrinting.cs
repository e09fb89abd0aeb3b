// Stand-in for DevExpress XtraPrinting (not available here): only what Gartetix.GartetixX.Data calls.
using System.Drawing;

namespace DevExpress.XtraPrinting
{
    public class BrickGraphics
    {
        /// <summary>Measures text wrapped at <paramref name="width"/>, both in <paramref name="pageUnit"/>.
        /// (Static here; the project calls it on the type.)</summary>
        public static SizeF MeasureString(string text, Font font, int width, StringFormat format, GraphicsUnit pageUnit)
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.PageUnit = pageUnit;
                return graphics.MeasureString(text ?? string.Empty, font, width, format);
            }
        }
    }
}
