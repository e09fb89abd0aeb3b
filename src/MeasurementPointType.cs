namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Zero, so an unset type reads as Unspecified, not StartUp.
    /// </summary>
    public enum MeasurementPointType
    {
        Unspecified = 0,

        // transaction
        StartUp = 1,

        // user experience (view)
        OpenProtocolView = 2
    }
}
