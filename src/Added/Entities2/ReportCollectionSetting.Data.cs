// Eigener Projektcode: ergänzt, weil der erste Commit diese Spalten von ReportCollectionSetting nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Ältere Spalten der Tabelle ReportCollectionSettings, die nur noch die Fixes per SQL lesen und umsetzen:
    /// XControllerFixes.FixDefaultPrintOptionsForInvolved (NamingOfInvolvedInItems -> InvolvedPrint*) und
    /// XControllerFixes.UpdateReportCollectionSettingNewItemContent (NewItemContent* -> Font_NewItemContent_*).
    /// </summary>
    public partial class ReportCollectionSetting
    {
        /// <summary>Bezeichnung der Beteiligten im Eintrag (0 Gewerk, sonst wie <see cref="PrintSelection"/>)</summary>
        public int NamingOfInvolvedInItems { get; set; }

        /// <summary>Neuer Inhalt fett</summary>
        public bool NewItemContentBold { get; set; }

        /// <summary>Neuer Inhalt gelb hinterlegt</summary>
        public bool NewItemContentHighlightInYellow { get; set; }
    }
}
