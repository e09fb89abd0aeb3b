// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using Gartetix.GartetixX.Log;
using Microsoft.Win32;

namespace Gartetix.GartetixX.Crypto
{
    /// <summary>
    /// Zeichenketten in der Registry unter Wurzel\Unterschlüssel, verschlüsselt mit <see cref="StringCipher"/>.
    /// (Unter Mono ist die Registry dateibasiert und funktioniert ebenso.)
    /// </summary>
    public class SecuredRegistry
    {
        private readonly RegistryKey _rootKey;
        private readonly string _subKey;
        private readonly string _passPhrase;

        public SecuredRegistry(RegistryKey aRootKey, string aSubKey, string aPassPhrase)
        {
            _rootKey = aRootKey ?? throw new ArgumentNullException(nameof(aRootKey));
            _subKey = (aSubKey ?? string.Empty).Trim('\\');
            _passPhrase = aPassPhrase ?? throw new ArgumentNullException(nameof(aPassPhrase));
        }

        /// <summary>
        /// Liest und entschlüsselt einen Wert; fehlt er oder lässt er sich nicht entschlüsseln, kommt <paramref name="aDefault"/> zurück.
        /// </summary>
        public string ReadString(string aName, string aDefault)
        {
            try
            {
                using (RegistryKey lKey = _rootKey.OpenSubKey(_subKey, false))
                {
                    string lStoredValue = lKey?.GetValue(aName) as string;
                    if (string.IsNullOrEmpty(lStoredValue))
                        return aDefault;

                    return StringCipher.Decrypt(lStoredValue, _passPhrase);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "SecuredRegistry.ReadString", ex.Message, ex);
                return aDefault;
            }
        }

        /// <summary>
        /// Verschlüsselt und schreibt einen Wert (legt den Unterschlüssel bei Bedarf an).
        /// </summary>
        public void WriteString(string aName, string aValue)
        {
            try
            {
                using (RegistryKey lKey = _rootKey.CreateSubKey(_subKey))
                {
                    lKey.SetValue(aName, EncryptString(aValue), RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "SecuredRegistry.WriteString", ex.Message, ex);
            }
        }

        /// <summary>
        /// Verschlüsselt einen Wert so, wie er in der Registry gespeichert wird (z. B. für .reg-Exporte); null wie leer.
        /// </summary>
        public string EncryptString(string aValue)
        {
            return StringCipher.Encrypt(aValue ?? string.Empty, _passPhrase);
        }
    }
}
