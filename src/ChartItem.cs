using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Gartetix.GartetixX.Constants;

namespace Gartetix.GartetixX.Data {
	/// <summary>
	/// Class to represent charting types for additional applications in the tool.
	/// </summary>
	public class ChartItem : ModelBase {

		/// <summary>
		/// Chart ID from database
		/// </summary>
		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		public int ChartItemID { get; set; }

		/// <summary>
		/// NotMapped because ID only mirrors ChartItemID, the identity key, so no second column is
		/// stored.
		/// </summary>
		[NotMapped]
		public override int ID {
			get {
				// Read-only and computed on each call, so ID always follows whatever ChartItemID
				// currently holds.
				return this.ChartItemID;
			}
		}

		/// <summary>
		/// Short describing the chart
		/// </summary>
		public string ChartItemShort { get; set; }
		
		/// <summary>
		/// Indicates whether the chart needs survey year as an input.
		/// Not supposed to be set - only to be read.
		/// Set by the micro service based on the chart configurations.
		/// </summary>
		public bool NeedsYear { get; set; }

		/// <summary>
		/// More detailed description of the chart
		/// </summary>
		[Column(TypeName = "nvarchar")]
		public string ChartItemDescription { get; set; }
		
		/// <summary>
		/// Query for evaluation of the chart
		/// </summary>
		[Column(TypeName = "nvarchar")]
		[MaxLength]
		public string ChartItemSQL { get; set; }

		/// <summary>
		/// Defines the view type of this chartitems
		/// </summary>
		public ChartViewType ChartViewType { get; set; }
		
		/// <summary>
		/// Method return ChartItemShort
		/// </summary>
		public override string ToString() {
			// Returns null when ChartItemShort was never set, since the property has no default.
			return this.ChartItemShort;
		}
	}
}
