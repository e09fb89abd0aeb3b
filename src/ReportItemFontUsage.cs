namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Definiert, welche Aspekte des Fonts angewendet werden.
    /// </summary>
    public enum ReportItemFontUsage
    {
        /// <summary>
        /// Font wird gar nicht verwendet.
        /// </summary>
        Nothing = 0,

        /// <summary>
        /// Eine Schriftfarbe wird verwendet.
        /// </summary>
        ForeColor = 1,

        /// <summary>
        /// Eine Hintergrundfarbe wird verwendet.
        /// </summary>
        BackColor = 2,

        /// <summary>
        /// Eine Schriftfarbe und eine Hintergrundfarbe werden verwendet.
        /// </summary>
        ForeAndBackColor = 3,
    }
}
