// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace GartetixLanguageConstants
{
    /// <summary>
    /// Namen der Sprachressourcen, die per nameof() an LocalDisplayName/LocalDescription übergeben werden (Chapter.cs).
    /// </summary>
    public static class Res
    {
        /// <summary>
        /// Each value equals its own name through nameof, so renaming a constant also changes the
        /// resource key passed on.
        /// </summary>
        public const string ChapterLongName = nameof(ChapterLongName);
        public const string ChapterShortName = nameof(ChapterShortName);
        public const string DescriptChapterLongName = nameof(DescriptChapterLongName);
        public const string DescriptChapterShortName = nameof(DescriptChapterShortName);
    }
}
