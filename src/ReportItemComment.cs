/*
 * Maps a comment on a report item to the database, with a required link to its ReportItem. It
 * holds the documents and images whose ReportItemComment reference points back to it, and both
 * collection getters create an empty HashSet on first read.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public class ReportItemComment : CommentBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ReportItemCommentID { get; set; }

        [NotMapped]
        public override int ID => ReportItemCommentID;

        public int ReportItemID { get; set; }
        [ForeignKey("ReportItemID")]
        public ReportItem ReportItem { get; set; }
        

		private ICollection<ReportItemDocument> _commentDocuments;
		[InverseProperty("ReportItemComment")]
        public virtual ICollection<ReportItemDocument> CommentDocuments
        {
            get
			{
				// On first read an empty HashSet is stored. Each later read replaces the field
				// with a new List copy of its contents, so items added to an earlier returned list
				// are still carried over.
				if (_commentDocuments == null)
					_commentDocuments = new HashSet<ReportItemDocument>();
				else
					_commentDocuments = _commentDocuments.ToList();
				return _commentDocuments;
			}
            set { _commentDocuments = value; }
		}
		private ICollection<ReportItemImage> _commentImages;
        [InverseProperty("ReportItemComment")]
        public virtual ICollection<ReportItemImage> CommentImages
        {
            get
			{
				return _commentImages == null
					? _commentImages = new HashSet<ReportItemImage>()
					: _commentImages;
			}
            set { _commentImages = value; }
        }
	}
}
