/*
 * Empty marker attribute with no members; only its presence carries meaning.
 */
using System;

namespace Gartetix.GartetixX.Data
{
    public class AddressbookExportExcelForbidden : System.Attribute
    {
    }
}
