// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Status für das Abspeichern einer Vorlage (TemplateXBase).
    /// </summary>
    public enum Status_TemplateSaving
    {
        NoErrors = 0,
        Error_TemplateTypeNotRecognized = 1,
        Error_TemplateNotFound = 2,
        Error_RefreshingTemplate = 3,
        Error_PreparingProperties = 4,
        Error_SaveChanges = 5,
        Error_SavingWorkLog = 6,
        Error_CommittingTransaction = 7,
        Error_Unspecified = 8,
        Successfull = 9
    }
}
