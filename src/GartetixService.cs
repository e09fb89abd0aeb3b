using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Class that represents a single sGARTETIX X service available to a specific customer
    /// </summary>
    public class GartetixService
    {
        #region Properties

        /// <summary>
        /// The unique identifier for this service
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int GartetixServiceID { get; set; }

        /// <summary>
        /// The customer that is allowed to use this service
        /// </summary>
        public int Gartetix7LicenceCustomerID { get; set; }

        /// <summary>
        /// The service will be available to this customer
        /// </summary>
        [ForeignKey("Gartetix7LicenceCustomerID")]
        public Gartetix7LicenceCustomer Gartetix7LicenceCustomer { get; set; }

        /// <summary>
        /// The date the service should be shown to the client
        /// </summary>
        public DateTime? ServiceStartDate { get; set; }

        /// <summary>
        /// The date the service should not be visible to the client anymore
        /// </summary>
        public DateTime? ServiceEndDate { get; set; }

        #endregion
    }
}
