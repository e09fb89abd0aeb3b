/*
 * Binds an attribute value row to one task: its own identity key and the TaskItemID foreign key
 * are stored, and ID and EntityID re-expose them under the names the AttributeValue base type
 * uses.
 */
using DevExpress.XtraEditors;
using Gartetix.GartetixX.Localization;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;
using System.Dynamic;
using System.Windows;

namespace Gartetix.GartetixX.Data
{
    [TypeConverter(typeof(AttributeValueConverter))]
    public class TaskItemAttributeValue : AttributeValue
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskItemAttributeValueID { get; set; }
        /// <summary>
        /// Not mapped, so it adds no column; reading ID returns the stored identity key.
        /// </summary>
        [NotMappedAttribute]
        public override int ID { get { return TaskItemAttributeValueID; } }

        public int TaskItemID { get; set; }
        [ForeignKey("TaskItemID")]
        public TaskItem TaskItem { get; set; }
        
        [NotMappedAttribute]
        public override int EntityID { get { return TaskItemID; } }
    }
}
