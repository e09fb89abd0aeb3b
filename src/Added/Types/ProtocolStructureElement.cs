// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Element der Protokollstruktur (ProtocollStructure): Kopf, Kerndaten, Teilnehmer, Textbausteine, Kapitel, Berichtspunkte, Fuß.
    /// Bei Berichtspunkten enthält SubElements die Unterpunkte.
    /// </summary>
    public class ProtocolStructureElement : IDisposable
    {
        public ProtocolStructureElement()
        {
        }

        /// <param name="aType">Art des Elements</param>
        /// <param name="aElementId">ID des Elements (ReportItemID, ChapterID bzw. ReportID)</param>
        /// <param name="aCacheFolderId">ID für den Zwischenspeicher (ReportID)</param>
        /// <param name="aReportId">ReportID</param>
        /// <param name="aCollectionId">ReportCollectionID</param>
        /// <param name="aProjectId">ProjectID</param>
        /// <param name="aElementIsLocked">true, wenn das Element wegen Folgeprotokollen gesperrt ist</param>
        /// <param name="aEstimatedFoldPanelHeight">geschätzte Höhe der Darstellung</param>
        /// <param name="aParentElementId">ParentReportItemID bei Unterpunkten</param>
        /// <param name="aRootId">RootID</param>
        /// <param name="aLinkedTaskId">ID der verknüpften Aufgabe</param>
        /// <param name="aTaskDisplayName">Anzeigename der verknüpften Aufgabe</param>
        /// <param name="aAdditionalMetaData">Zusatzdaten je Elementart (z. B. ChangesWereMade, ProtocolType)</param>
        public ProtocolStructureElement(StructureElementType aType, int aElementId, int aCacheFolderId, int aReportId, int aCollectionId, int aProjectId, bool aElementIsLocked,
            float aEstimatedFoldPanelHeight = 200, int? aParentElementId = null, int? aRootId = null, int? aLinkedTaskId = null, string aTaskDisplayName = null, object aAdditionalMetaData = null)
        {
            Type = aType;
            ElementId = aElementId;
            CacheFolderId = aCacheFolderId;
            ReportId = aReportId;
            CollectionId = aCollectionId;
            ProjectId = aProjectId;
            ElementIsLocked = aElementIsLocked;
            EstimatedFoldPanelHeight = aEstimatedFoldPanelHeight;
            ParentElementId = aParentElementId;
            RootId = aRootId;
            LinkedTaskId = aLinkedTaskId;
            TaskDisplayName = aTaskDisplayName;
            AdditionalMetaData = aAdditionalMetaData;
        }

        public StructureElementType Type { get; set; }
        public int ElementId { get; set; }

        /// <summary>
        /// Das geladene Element (ReportItem oder Chapter), null solange nicht geladen.
        /// </summary>
        public object Element { get; set; }

        public List<ProtocolStructureElement> SubElements { get; } = new List<ProtocolStructureElement>();
        public int? ParentElementId { get; set; }
        public int CacheFolderId { get; set; }
        public int ReportId { get; set; }
        public int CollectionId { get; set; }
        public int ProjectId { get; set; }
        public int? RootId { get; set; }
        public int? LinkedTaskId { get; set; }
        public string TaskDisplayName { get; set; }
        public float EstimatedFoldPanelHeight { get; set; }
        public bool ElementIsLocked { get; set; }
        public bool ReadOnly { get; set; }
        public bool Visible { get; set; } = true;
        public object AdditionalMetaData { get; set; }

        /// <summary>
        /// Gibt die Unterelemente frei und löst die Verweise auf die geladenen Elemente.
        /// </summary>
        public void Dispose()
        {
            foreach (ProtocolStructureElement lSubElement in SubElements)
            {
                lSubElement.Dispose();
            }
            SubElements.Clear();
            Element = null;
            AdditionalMetaData = null;
        }
    }
}
