/*
 * Describes one logged work entry: the module and method that produced it, free text, an optional
 * item reference and an optional creating user. It does not derive from ModelBase, and its
 * creation time is captured when the object is constructed.
 */
using System;
using System.Text.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Gartetix.GartetixX.Localization;
using System.ComponentModel;

namespace Gartetix.GartetixX.Data
{
    public class WorkLog
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int WorkLogId { get; set; }
        public string ModuleName { get; set; }
        public string MethodName { get; set; }
        public string LogText { get; set; }
        public int? ItemId { get; set; }
        /// <summary>
        /// Initialized with local time at construction; the setter lets loaded or supplied values
        /// overwrite it.
        /// </summary>
        private DateTime _creationDate = DateTime.Now;
        [ReadOnly(true)]
        public DateTime CreationDate
        {
            get 
            {
                return _creationDate;
            }
            set 
            {
                _creationDate = value;
            }
        }


        public int? CreatedByID { get; set; }
        [ForeignKey("CreatedByID")]
        public User CreatedBy { get; set; }
    }
}
