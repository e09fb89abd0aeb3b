/*
 * Describes a task status with name, description, color and brush. Default entries show Name
 * localized as a resource key, others show it as entered; of the color and brush, only the color
 * is persisted, as one ARGB integer.
 */
using Gartetix.GartetixX.Localization;
using System;
using System.Text;
using System.Drawing;
using Gartetix.GartetixX.EntityLogging;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class TaskItemStatus : ModelBase
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskItemStatusID { get; set; }
        [NotMappedAttribute]
        public override int ID { get { return TaskItemStatusID; } }

        [Column(TypeName = "nvarchar")]
        public string Name { get; set; }
        [NotMappedAttribute]
        public override string DisplayName
        {
            get
            {
                if (IsDefault)
                    return ProLocalization.resMan.GetString(Name);
                else
                    return Name;
            }
        }
        
        [Column(TypeName = "nvarchar")]
        public string Description { get; set; }
        
        public bool IsDefault { get; set; }
        /// <summary>
        /// Mapped column backing StatusColor: saving reads ToArgb and loading calls FromArgb, so
        /// the unmapped StatusColor and this value stay in step.
        /// </summary>
        public int StatusColorArgb { get { return StatusColor.ToArgb(); } set { StatusColor = System.Drawing.Color.FromArgb(value); } }
        [NotMappedAttribute]
        public System.Drawing.Color StatusColor { get; set; }
        /// <summary>
        /// Not mapped and not derived from StatusColor; changing the color leaves the brush as it
        /// was.
        /// </summary>
        [NotMappedAttribute]
        public System.Drawing.Brush StatusBrush { get; set; }
        [NotMappedAttribute]
        public override string FilterDisplayName { get { return DisplayName.ToLower(); } }
    }
}
