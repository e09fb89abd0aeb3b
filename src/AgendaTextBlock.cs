/*
 * Defines the entity that places one text block template into an agenda at a given position. It
 * holds a database-generated key, the template reference, a position value, and the required
 * owning agenda, which is paired with Agenda.AgendaTextBlocks.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class AgendaTextBlock : ModelBase
    {
        #region Id properties (Primary Key: Yes; Foreign Key: No, Field Type: Int, System Type: Int32)

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AgendaTextBlockID { get; set; }

        #endregion

        #region Not mapped properties

        [NotMapped]
        public override int ID
        {
            get { return AgendaTextBlockID; }
        }

        #endregion

        #region Foreign key properties

        public int TextBlockTemplateID { get; set; }

        /// <summary>
        /// Has no ForeignKey attribute. TextBlockTemplateID matches the navigation name plus "ID",
        /// which EF's convention picks up as the foreign key.
        /// </summary>
        public TextBlockTemplate TextBlockTemplate { get; set; }

        public TextblockPosition AgendaTextBlockPosition { get; set; }

        public int AgendaID { get; set; }

        [ForeignKey("AgendaID")]
        public Agenda Agenda { get; set; }

        #endregion
    }
}
