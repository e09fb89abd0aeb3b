
namespace Gartetix.GartetixX.Data;

/// <summary>
/// Priority for tasks
/// </summary>
public enum Priority
{
    /// <summary>
    /// low priority
    /// </summary>
    [LocalEnumDescription("Priority_Low")]
    Low,

    /// <summary>
    /// normal priority
    /// </summary>
    [LocalEnumDescription("Priority_Normal")]
    Normal,

    /// <summary>
    /// high priority
    /// </summary>
    [LocalEnumDescription("Priority_High")]
    High
}
