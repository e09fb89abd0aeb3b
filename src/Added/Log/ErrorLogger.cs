// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Gartetix.GartetixX.Data;

namespace Gartetix.GartetixX.Log
{
    /// <summary>
    /// Zentrales Fehlerprotokoll. Schreibt je Tag eine Textdatei in den Ordner
    /// %TEMP%/GartetixX/Logs (Zeitstempel, Level, Quelle, Meldung, Exception).
    /// Eine Instanz kann der CurrentUserEnvironment mitgegeben werden,
    /// sonst wird ueber <see cref="StaticLogger"/> protokolliert.
    /// </summary>
    public class ErrorLogger
    {
        /// <summary>
        /// Protokolliert ueber den statischen Logger.
        /// </summary>
        /// <param name="aLogLevel">Schweregrad</param>
        /// <param name="aSource">Quelle: Text (z.B. Methodenname) oder das aufrufende Objekt</param>
        /// <param name="aMessage">Meldung (Text oder beliebiges Objekt)</param>
        /// <param name="aException">optionale Exception</param>
        public void Log(ErrorLogLevel aLogLevel, object aSource, object aMessage, Exception aException = null)
        {
            StaticLogger.Log(aLogLevel, aSource, aMessage, aException);
        }

        /// <summary>
        /// Fehlercode zum Anhaengen an einen Protokoll- oder Meldungstext, z.B. "[TexBl0001] ".
        /// </summary>
        public static string ErrorCode(ErrorCodes aErrorCode)
        {
            return string.Format("[{0}] ", aErrorCode);
        }

        /// <summary>
        /// Text mit angehaengtem Fehlercode, z.B. "Inkonsistenz festgestellt [DefTempMis0001]".
        /// </summary>
        public static string ErrorCode(string aText, ErrorCodes aErrorCode)
        {
            return string.Format("{0} [{1}]", aText, aErrorCode);
        }

        /// <summary>
        /// Statischer Logger, der in die Protokolldatei schreibt.
        /// </summary>
        public static class StaticLogger
        {
            private static readonly object sLock = new object();

            /// <summary>
            /// Schreibt eine Zeile ins Fehlerprotokoll. Wirft selbst nie eine Exception.
            /// </summary>
            /// <param name="aLogLevel">Schweregrad</param>
            /// <param name="aSource">Quelle: Text (z.B. Methodenname) oder das aufrufende Objekt</param>
            /// <param name="aMessage">Meldung (Text, Exception oder beliebiges Objekt)</param>
            /// <param name="aException">optionale Exception</param>
            public static void Log(ErrorLogLevel aLogLevel, object aSource, object aMessage, Exception aException = null)
            {
                try
                {
                    string lSource = aSource as string ?? aSource?.GetType().FullName ?? string.Empty;
                    string lMessage = aMessage is Exception vMessageException ? vMessageException.Message : aMessage?.ToString() ?? string.Empty;

                    StringBuilder lLine = new StringBuilder();
                    lLine.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                    lLine.Append(" [").Append(aLogLevel).Append("] ");
                    lLine.Append(lSource).Append(": ").Append(lMessage);
                    if (aException != null)
                    {
                        lLine.AppendLine().Append(aException);
                    }
                    else if (aMessage is Exception vException)
                    {
                        lLine.AppendLine().Append(vException);
                    }
                    lLine.AppendLine();

                    string lFolder = Path.Combine(Path.GetTempPath(), "GartetixX", "Logs");
                    string lFile = Path.Combine(lFolder, "ErrorLog_" + DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".log");

                    lock (sLock)
                    {
                        Directory.CreateDirectory(lFolder);
                        File.AppendAllText(lFile, lLine.ToString(), new UTF8Encoding(false));
                    }
                }
                catch
                {
                    // Das Protokollieren darf die Anwendung nie zum Absturz bringen.
                }
            }
        }
    }
}
