// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Nachschlagedaten für das Erzeugen der Aufgabenliste (TaskItemDataContainerBase): Status, Prioritäten
    /// und die Aufgabentypen für aus Merkmalen bzw. Beteiligten erzeugte Aufgaben.
    /// </summary>
    public class TaskItemResources
    {
        public List<TaskItemStatus> Status { get; set; } = new List<TaskItemStatus>();
        public List<TaskItemPriority> Priorities { get; set; } = new List<TaskItemPriority>();
        public TaskItemType TypeAttribute { get; set; }
        public TaskItemType TypeInvolved { get; set; }
    }
}
