/*
 * Entity mapped to the UpdateModel table, holding one update package: its major, minor and build
 * version, status, target module, file bytes with name and path, an online and offline time, and
 * an optional release note link.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    #region Server Model Classes

    [Table("UpdateModel")]
    [Serializable]
    public class ServerUpdateModels
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Update_ID { get; set; }
        [Required]
        public int Update_VersionMajor { get; set; }
        [Required]
        public int Update_VersionMinor { get; set; }
        [Required]
        public int Update_VersionBuild { get; set; }
        [Required]
        public UpdateStatusEnum UpdateStatus { get; set; }
        [Required]
        public LicenseForModuleUpdateEnum RelevantForModule { get; set; }
        /// <summary>
        /// The whole update file is kept as a byte array in this row.
        /// </summary>
        [Required]
        public byte[] Update_File { get; set; }
        [Required]
        public string Filename { get; set; }
        [Required]
        public string FilePath { get; set; }

        /// <summary>
        /// Defaults to the local time at which the object is constructed, unless a value is set or
        /// loaded.
        /// </summary>
        private DateTime _Setonline = DateTime.Now;
        [Required]

        public DateTime SetOnline
        {
            get { return _Setonline; }
            set { _Setonline = value; }
        }

        /// <summary>
        /// Defaults to DateTime.MaxValue, the latest date the type can hold, unless a value is set
        /// or loaded.
        /// </summary>
        private DateTime _Setoffline = DateTime.MaxValue;
        [Required]

        public DateTime Setoffline
        {
            get { return _Setoffline; }
            set { _Setoffline = value; }
        }
        public string? Releasenotelink { get; set; }

    }

    #endregion
}
