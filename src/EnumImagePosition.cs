/*
 * Horizontal image alignments starting at 1, so 0 is no named alignment.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ImageAlignment
    {
        [LocalEnumDescription("AlignMiddle")]
        Middle = 1,
        [LocalEnumDescription("AlignRight")]
        Right = 2,
        [LocalEnumDescription("AlignLeft")]
        Left = 3,
    }
}
