using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace Gartetix.GartetixX.Data {
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class migration_21 : DbMigration, IMigrationMetadata {

        #region |   DB Migrations   |

        string IMigrationMetadata.Id {
            get { return "201812211457585_migration_21"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_21));
        
        public migration_21() {
        }
    
        #endregion
    }
}
