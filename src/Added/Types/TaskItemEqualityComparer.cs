// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data
{
    public partial class TaskItem
    {
        /// <summary>
        /// Vergleicht Aufgaben für Distinct(): gespeicherte Aufgaben über die TaskItemID, aus Berichtsdaten erzeugte
        /// Aufgaben (TaskItemID 0) über Herkunftsart und Herkunfts-ID (AdditionalMappingType/AdditionalMappingID).
        /// </summary>
        public class TaskItemEqualityComparer : IEqualityComparer<TaskItem>
        {
            /// <summary>
            /// When either item has a positive TaskItemID, only the IDs are compared. A stored task
            /// with ID 5 therefore never equals a generated task with ID 0. Items whose IDs are
            /// both zero or below go on to the mapping comparison.
            /// </summary>
            public bool Equals(TaskItem aFirst, TaskItem aSecond)
            {
                if (ReferenceEquals(aFirst, aSecond))
                {
                    return true;
                }
                if (aFirst == null || aSecond == null)
                {
                    return false;
                }
                if (aFirst.TaskItemID > 0 || aSecond.TaskItemID > 0)
                {
                    return aFirst.TaskItemID == aSecond.TaskItemID;
                }
                // object.Equals counts two null types as equal, and the lifted == on the nullable
                // mapping IDs likewise counts two nulls as equal.
                return object.Equals(aFirst.AdditionalMappingType, aSecond.AdditionalMappingType)
                       && aFirst.AdditionalMappingID == aSecond.AdditionalMappingID;
            }

            public int GetHashCode(TaskItem aTaskItem)
            {
                if (aTaskItem == null)
                {
                    return 0;
                }
                if (aTaskItem.TaskItemID > 0)
                {
                    return aTaskItem.TaskItemID.GetHashCode();
                }
                // For IDs of zero or below, the type hash (0 when the type is null) is multiplied
                // by 397 and XORed with the mapping ID, with a null ID counting as 0. For example,
                // type hash 1 and mapping ID 7 give 397 ^ 7 = 394. Positive IDs hash on the ID
                // alone, which keeps the hash in step with Equals.
                int lTypeHash = ((object)aTaskItem.AdditionalMappingType)?.GetHashCode() ?? 0;
                return (lTypeHash * 397) ^ (aTaskItem.AdditionalMappingID ?? 0);
            }
        }
    }
}
