/*
 * Builds template sets from the records in TemplateData, grouping management records
 * (BBLEvw_Verwaltung_Model) with their content records (BBLEih_Inhalt_Model) as tuples, and falls
 * back to the static default fields when no usable template exists. Participant templates are
 * matched by the LEvw_Zuo1/2/3 triple 2/1/2 and chapter templates by 2/2/1. The Get*Template
 * lookups rebuild the whole dictionary through GetAll* on every call. TemplateData and the default
 * fields must be assigned before any method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gartetix.GartetixX.Data;

public static partial class TemplateManager
{
    /// <summary>
    /// Source of every lookup; Templates and TemplateInhalt are queried afresh on each call, so
    /// changes to them show up in the next call.
    /// </summary>
    public static LegacyTemplateData TemplateData;

    /// <summary>
    /// The Teilnehmerverteiler defaults below are returned by GetParticipantTemplate whenever it
    /// falls back to its default set.
    /// </summary>
    public static BBLEvw_Verwaltung_Model DefaultContentHeaderTemplateTeilnehmerverteiler;
    public static BBLEvw_Verwaltung_Model DefaultContentTemplateTeilnehmerverteiler;
    public static BBLEvw_Verwaltung_Model DefaultHeaderTemplateTeilnehmerverteiler;
    public static BBLEih_Inhalt_Model DefaultHeaderTemplateInhaltTeilnehmerVerteiler;
    public static IEnumerable<BBLEih_Inhalt_Model> DefaultContentHeaderTemplateInhaltTeilnehmerverteiler;
    public static IEnumerable<BBLEih_Inhalt_Model> DefaultContentTemplateInhaltTeilnehmerverteiler;

    public static BBLEvw_Verwaltung_Model DefaultTemplateKapitel;
    public static IEnumerable<BBLEih_Inhalt_Model> DefaultTemplateInhaltKapitel;

    public static BBLEvw_Verwaltung_Model DefaultHeaderTemplatePunkt;
    public static BBLEvw_Verwaltung_Model DefaultHeaderTemplatePunktEN;
    public static BBLEvw_Verwaltung_Model DefaultContentTemplatePunkt;
    public static IEnumerable<BBLEih_Inhalt_Model> DefaultHeaderTemplateInhaltPunkt;
    public static IEnumerable<BBLEih_Inhalt_Model> DefaultHeaderTemplateInhaltPunktEN;
    public static IEnumerable<BBLEih_Inhalt_Model> DefaultContentTemplateInhaltPunkt;
    
    
    public static Dictionary<int, List<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>>> GetAllParticipantTemplates()
    {
        var lAllParticipantTemplates = new Dictionary<int, List<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>>>();

        var lAllTemplates = new List<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>>();
        // Keys are the distinct IDs of every participant record, so each record, parent or child,
        // becomes a key of its own and Dictionary.Add below never sees a duplicate.
        foreach (var lTemplateId in TemplateData.Templates.Where(s => s.LEvw_Zuo1 == 2 && s.LEvw_Zuo2 == 1 && s.LEvw_Zuo3 == 2 && s.LEvw_ID.HasValue).Select(s => s.LEvw_ID.Value).Distinct())
        {
            // Takes the record with this ID plus every record whose LEvw_i11 points to it,
            // skipping blank codes. With A (ID 7, i11 0) and B (ID 8, i11 7), key 7 yields A and
            // B, while key 8 yields only B.
            var lTemplates = TemplateData.Templates.Where(s => s.LEvw_Zuo1 == 2 && s.LEvw_Zuo2 == 1 && s.LEvw_Zuo3 == 2 && (s.LEvw_i11 == lTemplateId || s.LEvw_ID == lTemplateId) && !string.IsNullOrWhiteSpace(s.LEvw_Code));
            // Stays 0 when no record in the group has an empty LEvw_i11. In the example for key 8,
            // B's i11 is 7, so the header lookup below searches for i11 == 0.
            var lParentTemplateId = 0;
            foreach (var lTemplate in lTemplates)
            {
                // If several records qualify, the last one in Templates order sets the parent ID.
                if (lTemplate.LEvw_i11 == null || lTemplate.LEvw_i11 == null || lTemplate.LEvw_i11 == 0)
                {
                    lParentTemplateId = lTemplate.LEvw_ID.Value;
                }

                // A deferred query, so the content is read from TemplateInhalt when the tuple is
                // enumerated, not here.
                var lTemplateContent = TemplateData.TemplateInhalt.Where(s => s.LEih_vw_ID == lTemplate.LEvw_ID);
                lAllTemplates.Add(new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(lTemplate, lTemplateContent));
            }

            // Unlike the group query, this match ignores the Zuo fields and takes the first record
            // with LEvw_i12 == 5 that points to the parent.
            var lHeaderTemplate = TemplateData.Templates.FirstOrDefault(s => s.LEvw_i12 == 5 && s.LEvw_i11 == lParentTemplateId);
            IEnumerable<BBLEih_Inhalt_Model> lTemplateContentHeader = null;
            if (lHeaderTemplate == null)
            {
                lHeaderTemplate = DefaultHeaderTemplateTeilnehmerverteiler;
                lTemplateContentHeader = new List<BBLEih_Inhalt_Model> { DefaultHeaderTemplateInhaltTeilnehmerVerteiler };
            }
            else
            {
                lTemplateContentHeader = TemplateData.TemplateInhalt.Where(s => s.LEih_vw_ID == lHeaderTemplate.LEvw_ID);
            }
            // Only values exactly equal to these constants are rewritten, with d03 set to 0 and
            // d04 set to 0xffffff. ToList runs the query before the changes are made.
            lTemplateContentHeader.Where(s => s.LEih_d03 == (double)-2147483640).ToList().ForEach(s => s.LEih_d03 = 0);
            lTemplateContentHeader.Where(s => s.LEih_d04 == (double)-2147483643).ToList().ForEach(s => s.LEih_d04 = 0xffffff);

            // The header is always the last tuple in a key's list, after the group records.
            lAllTemplates.Add(new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(lHeaderTemplate, lTemplateContentHeader));

            lAllParticipantTemplates.Add(lTemplateId, lAllTemplates);

            // A fresh list per key, so the dictionary entries share no lists.
            lAllTemplates = new List<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>>();
        }

        return lAllParticipantTemplates;
    }

    public static IEnumerable<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>> GetParticipantTemplate(int aTemplateId)
    {
        var lReturnDefaultTemplate = false;
        IEnumerable<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>> lReturnTemplate = null;
        // ID 0 always means the default set.
        if (aTemplateId == 0)
        {
            lReturnDefaultTemplate = true;
        }
        else
        {
            int? lCountType = null;
            if (TemplateData.Templates.Any(s => s.LEvw_ID == aTemplateId))
            {
                lCountType = TemplateData.Templates.FirstOrDefault(s => s.LEvw_ID == aTemplateId).LEvw_i13;
                var lCountTypeVal = lCountType.Value;
            }

            // Rebuilds every participant group. The result is deferred and holds the group list
            // for this key, or nothing if the key is absent.
            lReturnTemplate = GetAllParticipantTemplates().Where(s => s.Key == aTemplateId).SelectMany(s => s.Value);
            
            // The i02 check looks only at the first tuple, which is the first matching record in
            // Templates order and not necessarily the parent.
            if (lReturnTemplate == null || !lReturnTemplate.Any() || lReturnTemplate.First().Item1.LEvw_i02 == -1)
            {
                lReturnDefaultTemplate = true;
            }
        }

        if (lReturnDefaultTemplate)
        {
            var lTemplateContent = new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(DefaultContentTemplateTeilnehmerverteiler, DefaultContentTemplateInhaltTeilnehmerverteiler);
            var lTemplateContentHeader = new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(DefaultContentHeaderTemplateTeilnehmerverteiler,
                DefaultContentHeaderTemplateInhaltTeilnehmerverteiler);
            var lTemplateHeader = new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(DefaultHeaderTemplateTeilnehmerverteiler, new List<BBLEih_Inhalt_Model> { DefaultHeaderTemplateInhaltTeilnehmerVerteiler });

            // The default set is ordered as content, content header and then header, which differs
            // from the groups built above, where the header comes last.
            lReturnTemplate = new List<Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>> { lTemplateContent, lTemplateContentHeader, lTemplateHeader };
        }

        return lReturnTemplate;
    }

    public static Dictionary<int, Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>> GetAllChapterTemplates()
    {
        Dictionary<int, Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>> lAllChapterTemplates =
            new Dictionary<int, Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>>();

        // Every record with the chapter triple must have an ID, since .Value is read without a
        // check.
        foreach (var lTemplateId in TemplateData.Templates.Where(s => s.LEvw_Zuo1 == 2 && s.LEvw_Zuo2 == 2 && s.LEvw_Zuo3 == 1).Select(s => s.LEvw_ID.Value).Distinct())
        {
            // If several records share an ID, only the first is used.
            var lTemplate = TemplateData.Templates.FirstOrDefault(s => s.LEvw_Zuo1 == 2 && s.LEvw_Zuo2 == 2 && s.LEvw_Zuo3 == 1 && s.LEvw_ID == lTemplateId);
            // The content must carry the same Zuo triple as the template as well as its ID.
            var lTemplateContent = TemplateData.TemplateInhalt.Where(s => s.LEih_vw_ID == lTemplateId && s.LEih_Zuo1 == 2 && s.LEih_Zuo2 == 2 && s.LEih_Zuo3 == 1);
            lTemplateContent.Where(s => s.LEih_d03 == (double)-2147483640).ToList().ForEach(s => s.LEih_d03 = 0);
            lTemplateContent.Where(s => s.LEih_d04 == (double)-2147483643).ToList().ForEach(s => s.LEih_d04 = 0xffffff);

            lAllChapterTemplates.Add(lTemplateId, new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(lTemplate, lTemplateContent));
        }

        return lAllChapterTemplates;
    }

    public static Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>> GetChapterTemplate(int aTemplateId)
    {
        bool lReturnDefaultTemplate = false;
        Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>> lReturnTemplate = null;
        if (aTemplateId == 0)
        {
            lReturnDefaultTemplate = true;
        }
        else
        {
            // For an unknown ID, FirstOrDefault gives a default pair whose Value is null, so null
            // is returned with no fallback to the default.
            lReturnTemplate = GetAllChapterTemplates().Where(s => s.Key == aTemplateId).FirstOrDefault().Value;

            // Falls back to the default chapter template when the found template has LEvw_i02 ==
            // -1.
            if (lReturnTemplate != null && lReturnTemplate.Item1.LEvw_i02 == -1)
            {
                lReturnDefaultTemplate = true;
            }
        }

        if (lReturnDefaultTemplate)
        {
            Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>> lDefaultReturnTemplate = new Tuple<BBLEvw_Verwaltung_Model, IEnumerable<BBLEih_Inhalt_Model>>(DefaultTemplateKapitel, DefaultTemplateInhaltKapitel);

            return lDefaultReturnTemplate;
        }

        return lReturnTemplate;
    }
}
