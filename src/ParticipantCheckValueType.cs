/*
 * Participant check kinds 0 to 5; Present is 0 and so the default.
 */
namespace Gartetix.GartetixX.Data;
public enum ParticipantCheckValueType
{
    Present = 0,
    Excused = 1,
    PartiallyPresent = 2,
    Distributor = 3,
    StandardDistributor = 4,
    Invitation = 5
}
