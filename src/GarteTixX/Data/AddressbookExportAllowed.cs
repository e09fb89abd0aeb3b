using System;

namespace Gartetix.GartetixX.Data
{
    public class AddressbookExportAllowed : Attribute
    {
    }
}
