// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Notify
{
    /// <summary>
    /// Verteilt Benachrichtigungen. Die Datenschicht hat keine Empfaenger; die Benachrichtigung
    /// wird deshalb nur ins Protokoll geschrieben.
    /// </summary>
    public static class NotificationCenter
    {
        /// <param name="aNotificationName">Name der Benachrichtigung, z.B. "NotificationRefreshActiveRequest"</param>
        /// <param name="aNotification">Inhalt (in der Regel eine <see cref="Notification"/>)</param>
        public static void SendNotification(string aNotificationName, object aNotification)
        {
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Trace, "NotificationCenter.SendNotification", aNotificationName + ": " + aNotification);
        }
    }
}
