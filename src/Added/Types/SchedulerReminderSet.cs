// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Erinnerungsstand des Benutzers, der an das Laden der Aufgaben übergeben wird (TaskItemDataContainerBase):
    /// weggeklickte Prioritäts-Erinnerungen und fällige Erinnerungszeitpunkte je Aufgabe, Beteiligtem bzw. Merkmals-Berichtspunkt.
    /// </summary>
    public class SchedulerReminderSet
    {
        /// <summary>
        /// IDs der Aufgaben, deren Prioritäts-Erinnerung geschlossen wurde.
        /// </summary>
        public HashSet<int> PriorityRemindersTaskItemsClosed { get; set; } = new HashSet<int>();

        /// <summary>
        /// IDs der Beteiligten (InvolvedEntityID), deren Prioritäts-Erinnerung geschlossen wurde.
        /// </summary>
        public HashSet<int> PriorityRemindersInvolvedClosed { get; set; } = new HashSet<int>();

        /// <summary>
        /// IDs der Berichtspunkte (aus Merkmalen), deren Prioritäts-Erinnerung geschlossen wurde.
        /// </summary>
        public HashSet<int> PriorityRemindersAttributesClosed { get; set; } = new HashSet<int>();

        /// <summary>
        /// Erinnerungszeitpunkte je Aufgaben-ID.
        /// </summary>
        public Dictionary<int, DateTime> RemindersTaskItemsAlert { get; set; } = new Dictionary<int, DateTime>();

        /// <summary>
        /// Erinnerungszeitpunkte je Beteiligten-ID (InvolvedEntityID).
        /// </summary>
        public Dictionary<int, DateTime> RemindersInvolvedAlert { get; set; } = new Dictionary<int, DateTime>();

        /// <summary>
        /// Erinnerungszeitpunkte je Berichtspunkt-ID (aus Merkmalen).
        /// </summary>
        public Dictionary<int, DateTime> RemindersAttributesAlert { get; set; } = new Dictionary<int, DateTime>();
    }
}
