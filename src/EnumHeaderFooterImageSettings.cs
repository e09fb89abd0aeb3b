/*
 * Places an image can take on a page: Header 0, Footer 1, Center 2.
 */
using Gartetix.GartetixX.Data;

namespace Gartetix.GartetixX.Data
{
    public enum HeaderOrFooter
    {
        Header=0,
        Footer=1,
        Center=2
    }
}
