
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// ShortOrLong für die Involved.
    /// </summary>
    public enum ShortOrLongForInvolved
    {
        /// <summary>
        /// The values are fixed at 0 and 1, so renumbering them changes the meaning of any stored
        /// integer.
        /// </summary>
        [LocalEnumDescription("ShortName")]
        ShortName = 0,
        [LocalEnumDescription("LongName")]
        LongName = 1
    }
}
