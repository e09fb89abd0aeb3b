/*
 * Links an involved record to one task through the TaskItemID foreign key; the class adds nothing
 * else to InvolvedBase.
 */
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.EntityLogging;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class TaskItemInvolved : InvolvedBase
    {
        public int TaskItemID { get; set; }
        [ForeignKey("TaskItemID")]
        public TaskItem TaskItem { get; set; }
    }
}
