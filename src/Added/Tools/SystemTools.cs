// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Tools
{
    /// <summary>
    /// Informationen über das laufende System (IP-Adresse, Programmversion, Dateigröße).
    /// </summary>
    public static class SystemTools
    {
        /// <summary>
        /// Erste IPv4-Adresse einer aktiven Netzwerkschnittstelle (ohne Loopback), sonst die des Hostnamens,
        /// sonst "127.0.0.1". Dient nur der Protokollierung.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            try
            {
                foreach (NetworkInterface vInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (vInterface.OperationalStatus != OperationalStatus.Up || vInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;

                    UnicastIPAddressInformation lAddress = vInterface.GetIPProperties().UnicastAddresses
                        .FirstOrDefault(s => s.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(s.Address));
                    if (lAddress != null)
                        return lAddress.Address.ToString();
                }

                IPAddress lHostAddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                    .FirstOrDefault(s => s.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(s));
                if (lHostAddress != null)
                    return lHostAddress.ToString();
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "SystemTools.GetLocalIPAddress", ex.Message, ex);
            }

            return IPAddress.Loopback.ToString();
        }

        /// <summary>
        /// Name und Version des laufenden Programms (Einstiegs-Assembly, ersatzweise diese Bibliothek).
        /// </summary>
        public static Tuple<string, Version> GetRunningVersionAndName()
        {
            try
            {
                AssemblyName lName = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
                return new Tuple<string, Version>(lName.Name, lName.Version);
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "SystemTools.GetRunningVersionAndName", ex.Message, ex);
                return new Tuple<string, Version>(string.Empty, new Version(0, 0));
            }
        }

        /// <summary>
        /// Größe der Datei in Byte, 0 wenn sie nicht gelesen werden kann.
        /// </summary>
        public static long GetFileSize(string aFilePath)
        {
            try
            {
                return new FileInfo(aFilePath).Length;
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "SystemTools.GetFileSize", ex.Message, ex);
                return 0;
            }
        }
    }
}
