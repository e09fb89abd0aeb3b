/*
 * Reads report item templates and their content rows from TemplateData, groups each report item
 * template with the header templates attached to it, and swaps in built-in default templates when
 * a document has no usable one. Fonts for template content rows and core data fields are built
 * from their stored family, size and style flags and cached by ID in ReportPaintingTools.
 * ReloadTemplates replaces TemplateData by running an external legacy tool that writes the
 * templates to a JSON temp file, which is then deserialized. The other methods read whatever
 * TemplateData currently holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.Json;

using Gartetix.GartetixX.Controls;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
    public static partial class TemplateManager
    {
        /// <summary>
        /// Builds a new dictionary on every call, keyed by the ID of each template whose
        /// Zuo1/Zuo2/Zuo3 are 2/2/3. Each value lists that template with its content rows first,
        /// then every template with Zuo3 of 2 whose LEvw_i11 points back at that ID, each with its
        /// own rows. When no such template exists, the dictionary is empty.
        /// </summary>
        public static Dictionary<int, IEnumerable<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>>> GetAllReportItemTemplates()
        {
            Dictionary<int, IEnumerable<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>>> returnList = new Dictionary<int, IEnumerable<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>>>();
            List < Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model> >> helperList = null;
            IEnumerable<BBLEvw_Verwaltung_Model> reportItemTemplates = TemplateData.Templates.Where(s => s.LEvw_Zuo1 == 2 &&
                                                                                                          s.LEvw_Zuo2 == 2 &&
                                                                                                          s.LEvw_Zuo3 == 3);
            if (reportItemTemplates.Any() == true)
            {
                // Distinct keeps each ID once, so returnList.Add below never meets a duplicate key
                // even if several rows share an ID.
                foreach (var lReportTemplateID in reportItemTemplates.Select(s => s.LEvw_ID.Value).Distinct())
                {
                    helperList = new List<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>>();

                    // The ID came from this same filter, so a matching row always exists and the
                    // first tuple's header is never null.
                    BBLEvw_Verwaltung_Model lHeaderTemplate = TemplateData.Templates.FirstOrDefault(s => s.LEvw_Zuo1 == 2 &&
                                                                                                         s.LEvw_Zuo2 == 2 &&
                                                                                                         s.LEvw_Zuo3 == 3 &&
                                                                                                         s.LEvw_ID == lReportTemplateID);

                    // Left as a lazy query, so it is run again each time the tuple's content is
                    // enumerated and reflects later changes to TemplateInhalt.
                    IEnumerable<BBLEih_Inhalt_Model> reportItemTemplateContent = TemplateData.TemplateInhalt.Where(s => s.LEih_vw_ID == lReportTemplateID &&
                                                                                                                         s.LEih_Zuo1 == 2 &&
                                                                                                                         s.LEih_Zuo2 == 2 &&
                                                                                                                         s.LEih_Zuo3 == 3);

                    //Ok, check if we have a old ceneter pos
                    reportItemTemplateContent.Where(s => s.LEih_d03 == -2147483640).ToList().ForEach(s => s.LEih_d03 = 0);

                    //Check if we have a old right pos
                    reportItemTemplateContent.Where(s => s.LEih_d04 == -2147483643).ToList().ForEach(s => s.LEih_d04 = 16777215);

                    // Added first, so index 0 of each list is always the report item template
                    // itself, which GetReportItemTemplate relies on. The rows corrected above are
                    // the objects held in TemplateData.TemplateInhalt, so the new values stay for
                    // every later reader.
                    helperList.Add(new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(lHeaderTemplate, reportItemTemplateContent));

                    //So, is there additional header info as well?
                    IEnumerable<BBLEvw_Verwaltung_Model> reportItemTemplateHeader = TemplateData.Templates.Where(s => s.LEvw_Zuo1 == 2 &&
                                                                                                                       s.LEvw_Zuo2 == 2 &&
                                                                                                                       s.LEvw_Zuo3 == 2 &&
                                                                                                                       s.LEvw_i11 == lReportTemplateID);

                    List<BBLEih_Inhalt_Model> lHeaderTemplateContent = null;
                    foreach (var lHeaderTemplateIter in reportItemTemplateHeader)
                    {
                        lHeaderTemplateContent = new List<BBLEih_Inhalt_Model>();
                        // Header content is filtered by the header's own ID plus Zuo1 and Zuo2,
                        // and is materialized with ToList, unlike the report item content above.
                        lHeaderTemplateContent = TemplateData.TemplateInhalt.Where(s => s.LEih_vw_ID == lHeaderTemplateIter.LEvw_ID.Value && s.LEih_Zuo1 == 2 && s.LEih_Zuo2 == 2).ToList();

                        //Ok, check if we have a old ceneter pos
                        lHeaderTemplateContent.Where(s => s.LEih_d03 == -2147483640).ToList().ForEach(s => s.LEih_d03 = 0);

                        //Check if we have a old right pos
                        lHeaderTemplateContent.Where(s => s.LEih_d04 == -2147483643).ToList().ForEach(s => s.LEih_d04 = 16777215);

                        // Headers follow the report item tuple in the order they appear in
                        // TemplateData.Templates.
                        helperList.Add(new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(lHeaderTemplateIter, lHeaderTemplateContent));
                    }
                    returnList.Add(lReportTemplateID, helperList);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Returns the template list for one document. ID 0 gives the fallback list. A stored list
        /// whose first template has LEvw_i02 of -1 also gives the fallback. Otherwise the stored
        /// list is returned, or null when the ID is not a key.
        /// </summary>
        public static IEnumerable<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>> GetReportItemTemplate(int aTemplateId)
        {
            bool mustUseFallbackTemplate = false;
            IEnumerable<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>> returnList = null;

            if (aTemplateId == 0) //Hey, is this a document that does no have header info? In that case, always use fallback templates
            {
                mustUseFallbackTemplate = true;
            }
            else
            {
                // With keys 5 and 7 and aTemplateId 9, FirstOrDefault yields a default
                // KeyValuePair whose Value is null, so null is returned rather than the fallback.
                returnList = GetAllReportItemTemplates().FirstOrDefault(s => s.Key == aTemplateId).Value;

                if (returnList != null) //Ok, did the user try to set the firts template item (header or footer) as our reporting item? If so, we must also use our fallback templates!
                {
                    // First() always has an element, because every stored list starts with the
                    // report item tuple.
                    if (returnList.First().Item1.LEvw_i02 == -1)
                    {
                        mustUseFallbackTemplate = true;
                    }
                }
            }

            if (mustUseFallbackTemplate == true)
            {
                // Same shape as a stored list: content template first, then the header templates,
                // here the default and its EN variant.
                returnList = new List<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>>()
                {
                    new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(DefaultContentTemplatePunkt, DefaultContentTemplateInhaltPunkt),
                    new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(DefaultHeaderTemplatePunkt, DefaultHeaderTemplateInhaltPunkt),
                    new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(DefaultHeaderTemplatePunktEN, DefaultHeaderTemplateInhaltPunktEN),
                };
            }

            return returnList;
        }

        /// <summary>
        /// Caches under the content row ID, or under the ID plus the fixed size when one is given,
        /// so a row drawn at several sizes gets one Font per size: ID 42 with size 9 is stored as
        /// "42_9", without a size as "42". A size of 0 means LEih_d01 is used. Cached fonts are
        /// shared between all callers.
        /// </summary>
        public static Font gTemplate_Font(BBLEih_Inhalt_Model aTemplate, float aFixedFontSize = 0)
        {
            Font lRESULT = null;
            string lFontKey = aFixedFontSize == 0 ? aTemplate.LEih_ID.ToString() : $"{aTemplate.LEih_ID}_{aFixedFontSize}";
            ReportPaintingTools.gTemplateFonts.TryGetValue(lFontKey, out lRESULT);
            if (lRESULT == null)
            {
                // Starts from regular style, so each XOR below turns a style on. A flag of -1 adds
                // bold, italic or underline, while null or any other value leaves it off. Each
                // step builds a new Font from the previous one.
                lRESULT = new Font(aTemplate.LEih_Schriftart, aFixedFontSize == 0 ? (float)aTemplate.LEih_d01 : aFixedFontSize, GraphicsUnit.Point);
                if (aTemplate.LEih_i01 != null)
                {
                    if (aTemplate.LEih_i01 == -1)
                    {
                        lRESULT = new Font(lRESULT, lRESULT.Style ^ FontStyle.Bold);
                    }
                }
                if (aTemplate.LEih_i02 != null)
                {
                    if (aTemplate.LEih_i02 == -1)
                    {
                        lRESULT = new Font(lRESULT, lRESULT.Style ^ FontStyle.Italic);
                    }
                }
                if (aTemplate.LEih_i03 != null)
                {
                    if (aTemplate.LEih_i03 == -1)
                    {
                        lRESULT = new Font(lRESULT, lRESULT.Style ^ FontStyle.Underline);
                    }
                }
                // Reached only on a cache miss, so this method never adds a key that is already
                // present.
                ReportPaintingTools.gTemplateFonts.Add(lFontKey, lRESULT);
            }

            return lRESULT;
        }

        /// <summary>
        /// Same scheme for core data fields, with a separate cache keyed only by DBiDf_ID, so each
        /// field gets one size. The size comes from DBiDf_s02, whose Value throws if it is null.
        /// Bold, italic and underline come from DBiDf_i05, DBiDf_i06 and DBiDf_i08.
        /// </summary>
        public static Font gTemplate_Font(BBDBiDf_Felder aTemplate)
        {
            Font lRESULT = null;
            ReportPaintingTools.gCoreDataTemplateFonts.TryGetValue(aTemplate.DBiDf_ID.ToString(), out lRESULT);
            if (lRESULT == null)
            {
                lRESULT = new Font(aTemplate.DBiDf_x30_03, (float)aTemplate.DBiDf_s02.Value, GraphicsUnit.Point);
                if (aTemplate.DBiDf_i05 != null)
                {
                    if (aTemplate.DBiDf_i05 == -1)
                    {
                        lRESULT = new Font(lRESULT, lRESULT.Style ^ FontStyle.Bold);
                    }
                }
                if (aTemplate.DBiDf_i06 != null)
                {
                    if (aTemplate.DBiDf_i06 == -1)
                    {
                        lRESULT = new Font(lRESULT, lRESULT.Style ^ FontStyle.Italic);
                    }
                }
                if (aTemplate.DBiDf_i08 != null)
                {
                    if (aTemplate.DBiDf_i08 == -1)
                    {
                        lRESULT = new Font(lRESULT, lRESULT.Style ^ FontStyle.Underline);
                    }
                }
                ReportPaintingTools.gCoreDataTemplateFonts.Add(aTemplate.DBiDf_ID.ToString(), lRESULT);
            }

            return lRESULT;
        }

        public static void ReloadTemplates()
        {
            try
            {
                string lLegacyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LPTool", "GartetixXLTTool.exe");
                string lLegacyTempFile = FileTools.CreateGartetixXTempFolder("LPTool", false, ".legacy", "GartetixXLTTool");
                // Double quotes become single quotes because the string is wrapped in double
                // quotes both in the batch set line and in the Unix argument list.
                string lConStringLegacy = Coop.Coop.Instance.OldTemplateDatabaseConnectionString.Replace("\"", "'");
                // The batch file sits beside the temp file with the same base name: a temp file
                // abc.legacy gives abc.bat in that folder.
                string lBatFilePath = Path.Combine(Path.GetDirectoryName(lLegacyTempFile), $"{Path.GetFileNameWithoutExtension(lLegacyTempFile)}.bat");
                // The script sets the tool path, connection string, database type and output path,
                // then runs the tool with the last three as arguments in that order. The tool
                // writes the JSON that is read from TMP_PATH below.
                string lCommandBatContent = $"@echo off\r\nset \"EXE_PATH={lLegacyPath}\"\r\nset \"CONN_STRING={lConStringLegacy}\"\r\nset \"ID={Coop.Coop.Instance.OldTemplateDatabaseType}\"\r\nset \"TMP_PATH={lLegacyTempFile}\"\r\n\r\n\"%EXE_PATH%\" \"%CONN_STRING%\" %ID% \"%TMP_PATH%\"";


                //File anlegen
                try
                {
                    File.WriteAllText(lBatFilePath, lCommandBatContent);
                }
                catch (Exception ex)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "TemplateManager.ReloadTemplates", "Error Writing bat-File.", null);
                    // Rethrown to the outer catch, which logs again, this time with the exception
                    // attached.
                    throw;
                }
                //Ausführen
                ProcessStartInfo lStartInfo = new ProcessStartInfo
                {
                    FileName = lBatFilePath,
                    UseShellExecute = false
                };
                // Ohne Windows (mono) gibt es kein cmd.exe, das die bat-Datei ausführt: das Werkzeug mit denselben Argumenten direkt starten
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // Passes the same three arguments in the same order as the batch file's last
                    // line.
                    lStartInfo.FileName = lLegacyPath;
                    lStartInfo.Arguments = $"\"{lConStringLegacy}\" {Coop.Coop.Instance.OldTemplateDatabaseType} \"{lLegacyTempFile}\"";
                }
                using (Process lProcess = new Process()
                {
                    StartInfo = lStartInfo
                })
                {
                    lProcess.Start();
                    // Blocks until the tool exits, so the file is complete before it is read. The
                    // exit code is not read, so only the JSON step below decides whether the
                    // reload took effect.
                    lProcess.WaitForExit();
                }

                //Datei deserialisieren
                try
                {
                    // Replaces TemplateData as a whole. If anything fails before this point, the
                    // previous data stays in place.
                    TemplateData = JsonSerializer.Deserialize<LegacyTemplateData>(File.ReadAllText(lLegacyTempFile));
                }
                catch (Exception ex)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "TemplateManager.ReloadTemplates", "Error reading and deserializing JSon.", null);
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here after logging, so the caller never sees an exception and
                // keeps working with the previous TemplateData.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "TemplateManager.ReloadTemplates", "Error Reloading Templates.", ex);
            }
        }
    }
}
