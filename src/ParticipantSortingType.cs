/*
 * Alphabetical (0) is a separate value from AlphabeticalAsc (1) and AlphabeticalDesc (2).
 */
namespace Gartetix.GartetixX.Data;
public enum ParticipantSortingType
{
    Alphabetical=0,
    AlphabeticalAsc=1,
    AlphabeticalDesc=2,
    ByEmployees=3,
    ByLastReport=4,
}
