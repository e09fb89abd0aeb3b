/*
 * Grid expansion states, explicitly numbered from Initial 0 to ExpandByCounter 4.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ExpansionCollapseState
    {
        Initial = 0,
        CollapseAll = 1,
        AllButOne = 2,
        ExpandAll = 3,
        ExpandByCounter = 4
    }
}
