/*
 * Selected radio button positions: default list 0, custom list 1.
 */
namespace Gartetix.GartetixX.Data
{
    public enum DistributorRadioButtonSelectedIndex
    {
        DefaultMailList = 0,
        CustomMailList = 1
    }
}
