/*
 * Bit flags choosing which protocol columns a search covers; values combine, so ReportItemShort |
 * InvolvedData gives 9.
 */
using System;

namespace Gartetix.GartetixX.Data
{
    [Flags]
    public enum ProtocolSearchColumns
    {
        None                        = 0,

        ReportItemShort             = 1,
        ReportItemContent           = 2,
        ReportItemComment           = 4,

        InvolvedData                = 8,
        MetaData                    = 16
    }
}
