/*
 * Rewrites old placeholder tokens in stored project texts into newer ones, as data upgrades run
 * against an Entities context. Each of the three public methods is guarded by a key in
 * TableUpgrade. When the check flag is on and the key already exists, the work is skipped. After a
 * successful run the key is recorded if the set flag is on, so repeated calls do the work once per
 * project. The first two methods load entities, apply ordered regex replacements to text fields,
 * mark the entities Modified and call SaveChanges; the third issues raw SQL UPDATE statements
 * instead. All three catch exceptions, log them through ErrorLogger and return false instead of
 * throwing.
 */
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Localization;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// controller for data access operations
    /// </summary>
    public partial class XControllerFixes
    {
        /// <summary>
        /// replaces the old macro placeholders in the report collections and reports of a project
        /// </summary>
        public static bool UpdateMacroText(int aGartetixXProjectId, int aOldProjektID, Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            // With CheckFixedFlag false the method runs even when the key exists. None of the new
            // tokens contains an old one, so a second pass leaves document numbers unchanged but
            // still resets every collection's e-mail subject.
            if (CheckFixedFlag)
            {
                // Returning true here makes an already-applied fix look like a successful run to
                // the caller.
                if (TableUpgrade.KeyExists("FixMacroTexts", aOldProjektID, aContext))
                    return true;
            }

            // The debug entry names both ids, which helps match a log line to the key that was
            // checked.
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "XControllerFixes.UpdateMacroText", "Applying fix for Project: " + aGartetixXProjectId.ToString() + " / Projekt: " + aOldProjektID.ToString(), null);
            try
            {
                // Include loads each collection's Reports together with it, so the inner report
                // loop needs no separate query per collection. The query is only executed when the
                // foreach below enumerates it.
                IQueryable<ReportCollection> lCollections = aContext.ReportCollections.Include(s => s.Reports).Where(s => s.Folder.ProjectID == aGartetixXProjectId);

                // Each pattern wraps one literal token in a capturing group. Regex.ToString
                // returns that pattern text, which is why the switch cases below compare against
                // the token with its parentheses. Matching is case sensitive, so mixed-case tokens
                // such as <<ColLong>> and upper-case tokens such as <<COLLONGC>> are separate
                // entries with separate replacements.
                List<Regex> lMatches = new List<Regex>();
                lMatches.Add(new Regex(string.Format("({0})", "<<ColLong>>")));
                lMatches.Add(new Regex(string.Format("({0})", "<<COLLONGC>>")));
                lMatches.Add(new Regex(string.Format("({0})", "<<ColShort>>")));
                lMatches.Add(new Regex(string.Format("({0})", "<<COLSHORTC>>")));
                lMatches.Add(new Regex(string.Format("({0})", "<<ProjLong>>")));
                lMatches.Add(new Regex(string.Format("({0})", "<<PROJLONGC>>")));
                lMatches.Add(new Regex(string.Format("({0})", "<<ProjShort>>")));
                lMatches.Add(new Regex(string.Format("({0})", "<<PROJSHORTC>>")));
                lMatches.Add(new Regex(string.Format("({0})", "<<RepCode>>")));
                lMatches.Add(new Regex(string.Format("({0})", "<<RepCDate>>")));
                lMatches.Add(new Regex(string.Format("({0})", "<<RepMDate>>")));

                // An alternation of all eleven old tokens, used as a single test so that texts
                // containing none of them are skipped and not marked as changed.
                Regex lAll = new Regex("(<<ColLong>>|<<COLLONGC>>|<<ColShort>>|<<COLSHORTC>>|<<ProjLong>>|<<PROJLONGC>>|<<ProjShort>>|<<PROJSHORTC>>|<<RepCode>>|<<RepCDate>>|<<RepMDate>>)");

                foreach (var lColl in lCollections)
                {
                    // The subject is overwritten for every collection, whatever it held before.
                    // The result is built from localized labels and the placeholders
                    // <<ProjectLong>>, <<CollectionShort>>, <<CollectionLong>> and <<ReportCode>>,
                    // in the order given by the format string.
                    lColl.DefaultEMailSubject = string.Format("{0}: {1}, {2}: {3} {4}, {5} {6}",
                        ProLocalization.resMan.GetString("Project"),
                        "<<ProjectLong>>",
                        ProLocalization.resMan.GetString("ReportCollection"),
                        "<<CollectionShort>>",
                        "<<CollectionLong>>",
                        ProLocalization.resMan.GetString("NumberShort"),
                        "<<ReportCode>>");

                    // A null number is left untouched. The null test must come first, because
                    // Match and Replace throw on null input.
                    if (lColl.DefaultDocumentNumber != null && lAll.Match(lColl.DefaultDocumentNumber).Success)
                    {
                        // Replacements run in list order, and each replacement text contains none
                        // of the old tokens, so one rewrite cannot create a match for a later
                        // pattern. Example: "<<ProjShort>>/<<RepCode>>" becomes
                        // "<<ProjectShort>>/<<RepCode>>" at the seventh pattern and
                        // "<<ProjectShort>>/<<ReportCode>>" at the ninth.
                        foreach (var lRegex in lMatches)
                        {
                            // Dispatches on the pattern text; a pattern added to lMatches without
                            // a matching case here would be silently ignored.
                            switch (lRegex.ToString())
                            {
                                case "(<<ColLong>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<CollectionLong>>");
                                        break;
                                    }
                                case "(<<COLLONGC>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<COLLECTIONLONGC>>");
                                        break;
                                    }
                                case "(<<ColShort>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<CollectionShort>>");
                                        break;
                                    }
                                case "(<<COLSHORTC>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<COLLECTIONSHORTC>>");
                                        break;
                                    }
                                case "(<<ProjLong>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<ProjectLong>>");
                                        break;
                                    }
                                case "(<<PROJLONGC>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<PROJECTLONGC>>");
                                        break;
                                    }
                                case "(<<ProjShort>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<ProjectShort>>");
                                        break;
                                    }
                                case "(<<PROJSHORTC>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<PROJECTSHORTC>>");
                                        break;
                                    }
                                case "(<<RepCode>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<ReportCode>>");
                                        break;
                                    }
                                case "(<<RepCDate>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<ReportCreationDate>>");
                                        break;
                                    }
                                case "(<<RepMDate>>)":
                                    {
                                        lColl.DefaultDocumentNumber = lRegex.Replace(lColl.DefaultDocumentNumber, "<<ReportMeetingDate>>");
                                        break;
                                    }
                            }
                        }
                        // Marks the collection so that SaveChanges writes the rewritten number;
                        // this only happens when an old token was found.
                        aContext.Entry(lColl).State = System.Data.Entity.EntityState.Modified;
                    }

                    // Reports are handled after their collection, so a report that inherits the
                    // default number below receives the already rewritten value.
                    foreach (var lReport in lColl.Reports)
                    {
                        // Uses the same two-step test as the collection. Null numbers fall through
                        // to the else branch, and numbers without any old token are left as they
                        // are.
                        if (lReport.DocumentNumber != null && lAll.Match(lReport.DocumentNumber).Success)
                        {
                            foreach (var lRegex in lMatches)
                            {
                                // The mapping is identical to the collection's, so a token maps to
                                // the same new name in both places.
                                switch (lRegex.ToString())
                                {
                                    case "(<<ColLong>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<CollectionLong>>");
                                            break;
                                        }
                                    case "(<<COLLONGC>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<COLLECTIONLONGC>>");
                                            break;
                                        }
                                    case "(<<ColShort>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<CollectionShort>>");
                                            break;
                                        }
                                    case "(<<COLSHORTC>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<COLLECTIONSHORTC>>");
                                            break;
                                        }
                                    case "(<<ProjLong>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<ProjectLong>>");
                                            break;
                                        }
                                    case "(<<PROJLONGC>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<PROJECTLONGC>>");
                                            break;
                                        }
                                    case "(<<ProjShort>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<ProjectShort>>");
                                            break;
                                        }
                                    case "(<<PROJSHORTC>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<PROJECTSHORTC>>");
                                            break;
                                        }
                                    case "(<<RepCode>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<ReportCode>>");
                                            break;
                                        }
                                    case "(<<RepCDate>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<ReportCreationDate>>");
                                            break;
                                        }
                                    case "(<<RepMDate>>)":
                                        {
                                            lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<ReportMeetingDate>>");
                                            break;
                                        }
                                }
                                // This line sits inside the pattern loop, so it runs once per
                                // pattern; setting Modified repeatedly has the same effect as
                                // setting it once.
                                aContext.Entry(lReport).State = System.Data.Entity.EntityState.Modified;
                            }
                        }
                        else if (lReport.DocumentNumber == null)
                        {
                            // A report with no number of its own takes the collection's default,
                            // already converted above. If that default is null, the report stays
                            // null.
                            lReport.DocumentNumber = lColl.DefaultDocumentNumber;
                        }
                    }
                }
                // One SaveChanges covers the whole project. If it throws, the catch returns false
                // and the flag key is not written, so the fix can run again.
                aContext.SaveChanges();
                // The key is added only if it is missing, which avoids a second entry when
                // CheckFixedFlag was false and the key already existed.
                if (SetFixedFlag)
                {
                    if (!TableUpgrade.KeyExists("FixMacroTexts", aOldProjektID, aContext))
                        TableUpgrade.AddKey("FixMacroTexts", aOldProjektID, false, aContext);
                }
            }
            catch (Exception ex)
            {
                // The log names the new project id, not the old one used for the flag key.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "UpdateMacroText", "Error while updating MacroTexts for: " + aGartetixXProjectId.ToString(), ex);
                return false;
            }
            // Also reached when no collection matched the project; in that case the key is still
            // recorded if SetFixedFlag is on.
            return true;
        }

        /// <summary>
        /// Rewrites NB_ tokens into NM_ tokens for every project not marked deleted, one project at
        /// a time, keyed by ProjectNumber under UpdateTextblockMacros_V1. Returns true when all
        /// projects were processed or skipped, and false at the first failure. Projects handled
        /// before that failure have already been saved (and flagged if SetFixedFlag is on), and
        /// later projects are not attempted.
        /// </summary>
        public static bool UpdateTextblockTemplateMacros(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {            
            // lStatus and lRelationId record the current phase and the id of the entity being
            // processed, so the outer error log shows where the run stopped. lRelationId keeps the
            // last id assigned, which can belong to an earlier phase or project if the failure
            // happens before the next assignment.
            Status_UpdateTextblockTemplateMacros lStatus = Status_UpdateTextblockTemplateMacros.NoErrors;
            int lRelationId = 0;
            try
            {
                lStatus = Status_UpdateTextblockTemplateMacros.GettingProjectsList;
                // ToList materializes the projects first, so the per-project queries and
                // SaveChanges calls later on the same context do not run while a reader over
                // Projects is still open.
                var lProjects = aContext.Projects.Where(s => s.IsDeleted == false).ToList();

                foreach (var lProject in lProjects)
                {
                    try
                    {
                        // A project is processed when the check is disabled or when no fix key
                        // exists yet for its ProjectNumber.
                        if ((CheckFixedFlag == true && !TableUpgrade.KeyExists("UpdateTextblockMacros_V1", lProject.ProjectNumber, aContext)) || CheckFixedFlag == false)
                        {
                            // The debug message uses ProjectID, while the flag key uses
                            // ProjectNumber.
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "XControllerFixes.UpdateTextblockTemplateMacros", "Applying fix for Project: " + lProject.ProjectID.ToString(), null);
                            // handling textblocktemplates
                            lStatus = Status_UpdateTextblockTemplateMacros.LoadingDataFromContext;
                            // All data of one project is loaded into materialized lists: text
                            // block templates by project id, then folder ids, the collections in
                            // those folders and the reports in those collections. The id lists are
                            // used with Contains, which Entity Framework turns into IN filters in
                            // SQL.
                            IEnumerable<TextBlockTemplate> lTextBlockTemplates = aContext.TextBlockTemplates.Where(s => s.ProjectID == lProject.ProjectID).ToList();

                            // handling reportcollections and reports
                            List<int> lFolderIDs = aContext.Folders.Where(s => s.ProjectID == lProject.ProjectID).Select(s => s.FolderID).ToList();
                            // Collections are selected through the folder id list rather than a
                            // navigation property, and the collection ids taken from them select
                            // the reports next.
                            IEnumerable<ReportCollection> lCollections = aContext.ReportCollections.Where(s => lFolderIDs.Contains(s.FolderID)).ToList();
                            List<int> lReportCollectionIDs = lCollections.Select(s => s.ReportCollectionID).ToList();
                            IEnumerable<Report> lReports = aContext.Reports.Where(s => lReportCollectionIDs.Contains(s.ReportCollectionID)).ToList();

                            lStatus = Status_UpdateTextblockTemplateMacros.CreatingRegEx;

                            // Five specific tokens are mapped to NM_ names, then the last pattern,
                            // the bare prefix <<NB_, turns any remaining NB_ token into a plain
                            // token. Its position matters: placed earlier, it would turn
                            // <<NB_Datum>> into <<Datum>> before the specific rule could map it.
                            // Example: "<<NB_Datum>> <<NB_Extra>>" becomes "<<NM_Date>>
                            // <<NB_Extra>>" and then "<<NM_Date>> <<Extra>>".
                            List<Regex> lMatches = new List<Regex>();
                            lMatches.Add(new Regex(string.Format("({0})", "<<NB_Datum>>")));
                            lMatches.Add(new Regex(string.Format("({0})", "<<NB_Nummer>>")));
                            lMatches.Add(new Regex(string.Format("({0})", "<<NB_Ort>>")));
                            lMatches.Add(new Regex(string.Format("({0})", "<<NB_Thema>>")));
                            lMatches.Add(new Regex(string.Format("({0})", "<<NB_Uhr>>")));
                            lMatches.Add(new Regex(string.Format("({0})", "<<NB_")));

                            Regex lAll = new Regex("(<<NB_Datum>>|<<NB_Nummer>>|<<NB_Ort>>|<<NB_Thema>>|<<NB_Uhr>>)");

                            // From here, each phase sets lStatus before its loop, so a failure is
                            // reported with the phase that was running.
                            lStatus = Status_UpdateTextblockTemplateMacros.Handling_TextBlockTemplates;
                            // Each template is marked Modified whether or not any token was found
                            // in it.
                            foreach (var lTextBlockTemplate in lTextBlockTemplates)
                            {
                                // The template id is stored before any replacement so the error
                                // log can name the template that failed.
                                lRelationId = lTextBlockTemplate.TextBlockTemplateID;
                                foreach (var lRegex in lMatches)
                                {
                                    switch (lRegex.ToString())
                                    {
                                        case "(<<NB_Datum>>)":
                                            {
                                                // Null, empty or whitespace-only content is skipped,
                                                // because Replace would throw on null. Plain text
                                                // and RTF are rewritten independently with the same
                                                // mapping, so either may be present without the
                                                // other.
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentText) == false)
                                                {
                                                    lTextBlockTemplate.ContentText = lRegex.Replace(lTextBlockTemplate.ContentText, "<<NM_Date>>");
                                                }
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentRTF) == false)
                                                {
                                                    lTextBlockTemplate.ContentRTF = lRegex.Replace(lTextBlockTemplate.ContentRTF, "<<NM_Date>>");
                                                }
                                                break;
                                            }
                                        case "(<<NB_Nummer>>)":
                                            {
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentText) == false)
                                                {
                                                    lTextBlockTemplate.ContentText = lRegex.Replace(lTextBlockTemplate.ContentText, "<<NM_ReportCode>>");
                                                }
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentRTF) == false)
                                                {
                                                    lTextBlockTemplate.ContentRTF = lRegex.Replace(lTextBlockTemplate.ContentRTF, "<<NM_ReportCode>>");
                                                }
                                                break;
                                            }
                                        case "(<<NB_Ort>>)":
                                            {
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentText) == false)
                                                {
                                                    lTextBlockTemplate.ContentText = lRegex.Replace(lTextBlockTemplate.ContentText, "<<NM_Place>>");
                                                }
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentRTF) == false)
                                                {
                                                    lTextBlockTemplate.ContentRTF = lRegex.Replace(lTextBlockTemplate.ContentRTF, "<<NM_Place>>");
                                                }
                                                break;
                                            }
                                        case "(<<NB_Thema>>)":
                                            {
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentText) == false)
                                                {
                                                    lTextBlockTemplate.ContentText = lRegex.Replace(lTextBlockTemplate.ContentText, "<<NM_Subject>>");
                                                }
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentRTF) == false)
                                                {
                                                    lTextBlockTemplate.ContentRTF = lRegex.Replace(lTextBlockTemplate.ContentRTF, "<<NM_Subject>>");
                                                }
                                                break;
                                            }
                                        case "(<<NB_Uhr>>)":
                                            {
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentText) == false)
                                                {
                                                    lTextBlockTemplate.ContentText = lRegex.Replace(lTextBlockTemplate.ContentText, "<<NM_Time>>");
                                                }
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentRTF) == false)
                                                {
                                                    lTextBlockTemplate.ContentRTF = lRegex.Replace(lTextBlockTemplate.ContentRTF, "<<NM_Time>>");
                                                }
                                                break;
                                            }
                                        // Prefix case: only the "<<NB_" part is replaced, so the
                                        // rest of the token and its closing ">>" stay as they
                                        // were.
                                        case "(<<NB_)":
                                            {
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentText) == false)
                                                {
                                                    lTextBlockTemplate.ContentText = lRegex.Replace(lTextBlockTemplate.ContentText, "<<");
                                                }
                                                if (string.IsNullOrWhiteSpace(lTextBlockTemplate.ContentRTF) == false)
                                                {
                                                    lTextBlockTemplate.ContentRTF = lRegex.Replace(lTextBlockTemplate.ContentRTF, "<<");
                                                }
                                                break;
                                            }
                                    }
                                }
                                aContext.Entry(lTextBlockTemplate).State = System.Data.Entity.EntityState.Modified;
                            }

                            // Each collection's three text fields go through the same six patterns
                            // in the same order.
                            lStatus = Status_UpdateTextblockTemplateMacros.Handling_ReportCollections;
                            foreach (var lCollection in lCollections)
                            {
                                lRelationId = lCollection.ReportCollectionID;
                                // lChanges becomes true when any of the three fields is non-blank,
                                // not when a replacement actually happened. A collection with any
                                // text is therefore written back even if nothing changed, and a
                                // collection whose three fields are all blank is left unmarked.
                                bool lChanges = false;
                                if (string.IsNullOrWhiteSpace(lCollection.DefaultDocumentNumber) == false)
                                {
                                    // Each field sets its own phase, so an error inside a
                                    // collection is logged with the field that was being
                                    // rewritten.
                                    lStatus = Status_UpdateTextblockTemplateMacros.Handling_DefaultDocumentNumber;
                                    lChanges = true;
                                    foreach (var lRegex in lMatches)
                                    {
                                        switch (lRegex.ToString())
                                        {
                                            case "(<<NB_Datum>>)":
                                                {
                                                    lCollection.DefaultDocumentNumber = lRegex.Replace(lCollection.DefaultDocumentNumber, "<<NM_Date>>");
                                                    break;
                                                }
                                            case "(<<NB_Nummer>>)":
                                                {
                                                    lCollection.DefaultDocumentNumber = lRegex.Replace(lCollection.DefaultDocumentNumber, "<<NM_ReportCode>>");
                                                    break;
                                                }
                                            case "(<<NB_Ort>>)":
                                                {
                                                    lCollection.DefaultDocumentNumber = lRegex.Replace(lCollection.DefaultDocumentNumber, "<<NM_Place>>");
                                                    break;
                                                }
                                            case "(<<NB_Thema>>)":
                                                {
                                                    lCollection.DefaultDocumentNumber = lRegex.Replace(lCollection.DefaultDocumentNumber, "<<NM_Subject>>");
                                                    break;
                                                }
                                            case "(<<NB_Uhr>>)":
                                                {
                                                    lCollection.DefaultDocumentNumber = lRegex.Replace(lCollection.DefaultDocumentNumber, "<<NM_Time>>");
                                                    break;
                                                }
                                            case "(<<NB_)":
                                                {
                                                    lCollection.DefaultDocumentNumber = lRegex.Replace(lCollection.DefaultDocumentNumber, "<<");
                                                    break;
                                                }
                                        }
                                    }
                                }


                                // The e-mail subject gets the same rewrite. Subjects produced by
                                // UpdateMacroText contain no NB_ tokens and pass through
                                // unchanged.
                                if (string.IsNullOrWhiteSpace(lCollection.DefaultEMailSubject) == false)
                                {
                                    lStatus = Status_UpdateTextblockTemplateMacros.Handling_DefaultEMailSubject;
                                    lChanges = true;

                                    foreach (var lRegex in lMatches)
                                    {
                                        switch (lRegex.ToString())
                                        {
                                            case "(<<NB_Datum>>)":
                                                {
                                                    lCollection.DefaultEMailSubject = lRegex.Replace(lCollection.DefaultEMailSubject, "<<NM_Date>>");
                                                    break;
                                                }
                                            case "(<<NB_Nummer>>)":
                                                {
                                                    lCollection.DefaultEMailSubject = lRegex.Replace(lCollection.DefaultEMailSubject, "<<NM_ReportCode>>");
                                                    break;
                                                }
                                            case "(<<NB_Ort>>)":
                                                {
                                                    lCollection.DefaultEMailSubject = lRegex.Replace(lCollection.DefaultEMailSubject, "<<NM_Place>>");
                                                    break;
                                                }
                                            case "(<<NB_Thema>>)":
                                                {
                                                    lCollection.DefaultEMailSubject = lRegex.Replace(lCollection.DefaultEMailSubject, "<<NM_Subject>>");
                                                    break;
                                                }
                                            case "(<<NB_Uhr>>)":
                                                {
                                                    lCollection.DefaultEMailSubject = lRegex.Replace(lCollection.DefaultEMailSubject, "<<NM_Time>>");
                                                    break;
                                                }
                                            case "(<<NB_)":
                                                {
                                                    lCollection.DefaultEMailSubject = lRegex.Replace(lCollection.DefaultEMailSubject, "<<");
                                                    break;
                                                }
                                        }
                                    }
                                }

                                // The agenda subject is treated like the other two fields, with
                                // its own phase value.
                                if (string.IsNullOrWhiteSpace(lCollection.DefaultAgendaEMailSubject) == false)
                                {
                                    lStatus = Status_UpdateTextblockTemplateMacros.Handling_DefaultAgendaEMailSubject;
                                    lChanges = true;

                                    foreach (var lRegex in lMatches)
                                    {
                                        switch (lRegex.ToString())
                                        {
                                            case "(<<NB_Datum>>)":
                                                {
                                                    lCollection.DefaultAgendaEMailSubject = lRegex.Replace(lCollection.DefaultAgendaEMailSubject, "<<NM_Date>>");
                                                    break;
                                                }
                                            case "(<<NB_Nummer>>)":
                                                {
                                                    lCollection.DefaultAgendaEMailSubject = lRegex.Replace(lCollection.DefaultAgendaEMailSubject, "<<NM_ReportCode>>");
                                                    break;
                                                }
                                            case "(<<NB_Ort>>)":
                                                {
                                                    lCollection.DefaultAgendaEMailSubject = lRegex.Replace(lCollection.DefaultAgendaEMailSubject, "<<NM_Place>>");
                                                    break;
                                                }
                                            case "(<<NB_Thema>>)":
                                                {
                                                    lCollection.DefaultAgendaEMailSubject = lRegex.Replace(lCollection.DefaultAgendaEMailSubject, "<<NM_Subject>>");
                                                    break;
                                                }
                                            case "(<<NB_Uhr>>)":
                                                {
                                                    lCollection.DefaultAgendaEMailSubject = lRegex.Replace(lCollection.DefaultAgendaEMailSubject, "<<NM_Time>>");
                                                    break;
                                                }
                                            case "(<<NB_)":
                                                {
                                                    lCollection.DefaultAgendaEMailSubject = lRegex.Replace(lCollection.DefaultAgendaEMailSubject, "<<");
                                                    break;
                                                }
                                        }
                                    }
                                }
                                // Only collections with at least one non-blank field are
                                // explicitly marked for saving.
                                if (lChanges)
                                    aContext.Entry(lCollection).State = System.Data.Entity.EntityState.Modified;

                            }

                            // Reports are handled last, after their collections; unlike
                            // UpdateMacroText, nothing is copied from the collection here.
                            lStatus = Status_UpdateTextblockTemplateMacros.Handling_Reports;
                            foreach (var lReport in lReports)
                            {
                                lRelationId = lReport.ReportID;

                                // Reports with a blank number are neither rewritten nor marked
                                // Modified, and they do not receive the collection's default
                                // number.
                                if (string.IsNullOrWhiteSpace(lReport.DocumentNumber) == false)
                                {
                                    lStatus = Status_UpdateTextblockTemplateMacros.Handling_DocumentNumber;
                                    foreach (var lRegex in lMatches)
                                    {
                                        switch (lRegex.ToString())
                                        {
                                            case "(<<NB_Datum>>)":
                                                {
                                                    lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<NM_Date>>");
                                                    break;
                                                }
                                            case "(<<NB_Nummer>>)":
                                                {
                                                    lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<NM_ReportCode>>");
                                                    break;
                                                }
                                            case "(<<NB_Ort>>)":
                                                {
                                                    lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<NM_Place>>");
                                                    break;
                                                }
                                            case "(<<NB_Thema>>)":
                                                {
                                                    lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<NM_Subject>>");
                                                    break;
                                                }
                                            case "(<<NB_Uhr>>)":
                                                {
                                                    lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<NM_Time>>");
                                                    break;
                                                }
                                            case "(<<NB_)":
                                                {
                                                    lReport.DocumentNumber = lRegex.Replace(lReport.DocumentNumber, "<<");
                                                    break;
                                                }
                                        }
                                    }
                                    aContext.Entry(lReport).State = System.Data.Entity.EntityState.Modified;
                                }
                            }

                            // SaveChanges runs once per project, so each project's changes persist
                            // independently of failures in later projects.
                            lStatus = Status_UpdateTextblockTemplateMacros.SavingToContext;
                            aContext.SaveChanges();
                            if (SetFixedFlag)
                            {
                                // The key is written only when it is missing. This method passes
                                // true as the third AddKey argument, while the other two methods
                                // pass false.
                                if (!TableUpgrade.KeyExists("UpdateTextblockMacros_V1", lProject.ProjectNumber, aContext))
                                {
                                    lStatus = Status_UpdateTextblockTemplateMacros.AddingFixFlag;
                                    TableUpgrade.AddKey("UpdateTextblockMacros_V1", lProject.ProjectNumber, true, aContext);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The inner handler logs the project id without the exception and rethrows
                        // with throw, keeping the stack trace. The outer handler then logs again
                        // with the phase and entity id and returns false, which ends the project
                        // loop.
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "UpdateTextblockTemplateMacros", "Error while updating Textblock RTF/Text for: " + lProject.ProjectID.ToString(), null);
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // This is the single exit point for failures, including a failure while loading
                // the project list, where lRelationId is still 0.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "UpdateTextblockTemplateMacros", $"Error while updating Textblock RTF/Text. Status: {lStatus.ToString()} RelationId: {lRelationId}", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Phases of UpdateTextblockTemplateMacros, assigned to lStatus as the method runs and
        /// written into its error message; they have no effect on control flow. Declared without an
        /// access modifier, the enum is private to XControllerFixes.
        /// </summary>
        enum Status_UpdateTextblockTemplateMacros
        {
            /// <summary>
            /// The initial value, kept only if the failure happens before the project list is
            /// requested.
            /// </summary>
            NoErrors,
            GettingProjectsList,
            LoadingDataFromContext,
            CreatingRegEx,
            Handling_TextBlockTemplates,
            Handling_ReportCollections,
            Handling_DefaultDocumentNumber,
            Handling_DefaultEMailSubject,
            Handling_DefaultAgendaEMailSubject,
            Handling_Reports,
            Handling_DocumentNumber,
            SavingToContext,
            AddingFixFlag
        }

        /// <summary>
        /// Copies the older new-item flags of report collection settings into the
        /// Font_NewItemContent columns with raw SQL, one project at a time, keyed by ProjectNumber.
        /// With aSkipMultipleProjectsFixes true, the method does nothing and returns true. Every
        /// project is loaded, including deleted ones, because no IsDeleted filter is applied. The
        /// method returns false at the first failure, and updates already executed for earlier
        /// projects are not undone by it.
        /// </summary>
        public static bool UpdateReportCollectionSettingNewItemContent(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true, bool aSkipMultipleProjectsFixes = false)
        {

            if (aSkipMultipleProjectsFixes == false)
            {
                // LReloadContext becomes true once any SQL update has run. LProjectID holds the
                // project in progress so the error log can name it.
                bool LReloadContext = false;
                int LProjectID = 0;
                try
                {
                    // The project list is materialized before the loop, so the queries and
                    // commands inside it do not overlap with an open reader.
                    var LProjectIDs = aContext.Projects.ToList();
                    foreach (var lProject in LProjectIDs)
                    {
                        LProjectID = lProject.ProjectID;
                        // A project is processed when the check is disabled or its V2 key is
                        // absent.
                        if ((CheckFixedFlag == true && !TableUpgrade.KeyExists("UpdateReportCollectionSetting_NewItemContent_V2", lProject.ProjectNumber, aContext)) || CheckFixedFlag == false)
                        {
                            // Only the setting ids are fetched, using the setting's collection and
                            // folder to reach the project. The entities themselves are not loaded
                            // by this query.
                            IEnumerable<int> lIds = aContext.ReportCollectionSettings.Where(s => s.ReportCollection.Folder.ProjectID == lProject.ProjectID).Select(s => s.ReportCollectionSettingID).ToList();
                            // Projects without any settings skip the SQL but still receive the
                            // flag key below.
                            if (lIds.Any())
                            {
                                LReloadContext = true;
                                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "XControllerFixes.UpdateReportCollectionSettingNewItemContent", "Applying fix for Project: " + lProject.ProjectID.ToString(), null);

                                // new items
                                string sql = string.Format("UPDATE ReportCollectionSettings SET Font_NewItemContent_Bold = 1 WHERE NewItemContentBold = 1 AND ReportCollectionSettingID in ({0})", string.Join(", ", lIds));
                                // Sets the bold font column for settings whose old bold flag is
                                // set. The integer ids are joined into the IN list; for example,
                                // ids 4, 7 and 9 give "IN (4, 7, 9)".
                                aContext.Database.ExecuteSqlCommand(sql);

                                sql = string.Format("UPDATE ReportCollectionSettings SET Font_NewItemContent_BackColorArgb = -256 WHERE NewItemContentHighlightInYellow = 1 AND ReportCollectionSettingID in ({0}) AND (Font_NewItemContent_BackColorArgb = 0 OR Font_NewItemContent_BackColorArgb is NULL)", string.Join(", ", lIds));
                                // The back color is written only where the highlight flag is on
                                // and the color is still 0 or NULL, so a color that was already
                                // set is kept.
                                aContext.Database.ExecuteSqlCommand(sql);

                                sql = string.Format("UPDATE ReportCollectionSettings SET Font_NewItemContent_ReportItemFontUsage = 0 WHERE Font_NewItemContent_ReportItemFontUsage is NULL AND ReportCollectionSettingID in ({0})", string.Join(", ", lIds));
                                // NULL usage values get 0 first, and the next statement sets 2 for
                                // highlighted rows, so the order decides the final value. A
                                // highlighted row ends at 2, a non-highlighted row with NULL usage
                                // ends at 0, and a non-highlighted row with a stored value keeps
                                // it.
                                aContext.Database.ExecuteSqlCommand(sql);

                                sql = string.Format("UPDATE ReportCollectionSettings SET Font_NewItemContent_ReportItemFontUsage = 2 WHERE NewItemContentHighlightInYellow = 1 AND ReportCollectionSettingID in ({0})", string.Join(", ", lIds));
                                // Unlike the back color, this update does not check the current
                                // value, so every highlighted setting ends at 2.
                                aContext.Database.ExecuteSqlCommand(sql);
                            }
                            // The flag is written outside the settings check, so a project with no
                            // settings is also recorded as done.
                            if (SetFixedFlag)
                                TableUpgrade.AddKey("UpdateReportCollectionSetting_NewItemContent_V2", lProject.ProjectNumber, false, aContext);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // LProjectID names the project being processed when the exception occurred, or
                    // 0 if loading the project list failed.
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "UpdateReportCollectionSettingNewItemContent", "Error while updating updating ReportCollectionSettings - NewItemContents for: " + LProjectID.ToString(), ex);
                    return false;
                }
                finally
                {
                    // ExecuteSqlCommand writes straight to the database without updating entities
                    // the context already holds, so DetachAll is called on the context once any
                    // update has run. Because this sits in finally, it also runs after a failure.
                    if (LReloadContext)
                    {
                        aContext.DetachAll(true);
                    }
                }
            }
            // Also reached when the project loop was skipped through aSkipMultipleProjectsFixes.
            return true;
        }
    }
}
