namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enumeration für die verschiedenen Filter des Aufgabencockpits.
    /// </summary>
    public enum ShowTaskFilter
    {
        /// <summary>
        /// Filtert nur zugewiesene Aufgaben.
        /// </summary>
        OnlyAssigned,
        /// <summary>
        /// Filtert zugewiesene und durch den Benutzer erstellte Aufgaben.
        /// </summary>
        AlsoCreatedByUser,
        /// <summary>
        /// Zeigt alle Aufgaben.
        /// </summary>
        ShowAll
    }
}
