using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Quasi Session - as we can't reference it because it is in Gartetix.GartetixX.DataLayer in GartetixXManager
    /// </summary>
    public class LicenceUsage
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int LicenceUsageID { get; set; }

        [Column(TypeName = "nvarchar")]
        public string LocalIPAddress { get; set; }

        public int? UserID { get; set; }

        [ForeignKey("UserID")]
        public User User { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime ClientLastConnectionDate { get; set; }

        [Column(TypeName = "nvarchar")]
        public string GartetixUserName { get; set; }

        public bool IsCurrentlyInLaptopMode { get; set; }

        /// <summary>
        /// Nullable, so a usage row can exist without a log row.
        /// </summary>
        public int? LicenceLogID { get; set; }

        [ForeignKey("LicenceLogID")]
        public LicenceLog LicenceLog { get; set; }

        public LicenceTypes LicenceType { get; set; }

        /// <summary>
        /// It is not sure that this is true, but just so to be sure if we can create sessions and shift
        /// stuff around we need this
        /// </summary>
        [Column(TypeName = "nvarchar")]
        public string ComputerName { get; set; }

        /// <summary>
        /// Tool to recognize the computer
        /// </summary>
        /// <value>The system fingerprint.</value>
        [Column(TypeName = "nvarchar")]
        public string SystemFingerprint { get; set; }

        [Column(TypeName = "nvarchar")]
        public string LicenceNumber { get; set; }

        public bool IsCollabLicence { get; set; }

        /// <summary>
        /// Worked out from stored fields on every read and not saved in the database.
        /// </summary>
        [NotMapped]
        public InternalLicenceType InternalLicenceType
        {
            get
            {
                // Checks run in order: the scheduler user name wins over both flags, and laptop
                // mode wins over the collab flag when both are set.
                var internalfloatingLicenceType = InternalLicenceType.NotDetermined;
                if (GartetixUserName == "SchedulerUser")
                {
                    internalfloatingLicenceType = InternalLicenceType.Job;
                }
                else if (IsCurrentlyInLaptopMode == false && IsCollabLicence == false)
                {
                    internalfloatingLicenceType = InternalLicenceType.Desktop;
                }
                else if (IsCurrentlyInLaptopMode == true)
                {
                    internalfloatingLicenceType = InternalLicenceType.Laptop;
                }
                else if (IsCollabLicence == true)
                {
                    internalfloatingLicenceType = InternalLicenceType.Collab;
                }

                return internalfloatingLicenceType;
            }
        }

        /// <summary>
        /// Gets or sets the binding licence image.
        /// </summary>
        /// <value>The binding licence image.</value>
        [NotMapped]
        public byte[] BindingLicenceImage { get; set; }

        [NotMapped]
        public string LicenceTag
        {
            get
            {
                // Ends with a newline so several tags can be appended into one text; the date is
                // formatted with the current culture.
                return $"[{GartetixUserName}, Last connection: {ClientLastConnectionDate}, Currently in LaptopMode {IsCurrentlyInLaptopMode}]\n";
            }
        }
    }
}
