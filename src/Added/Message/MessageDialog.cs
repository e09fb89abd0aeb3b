// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
using System;
using System.Windows.Forms;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Message
{
    /// <summary>
    /// Symbol eines <see cref="MessageDialog"/>.
    /// </summary>
    public enum MessageDialogIcon
    {
        Information,
        Warning,
        Promotion
    }

    /// <summary>
    /// Meldungsfenster (System.Windows.Forms.MessageBox). Ohne Oberflaeche (z.B. Server, mono ohne Display)
    /// wird die Meldung protokolliert und die vorsichtige Antwort zurueckgegeben (OK, Nein bzw. Abbrechen).
    /// </summary>
    public static class MessageDialog
    {
        public static DialogResult Show(string aText, string aCaption, MessageBoxButtons aButtons, MessageDialogIcon aIcon)
        {
            MessageBoxIcon lIcon = aIcon == MessageDialogIcon.Warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information;

            try
            {
                return MessageBox.Show(aText, aCaption, aButtons, lIcon);
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "MessageDialog.Show", aCaption + ": " + aText + " (keine Anzeige moeglich: " + ex.Message + ")");

                switch (aButtons)
                {
                    case MessageBoxButtons.OK:
                        return DialogResult.OK;
                    case MessageBoxButtons.YesNo:
                        return DialogResult.No;
                    case MessageBoxButtons.AbortRetryIgnore:
                        return DialogResult.Abort;
                    default:
                        return DialogResult.Cancel;
                }
            }
        }
    }
}
