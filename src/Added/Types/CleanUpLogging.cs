// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Art eines Datenmodells für die Protokollierung der Datenbereinigung.
    /// </summary>
    public enum DataModelType
    {
        Unknown,
        Log
    }

    /// <summary>
    /// Name der Entität, auf die sich ein Bereinigungs-Logeintrag bezieht.
    /// </summary>
    public enum EntityName
    {
        BinaryImageAsset
    }

    /// <summary>
    /// Logeintrag der Datenbereinigung (XControllerCleanDatabase.RemoveEmptyOrphanedBinaryImages).
    /// </summary>
    public class BaseLog
    {
        public EntityName EntityType { get; set; }
        public string Action { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Gemeinsame Basis der Geschäftsdaten-Modelle, deren Tabellen XControllerCleanDatabase.RemoveDeletedItems vollständig leert.
    /// </summary>
    public abstract class BaseModelBusiness
    {
    }

    /// <summary>
    /// Kurzform für Trace-Meldungen der Datenbereinigung.
    /// </summary>
    public static class LOG
    {
        public static void Trace(string aMessage)
        {
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Trace, "XControllerCleanDatabase", aMessage, null);
        }
    }

    /// <summary>
    /// Protokolliert die Schritte einer Bereinigung auf einem Datenbankkontext (mit Datenbankname, da mehrere Datenbanken bereinigt werden können).
    /// </summary>
    public class Actioner
    {
        private readonly Entities _context;

        public Actioner(Entities aContext)
        {
            _context = aContext;
        }

        public void InvokeLog(string aAction)
        {
            InvokeLog(aAction, "XControllerCleanDatabase");
        }

        public void InvokeLog(string aAction, string aSource)
        {
            string lDatabase = _context?.Database?.Connection?.Database;
            string lMessage = string.IsNullOrEmpty(lDatabase) ? aAction : string.Format("[{0}] {1}", lDatabase, aAction);
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, aSource, lMessage, null);
        }
    }
}
