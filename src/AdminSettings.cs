/*
 * Resolves database connection settings from one of two sources. When the shared Coop instance
 * reports Enabled, each getter reads the value from Coop and every setter does nothing. Otherwise
 * values are read from and written to a SecuredRegistry under the current user's GartetixX
 * Database key. SaveToRegFile exports the current resolved values as a registry script, passing
 * each one through the same SecuredRegistry's EncryptString. StartParams ignores Coop and always
 * uses the registry.
 */
using Microsoft.Win32;
using Gartetix.GartetixX.Crypto;
using Gartetix.GartetixX.Log;
using System;
using Gartetix.GartetixX.Coop;
using System.IO;

namespace Gartetix.GartetixX.Data
{
    public static class AdminSettings
    {
        /// <summary>
        /// A single shared store created by the static constructor, so it exists before any
        /// property or SaveToRegFile runs; every registry read and write in this class goes through
        /// it.
        /// </summary>
        private static SecuredRegistry _adminRegistry;

        static AdminSettings()
        {
            _adminRegistry = new SecuredRegistry(Registry.CurrentUser, "SOFTWARE\\Gartetix\\GartetixX\\Database\\", "Database");
        }

        /// <summary>
        /// Coop supplies a numeric type code, which is mapped here to the same names the registry
        /// holds. Any code other than 3 or 6 yields an empty string, and so does a missing registry
        /// value.
        /// </summary>
        public static string DatabaseType
        {
            get
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (c.Enabled)
                {
                    string s = "";
                    switch (c.DatabaseType)
                    {
                        // mssql
                        case 3:
                            s = "MsSql";
                            break;
                        // sqlce
                        case 6:
                            s = "SqlCE";
                            break;
                    }
                    return s;
                }
                else
                {
                    return _adminRegistry.ReadString("DatabaseType", "");
                }
            }
            // Ignored while Coop is enabled, so a write followed by a read can return a different
            // value; the same holds for every setter below.
            set
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (!c.Enabled)
                {
                    _adminRegistry.WriteString("DatabaseType", value);
                }
            }
        }
        public static string DatabaseHost
        {
            get
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (c.Enabled)
                {
                    return c.DatabaseHost;
                }
                else
                {
                    return _adminRegistry.ReadString("DatabaseHost", "");
                }
            }
            set
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (!c.Enabled)
                {
                    _adminRegistry.WriteString("DatabaseHost", value);
                }
            }
        }
        public static string DatabaseName
        {
            get
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (c.Enabled)
                {
                    return c.DatabaseName;
                }
                else
                {
                    return _adminRegistry.ReadString("DatabaseName", "");
                }
            }
            set
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (!c.Enabled)
                {
                    _adminRegistry.WriteString("DatabaseName", value);
                }
            }
        }
        /// <summary>
        /// With Coop enabled, authentication counts as on only when both user and password are
        /// non-empty; for example, user "sa" with an empty password gives false.
        /// </summary>
        public static bool DatabaseAuthentication
        {
            get
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (c.Enabled)
                {
                    return (!string.IsNullOrEmpty(c.DatabaseUser)) &&
                        (!string.IsNullOrEmpty(c.DatabasePassword));
                }
                else
                {
                    // The setter stores bool.ToString(), which is "True" or "False", and this
                    // exact, case-sensitive comparison reads it back; a missing value reads as ""
                    // and so counts as false.
                    return (_adminRegistry.ReadString("DatabaseAuthentication", "") == "True");
                }
            }
            set
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (!c.Enabled)
                {
                    _adminRegistry.WriteString("DatabaseAuthentication", value.ToString());
                }
            }
        }
        public static string DatabaseUser
        {
            get
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (c.Enabled)
                {
                    return c.DatabaseUser;
                }
                else
                {
                    return _adminRegistry.ReadString("DatabaseUser", "");
                }
            }
            set
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (!c.Enabled)
                {
                    _adminRegistry.WriteString("DatabaseUser", value);
                }
            }
        }
        public static string DatabasePassword
        {
            get
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (c.Enabled)
                {
                    return c.DatabasePassword;
                }
                else
                {
                    return _adminRegistry.ReadString("DatabasePassword", "");
                }
            }
            set
            {
                Coop.Coop c = Coop.Coop.Instance;
                if (!c.Enabled)
                {
                    _adminRegistry.WriteString("DatabasePassword", value);
                }
            }
        }

        /// <summary>
        /// Builds a registry editor script and overwrites aFileName. Values come from the property
        /// getters, so with Coop enabled the exported values are Coop's, with the type name mapped
        /// from its code. Each value, including the authentication flag, goes through EncryptString
        /// before it is quoted. Any failure, such as opening or writing the file, is logged and not
        /// rethrown, so callers get no signal that the export failed.
        /// </summary>
        public static void SaveToRegFile(string aFileName)
        {
            try
            {
                using (StreamWriter regFile = new StreamWriter(aFileName, false))
                {
                    regFile.WriteLine("Windows Registry Editor Version 5.00");
                    regFile.WriteLine("");
                    // The bare parent key header comes before the Database key section that holds
                    // the values.
                    regFile.WriteLine("[HKEY_CURRENT_USER\\Software\\Gartetix\\GartetixX]");
                    regFile.WriteLine("");
                    regFile.WriteLine("[HKEY_CURRENT_USER\\Software\\Gartetix\\GartetixX\\Database]");
                    regFile.WriteLine("\"DatabaseType\"=\"" + _adminRegistry.EncryptString(DatabaseType) + "\"");
                    regFile.WriteLine("\"DatabaseHost\"=\"" + _adminRegistry.EncryptString(DatabaseHost) + "\"");
                    regFile.WriteLine("\"DatabaseName\"=\"" + _adminRegistry.EncryptString(DatabaseName) + "\"");
                    regFile.WriteLine("\"DatabaseAuthentication\"=\"" + _adminRegistry.EncryptString(DatabaseAuthentication.ToString()) + "\"");
                    regFile.WriteLine("\"DatabaseUser\"=\"" + _adminRegistry.EncryptString(DatabaseUser) + "\"");
                    regFile.WriteLine("\"DatabasePassword\"=\"" + _adminRegistry.EncryptString(DatabasePassword) + "\"");
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "AdminSettings", "Cannot write registry settings to " + aFileName, ex);
            }
        }

        /// <summary>
        /// Unlike the database settings, this is always read from and written to the registry,
        /// whether or not Coop is enabled.
        /// </summary>
        public static string StartParams
        {
            get
            {
                return _adminRegistry.ReadString("StartParams", "");
            }
            set
            {
                _adminRegistry.WriteString("StartParams", value);
            }
        }


    }
}
