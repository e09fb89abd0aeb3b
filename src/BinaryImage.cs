/*
 * Database entity for an image kept as original, optional modified and optional thumbnail bytes,
 * plus a JSON state string. Unmapped properties derive values from these: the current image bytes,
 * the byte size of the original, a state string whose pin background URLs are rewritten for the
 * running application family, and System.Drawing images decoded for reports. The report properties
 * swallow any decoding failure, including missing bytes, and return null.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text.RegularExpressions;

namespace Gartetix.GartetixX.Data
{
    public class BinaryImage : ModelBase
    {
        #region Properties
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int BinaryImageID { get; set; }
        [NotMappedAttribute]
        public override int ID
        { get { return BinaryImageID; } }

        [MaxLength]
        public byte[] OriginalImage { get; set; }
        [MaxLength]
        public byte[] ModifiedImage { get; set; }
        [MaxLength]
        public byte[] ThumbnailImage { get; set; }
        [NotMapped]
        public byte[] ModifiedOrOriginalImage
        {
            get
            {
                // A non-null modified image, even a zero-length one, takes precedence over the
                // original.
                if (ModifiedImage != null)
                {
                    return ModifiedImage;
                }

                return OriginalImage;
            }
        }
        [MaxLength]
        public string ImageState { get; set; }
        [NotMapped]
        public string GetImageState
        {
            get
            {
                string returnVal = string.Empty;

                // Rewrites the pin image reference inside each backgroundImage JSON value. In the
                // two families tested first, the API download prefix becomes a relative ./pin-
                // path. In every other family the reverse happens, e.g.
                // "backgroundImage":"./pin-7.png" becomes
                // "backgroundImage":"/api/PmImagesCache/DownloadPin?PinFileName=pin-7.png".
                if (!String.IsNullOrWhiteSpace(ImageState))
                {
                    
                    string backgroundPinToReplace = string.Empty;
                    string pinIdenitifierInJson = string.Empty;

                    if (RightsManager.CurrentApplicationFamily == GartetixApplicationFamily.GartetixXPhenix ||
                           RightsManager.CurrentApplicationFamily == GartetixApplicationFamily.GartetixXAdmin)
                    {
                        // The ? and . are escaped in the patterns so they match literally. The
                        // replacement strings contain no $ groups, so they are inserted as plain
                        // text.
                        backgroundPinToReplace = @"(backgroundImage"":""/api/PmImagesCache/DownloadPin\?PinFileName=pin-)";
                        pinIdenitifierInJson = @"backgroundImage"":""./pin-";
                    }
                    else
                    {
                        backgroundPinToReplace = @"(backgroundImage"":""\./pin-)";
                        pinIdenitifierInJson = @"backgroundImage"":""/api/PmImagesCache/DownloadPin?PinFileName=pin-";
                    }

                    Regex rgx = new Regex(backgroundPinToReplace, RegexOptions.Multiline);

                    returnVal = rgx.Replace(ImageState, pinIdenitifierInJson);
                }
                else if (RightsManager.CurrentApplicationFamily == GartetixApplicationFamily.GartetixXOnline)
                {
                        returnVal = null;
                }


                return returnVal;
            }
        }
        [NotMapped]
        public int FileSize
        {
            get {
                    
                // Counts only the original bytes, ignoring any modified version, and reads Length
                // directly, so OriginalImage must be set.
                return OriginalImage.Length;
            }
        }

        [NotMapped]
        public System.Drawing.Image ModifiedOrOriginalImage_ForReport
        {
            get
            {
                System.Drawing.Image pImage = null;
                try
                {
                    using (var ms = new MemoryStream(ModifiedOrOriginalImage))
                    {


                        ms.Position = 0;
                        System.Drawing.Image tempImage = System.Drawing.Image.FromStream(ms);
                        // Copying into a new Bitmap detaches the result from the stream, which
                        // Image.FromStream needs kept open for the image's lifetime. The copy gets
                        // a default resolution, so the source DPI is reapplied on the next line.
                        // The caller owns the returned bitmap.
                        pImage = new Bitmap(tempImage);
                        ((Bitmap)pImage).SetResolution(tempImage.HorizontalResolution, tempImage.VerticalResolution);
                        ms.Close();
                        ms.Dispose();
                        tempImage.Dispose();

                    }
                }
                catch (System.Exception)
                {
                    return null;
                }

                return pImage;
            }
        }

        #endregion
        [NotMapped]
        public System.Drawing.Image ModifiedOrOriginalThumbnail_ForReport
        {
            get
            {
                System.Drawing.Image pImage = null;
                try
                {
                    byte[] thumbNailImage = ThumbnailImage;
                    //if no thumbnail, use regular image of documentation
                    if (thumbNailImage == null)
                    {
                        thumbNailImage = ModifiedOrOriginalImage;
                    }

                    // Decoded the same way as the full report image, with the same null-on-failure
                    // rule.
                    using (var ms = new MemoryStream(thumbNailImage))
                    {


                        ms.Position = 0;
                        System.Drawing.Image tempImage = System.Drawing.Image.FromStream(ms);
                        pImage = new Bitmap(tempImage);
                        ((Bitmap)pImage).SetResolution(tempImage.HorizontalResolution, tempImage.VerticalResolution);
                        ms.Close();
                        tempImage.Dispose();
                        


                    }
                }
                catch (System.Exception)
                {
                    return null;
                }

                return pImage;
            }
        }

    }
}
