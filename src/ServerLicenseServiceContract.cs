/*
 * Maps one service contract period to the LicenseServiceContract table: a status, a from and till
 * date, and an optional comment. A new instance defaults CreatedOnDate and fromDate to its
 * construction time and tillDate to one month later.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Gartetix.GartetixX.Data
{
    [Serializable]
    [Table("LicenseServiceContract")]
    public class ServerLicenseServiceContract
    {
        #region PrivateParameter
        /// <summary>
        /// Each initializer reads DateTime.Now separately, so the three defaults can differ by a
        /// few ticks.
        /// </summary>
        private DateTime _CreatedOnDate = DateTime.Now;
        private DateTime _fromDate = DateTime.Now;
        /// <summary>
        /// AddMonths keeps the time of day and clamps the day to a shorter month's end, so day 31
        /// becomes day 30 when the next month has 30 days.
        /// </summary>
        private DateTime _tilldate = DateTime.Now.AddMonths(1);
        #endregion
        #region PrimaryKey
        [Key()]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int License_Service_Contract_ID { get; set; }
        #endregion
        #region Properties
        [Required()]
        public DateTime CreatedOnDate
        {
            get
            {
                return this._CreatedOnDate;
            }
            set
            {
                this._CreatedOnDate = value;
            }
        }
        [Required()]
        public Gartetix7LicenseServiceStatusEnum Status { get; set; }
        [Required()]
        public DateTime fromDate
        {
            get
            {
                return this._fromDate;
            }
            set
            {
                this._fromDate = value;
            }
        }
        /// <summary>
        /// Nothing here checks that tillDate lies after fromDate.
        /// </summary>
        [Required()]
        public DateTime tillDate
        {
            get
            {
                return this._tilldate;
            }
            set
            {
                this._tilldate = value;
            }
        }
        public string Comment { get; set; }
        #endregion
    }
}
