/*
 * Represents a file attached to a task, optionally through one of its comments, and builds display
 * strings for it: code plus name, a group label, the extension, and a date-and-user line. Each
 * name string prefers DocumentNameCustomized and falls back to DocumentNameWithExtension when the
 * custom name is null or whitespace.
 */
using Gartetix.GartetixX.Localization;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class TaskItemDocument : DocumentBase
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskItemDocumentID { get; set; }
        [NotMappedAttribute]
        public override int ID { get { return TaskItemDocumentID; } }

        public int TaskItemID { get; set; }
        [ForeignKey("TaskItemID")]
        public TaskItem TaskItem { get; set; }
        
        public int? TaskItemCommentID { get; set; }
        [ForeignKey("TaskItemCommentID")]
        public TaskItemComment TaskItemComment { get; set; }

        [NotMappedAttribute]
        public override string DocumentCodeAndNameFormatted
        {
            get
            {
                var code = Code != null ? Code : String.Empty;
                // Aligning code to least 3 characters length
                var length = 3;
                // Pads shorter codes with trailing spaces to three characters, so "A7" becomes "A7
                // " and the result reads "A7  report.pdf"; a null code yields three spaces, and
                // codes of three or more characters are left as they are.
                if (code.Count() < length)
                    for (int count = length - code.Count(), i = 0; i < count; i++)
                        code += " ";

                return string.Format("{0} {1}", code, string.IsNullOrWhiteSpace(DocumentNameCustomized) ? DocumentNameWithExtension : DocumentNameCustomized);
            }

        }
        [NotMappedAttribute]
        public string Group {
            // Yields the localized "Task" label for files attached directly to the task, otherwise
            // the comment's creation date in the current culture's short date format.
            get { return this.TaskItemComment == null ? ProLocalization.resMan.GetString("Task") : string.Format("{0}", this.TaskItemComment.CreationDate.ToShortDateString()); }
        }
        [NotMappedAttribute]
        public string FileExtension { get { return string.IsNullOrWhiteSpace(DocumentFullPath) ? string.Empty : Path.GetExtension(DocumentFullPath); } }
      
        public override string ToString()
        {
            return TaskDocumentCodeFormatted;
        }

        [NotMappedAttribute]
        public string TaskDocumentCodeFormatted
        {
            get
            {
                return string.Format("{0} - {1}", Code, string.IsNullOrWhiteSpace(DocumentNameCustomized) ? DocumentNameWithExtension : DocumentNameCustomized);
            }
        }

        [NotMappedAttribute]
        public string TaskDocumentDateAndUser
        {
            get
            {
                // Empty for files not attached through a comment; a missing CreatedBy prints
                // "<null>" instead of throwing.
                return this.TaskItemComment == null ? string.Empty : string.Format("{0} {1} {2}", this.TaskItemComment.CreationDate.ToShortDateString(), ProLocalization.resMan.GetString("by"), CreatedBy != null ? CreatedBy.UserName : "<null>");
            }
        }  
    }
}
