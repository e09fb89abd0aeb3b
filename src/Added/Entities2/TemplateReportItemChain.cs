// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TemplateReportItemChain nicht enthielt.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Vorlage für die Protokollpunkte (Punktkette) mit ihren Punkt- und Beteiligten-Vorlagen.
    /// </summary>
    public class TemplateReportItemChain : TemplateXBase
    {
        private ICollection<TemplateReportItem> _templateReportItem;
        private ICollection<TemplateInvolved> _templateInvolved;

        /// <summary>
        /// Identity key generated by the database; the overridden ID, and so TemplateID from
        /// TemplateXBase, return this value.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TemplateReportItemChainID { get; set; }

        [NotMapped]
        public override int ID => TemplateReportItemChainID;

        /// <summary>
        /// InverseProperty pairs this collection with TemplateReportItem.TemplateReportItemChain,
        /// so both sides map to one relationship over TemplateReportItemChainID.
        /// </summary>
        [InverseProperty("TemplateReportItemChain")]
        public virtual ICollection<TemplateReportItem> TemplateReportItem
        {
            // Creates an empty HashSet on first read, so the getter never returns null and callers
            // can add items without a check.
            get { return _templateReportItem ?? (_templateReportItem = new HashSet<TemplateReportItem>()); }
            set { _templateReportItem = value; }
        }

        [InverseProperty("TemplateReportItemChain")]
        public virtual ICollection<TemplateInvolved> TemplateInvolved
        {
            // Same lazy creation; after the setter assigns null, the next read yields a fresh
            // empty set.
            get { return _templateInvolved ?? (_templateInvolved = new HashSet<TemplateInvolved>()); }
            set { _templateInvolved = value; }
        }
    }
}
