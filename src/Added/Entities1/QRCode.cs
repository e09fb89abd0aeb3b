// Eigener Projektcode: ergänzt, weil der erste Commit die Entität QRCode nicht enthielt.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// QR-Code eines Projekts (Tabelle dbo.QRCodes) mit eigenen Merkmalswerten.
    /// </summary>
    public partial class QRCode : ModelBase
    {
        /// <summary>
        /// The constructor creates the attribute value list, so a new QR code can take values
        /// before it is saved. The getter below also rebuilds it if it is set to null.
        /// </summary>
        public QRCode()
        {
            _qrCodeAttributeValues = new List<QRCodeAttributeValue>();
        }

        #region ModelBase functionalities
        /// <summary>
        /// This is the identity key, assigned by the database. It is 0 until the QR code has been
        /// saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int QRCodeID { get; set; }

        /// <summary>
        /// JSON writes ID under the name "QRCodeID".
        /// </summary>
        [JsonProperty(nameof(QRCodeID))]
        [NotMapped]
        public override int ID => QRCodeID;
        #endregion ModelBase functionalities

        #region QRCode - Projekt
        /// <summary>
        /// This is a non-nullable int, so every QR code must point to a project. A value of 0 means
        /// no project has been set yet.
        /// </summary>
        public int ProjectID { get; set; }

        [ForeignKey(nameof(ProjectID))]
        public virtual Project Project { get; set; }
        #endregion QRCode - Projekt

        #region QRCode - QRCodeAttributeValues
        private ICollection<QRCodeAttributeValue> _qrCodeAttributeValues;
        /// <summary>
        /// This is the inverse of QRCodeAttributeValue.QRCode.
        /// </summary>
        [InverseProperty(nameof(QRCodeAttributeValue.QRCode))]
        public virtual ICollection<QRCodeAttributeValue> QRCodeAttributeValues
        {
            // A null field is replaced by a new empty List on read. That List keeps insertion
            // order and duplicates.
            get => _qrCodeAttributeValues ?? (_qrCodeAttributeValues = new List<QRCodeAttributeValue>());
            set => _qrCodeAttributeValues = value;
        }
        #endregion QRCode - QRCodeAttributeValues
    }
}
