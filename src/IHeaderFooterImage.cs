/*
 * Contract for a header or footer image: its stored binary and nullable id, source file, print
 * size and left padding in millimetres, alignment and the loaded System.Drawing image. The path
 * parts, the original size and the used image and its pixel size are get-only, while the print
 * values are settable.
 */
namespace Gartetix.GartetixX.Data
{
    public interface IHeaderFooterImage
    {
        int? BinaryImageID { get; set; }
        BinaryImage BinaryImage { get; set; }
        HeaderOrFooter ImagePositionIsHeaderOrFooter { get; set; }
        string ImageFullPath { get; set; }
        string ImageDirectory { get; }
        string ImageNameWithExtension { get; }
        string ImageExtension { get; }
        int ImageFileSize { get; set; }
        double ImageWidthPrintInMM { get; set; }
        double ImageHeightPrintInMM { get; set; }
        double ImagePaddingLeftPrintInMM { get; set; }
        bool PrintToEdge { get; set; }
        double OriginalImageHeightInMM { get; }
        double OriginalImageWidthInMM { get; }
        Alignment HorizontalAlignment { get; set; }
        System.Drawing.Image UsedImage { get; }
        int UsedImageHeight { get; }
        int UsedImageWidth { get; }
    }
}
