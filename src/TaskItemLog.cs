/*
 * A log entry tied to one task. The five-argument constructor fills the log fields from its
 * arguments and stamps both creation and last modification with the current local time and the
 * current user's ID.
 */
using Newtonsoft.Json.Linq;
using Gartetix.GartetixX.EntityLogging;
using System;
using System.Threading.Tasks;
using System.Text.Json;
using Newtonsoft.Json;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class TaskItemLog : ItemLog
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskItemLogID { get; set; }
        [NotMappedAttribute]
        public override int ID { get { return TaskItemLogID; } }
        /// <summary>
        /// DefaultValue is descriptive metadata and does not assign the property; the five-argument
        /// constructor sets it from aModule.
        /// </summary>
        [DefaultValue(LogModule.Task)]
        public override LogModule ModuleName { get; set; }

        public int TaskItemID { get; set; }
        [ForeignKey("TaskItemID")]
        public TaskItem TaskItem { get; set; }

        public TaskItemLog()
            : base()
        {
        }

        public TaskItemLog(LogModule aModule, LogMethod aMethod, LogType aType, string aChangeFromEntity, string aChangeToEntity)
            : base()
        {
            ModuleName = aModule;
            MethodName = aMethod;
            TypeChange = aType;
            // Null change texts are stored as empty strings.
            ChangeFromEntity = aChangeFromEntity == null ? string.Empty : aChangeFromEntity;
            ChangeToEntity = aChangeToEntity == null ? string.Empty : aChangeToEntity;
            CreationDate = DateTime.Now;
            // Requires RightsManager.UserEnvironment.CurrentUser to be set; a null anywhere in
            // that chain throws NullReferenceException.
            CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
            LastModifiedDate = CreationDate;
            LastModifiedByID = CreatedByID;
        }
    }
}
