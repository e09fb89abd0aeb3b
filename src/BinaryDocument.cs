/*
 * Database entity holding a document's bytes in two versions, the original and an optional
 * modified one, with an unmapped property that picks which version to use.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing.Drawing2D;

namespace Gartetix.GartetixX.Data
{
    public class BinaryDocument : ModelBase
    {
        #region Properties
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int BinaryDocumentID { get; set; }
        [NotMappedAttribute]
        public override int ID
        { get { return BinaryDocumentID; } }

        [MaxLength]
        public byte[] OriginalDocument { get; set; }
        [MaxLength]
        public byte[] ModifiedDocument { get; set; }

        [NotMapped]
        public byte[] ModifiedOrOriginalDocument
        {
            get
            {
                // A non-null modified copy wins, even when it is an empty array; otherwise the
                // original is returned, which may itself be null.
                if (ModifiedDocument != null)
                {
                    return ModifiedDocument;
                }

                return OriginalDocument;
            }
        }
        #endregion
    }
}
