// Eigener Projektcode: ergänzt, weil der erste Commit die Basisklasse ImageBase nicht enthielt.
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Gemeinsame Basis der Bilder an Protokollpunkten (über ReportImageBase) und Aufgaben (TaskItemImage).
    /// Die abgeleiteten Klassen liefern Schlüssel und Fremdschlüssel.
    /// </summary>
    public abstract class ImageBase : ModelBase
    {
        protected ImageBase()
        {
        }

        [Column(TypeName = "nvarchar")]
        public string Code { get; set; }

        [Column(TypeName = "nvarchar")]
        public string ImageFullPath { get; set; }

        [Column(TypeName = "nvarchar")]
        public string ImageNameCustomized { get; set; }

        [Column(TypeName = "nvarchar")]
        public string ImageDescription { get; set; }

        public int ImageFileSize { get; set; }

        public double ImageWidthPrintInMM { get; set; }

        public double ImageHeightPrintInMM { get; set; }

        public int? BinaryImageID { get; set; }

        [ForeignKey("BinaryImageID")]
        public BinaryImage BinaryImage { get; set; }

        /// <summary>
        /// Bilddaten, die ohne Verfolgung durch den Kontext geladen wurden (nur zur Anzeige).
        /// </summary>
        [NotMapped]
        public BinaryImage BindingNotMappedBinaryImage { get; set; }

        /// <summary>
        /// Code und Name (eigener Name oder Dateiname) des Bildes.
        /// </summary>
        [NotMapped]
        public string ImageNameFormatted
        {
            get
            {
                string lName = ImageNameCustomized;
                if (string.IsNullOrWhiteSpace(lName) && !string.IsNullOrWhiteSpace(ImageFullPath))
                {
                    lName = Path.GetFileName(ImageFullPath);
                }
                return string.Format("{0} {1}", Code, lName).Trim();
            }
        }
    }
}
