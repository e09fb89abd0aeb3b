using Gartetix.GartetixX.Localization;
using System.ComponentModel;
using System.Resources;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// This attribute allows us to define a description that should be localized.
    /// Usage: [LocalAnnotationDescription("ResourceName")]
    /// </summary>
    public sealed class LocalAnnotationDescription : DescriptionAttribute
    {
        private string description;

        public override string Description
        {
            get
            {
                // Looked up on every read, so the text follows the current UI culture;
                // ResourceManager returns null for an unknown key.
                return ProLocalization.resMan.GetString(description);
            }
        }

        public LocalAnnotationDescription(string resxString)
        {
            // Holds the resource key, not the displayed text.
            description = resxString;
        }
    }
}
