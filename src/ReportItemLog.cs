/*
 * Records one change to a report item as a log entity. It stores the module, method, change type,
 * before and after text, report ID and report code.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Gartetix.GartetixX.EntityLogging;

namespace Gartetix.GartetixX.Data
{
    public class ReportItemLog : ItemLog
	{
		public ReportItemLog()
		{
		}

		/// <summary>
		/// The resolved report code is stored with the entry, so the log shows which report it
		/// belonged to.
		/// </summary>
		public ReportItemLog(CurrentUserEnvironment aEnvironment, LogModule aModule, LogMethod aMethod, LogType aType, string aChangeFromEntity, string aChangeToEntity, int aReportID, string aReportCode, Entities aContext = null, string aChangeSubEntity = null)
		{
			this.ModuleName = aModule;
			this.MethodName = aMethod;
			this.TypeChange = aType;
			// Null before or after values are stored as empty strings; only the sub-entity text
			// may stay null.
			if (aChangeFromEntity == null)
			{
				this.ChangeFromEntity = string.Empty;
			}
			else
			{
				this.ChangeFromEntity = aChangeFromEntity;
			}
			if (aChangeToEntity == null)
			{
				this.ChangeToEntity = string.Empty;
			}
			else
			{
				this.ChangeToEntity = aChangeToEntity;
			}
			this.ReportID = aReportID;
			// Creation and last-modified fields start out equal, both set from the clock and the
			// current user of the given environment.
			this.CreationDate = System.DateTime.Now;
			this.CreatedByID = aEnvironment.CurrentUser.UserID;
			this.LastModifiedDate = this.CreationDate;
			this.LastModifiedByID = this.CreatedByID;
			this.ChangedSubEntity = aChangeSubEntity;

			// An explicit non-blank code wins. Otherwise the report is looked up by ReportID in
			// aContext, and the literal text "NULL" is stored when there is no context or no
			// matching report.
			string reportCode = string.Empty;
			if (!string.IsNullOrWhiteSpace(aReportCode))
			{
				reportCode = aReportCode;
			}
			else if (aContext != null)
			{
				var report = aContext.Reports.FirstOrDefault(s => s.ReportID == this.ReportID);
				reportCode = report != null ? report.ReportCode : "NULL";
			}
			else
			{
				reportCode = "NULL";
			}
			ReportCode = reportCode;
		}



		#region *** Properties ***
		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		public  int ReportItemLogID { get; set; }

		[NotMapped]
		public override int ID => ReportItemLogID;

		[DefaultValue(LogModule.ReportItem)]
		public override Gartetix.GartetixX.EntityLogging.LogModule ModuleName { get; set; }
			

		public int ReportItemID { get; set; }
		[ForeignKey("ReportItemID")]
		public ReportItem ReportItem { get; set; }
		public int ReportID { get; set; }
		[ForeignKey("ReportID")]
		public Report Report { get; set; }
		
		public string ReportCode { get; set; }
		#endregion 
	}
}
