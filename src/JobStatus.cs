
/*
 * Job outcomes 0 to 4. Finished is 0, so a JobStatus that was never set reads as Finished.
 */
namespace Gartetix.GartetixX.Data;

public enum JobStatus
{
    [LocalEnumDescription("Finished")]
    Finished = 0,
    [LocalEnumDescription("Canceled")]
    Canceled = 1,
    [LocalEnumDescription("In Progress")]
    InProgress = 2,
    [LocalEnumDescription("No data found")]
    NoEntities = 3,
    [LocalEnumDescription("Failed")]
    Failed = 4
}
