/*
 * Keeps a table of upgrade keys, each optionally tied to an entity ID, so that upgrade steps can
 * be looked up, recorded and removed. Each static method takes an optional context; when none is
 * given it opens the default one and disposes it before returning. Keys are lowercased on both
 * lookup and insert, so "AddCol" and "addcol" are the same key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using Gartetix.GartetixX;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public class TableUpgrade
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TableUpgradeID { get; set; }

        [Column(TypeName = "nvarchar")]
        public string TableUpgradeKey { get; set; }

        public int? EntityId { get; set; }

        public bool IsGartetixXUpgrade { get; set; }

        public static bool KeyExists(string aTableUpgradeKey, int? aEntityId, Entities aContext = null)
        {
            Entities actx = aContext == null ? CurrentState.GetDefaultEntities() : aContext;

            bool result = actx.TableUpgrades.Any(u => u.TableUpgradeKey == aTableUpgradeKey.ToLower() && u.EntityId == aEntityId);

            if (aContext == null)
            {
                actx.Dispose();
            }

            return result;
        }


        public static void AddKey(string aTableUpgradeKey, int? aEntityId, bool aIsGartetixXUpgrade = false, Entities aContext = null)
        {
            Entities actx = aContext == null ? CurrentState.GetDefaultEntities() : aContext;

            // The existence check keeps a key and entity pair from being added twice. SaveChanges
            // runs at once, so on a shared context it also commits any other pending changes.
            if (!actx.TableUpgrades.Any(u => u.TableUpgradeKey == aTableUpgradeKey.ToLower() && u.EntityId == aEntityId))
            {
                var Keytorec = new TableUpgrade() { TableUpgradeKey = aTableUpgradeKey.ToLower(), EntityId = aEntityId, IsGartetixXUpgrade = aIsGartetixXUpgrade };

                actx.TableUpgrades.Add(Keytorec);

                actx.SaveChanges();
            }

            if (aContext == null)
            {
                actx.Dispose();
            }
        }

        public static void DeleteKey(string aTableUpgradeKey, int? aEntityId, Entities aContext = null)
        {
            Entities actx = aContext == null ? CurrentState.GetDefaultEntities() : aContext;

            // Removes only the first matching row; a key that is not found leaves the table
            // unchanged and saves nothing.
            var DbRec = actx.TableUpgrades.FirstOrDefault(u => u.TableUpgradeKey == aTableUpgradeKey.ToLower() && u.EntityId == aEntityId);
            if (DbRec != null)
            {
                actx.TableUpgrades.Remove(DbRec);

                actx.SaveChanges();
            }

            if (aContext == null)
            {
                actx.Dispose();
            }
        }

        /// <summary>
        /// Display text: entity 5 with key "addcol" gives "(5) addcol", and a null entity gives
        /// "(NULL) addcol".
        /// </summary>
        [NotMapped]
        public string EntityAndKey
        {
            get
            {
                string srvid = "NULL";
                if (EntityId != null)
                {
                    srvid = EntityId.Value.ToString();
                }
                return string.Format("({0}) {1}", srvid, TableUpgradeKey);
            }
        }



    }
}
