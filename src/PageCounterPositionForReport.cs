
/*
 * LowerRight is implicitly 0 and the default; UpperRight is 1.
 */
namespace Gartetix.GartetixX.Data;

public enum PageCounterPositionForReport
{        
    [LocalEnumDescription("LowerRight")]
    LowerRight,
    [LocalEnumDescription("UpperRight")]
    UpperRight
}
