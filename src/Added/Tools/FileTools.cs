// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using System.IO;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Tools
{
    /// <summary>
    /// Datei- und Ordnerhilfen.
    /// </summary>
    public static class FileTools
    {
        /// <summary>
        /// Legt den Arbeitsordner %TEMP%\GartetixX\<paramref name="aSubFolder"/> an und gibt den Pfad einer darin
        /// neu zu schreibenden Datei zurück: <paramref name="aFileNamePrefix"/> + <paramref name="aExtension"/>, mit
        /// <paramref name="aUniqueFileName"/> = true zusätzlich mit eindeutigem Anhang. Eine alte Datei gleichen Namens
        /// wird gelöscht, damit kein veralteter Inhalt gelesen wird.
        /// </summary>
        /// <returns>Pfad der (noch nicht vorhandenen) Datei.</returns>
        public static string CreateGartetixXTempFolder(string aSubFolder, bool aUniqueFileName, string aExtension, string aFileNamePrefix)
        {
            try
            {
                string lFolder = Path.Combine(Path.GetTempPath(), "GartetixX");
                if (!string.IsNullOrWhiteSpace(aSubFolder))
                    lFolder = Path.Combine(lFolder, aSubFolder);

                Directory.CreateDirectory(lFolder);

                string lExtension = string.IsNullOrEmpty(aExtension) ? string.Empty : (aExtension.StartsWith(".") ? aExtension : "." + aExtension);
                string lPrefix = string.IsNullOrWhiteSpace(aFileNamePrefix) ? "GartetixX" : aFileNamePrefix;
                string lFileName = aUniqueFileName ? $"{lPrefix}_{Guid.NewGuid():N}{lExtension}" : lPrefix + lExtension;
                string lFilePath = Path.Combine(lFolder, StringTools.SanitizeFileName(lFileName));

                if (File.Exists(lFilePath))
                    File.Delete(lFilePath);

                return lFilePath;
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "FileTools.CreateGartetixXTempFolder", ex.Message, ex);
                throw;
            }
        }
    }
}
