/*
 * Empty marker attribute; Department tags its two name properties with it.
 */
using System;

namespace Gartetix.GartetixX.Data
{
    public class AddressbookExportAllowed : System.Attribute
    {
    }
}
