namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Unspecified is 1 here but 0 in MeasurementPointType, so the two enums cannot be converted by
    /// value.
    /// </summary>
    public enum MeasurementPointSubType
    {
        None = 0,
        Unspecified = 1,


        TaskFromReportItemControl = 2, // is a subtype of OpenProtocolView

        FormMain = 3 // is a subtype of StartUp
    }
}
