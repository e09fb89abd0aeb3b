/*
 * Tests text block templates, the TemplateX report templates and the import of legacy templates.
 * The database tests build project and report data through Graph and work in Store contexts, often
 * using a second context to change rows behind the first. The legacy tests write a JSON file,
 * point the global Coop instance at it and reload TemplateManager, whose static TemplateData the
 * getters then read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gartetix.GartetixX.Log;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Textbausteine, Berichtsvorlagen (TemplateX) und der Import der Alt-Vorlagen (Gartetix 7) über das LPTool
    public class TemplateTests
    {
        /// <summary>
        /// Saves at once so the template gets its database ID, which callers need for default text
        /// block rows.
        /// </summary>
        private static TextBlockTemplate NewTextBlockTemplate(Entities aContext, int aProjectId, string aName)
        {
            var lTemplate = new TextBlockTemplate { ProjectID = aProjectId, TextBlockTemplateName = aName, ContentText = aName + " Text", CreationDate = DateTime.Now, LastModifiedDate = DateTime.Now };
            aContext.TextBlockTemplates.Add(lTemplate);
            aContext.SaveChanges();
            return lTemplate;
        }

        [Fact]
        public void TextBlockTemplates_AreRefreshedPerProject_AndTheCollectionDefaultsBecomeReportTextBlocks()
        {
            var lGraph = Graph.NewReportItem();
            int lOtherProjectId = Graph.NewProject().ProjectID;
            using (var lContext = Store.Context())
            {
                var lTemplate = NewTextBlockTemplate(lContext, lGraph.ProjectID, "Vorbemerkung");
                // A template in another project must not show up in the refresh below.
                NewTextBlockTemplate(lContext, lOtherProjectId, "Fremd");
                // The default keeps its position and sorting number 2, which the converted default
                // must carry back later.
                lContext.ReportCollectionDefaultTextblocks.Add(new ReportCollectionDefaultTextblock { ReportCollectionID = lGraph.ReportCollectionID, TextBlockTemplateID = lTemplate.TextBlockTemplateID,
                                                                                                      ReportTextBlockPosition = TextblockPosition.BeforeFirstItem, SortingNumber = 2, CreationDate = DateTime.Now });
                lContext.SaveChanges();

                // eine zweite Sitzung ändert den Text; der verfolgte Baustein wird neu geladen
                using (var lOther = Store.Context())
                {
                    // The second context loads its own copy of the row, so the first context's
                    // tracked template keeps the old text until it is refreshed.
                    lOther.TextBlockTemplates.Find(lTemplate.TextBlockTemplateID).ContentText = "geändert";
                    lOther.SaveChanges();
                }
                // The refresh returns only this project's templates and reloads the tracked
                // entity, so the first context sees the text saved by the second.
                var lTemplates = XControllerRefreshEntity.RefreshTextBlockTemplates(lGraph.Environment, lContext, lGraph.ProjectID);
                Assert.Equal(new[] { "Vorbemerkung" }, lTemplates.Select(t => t.TextBlockTemplateName));
                Assert.Equal("geändert", lTemplates[0].ContentText);
            }

            using (var lContext = Store.Context())
            {
                var lReport = lContext.Reports.Find(lGraph.ReportID);
                // In a fresh context the report's default text blocks are derived from its
                // collection's default rows; one default gives one block.
                var lBlocks = lReport.GetDefaultReportTextBlocks(lContext, lGraph.Environment);
                var lBlock = Assert.Single(lBlocks);
                Assert.Equal("Vorbemerkung", lBlock.TextBlockTemplate.TextBlockTemplateName);
                Assert.Equal(TextblockPosition.BeforeFirstItem, lBlock.ReportTextBlockPosition);

                // der Baustein eines Berichts wird wieder zur Vorgabe der Sammlung (für den angemeldeten Benutzer)
                var lLoggedIn = RightsManager.UserEnvironment;
                RightsManager.UserEnvironment = lGraph.Environment;
                ReportCollectionDefaultTextblock lDefault;
                try { lDefault = lBlock.CreateDefaultTextBlock(); }
                finally { RightsManager.UserEnvironment = lLoggedIn; }
                Assert.Equal(lBlock.TextBlockTemplateID, lDefault.TextBlockTemplateID);
                Assert.Equal(2, lDefault.SortingNumber);
                Assert.Equal(lGraph.User.UserID, lDefault.CreatedByID);
            }
        }

        /// <summary>
        /// A template without an ID is inserted and gets a positive ID. Saving it again with that
        /// ID from another context updates the row and keeps the ID.
        /// </summary>
        [Fact]
        public void SaveTemplateX_SavesANewHeaderFooterTemplate_AndUpdatesIt()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                Assert.True(XControllerSave.SaveTemplateX(lGraph.Environment, new TemplateHeaderFooter { TemplateShort = "KF", TemplateLong = "Kopf und Fuß", TemplateXML = "<a/>" }, lContext, out TemplateXBase lSaved, out Status_TemplateSaving lStatus));
                Assert.Equal(Status_TemplateSaving.Successfull, lStatus);
                Assert.True(lSaved.TemplateID > 0);

                var lChanged = new TemplateHeaderFooter { TemplateHeaderFooterID = lSaved.TemplateID, TemplateShort = "KF", TemplateLong = "Kopf und Fuß", TemplateXML = "<b/>" };
                using (var lOther = Store.Context())
                {
                    Assert.True(XControllerSave.SaveTemplateX(lGraph.Environment, lChanged, lOther, out TemplateXBase lUpdated, out _));
                    Assert.Equal(lSaved.TemplateID, lUpdated.TemplateID);
                }
                // The first context still tracks the old XML, so RefreshTemplateFromContext must
                // reload from the database to see <b/>.
                Assert.True(XControllerSave.RefreshTemplateFromContext(lGraph.Environment, lSaved.TemplateID, TemplateType.HeaderAndFooter, lContext, out TemplateXBase lReloaded, out _));
                Assert.Equal("<b/>", lReloaded.TemplateXML);
                // The save writes a work log in module Templates whose ItemId is the template ID.
                Assert.Contains(lContext.WorkLogs.Where(w => w.ModuleName == "Templates").ToList(), w => w.ItemId == lSaved.TemplateID);
                // die Felder der Vorlage tragen im Designer lokalisierte Namen
                Assert.False(string.IsNullOrEmpty(new TemplateHeaderFooterFields(lContext.Projects.Find(lGraph.ProjectID), null, null, null, null).GetLocalizedName("ProjectShort")));
                // ohne Projekt bleiben die Verfasserfelder leer, wie die Projektfelder
                Assert.Equal(string.Empty, new TemplateHeaderFooterFields(null, null, null, null, null).AuthorCompanyShort);
            }
        }

        /// <summary>
        /// SaveTemplateX refuses a chapter template with Error_Unspecified, unlike the
        /// header-and-footer template saved in the test above.
        /// </summary>
        [Fact]
        public void Templates_RefuseOtherTypesUnknownIdsAndIncompleteCollectionSettings()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                Assert.False(XControllerSave.SaveTemplateX(lGraph.Environment, new TemplateChapter { TemplateShort = "K" }, lContext, out _, out Status_TemplateSaving lStatus));
                Assert.Equal(Status_TemplateSaving.Error_Unspecified, lStatus);
                // int.MaxValue serves as an ID with no row, so the refresh reports
                // Error_TemplateNotFound.
                Assert.False(XControllerSave.RefreshTemplateFromContext(lGraph.Environment, int.MaxValue, TemplateType.HeaderAndFooter, lContext, out _, out lStatus));
                Assert.Equal(Status_TemplateSaving.Error_TemplateNotFound, lStatus);

                var lSetting = lContext.ReportCollectionSettings.Find(lGraph.ReportCollectionID);
                // The change is not saved; the refresh is given the setting object and reports
                // TemplateNotSelected with a null result.
                lSetting.TemplateChapterID = null;
                Assert.Null(XControllerRefreshEntity.RefreshReportCollectionSettingTemplates(lGraph.Environment, lContext, lSetting, out Status_ReportCollectionSettingTemplateRefresh lRefresh));
                Assert.Equal(Status_ReportCollectionSettingTemplateRefresh.TemplateNotSelected, lRefresh);
            }
        }

        /// <summary>
        /// Attaches one template of each kind to the collection setting and saves them together
        /// with it.
        /// </summary>
        [Fact]
        public void RefreshReportCollectionSettingTemplates_LoadsTheTemplatesTheCollectionUses()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                var lChain = new TemplateReportItemChain { TemplateShort = "P" };
                lChain.TemplateReportItem.Add(new TemplateReportItem());
                var lSetting = lContext.ReportCollectionSettings.Find(lGraph.ReportCollectionID);
                lSetting.TemplateReportCoreData = new TemplateReportCoreData { TemplateShort = "K" };
                lSetting.TemplateParticipants = new TemplateParticipant { TemplateShort = "T" };
                lSetting.TemplateChapter = new TemplateChapter { TemplateShort = "C" };
                lSetting.TemplateReportItemChains = lChain;
                lSetting.TemplateHeaderFooter = new TemplateHeaderFooter { TemplateShort = "KF" };
                lContext.SaveChanges();

                var lTemplates = XControllerRefreshEntity.RefreshReportCollectionSettingTemplates(lGraph.Environment, lContext, lSetting, out Status_ReportCollectionSettingTemplateRefresh lStatus);
                Assert.Equal(Status_ReportCollectionSettingTemplateRefresh.Successfull, lStatus);
                // The result lists four templates in the order core data, participants, chapter,
                // item chain; the header-and-footer template set above is not among them.
                Assert.Equal(new[] { "K", "T", "C", "P" }, lTemplates.Select(t => t.TemplateShort));
                // The chain's item list holds its one item.
                Assert.Single(lSetting.TemplateReportItemChains.TemplateReportItem);
            }
        }

        // Alt-Vorlagendatenbank (Gartetix 7) als Datei für das LPTool: Kapitelvorlage 10, Punktvorlage 20 mit Kopf 21, Teilnehmervorlage 30 mit Kopf 31
        private const string OldTemplateDatabase = @"{
  ""BBLEvw_Verwaltung"": [
    { ""LEvw_ID"": 10, ""LEvw_Zuo1"": 2, ""LEvw_Zuo2"": 2, ""LEvw_Zuo3"": 1, ""LEvw_Code"": ""KAP"", ""LEvw_Erst_Datum"": ""2009-05-04T00:00:00"" },
    { ""LEvw_ID"": 20, ""LEvw_Zuo1"": 2, ""LEvw_Zuo2"": 2, ""LEvw_Zuo3"": 3, ""LEvw_Code"": ""PKT"" },
    { ""LEvw_ID"": 21, ""LEvw_Zuo1"": 2, ""LEvw_Zuo2"": 2, ""LEvw_Zuo3"": 2, ""LEvw_Code"": ""PKT-K"", ""LEvw_i11"": 20 },
    { ""LEvw_ID"": 30, ""LEvw_Zuo1"": 2, ""LEvw_Zuo2"": 1, ""LEvw_Zuo3"": 2, ""LEvw_Code"": ""TN"", ""LEvw_i13"": 1 },
    { ""LEvw_ID"": 31, ""LEvw_Zuo1"": 2, ""LEvw_Zuo2"": 1, ""LEvw_Zuo3"": 3, ""LEvw_Code"": ""TN-K"", ""LEvw_i11"": 30, ""LEvw_i12"": 5 }
  ],
  ""BBLEih_Inhalt"": [
    { ""LEih_ID"": 100, ""LEih_vw_ID"": 10, ""LEih_Zuo1"": 2, ""LEih_Zuo2"": 2, ""LEih_Zuo3"": 1, ""LEih_Schriftart"": ""Arial"", ""LEih_d01"": 10.5, ""LEih_i01"": -1, ""LEih_d03"": -2147483640 },
    { ""LEih_ID"": 200, ""LEih_vw_ID"": 20, ""LEih_Zuo1"": 2, ""LEih_Zuo2"": 2, ""LEih_Zuo3"": 3, ""LEih_Schriftart"": ""Arial"", ""LEih_d01"": 9 },
    { ""LEih_ID"": 210, ""LEih_vw_ID"": 21, ""LEih_Zuo1"": 2, ""LEih_Zuo2"": 2, ""LEih_Zuo3"": 2, ""LEih_Schriftart"": ""Arial"", ""LEih_d01"": 9, ""LEih_d04"": -2147483643 },
    { ""LEih_ID"": 300, ""LEih_vw_ID"": 30, ""LEih_Zuo1"": 2, ""LEih_Zuo2"": 1, ""LEih_Zuo3"": 2, ""LEih_Schriftart"": ""Arial"", ""LEih_d01"": 8 },
    { ""LEih_ID"": 310, ""LEih_vw_ID"": 31, ""LEih_Zuo1"": 2, ""LEih_Zuo2"": 1, ""LEih_Zuo3"": 3, ""LEih_Schriftart"": ""Arial"", ""LEih_d01"": 8 }
  ]
}";

        // Stellt die Alt-Datenbank bereit, wie es die Kooperation tut, und lädt die Vorlagen neu
        private static void ReloadTemplatesFrom(string aDatabaseFile)
        {
            // The Coop instance is global, so this connection string and type 1 stay set for any
            // later ReloadTemplates call.
            Coop.Coop.Instance.OldTemplateDatabaseConnectionString = $"Data Source={aDatabaseFile};Persist Security Info=False";
            Coop.Coop.Instance.OldTemplateDatabaseType = 1;
            // Clearing TemplateData first means a failed reload leaves null rather than an earlier
            // test's templates.
            TemplateManager.TemplateData = null;
            TemplateManager.ReloadTemplates();
        }

        [Fact]
        public void ReloadTemplates_ImportsTheLegacyTemplatesThroughTheLPTool_AndTheGettersGroupThem()
        {
            // The file path becomes the Data Source of the legacy connection string.
            string lDatabase = Path.Combine(Path.GetTempPath(), Graph.Unique("gartetix7-templates-") + ".json");
            File.WriteAllText(lDatabase, OldTemplateDatabase);
            ReloadTemplatesFrom(lDatabase);

            Assert.NotNull(TemplateManager.TemplateData);
            // Five templates: one for each BBLEvw_Verwaltung row, the two header rows included.
            Assert.Equal(5, TemplateManager.TemplateData.Templates.Count);

            var lChapters = TemplateManager.GetAllChapterTemplates();
            Assert.Equal(new[] { 10 }, lChapters.Keys);
            var lChapter = TemplateManager.GetChapterTemplate(10);
            Assert.Equal("KAP", lChapter.Item1.LEvw_Code);
            var lContent = Assert.Single(lChapter.Item2);
            // The content row's LEih_d03 value of -2147483640 is read back as 0.
            Assert.Equal(0, lContent.LEih_d03);
            // gTemplate_Font builds the font from the content row, and the test expects it to be
            // bold.
            Assert.True(TemplateManager.gTemplate_Font(lContent).Bold);

            // Item template 20 comes back first, followed by row 21, whose LEvw_i11 holds 20.
            var lItem = TemplateManager.GetReportItemTemplate(20).ToList();
            Assert.Equal(new[] { "PKT", "PKT-K" }, lItem.Select(t => t.Item1.LEvw_Code));
            // The header content's LEih_d04 value of -2147483643 is read back as 16777215.
            Assert.Equal(16777215, lItem[1].Item2.Single().LEih_d04);

            var lParticipants = TemplateManager.GetParticipantTemplate(30).ToList();
            Assert.Equal(new[] { "TN", "TN-K" }, lParticipants.Select(t => t.Item1.LEvw_Code));
            // The participant list is keyed by 30 only; row 31, whose LEvw_i11 holds 30, is
            // returned only together with it.
            Assert.Equal(new[] { 30 }, TemplateManager.GetAllParticipantTemplates().Keys);
        }

        [Fact]
        public void ReloadTemplates_WithoutTheOldTemplateDatabase_LeavesNoTemplates()
        {
            // The path points to a file that is never written, so the reload finds no legacy
            // database and TemplateData stays null.
            ReloadTemplatesFrom(Path.Combine(Path.GetTempPath(), Graph.Unique("missing-") + ".json"));
            Assert.Null(TemplateManager.TemplateData);
        }
    }
}
