/*
 * Button sets 0 to 4; OK is 0 and so the default.
 */
namespace Gartetix.GartetixX.Data;
public enum PopupButtons
{
    OK = 0,
    Cancel = 1,
    CancelRetry = 2,
    YesNo = 3,
    YesNoCancel = 4
}
