// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Tools
{
    /// <summary>
    /// Hilfsfunktionen für Zeichenketten (Kürzel, Namen, Makros, Komprimierung, Datumswerte).
    /// </summary>
    public static class StringTools
    {
        /// <summary>
        /// Trennt an beliebigen Leerraum-Folgen (Aufrufer: <c>StringTools.sWhitespace.Split(text)</c>).
        /// </summary>
        public static readonly Regex sWhitespace = new Regex(@"\s+", RegexOptions.Compiled);

        /// <summary>
        /// Anzeige-Syntax des Mitarbeiter-Langnamens, von SettingsManager.SetEmployeeLongNameSyntax gesetzt:
        /// je eine Ziffer für Titel, Vorname, Nachname, Nachtitel (0 = normal, 1 = fett, 2 = weglassen).
        /// </summary>
        public static string LongNameSetting { get; set; } = string.Empty;

        /// <summary>
        /// Erhöht den Zahlenanteil am Ende des Textes um eins und behält die führenden Nullen
        /// ("001" → "002", "099" → "100", "999" → "1000", "A09" → "A10"). Ohne Ziffern am Ende wird "1" angehängt.
        /// </summary>
        public static string IncreaseNumericStringByOne(string aNumericString)
        {
            if (string.IsNullOrEmpty(aNumericString))
                return "1";

            int lStart = aNumericString.Length;
            while (lStart > 0 && aNumericString[lStart - 1] >= '0' && aNumericString[lStart - 1] <= '9')
                lStart--;

            if (lStart == aNumericString.Length)
                return aNumericString + "1";

            string lPrefix = aNumericString.Substring(0, lStart);
            char[] lDigits = aNumericString.Substring(lStart).ToCharArray();

            // Dezimale Addition mit Übertrag, von rechts nach links
            int lIndex = lDigits.Length - 1;
            while (lIndex >= 0)
            {
                if (lDigits[lIndex] == '9')
                {
                    lDigits[lIndex] = '0';
                    lIndex--;
                }
                else
                {
                    lDigits[lIndex]++;
                    break;
                }
            }

            string lNumber = new string(lDigits);
            if (lIndex < 0)
                lNumber = "1" + lNumber;

            return lPrefix + lNumber;
        }

        /// <summary>
        /// Normalisiert einen Text für die Suche: Kleinschreibung (invariant), Zeilenumbrüche/Tabulatoren und
        /// Steuerzeichen werden zu Leerzeichen, mehrfache Leerzeichen werden zusammengefasst.
        /// </summary>
        public static string NormalizeText(string aText)
        {
            if (string.IsNullOrEmpty(aText))
                return string.Empty;

            StringBuilder lBuilder = new StringBuilder(aText.Length);
            foreach (char vChar in aText)
            {
                lBuilder.Append(char.IsControl(vChar) || char.IsWhiteSpace(vChar) ? ' ' : char.ToLowerInvariant(vChar));
            }

            return NormalizeEmptySpaces(lBuilder.ToString());
        }

        /// <summary>
        /// Fasst jede Leerraum-Folge zu einem Leerzeichen zusammen und entfernt Leerraum am Anfang und Ende.
        /// </summary>
        public static string NormalizeEmptySpaces(string aText)
        {
            if (string.IsNullOrEmpty(aText))
                return string.Empty;

            return sWhitespace.Replace(aText, " ").Trim();
        }

        /// <summary>
        /// Entfernt wiederholte Wörter (Groß-/Kleinschreibung egal); das erste Vorkommen bleibt an seiner Stelle.
        /// Die Wörter werden mit einem Leerzeichen verbunden.
        /// </summary>
        public static string RemoveDuplicateWordsFromString(string aText)
        {
            if (string.IsNullOrWhiteSpace(aText))
                return string.Empty;

            HashSet<string> lSeenWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<string> lWords = new List<string>();
            foreach (string vWord in sWhitespace.Split(aText.Trim()))
            {
                if (vWord.Length > 0 && lSeenWords.Add(vWord))
                    lWords.Add(vWord);
            }

            return string.Join(" ", lWords);
        }

        /// <summary>
        /// Komprimiert einen Text (UTF-8) mit GZip und gibt ihn Base64-kodiert zurück.
        /// Auch als Erweiterungsmethode aufrufbar (<c>user.Settings.CompressString()</c>).
        /// </summary>
        public static string CompressString(this string aText)
        {
            if (aText == null)
                return null;

            try
            {
                byte[] lBytes = Encoding.UTF8.GetBytes(aText);
                using (MemoryStream lOutput = new MemoryStream())
                {
                    using (GZipStream lZip = new GZipStream(lOutput, CompressionMode.Compress, true))
                    {
                        lZip.Write(lBytes, 0, lBytes.Length);
                    }
                    return Convert.ToBase64String(lOutput.ToArray());
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "StringTools.CompressString", ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Kehrt <see cref="CompressString"/> um (Base64 → GZip → UTF-8).
        /// Ist der Text nicht komprimiert (z. B. ältere, unkomprimiert gespeicherte Benutzereinstellungen als JSON),
        /// wird er unverändert zurückgegeben.
        /// </summary>
        public static string DecompressString(string aCompressedText)
        {
            if (string.IsNullOrEmpty(aCompressedText))
                return aCompressedText;

            byte[] lBytes;
            try
            {
                lBytes = Convert.FromBase64String(aCompressedText);
            }
            catch (FormatException)
            {
                // Kein Base64 → nicht komprimiert gespeichert
                return aCompressedText;
            }

            // GZip-Kennung 0x1F 0x8B prüfen, sonst war der Text nicht komprimiert
            if (lBytes.Length < 2 || lBytes[0] != 0x1F || lBytes[1] != 0x8B)
                return aCompressedText;

            try
            {
                using (MemoryStream lInput = new MemoryStream(lBytes))
                using (GZipStream lZip = new GZipStream(lInput, CompressionMode.Decompress))
                using (StreamReader lReader = new StreamReader(lZip, Encoding.UTF8))
                {
                    return lReader.ReadToEnd();
                }
            }
            catch (InvalidDataException ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "StringTools.DecompressString", ex.Message, ex);
                return aCompressedText;
            }
        }

        /// <summary>
        /// Langname eines Mitarbeiters ohne Titel: "Vorname Nachname".
        /// </summary>
        public static string GetEmpLongNameNoTitles(string aFirstName, string aLastName)
        {
            return JoinNameParts(aFirstName, aLastName);
        }

        /// <summary>
        /// Langname eines Mitarbeiters: "Titel Vorname Nachname, Nachtitel".
        /// Welche Teile erscheinen, bestimmt <paramref name="aDisplayFormat"/>, wenn es in der Syntax von
        /// <see cref="LongNameSetting"/> vorliegt (vier Ziffern 0–2), sonst <see cref="LongNameSetting"/>.
        /// Eine 2 lässt den Teil weg; 0 (normal) und 1 (fett) erscheinen gleich, da ein reiner Text keine Auszeichnung kennt.
        /// </summary>
        public static string GetEmployeeLongName(string aTitle, string aFirstName, string aLastName, string aPostTitle, string aDisplayFormat)
        {
            string lFormat = IsLongNameSyntax(aDisplayFormat) ? aDisplayFormat : (LongNameSetting ?? string.Empty);

            string lTitle = ShowNamePart(lFormat, 0) ? aTitle : null;
            string lFirstName = ShowNamePart(lFormat, 1) ? aFirstName : null;
            string lLastName = ShowNamePart(lFormat, 2) ? aLastName : null;
            string lPostTitle = ShowNamePart(lFormat, 3) ? aPostTitle : null;

            string lName = JoinNameParts(lTitle, lFirstName, lLastName);
            if (!string.IsNullOrWhiteSpace(lPostTitle))
                lName = string.IsNullOrEmpty(lName) ? lPostTitle.Trim() : lName + ", " + lPostTitle.Trim();

            return lName;
        }

        /// <summary>
        /// Ersetzt jedes Makro (Item1, z. B. "&lt;&lt;ReportCode&gt;&gt;") im Text durch seinen Wert (Item2).
        /// </summary>
        public static string ExchangeMacroForText(List<Tuple<string, string>> aMacroList, string aText)
        {
            if (string.IsNullOrEmpty(aText))
                return string.Empty;

            string lResult = aText;
            if (aMacroList != null)
            {
                foreach (Tuple<string, string> vMacro in aMacroList)
                {
                    if (vMacro != null && !string.IsNullOrEmpty(vMacro.Item1))
                        lResult = lResult.Replace(vMacro.Item1, vMacro.Item2 ?? string.Empty);
                }
            }

            return lResult;
        }

        /// <summary>
        /// Wandelt eine als Klartext gespeicherte Dokumentnummer in Makrotext um: jeder Wert aus der Makroliste,
        /// der als ganzes Wort (nicht Teil einer längeren Buchstaben-/Ziffernfolge) vorkommt, wird durch sein Makro ersetzt.
        /// Längere Werte zuerst; bei gleichen Werten gewinnt das zuerst gelistete Makro.
        /// Enthält der Text schon Makros ("&lt;&lt;"), bleibt er unverändert.
        /// </summary>
        public static string ParseDocumentNumberForMacroText(List<Tuple<string, string>> aMacroList, string aDocumentNumber)
        {
            if (string.IsNullOrWhiteSpace(aDocumentNumber) || aMacroList == null || aDocumentNumber.Contains("<<"))
                return aDocumentNumber;

            string lResult = aDocumentNumber;
            try
            {
                foreach (Tuple<string, string> vMacro in aMacroList
                    .Where(s => s != null && !string.IsNullOrEmpty(s.Item1) && !string.IsNullOrWhiteSpace(s.Item2))
                    .OrderByDescending(s => s.Item2.Length))
                {
                    Regex lValueRegex = new Regex(@"(?<![\p{L}\p{N}])" + Regex.Escape(vMacro.Item2) + @"(?![\p{L}\p{N}])");
                    // Bereits eingesetzte Makros nicht erneut durchsuchen: nur Textteile außerhalb von <<...>> ersetzen
                    string[] lParts = Regex.Split(lResult, "(<<[^<>]*>>)");
                    for (int i = 0; i < lParts.Length; i++)
                    {
                        if (!lParts[i].StartsWith("<<"))
                            lParts[i] = lValueRegex.Replace(lParts[i], vMacro.Item1.Replace("$", "$$"));
                    }
                    lResult = string.Concat(lParts);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "StringTools.ParseDocumentNumberForMacroText", ex.Message, ex);
                return aDocumentNumber;
            }

            return lResult;
        }

        /// <summary>
        /// Ersetzt alle unter Windows in Dateinamen verbotenen Zeichen durch '_' und entfernt Punkte/Leerzeichen am Ende.
        /// </summary>
        public static string SanitizeFileName(string aFileName)
        {
            if (string.IsNullOrEmpty(aFileName))
                return string.Empty;

            char[] lInvalidChars = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();
            StringBuilder lBuilder = new StringBuilder(aFileName.Length);
            foreach (char vChar in aFileName)
            {
                lBuilder.Append(vChar < 32 || lInvalidChars.Contains(vChar) ? '_' : vChar);
            }

            return lBuilder.ToString().Trim().TrimEnd('.', ' ');
        }

        /// <summary>
        /// Liest einen gespeicherten Datumswert eines Attributs: ISO 8601 (Format "s", so schreibt
        /// Attribute.ConvertAttributeDateToValue) oder das ältere Format DateTime.ToBinary() als Zahl.
        /// Gibt null zurück, wenn der Text keines der beiden Formate hat.
        /// Auch als Erweiterungsmethode aufrufbar (<c>value.ValueAsDateTime()</c>).
        /// </summary>
        public static DateTime? ValueAsDateTime(this string aValue)
        {
            if (string.IsNullOrWhiteSpace(aValue))
                return null;

            string lValue = aValue.Trim();

            if (DateTime.TryParseExact(lValue, new[] { "s", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyy-MM-ddTHH:mm:ssK", "yyyy-MM-dd" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lIsoDate))
                return lIsoDate;

            if (long.TryParse(lValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long lBinary))
            {
                try
                {
                    return DateTime.FromBinary(lBinary);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }

            return null;
        }

        private static bool IsLongNameSyntax(string aFormat)
        {
            return !string.IsNullOrEmpty(aFormat) && aFormat.Length == 4 && aFormat.All(s => s >= '0' && s <= '2');
        }

        private static bool ShowNamePart(string aFormat, int aIndex)
        {
            return aIndex >= aFormat.Length || aFormat[aIndex] != '2';
        }

        private static string JoinNameParts(params string[] aParts)
        {
            return string.Join(" ", aParts.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }
    }
}
