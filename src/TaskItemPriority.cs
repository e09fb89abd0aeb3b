/*
 * Describes a task priority with name, description and color. DisplayName localizes default
 * entries by using Name as the resource key, and the color is persisted as one ARGB integer.
 */
using Gartetix.GartetixX.Localization;
using System;
using System.Text;
using Gartetix.GartetixX.EntityLogging;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows;

namespace Gartetix.GartetixX.Data
{
    public class TaskItemPriority : ModelBase
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskItemPriorityID { get; set; }
        [NotMappedAttribute]
        public override int ID { get { return TaskItemPriorityID; } }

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
        /// This integer is the stored column; PriorityColor is not mapped and is rebuilt from it on
        /// load, e.g. opaque red is saved as -65536 (0xFFFF0000).
        /// </summary>
        public int PriorityColorArgb { get { return PriorityColor.ToArgb(); } set { PriorityColor = System.Drawing.Color.FromArgb(value); } }
        [NotMappedAttribute]
        public System.Drawing.Color PriorityColor { get; set; }
        /// <summary>
        /// Lower-cases with the current culture; a null DisplayName throws here.
        /// </summary>
        [NotMappedAttribute]
        public override string FilterDisplayName { get { return DisplayName.ToLower(); } }
    }
}
