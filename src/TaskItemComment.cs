/*
 * Stores a comment on a task together with the documents and images attached to that comment. The
 * inverse-property links pair these collections with the TaskItemComment navigation on
 * TaskItemDocument and TaskItemImage, whose nullable TaskItemCommentID lets a file belong to the
 * task alone.
 */
using Gartetix.GartetixX.Localization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Gartetix.GartetixX.EntityLogging;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Principal;

namespace Gartetix.GartetixX.Data
{
    public class TaskItemComment : CommentBase
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskItemCommentID { get; set; }
        [NotMappedAttribute]
        public override int ID { get { return TaskItemCommentID; } }

        public int TaskItemID { get; set; }
        [ForeignKey("TaskItemID")]
        public TaskItem TaskItem { get; set; }

        [InverseProperty("TaskItemComment")]
        public virtual ICollection<TaskItemDocument> CommentDocuments { 
            get
            {
                // Each read stores and returns a new List copy of the current collection, so items
                // carry over but the instance differs between reads; a null field becomes an empty
                // HashSet.
                return _commentDocuments = _commentDocuments != null ? _commentDocuments.ToList() : new HashSet<TaskItemDocument>();
            }
            set
            {
                _commentDocuments = value;
            }
        }
        [InverseProperty("TaskItemComment")]
        public virtual ICollection<TaskItemImage> CommentImages
        {
            get
            {
                // Created on first read and kept, so later reads return the same set.
                return _commentImages ?? (_commentImages = new HashSet<TaskItemImage>());
            }
            set
            {
                _commentImages = value;
            }
        }

        #region Fields
        private ICollection<TaskItemDocument> _commentDocuments;
        private ICollection<TaskItemImage> _commentImages;
        #endregion
    }
}
