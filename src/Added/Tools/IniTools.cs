// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Tools
{
    /// <summary>
    /// Zugriff auf INI-Dateien der Altinstallation (Verhalten wie GetPrivateProfileString /
    /// WritePrivateProfileString, aber in C# statt P/Invoke, damit es auch unter Mono läuft).
    /// <para/>
    /// Die Ablageorte der Originalinstallation sind im Quelltext nicht überliefert; gewählt sind:
    /// Benutzer-INI-Ordner = %AppData%\gartetixX (wie der Offline-Modus in RightsManager.GetOfflineModePath),
    /// gemeinsamer Ordner ("Pool") für die Datenbank-INI pmxdb.ini = %ProgramData%\gartetixX.
    /// </summary>
    public static class IniTools
    {
        private const string cIniFileName = "gartetixX.ini";

        /// <summary>
        /// Ordner der Benutzer-INI-Dateien.
        /// </summary>
        public static string IniPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "gartetixX"); }
        }

        /// <summary>
        /// Vollständiger Pfad der Haupt-INI-Datei (Abschnitte "ODBC", "Laptop", …).
        /// </summary>
        public static string IniFilePath
        {
            get { return Path.Combine(IniPath, cIniFileName); }
        }

        /// <summary>
        /// Gemeinsamer Ordner ("Pool") der Datenbank-INI pmxdb.ini.
        /// </summary>
        public static string DbIniPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "gartetixX"); }
        }

        /// <summary>
        /// Liest einen Wert aus einer INI-Datei. Abschnitt und Schlüssel ohne Beachtung der Groß-/Kleinschreibung;
        /// umschließende Anführungszeichen werden entfernt. Fehlen Datei, Abschnitt oder Schlüssel, kommt
        /// <paramref name="aDefault"/> zurück.
        /// </summary>
        public static string INIRead(string aSection, string aKey, string aDefault, string aIniFilePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(aIniFilePath) || !File.Exists(aIniFilePath))
                    return aDefault;

                string lCurrentSection = null;
                foreach (string vRawLine in File.ReadAllLines(aIniFilePath, Encoding.Default))
                {
                    string lLine = vRawLine.Trim();
                    if (lLine.Length == 0 || lLine.StartsWith(";") || lLine.StartsWith("#"))
                        continue;

                    if (TryGetSectionName(lLine, out string lSectionName))
                    {
                        lCurrentSection = lSectionName;
                        continue;
                    }

                    if (lCurrentSection == null || !string.Equals(lCurrentSection, aSection?.Trim(), StringComparison.OrdinalIgnoreCase))
                        continue;

                    int lEqualsIndex = lLine.IndexOf('=');
                    if (lEqualsIndex <= 0)
                        continue;

                    string lKey = lLine.Substring(0, lEqualsIndex).Trim();
                    if (!string.Equals(lKey, aKey?.Trim(), StringComparison.OrdinalIgnoreCase))
                        continue;

                    string lValue = lLine.Substring(lEqualsIndex + 1).Trim();
                    if (lValue.Length >= 2 && ((lValue[0] == '"' && lValue[lValue.Length - 1] == '"') || (lValue[0] == '\'' && lValue[lValue.Length - 1] == '\'')))
                        lValue = lValue.Substring(1, lValue.Length - 2);

                    return lValue;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "IniTools.INIRead", ex.Message, ex);
            }

            return aDefault;
        }

        /// <summary>
        /// Entfernt einen Abschnitt samt aller Schlüssel aus einer INI-Datei.
        /// true, wenn danach kein solcher Abschnitt mehr in der Datei steht (auch wenn es ihn oder die Datei nie gab);
        /// false, wenn die Datei nicht geschrieben werden konnte.
        /// </summary>
        public static bool INIRemoveSection(string aSection, string aIniFilePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(aIniFilePath) || !File.Exists(aIniFilePath))
                    return true;

                Encoding lEncoding = Encoding.Default;
                List<string> lKeptLines = new List<string>();
                bool lInRemovedSection = false;
                bool lRemovedAnything = false;

                foreach (string vRawLine in File.ReadAllLines(aIniFilePath, lEncoding))
                {
                    if (TryGetSectionName(vRawLine.Trim(), out string lSectionName))
                        lInRemovedSection = string.Equals(lSectionName, aSection?.Trim(), StringComparison.OrdinalIgnoreCase);

                    if (lInRemovedSection)
                        lRemovedAnything = true;
                    else
                        lKeptLines.Add(vRawLine);
                }

                if (lRemovedAnything)
                    File.WriteAllLines(aIniFilePath, lKeptLines, lEncoding);

                return true;
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "IniTools.INIRemoveSection", ex.Message, ex);
                return false;
            }
        }

        private static bool TryGetSectionName(string aTrimmedLine, out string aSectionName)
        {
            aSectionName = null;
            if (aTrimmedLine.Length < 2 || aTrimmedLine[0] != '[')
                return false;

            int lEnd = aTrimmedLine.IndexOf(']');
            if (lEnd < 1)
                return false;

            aSectionName = aTrimmedLine.Substring(1, lEnd - 1).Trim();
            return true;
        }
    }
}
