// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Serialisierbare Schriftbeschreibung (z. B. Schrift eines Protokollstatus), wird in die Font-Spalten von StatusBase übernommen.
    /// </summary>
    public class PmFont
    {
        public string FontName { get; set; }
        public float Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public int ForeColorArgb { get; set; }
        public int BackColorArgb { get; set; }
    }
}
