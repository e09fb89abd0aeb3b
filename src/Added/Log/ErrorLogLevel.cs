// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
namespace Gartetix.GartetixX.Log
{
    /// <summary>
    /// Schweregrad eines Eintrags im Fehlerprotokoll (<see cref="ErrorLogger"/>).
    /// Die Varianten des Codes verwenden unterschiedliche Namen (Error/ERROR/_4_ERROR/Level4_Error ...),
    /// deshalb enthaelt die Aufzaehlung alle verwendeten Werte, grob nach Schwere geordnet.
    /// </summary>
    public enum ErrorLogLevel
    {
        // Kein Level
        None,

        // Ablaufverfolgung und Entwicklung
        Trace,
        TraceAllX,
        TraceNoEntryLog,
        NotificationTrace,
        Verbose,
        Full,
        Detail,
        Diagnostic,
        Debug,
        DEBUG,
        DebugCommit,
        ErrorDebugX,
        DEV,
        Assert,

        // Information
        Info,
        INFO,
        _6_INFO,
        Information,
        Message,
        Notice,
        Hint,
        Event,
        Normal,
        Medium,
        PROCESS,
        Transaction,
        Production,
        Duty,
        AccessCheck,
        Always,

        // Warnungen
        Warn,
        Warning,
        WARNING,

        // Fehler
        Error,
        ERROR,
        _4_ERROR,
        Level4_Error,
        Exception,
        NotificationError,
        Severe,

        // Schwere Fehler
        Critical,
        Systemcritical,
        Highest,
        Fatal,
        FatalError,
        Emergency
    }
}
