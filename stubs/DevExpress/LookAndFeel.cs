// Stand-in for DevExpress LookAndFeel and Skins (not available here): only what Gartetix.GartetixX.Data calls.
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.LookAndFeel
{
    /// <summary>Application-wide skin setting.</summary>
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        public string SkinName { get; private set; } = "DevExpress Style";

        public UserLookAndFeel ActiveLookAndFeel => this;

        public void SetSkinStyle(string skinName)
        {
            if (!string.IsNullOrEmpty(skinName))
                SkinName = skinName;
        }
    }
}

namespace DevExpress.Skins
{
    using DevExpress.LookAndFeel;

    /// <summary>Names of the common skin colours.</summary>
    public static class CommonColors
    {
        public const string DisabledText = "DisabledText";
    }

    public class SkinColors
    {
        /// <summary>
        /// The colour table is fixed, so DisabledText is always the system GrayText whatever skin
        /// name is set, whereas DevExpress takes this colour from the active skin.
        /// </summary>
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>
        {
            [CommonColors.DisabledText] = SystemColors.GrayText,
        };

        public Color this[string name] => _colors.TryGetValue(name, out var c) ? c : Color.Empty;
    }

    public class Skin
    {
        public SkinColors Colors { get; } = new SkinColors();
    }

    public static class CommonSkins
    {
        private static readonly Skin _skin = new Skin();

        /// <summary>All look-and-feels share one skin here.</summary>
        public static Skin GetSkin(UserLookAndFeel lookAndFeel) => _skin;
    }
}
