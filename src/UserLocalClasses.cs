/*
 * Namespace-level display-name and description attributes for this data layer. LocalDescription
 * translates its key through ProLocalization.resMan, while LocalDisplayName's DisplayName returns
 * an empty string whatever key it holds.
 */
using System.ComponentModel;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    internal class LocalDisplayName : DisplayNameAttribute
    {
        public override string DisplayName => string.Empty;
        public LocalDisplayName(string resxString)
        {
            DisplayNameValue = resxString;
        }
    }

    internal class LocalDescription : DescriptionAttribute
    {
        public override string Description => ProLocalization.resMan.GetString(DescriptionValue);
        public LocalDescription(string resxString)
        {
            DescriptionValue = resxString;
        }
    }
}
