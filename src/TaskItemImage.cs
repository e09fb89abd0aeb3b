/*
 * Represents an image attached to a task, and optionally to one of its comments, and derives
 * display strings from that link: a group label, a name prefixed with the comment date, and a
 * date-and-user line. Without a comment, each falls back to its task-level form.
 */
using Gartetix.GartetixX.Localization;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class TaskItemImage : ImageBase
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskItemImageID { get; set; }
        [NotMappedAttribute]
        public override int ID { get { return TaskItemImageID; } }

        public int TaskItemID { get; set; }
        [ForeignKey("TaskItemID")]
        public TaskItem TaskItem { get; set; }

        public int? TaskItemCommentID { get; set; }
        [ForeignKey("TaskItemCommentID")]
        public TaskItemComment TaskItemComment { get; set; }
        [NotMappedAttribute]
        public string TaskItemImageGroup
        {
            get { return this.TaskItemComment == null ? ProLocalization.resMan.GetString("Task") : string.Format("{0}", this.TaskItemComment.CreationDate.ToShortDateString()); }
        }
        [NotMappedAttribute]
        public string TaskItemImageNameFormatted
        {
            get
            {
                // With a comment the name reads "<short date> - <ImageNameFormatted>"; without one
                // it is ImageNameFormatted alone.
                return this.TaskItemComment == null ? this.ImageNameFormatted : string.Format("{0} - {1}", this.TaskItemComment.CreationDate.ToShortDateString(), this.ImageNameFormatted);
            }
        }

        [NotMappedAttribute]
        public string TaskImageDateAndUser
        {
            get
            {
                // Empty when there is no comment; a null CreatedBy prints "<null>".
                return this.TaskItemComment == null ? string.Empty : string.Format("{0} {1} {2}", this.TaskItemComment.CreationDate.ToShortDateString(), ProLocalization.resMan.GetString("by"), CreatedBy != null ? CreatedBy.UserName : "<null>");
            }
        }     
    }
}
