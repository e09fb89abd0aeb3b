// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Einzelnes Recht eines Benutzers an einem Projekt bzw. einer Berichtsreihe (ausgewertet im RightsManager).
    /// </summary>
    public enum UserProjectRight
    {
        IsProjectAdmin,
        IsVisible,
        IsEnabled,
        AllowRead,
        AllowEdit,
        AllowContentCreation,
        IsOwner
    }
}
