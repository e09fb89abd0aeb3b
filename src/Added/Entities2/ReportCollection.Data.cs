// Eigener Projektcode: ergänzt, weil der erste Commit diesen Teil von ReportCollection nicht enthielt.
using System;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Ergänzung der Protokollsammlung; Kurz-/Langbezeichnung und Ordner kommen aus CollectionBase.
    /// </summary>
    public partial class ReportCollection
    {
        /// <summary>
        /// Übernimmt die vererbbaren Merkmalswerte, ohne sofort zu speichern.
        /// </summary>
        /// <param name="aEnvironment">Benutzerumgebung</param>
        /// <param name="aContext">Datenbankkontext</param>
        public Tuple<int, int> InheritAttributeValues(CurrentUserEnvironment aEnvironment, Entities aContext)
        {
            return InheritAttributeValues(aEnvironment, aContext, false);
        }
    }
}
