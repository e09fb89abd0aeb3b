// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;

namespace Gartetix.GartetixX.Tools
{
    /// <summary>
    /// Hilfen für parallele Verarbeitung.
    /// </summary>
    public static class ThreadingTools
    {
        /// <summary>
        /// Anzahl gleichzeitig sinnvoller Arbeits-Tasks: die Zahl der logischen Prozessoren, mindestens 1.
        /// </summary>
        public static int AvailableThreadCount
        {
            get { return Math.Max(1, Environment.ProcessorCount); }
        }
    }
}
