/*
 * Describes a task type with name, description and a display brush that is not persisted. Default
 * types localize their name through a key built with a "TaskName_" prefix, while others show Name
 * as entered.
 */
using Gartetix.GartetixX.Localization;
using System;
using System.Text;
using System.Windows;
using System.Drawing;
using Gartetix.GartetixX.EntityLogging;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class TaskItemType : ModelBase
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskItemTypeID { get; set; }
        [NotMappedAttribute]
        public override int ID { get { return TaskItemTypeID; } }

        [Column(TypeName = "nvarchar")]
        public string Name { get; set; }
        [NotMappedAttribute]
        public override string DisplayName
        {
            get
            {
                if (IsDefault)
                    return ProLocalization.resMan.GetString("TaskName_" + Name);
                else
                    return Name;
            }
        }

        [Column(TypeName = "nvarchar")]
        public string Description { get; set; }
        
        public bool IsDefault { get; set; }
        [NotMappedAttribute]
        public Brush TypeBrush {
            get { return typeBrush; }
            set { typeBrush = value; }
        }
        [NotMappedAttribute]
        public override string FilterDisplayName { get { return DisplayName.ToLower(); } }

        #region Fields
        [NotMappedAttribute]
        Brush typeBrush;
        #endregion
    }
}
