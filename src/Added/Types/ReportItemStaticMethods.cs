// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Erzeugung der Codes von Berichtspunkten sowie ihrer Bilder und Dokumente.
    /// </summary>
    public static class ReportItemStaticMethods
    {
        /// <summary>
        /// Erzeugt den nächsten Code für einen neuen Hauptpunkt (kein Unterpunkt) im Protokoll: höchster numerischer Code
        /// der im Protokoll angelegten Hauptpunkte + 1, mit führenden Nullen auf die gewünschte Stellenzahl aufgefüllt.
        /// </summary>
        /// <param name="aEnvironment">Aktuelle Arbeitsumgebung</param>
        /// <param name="aReportId">Protokoll, in dem der Berichtspunkt angelegt wird</param>
        /// <param name="aReportCollectionSettingId">Einstellungen der Berichtsreihe (nur für das Log)</param>
        /// <param name="aContext">Datenbankkontext</param>
        /// <param name="aNumberOfDigits">gewünschte Stellenzahl des Codes (0 = Stellenzahl der vorhandenen Codes)</param>
        /// <param name="aUsedNumberOfDigits">tatsächlich verwendete Stellenzahl (größer, wenn der Code nicht mehr in aNumberOfDigits passt)</param>
        /// <returns>Der neue Code, im Fehlerfall ein leerer String</returns>
        public static string GenerateItemCode(CurrentUserEnvironment aEnvironment, int aReportId, int aReportCollectionSettingId, Entities aContext, int aNumberOfDigits, out int aUsedNumberOfDigits)
        {
            aUsedNumberOfDigits = aNumberOfDigits;
            try
            {
                List<string> lExistingCodes = aContext.ReportItems.AsNoTracking()
                    .Where(s => s.ReportID == aReportId && s.IsRoot && s.ParentReportItemID == null)
                    .Select(s => s.ReportItemCode)
                    .ToList();

                int lMaxNumber = 0;
                int lDigits = aNumberOfDigits;
                foreach (string lCode in lExistingCodes.Where(s => !string.IsNullOrWhiteSpace(s) && !s.Contains('.')))
                {
                    if (int.TryParse(lCode.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out int lNumber))
                    {
                        lMaxNumber = Math.Max(lMaxNumber, lNumber);
                        if (aNumberOfDigits <= 0)
                        {
                            lDigits = Math.Max(lDigits, lCode.Trim().Length);
                        }
                    }
                }

                string lResult = (lMaxNumber + 1).ToString(CultureInfo.InvariantCulture);
                if (lDigits > 0)
                {
                    lResult = lResult.PadLeft(lDigits, '0');
                }
                aUsedNumberOfDigits = Math.Max(lDigits, lResult.Length);
                return lResult;
            }
            catch (Exception ex)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "ReportItemStaticMethods.GenerateItemCode", string.Format("Error while generating item-code for ReportID: {0} (ReportCollectionSettingID: {1}).", aReportId, aReportCollectionSettingId), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Nummeriert die (nicht gelöschten) Bilder eines Berichtspunkts in ihrer Sortierreihenfolge durch:
        /// Code = Protokoll- und Berichtspunktcode + "/" + laufende Nummer.
        /// </summary>
        public static void GenerateImageCodes(ReportItem aReportItem, IEnumerable<ReportItemImage> aImages)
        {
            if (aReportItem == null || aImages == null)
            {
                return;
            }
            try
            {
                int lCounter = 1;
                foreach (ReportItemImage lImage in aImages.Where(s => !s.IsDeleted).OrderBy(s => s.SortingNumber).ThenBy(s => s.ReportItemImageID).ToList())
                {
                    lImage.Code = string.Format("{0}/{1}", aReportItem.ReportAndReportItemCode, lCounter);
                    lCounter++;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "ReportItemStaticMethods.GenerateImageCodes", ex.Message, ex);
            }
        }

        /// <summary>
        /// Code eines Dokuments: Protokoll- und Berichtspunktcode + "/" + laufende Nummer des Dokuments
        /// (wie XControllerFixes.UpdateDocumentCodes).
        /// </summary>
        public static string GenerateDocumentCode(ReportItem aReportItem, ReportItemDocument aDocument)
        {
            return string.Format("{0}/{1}", aReportItem.ReportAndReportItemCode, aDocument.SerialNumber);
        }
    }
}
