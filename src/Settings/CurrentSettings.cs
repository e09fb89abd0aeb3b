/*
 * Holds process-wide settings that any code can change; spell checking starts enabled.
 */
using System;
using System.Net.Sockets;

using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data.Settings
{
    public static class CurrentSettings
    {
        public static Boolean AutoSpellChecker = true;
    }
}
