// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
namespace Gartetix.GartetixX.Message
{
    /// <summary>
    /// Globale Fortschrittsanzeige. Die Datenschicht laeuft ohne Oberflaeche,
    /// deshalb wird hier nur der Fortschritt gezaehlt.
    /// </summary>
    public static class MessageProgress
    {
        private static readonly object sLock = new object();
        private static int sStep;
        private static int sMaxCount;

        /// <summary>
        /// Zeigt die Fortschrittsanzeige; der Fortschritt beginnt wieder bei 0.
        /// </summary>
        /// <param name="localization">angezeigter (lokalisierter) Text</param>
        /// <param name="showCancelButton">ob ein Abbrechen-Knopf angeboten wird</param>
        public static void Show(string localization = null, bool showCancelButton = false)
        {
            lock (sLock)
            {
                sStep = 0;
            }
        }

        /// <summary>
        /// Rueckt den Fortschritt um einen Schritt weiter (hoechstens bis zum Maximum, wenn eines gesetzt ist).
        /// </summary>
        public static void Step()
        {
            lock (sLock)
            {
                if (sMaxCount <= 0 || sStep < sMaxCount)
                {
                    sStep++;
                }
            }
        }

        /// <summary>
        /// Setzt ein neues Maximum fuer die Anzahl Schritte.
        /// </summary>
        /// <param name="aMaxCount">neue Anzahl Schritte</param>
        /// <param name="aResetStep">true: der Fortschritt beginnt wieder bei 0</param>
        public static void SetNewMaxCount(int aMaxCount, bool aResetStep)
        {
            lock (sLock)
            {
                sMaxCount = aMaxCount;
                if (aResetStep || sStep > sMaxCount)
                {
                    sStep = 0;
                }
            }
        }

        /// <summary>
        /// Blendet die Fortschrittsanzeige aus und setzt Zaehler und Maximum zurueck.
        /// </summary>
        public static void Hide()
        {
            lock (sLock)
            {
                sStep = 0;
                sMaxCount = 0;
            }
        }
    }
}
