// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Erweiterungsmethoden für Zeichenketten, die der Datenlayer verwendet
    /// (CompressString, ValueAsDateTime und GetIso8601WeekOfYear liefert Gartetix.GartetixX.Tools).
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Kürzt den Text auf höchstens aMaxLength Zeichen (z. B. auf die Spaltenlänge).
        /// </summary>
        public static string Truncate(this string aValue, int aMaxLength)
        {
            if (aValue == null || aMaxLength < 0 || aValue.Length <= aMaxLength)
            {
                return aValue;
            }
            return aValue.Substring(0, aMaxLength);
        }

        /// <summary>
        /// SHA-512-Hash des Textes (UTF-8) als Hex-String.
        /// </summary>
        public static string GetSHA512Hash(this string aText)
        {
            using (SHA512 lSha = SHA512.Create())
            {
                byte[] lHash = lSha.ComputeHash(Encoding.UTF8.GetBytes(aText ?? string.Empty));
                StringBuilder lResult = new StringBuilder(lHash.Length * 2);
                foreach (byte lByte in lHash)
                {
                    lResult.Append(lByte.ToString("x2"));
                }
                return lResult.ToString();
            }
        }

        /// <summary>
        /// true, wenn der Einstellungsname eine Administrator-Einstellung bezeichnet (Namensteil "_Admin", z. B. LanguageType_Admin).
        /// </summary>
        public static bool CheckIfAdminSetting(this string aSettingName)
        {
            return HasNamePart(aSettingName, "Admin");
        }

        /// <summary>
        /// true, wenn der Einstellungswert ein JSON-Text mit mehreren Eigenschaften ist (Namensteil "_JSon", z. B. LetterSalutation_JSon_Admin).
        /// </summary>
        public static bool checkIfJSonSetting(this string aSettingName)
        {
            return HasNamePart(aSettingName, "JSon");
        }

        /// <summary>
        /// Tauscht Groß- und Kleinschreibung jedes Zeichens und gibt das Ergebnis als Text zurück.
        /// </summary>
        public static string ChangeCase(this IEnumerable<char> aChars)
        {
            if (aChars == null)
            {
                return null;
            }
            return new string(aChars.Select(c => char.IsUpper(c) ? char.ToLowerInvariant(c) : char.ToUpperInvariant(c)).ToArray());
        }

        private static bool HasNamePart(string aSettingName, string aPart)
        {
            if (string.IsNullOrWhiteSpace(aSettingName))
            {
                return false;
            }
            return aSettingName.Split('_').Skip(1).Any(s => string.Equals(s, aPart, StringComparison.OrdinalIgnoreCase));
        }
    }
}
