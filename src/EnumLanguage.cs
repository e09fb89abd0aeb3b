/*
 * Result messages for import, export and file access, numbered implicitly with Import_Failed as 0.
 */
namespace Gartetix.GartetixX.Data
{
    public enum IOmessages
    {
        Import_Failed,
        Import_Success,
        Export_Failed,
        Export_Success,
        FileNotFound,
        FileNotAccessible,
        FileAccessibleButOtherError,
        NoChangesMade,
        FileClosed,
        Abort,
        FileReadError,
        FileIsEmpty
    }

}
