/*
 * Describes the database row for one attribute value that belongs to a report. The row has its own
 * identity key and links to its report through ReportID. The two NotMapped overrides forward the
 * inherited ID and EntityID to those columns, so code that handles any AttributeValue can reach
 * the row key and the owning report's key without knowing this type.
 */
using Newtonsoft.Json;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Localization;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft;

namespace Gartetix.GartetixX.Data
{
    [System.ComponentModel.TypeConverter(typeof(AttributeValueConverter))]
    public class ReportAttributeValue : AttributeValue
    {
        #region Public Properties

        [Key]
        [DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int ReportAttributeValueID { get; set; }


        public int ReportID { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.ForeignKey("ReportID")]
        public Report Report { get; set; }

        #endregion

        #region [AttributeValue Implementations]

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override int ID { get { return this.ReportAttributeValueID; } }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override int EntityID { get { return this.ReportID; } }

        #endregion
    }
}
