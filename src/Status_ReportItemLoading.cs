/*
 * Results of loading a report item: 1 to 5 mean it was not loaded, 6 that it was cloned, 7 an
 * error and 8 success.
 */
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Berichtspunkt laden Methode, um Fehler abzufangen.
    /// </summary>
    public enum Status_ReportItemLoading
    {
        NoErrors = 0,
        ItemNotLoaded_SuccessorPresent = 1,
        ItemNotLoaded_AlreadyExistent = 2,
        ItemNotLoaded_ParentSuccessorPresent = 3,
        ItemNotLoaded_ParentCouldNotBeLoaded = 4,
        ItemNotLoaded_NewReportConsideratedStatus = 5,
        ItemCloned_NewPermanentItem = 6,
        UnspecifiedError = 7,
        Successfull = 8
    }
}
