// Eigener Projektcode: ergänzt, weil der erste Commit die Klasse Lock nicht enthielt.
using System;
using System.Collections.Generic;
using System.Linq;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Buchführung der Sperren dieses Clients: Projekte und Protokollsammlungen, die der aktuelle
    /// Benutzer (z. B. im Laptop-Modus) für sich gesperrt hat.
    /// </summary>
    public static class Lock
    {
        private static readonly object _syncRoot = new object();

        /// <summary>IDs der vom aktuellen Benutzer gesperrten Projekte.</summary>
        public static HashSet<int> MyProjectLocks { get; } = new HashSet<int>();

        /// <summary>IDs der vom aktuellen Benutzer gesperrten Protokollsammlungen.</summary>
        public static HashSet<int> MyReportCollectionLocks { get; } = new HashSet<int>();

        /// <summary>
        /// Übernimmt die IDs neu gesperrter Protokollsammlungen in die eigenen Sperren.
        /// Mit aSaveChanges werden die bereits im Kontext angelegten Sperren gespeichert.
        /// </summary>
        public static void AddToMyReportCollectionLaptopLocks(int[] aReportCollectionIds, Entities aContext, bool aSaveChanges)
        {
            if (aReportCollectionIds == null || aReportCollectionIds.Length == 0)
            {
                return;
            }
            try
            {
                lock (_syncRoot)
                {
                    MyReportCollectionLocks.UnionWith(aReportCollectionIds.Where(lId => lId > 0));
                }
                if (aSaveChanges && aContext != null)
                {
                    aContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "Lock.AddToMyReportCollectionLaptopLocks", ex.Message, ex);
                throw;
            }
        }
    }
}
