/*
 * Entity mapped to the UserModel table, holding a user's generated key, required identifier and
 * company name, optional first name, family name and headquarters, and a status.
 */
using System;
using System.ComponentModel.DataAnnotations;

using System.ComponentModel.DataAnnotations.Schema;


namespace Gartetix.GartetixX.Data
{
    #region Server Model Classes

        [Table("UserModel")]
        [Serializable]
        public class ServerUserModels
        {
            [Key]
            [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
            public int UserID { get; set; }
            [Required]
            public int User_Identifier { get; set; }
            public string? User_Firstanme { get; set; }
            public string? User_Familyname { get; set; }
            public string? User_Headquarter { get; set; }
            [Required]
            public string User_Company_Name { get; set; }


            /// <summary>
            /// Plain backing field for User_Status; since the enum is a value type it is never
            /// null, and a new object starts at the enum's zero value.
            /// </summary>
            private UserStatusEnum _User_Status;
            [Required]
            public UserStatusEnum User_Status
            {
                get { return _User_Status; }
                set { _User_Status = value; }
            }
        }

        #endregion
}
