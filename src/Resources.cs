/*
 * Exposes images embedded in this assembly. Each Bitmap property opens its manifest resource
 * stream and builds a new Bitmap on every access, so each caller owns the returned image and
 * should dispose it.
 */
using System.Drawing;
using System.Reflection;


namespace Gartetix.GartetixX.Data
{
    public static class Resources
    {

        /// <summary>
        /// A resource name that does not match yields a null stream, and the Bitmap constructor
        /// then throws.
        /// </summary>
        public static Bitmap MSSQL => new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Gartetix.GartetixX.Data.Resources.MSSQL.png"));
        public static Bitmap PostgreSQL => new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Gartetix.GartetixX.Data.Resources.PostgreSQL.png"));
        public static Bitmap SQLite => new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Gartetix.GartetixX.Data.Resources.SQLite.png"));
        public static Bitmap MSSQLCE => new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Gartetix.GartetixX.Data.Resources.MSSQLCE.png"));
        /// <summary>
        /// A static field, loaded once when the class is first used; GetObject returns null for an
        /// unknown key, and the cast then leaves the field null.
        /// </summary>
        public static Icon MSSQLIcon = (Icon)Properties.Resources.ResourceManager.GetObject("MsSqlIcon");
    }
}
