/*
 * Ties a SettingBase entry to its owning user through the UserID foreign key.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class UserSetting : SettingBase
    {
        public int UserID { get; set; }

        [ForeignKey("UserID")]
        public User User { get; set; }
    }
}
