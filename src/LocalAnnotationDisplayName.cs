using Gartetix.GartetixX.Localization;
using System.ComponentModel;
using System.Resources;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// This attribute allows us to define a display name that should be localized.
    /// Usage: [LocalAnnotationDisplayName("DisplayName")]
    /// </summary>
    public sealed class LocalAnnotationDisplayName : DisplayNameAttribute
    {
        private string displayName;

        public override string DisplayName
        {
            get
            {
                // Looked up on every read, so the name follows the current UI culture;
                // ResourceManager returns null for an unknown key.
                return ProLocalization.resMan.GetString(displayName);
            }
        }

        public LocalAnnotationDisplayName(string resxString)
        {
            // Holds the resource key, not the displayed text.
            displayName = resxString;
        }
    }
}
