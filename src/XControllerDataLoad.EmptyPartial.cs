namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerDataLoad
    {
    }
}
