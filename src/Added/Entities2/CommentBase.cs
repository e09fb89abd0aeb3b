// Eigener Projektcode: ergänzt, weil der erste Commit die Basisklasse CommentBase nicht enthielt.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Gemeinsame Basis der Kommentare zu Protokollpunkten (ReportItemComment) und Aufgaben (TaskItemComment).
    /// Die abgeleiteten Klassen liefern Schlüssel, Fremdschlüssel und die Bild-/Dokumentlisten.
    /// </summary>
    public abstract class CommentBase : ModelBase
    {
        protected CommentBase()
        {
        }

        [MaxLength]
        public string Comment { get; set; }

        [MaxLength]
        public string CommentRTF { get; set; }

        /// <summary>
        /// Bilder des Kommentars, wenn nur die Basisklasse bekannt ist (z.B. für neu hinzugefügte Bilder;
        /// DbContext.Entry(..).Collection(c => c.CommentImages) löst den Namen auf der Entität auf).
        /// Absichtlich ein Feld und kein Property: die abgeleiteten Klassen haben ein gleichnamiges
        /// Navigations-Property (CommentImages), das EF sonst nicht mehr abbilden würde.
        /// </summary>
        public readonly ICollection<ImageBase> CommentImages = new List<ImageBase>();

        /// <summary>
        /// Neu hinzugefügte Dokumente, wenn nur die Basisklasse bekannt ist (Feld aus demselben Grund wie CommentImages).
        /// </summary>
        public readonly ICollection<DocumentBase> CommentDocuments = new List<DocumentBase>();

        /// <summary>
        /// Datum und Verfasser des Kommentars, z.B. für Protokolleinträge.
        /// </summary>
        [NotMapped]
        public string DateAndName
        {
            get
            {
                return string.Format("{0} {1}", CreationDate.ToString("g"), CreatedBy != null ? CreatedBy.UserName : string.Empty).Trim();
            }
        }

        /// <summary>
        /// Hängt die Protokolleinträge an den Protokollpunkt bzw. die Aufgabe, zu der der Kommentar gehört.
        /// </summary>
        /// <param name="aLogs">Protokolleinträge (ReportItemLog bzw. TaskItemLog)</param>
        /// <param name="aContext">Datenbankkontext</param>
        /// <returns><c>true</c>, wenn alle Einträge angehängt werden konnten</returns>
        public bool AddItemLogsToEntity(List<ItemLog> aLogs, Entities aContext)
        {
            bool lReturn = true;
            try
            {
                if (this is ReportItemComment lReportItemComment)
                {
                    if (lReportItemComment.ReportItem == null && lReportItemComment.ReportItemID > 0)
                    {
                        lReportItemComment.ReportItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == lReportItemComment.ReportItemID);
                    }
                    if (lReportItemComment.ReportItem == null)
                    {
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Warning, "CommentBase.AddItemLogsToEntity", "No ReportItem attached/found to ReportItemCommentID: " + lReportItemComment.ReportItemCommentID.ToString(), null);
                        lReturn = false;
                    }
                    else
                    {
                        foreach (ItemLog lItemLog in aLogs)
                        {
                            lReportItemComment.ReportItem.ReportItemLogs.Add((ReportItemLog)lItemLog);
                        }
                    }
                }
                else if (this is TaskItemComment lTaskItemComment)
                {
                    if (lTaskItemComment.TaskItem == null && lTaskItemComment.TaskItemID > 0)
                    {
                        lTaskItemComment.TaskItem = aContext.TaskItems.FirstOrDefault(s => s.TaskItemID == lTaskItemComment.TaskItemID);
                    }
                    if (lTaskItemComment.TaskItem == null)
                    {
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Warning, "CommentBase.AddItemLogsToEntity", "No TaskItem attached/found to TaskItemCommentID: " + lTaskItemComment.TaskItemCommentID.ToString(), null);
                        lReturn = false;
                    }
                    else
                    {
                        foreach (ItemLog lItemLog in aLogs)
                        {
                            lTaskItemComment.TaskItem.TaskItemLogs.Add((TaskItemLog)lItemLog);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "CommentBase.AddItemLogsToEntity", ex.Message, ex);
                lReturn = false;
            }
            return lReturn;
        }
    }
}
