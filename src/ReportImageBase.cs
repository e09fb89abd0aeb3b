/*
 * Abstract base for images placed in a report. Each subclass supplies its report link.
 * ImageLayoutSetting is a typed view over the persisted integer ImageStandardWidth: the getter
 * maps 0–5 to layout values, and the setter maps them back. The image type defaults to Unused.
 * LayerObjectValue exposes the thumbnail bytes of BinaryImage.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
  public abstract class ReportImageBase : ImageBase
  {
    #region constructor

    protected ReportImageBase()
    {
    }

    #endregion constructor

    #region Properties

    public abstract int ReportID { get; set; }
    public abstract Report Report { get; set; }

    /// <summary>
    /// if true the image will displayed in the text flow
    /// </summary>
    public bool ImagePositionIsHeaderOrBeforeText { get; set; }

    /// <summary>
    /// if true the text flows starts at (or a bit after) the left margin of the image.
    /// </summary>
    public bool ImageLeftPositionStartsWithText { get; set; }

    public int ImageStandardWidth { get; set; }
    /// <summary>
    /// Not mapped, so only ImageStandardWidth is stored. Example: a stored 4 reads as
    /// MultiImagePerRow_4. A stored 9 reads as TextSize but stays 9 until the setter writes it back
    /// as 0.
    /// </summary>
    [NotMapped]
    public ImageLayoutSetting ImageLayoutSetting
    {
      get
      {
        var layoutSetting = ImageLayoutSetting.TextSize;
        switch (ImageStandardWidth)
        {
          case 0:
            layoutSetting = ImageLayoutSetting.TextSize;
            break;
          case 1:
            layoutSetting = ImageLayoutSetting.FromTextToBorder;
            break;
          case 2:
            layoutSetting = ImageLayoutSetting.FullPage;
            break;
          case 3:
            layoutSetting = ImageLayoutSetting.MultiImagePerRow_2;
            break;
          case 4:
            layoutSetting = ImageLayoutSetting.MultiImagePerRow_4;
            break;
          case 5:
            layoutSetting = ImageLayoutSetting.Thumbnails;
            break;
          default:
            layoutSetting = ImageLayoutSetting.TextSize;
            break;
        }
        return layoutSetting;
      }
      set
      {
        // Any enum value not listed, including undefined casts, is stored as 0 (TextSize).
        switch (value)
        {
          case ImageLayoutSetting.TextSize:
            ImageStandardWidth = 0;
            break;
          case ImageLayoutSetting.FromTextToBorder:
            ImageStandardWidth = 1;
            break;
          case ImageLayoutSetting.FullPage:
            ImageStandardWidth = 2;
            break;
          case ImageLayoutSetting.MultiImagePerRow_2:
            ImageStandardWidth = 3;
            break;
          case ImageLayoutSetting.MultiImagePerRow_4:
            ImageStandardWidth = 4;
            break;
          case ImageLayoutSetting.Thumbnails:
            ImageStandardWidth = 5;
            break;
          default:
            ImageStandardWidth = 0;
            break;
        }
      }
    }

    public Alignment HorizontalAlignment { get; set; }

    /// <summary>
    /// Subclasses override this to report their kind; the base reports Unused.
    /// </summary>
    [NotMapped]
    public virtual ReportImageType ImageType
    {
      get { return ReportImageType.Unused; }
    }
    /// <summary>
    /// Returns BinaryImage.ThumbnailImage, not a full-size image.
    /// </summary>
    [NotMapped]
    public byte[] LayerObjectValue
    {
      get { return BinaryImage.ThumbnailImage; }
    }
    #endregion Properties
  }
}
