namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Every member has an explicit value that its summary repeats, so renumbering must update
    /// both. Failed_ codes occupy 1 to 6, Error_ codes 7 to 16, and UnspecifiedError is 17, the
    /// highest value.
    /// </summary>
    public enum Status_ImageHandling
    {
        /// <summary>
        /// 0
        /// </summary>
        NoErrors = 0,
        /// <summary>
        /// 1
        /// </summary>
        Failed_ImageNotFound = 1,
        /// <summary>
        /// 2
        /// </summary>
        Failed_FileNotFound = 2,
        /// <summary>
        /// 3
        /// </summary>
        Failed_PathNotFound = 3,
        /// <summary>
        /// 4
        /// </summary>
        Failed_UnsupportedFileFormat = 4,
        /// <summary>
        /// 5
        /// </summary>
        Failed_FileSizeTooLarge = 5,
        /// <summary>
        /// 6
        /// </summary>
        Failed_QualityReductionBelow10 = 6,
        /// <summary>
        /// 7
        /// </summary>
        Error_FileCouldNotRead = 7,
        /// <summary>
        /// 8
        /// </summary>
        Error_FileCouldNotLoad = 8,
        /// <summary>
        /// 9
        /// </summary>
        Error_FileExif = 9,
        /// <summary>
        /// 10
        /// </summary>
        Error_ConversionToJpeg = 10,
        /// <summary>
        /// 11
        /// </summary>
        Error_ResizingDimensions = 11,
        /// <summary>
        /// 12
        /// </summary>
        Error_QualityReduction = 12,
        /// <summary>
        /// 13
        /// </summary>
        Error_ConvertingToBinary = 13,
        /// <summary>
        /// 14
        /// </summary>
        Error_CreatingThumbnail = 14,
        /// <summary>
        /// 15
        /// </summary>
        Error_ConvertingThumbnailToBinary = 15,
        /// <summary>
        /// 16
        /// </summary>
        Error_SavingImageToFile = 16,
        /// <summary>
        /// 17
        /// </summary>
        UnspecifiedError = 17
    }
}
