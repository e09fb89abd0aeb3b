// Eigener Projektcode: ergänzt, weil der erste Commit die Basisklasse HeaderFooterImageBase nicht enthielt.
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Gemeinsame Basis der Kopf-/Fusszeilenbilder (ReportCollectionHeaderFooterImage, ProjectHeaderFooterImage);
    /// setzt IHeaderFooterImage um. Die abgeleiteten Klassen liefern Schlüssel und Fremdschlüssel.
    /// </summary>
    public abstract class HeaderFooterImageBase : ModelBase, IHeaderFooterImage
    {
        /// <summary>Millimeter pro Zoll, zur Umrechnung von Pixeln und Auflösung.</summary>
        private const double cMillimetersPerInch = 25.4;

        protected HeaderFooterImageBase()
        {
        }

        public int? BinaryImageID { get; set; }

        [ForeignKey("BinaryImageID")]
        public BinaryImage BinaryImage { get; set; }

        public HeaderOrFooter ImagePositionIsHeaderOrFooter { get; set; }

        [Column(TypeName = "nvarchar")]
        public string ImageFullPath { get; set; }

        public int ImageFileSize { get; set; }

        public double ImageWidthPrintInMM { get; set; }

        public double ImageHeightPrintInMM { get; set; }

        public double ImagePaddingLeftPrintInMM { get; set; }

        public bool PrintToEdge { get; set; }

        public Alignment HorizontalAlignment { get; set; }

        [NotMapped]
        public string ImageDirectory => string.IsNullOrWhiteSpace(ImageFullPath) ? string.Empty : Path.GetDirectoryName(ImageFullPath);

        [NotMapped]
        public string ImageNameWithExtension => string.IsNullOrWhiteSpace(ImageFullPath) ? string.Empty : Path.GetFileName(ImageFullPath);

        [NotMapped]
        public string ImageExtension => string.IsNullOrWhiteSpace(ImageFullPath) ? string.Empty : Path.GetExtension(ImageFullPath);

        /// <summary>
        /// Das zu druckende Bild (bearbeitet oder Original), <c>null</c> ohne Bilddaten.
        /// </summary>
        [NotMapped]
        public System.Drawing.Image UsedImage => BinaryImage != null && BinaryImage.ModifiedOrOriginalImage != null ? BinaryImage.ModifiedOrOriginalImage_ForReport : null;

        [NotMapped]
        public int UsedImageHeight
        {
            get
            {
                using (System.Drawing.Image lImage = UsedImage)
                {
                    return lImage != null ? lImage.Height : 0;
                }
            }
        }

        [NotMapped]
        public int UsedImageWidth
        {
            get
            {
                using (System.Drawing.Image lImage = UsedImage)
                {
                    return lImage != null ? lImage.Width : 0;
                }
            }
        }

        /// <summary>
        /// Höhe des Bildes in mm bei seiner eigenen Auflösung.
        /// </summary>
        [NotMapped]
        public double OriginalImageHeightInMM
        {
            get
            {
                using (System.Drawing.Image lImage = UsedImage)
                {
                    if (lImage == null || lImage.VerticalResolution <= 0)
                    {
                        return 0;
                    }
                    return lImage.Height / lImage.VerticalResolution * cMillimetersPerInch;
                }
            }
        }

        /// <summary>
        /// Breite des Bildes in mm bei seiner eigenen Auflösung.
        /// </summary>
        [NotMapped]
        public double OriginalImageWidthInMM
        {
            get
            {
                using (System.Drawing.Image lImage = UsedImage)
                {
                    if (lImage == null || lImage.HorizontalResolution <= 0)
                    {
                        return 0;
                    }
                    return lImage.Width / lImage.HorizontalResolution * cMillimetersPerInch;
                }
            }
        }
    }
}
