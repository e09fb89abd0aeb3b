// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
using System.Windows.Forms;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Message
{
    /// <summary>
    /// Art einer kurzen Benachrichtigung (<see cref="MessageNotify"/>).
    /// </summary>
    public enum NotifyType
    {
        Information
    }

    /// <summary>
    /// Kurze, nicht blockierende Benachrichtigung (Toast). Die Datenschicht hat keine eigene
    /// Oberflaeche dafuer; die Benachrichtigung wird ins Protokoll geschrieben.
    /// </summary>
    public static class MessageNotify
    {
        /// <param name="aText">Text der Benachrichtigung</param>
        /// <param name="aNotifyType">Art der Benachrichtigung</param>
        /// <param name="aOwner">Fenster, zu dem die Benachrichtigung gehoert</param>
        public static void Show(string aText, NotifyType aNotifyType, IWin32Window aOwner)
        {
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, aOwner != null ? aOwner.GetType().Name : "MessageNotify", aNotifyType + ": " + aText);
        }
    }
}
