/*
 * Image layout choices for reports, numbered explicitly from 0 to 5.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ImageLayoutSetting
    {
        [LocalEnumDescription("ImageLayoutSetting_TextSize")]
        TextSize = 0,
        [LocalEnumDescription("ImageLayoutSetting_FromTextToBorder")]
        FromTextToBorder = 1,
        [LocalEnumDescription("ImageLayoutSetting_FullPage")]
        FullPage = 2,
        /// <summary>
        /// MultiImagePerRow_2 and MultiImagePerRow_4 have the values 3 and 4, so the number in a
        /// name is not its value.
        /// </summary>
        [LocalEnumDescription("ImageLayoutSetting_MultiImagePerRow_2")]
        MultiImagePerRow_2 = 3,
        [LocalEnumDescription("ImageLayoutSetting_MultiImagePerRow_4")]
        MultiImagePerRow_4 = 4,
        [LocalEnumDescription("ImageLayoutSetting_Thumbnails")]
        Thumbnails = 5
    }

    
}
