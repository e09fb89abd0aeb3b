/*
 * Implicit values 0 to 5: BMP is 0 and UnknownImageFormat is 5.
 */
namespace Gartetix.GartetixX.Data;

public enum GartetixXImageFormat
{ 
    BMP,          
    JPEG,         
    GIF, 
    PNG,
    TIFF,
    UnknownImageFormat
}
