/*
 * A review request for one task. AddItemLogsToEntity attaches a list of logs to that task's
 * TaskItemLogs, loading the task from the given context when only its ID is known, and returns
 * false after logging a warning when no task is found or any step throws.
 */
using Gartetix.GartetixX.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using Gartetix.GartetixX.Log;
using static Gartetix.GartetixX.Log.ErrorLogger;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class TaskItemReviewRequest : ReviewRequest
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskItemReviewRequestID { get; set; }
        [NotMappedAttribute]
        public override int ID { get { return TaskItemReviewRequestID; } }

        public int TaskItemID { get; set; }
        [ForeignKey("TaskItemID")]
        public TaskItem TaskItem { get; set; }

        public bool AddItemLogsToEntity(List<ItemLog> lLogs, Entities aContext)
        {
            bool lReturn = true;

            try
            {
                // Queries only when the navigation is not loaded and the ID is positive, so a
                // request with TaskItemID 0 falls straight to the warning below.
                if (this.TaskItem == null && this.TaskItemID > 0)
                    this.TaskItem = aContext.TaskItems.FirstOrDefault(s => s.TaskItemID == this.TaskItemID);

                if (this.TaskItem == null)
                {
                    StaticLogger.Log(ErrorLogLevel.Warning, this, "No TaskItem attached/found to ReviewRequestID: " + this.TaskItemReviewRequestID.ToString());
                    lReturn = false;
                }
                else
                {
                    // Each entry must be a TaskItemLog; another ItemLog type throws on the cast,
                    // the catch returns false, and entries added before it remain in the
                    // collection.
                    foreach (ItemLog lItemLog in lLogs)
                        this.TaskItem.TaskItemLogs.Add((TaskItemLog)lItemLog);
                }

            }
            catch (Exception ex)
            {
                StaticLogger.Log(ErrorLogLevel.Warning, this, "Error while attaching TaskItemLogs to TakItem of ReviewRequestID: " + this.TaskItemReviewRequestID.ToString(), ex);
                lReturn = false;
            }

            return lReturn;
        }
    }
}
