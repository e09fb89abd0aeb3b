/*
 * Entity row holding a license number, a program version number, an execution count, and the first
 * and last execution times.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{


    #region Server Model Classes

    public class ServerExecutionLogModels
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }
        /// <summary>
        /// Both strings are required, so validation and the mapped schema reject null values here.
        /// </summary>
        [Required]
        public string Gartetix7LicenseNumber { get; set; }
        [Required]
        public string GartetixXVersionNumber { get; set; }
        public int NumberOfExecutions { get; set; }
        public DateTime FirstExecution { get; set; }
        public DateTime LastExecution { get; set; }

    }

    #endregion
}
