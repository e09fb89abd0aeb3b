// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using System.Globalization;
using System.Security.Cryptography;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Crypto
{
    /// <summary>
    /// Gesalzene Passwort-Hashes mit PBKDF2 (Rfc2898DeriveBytes, SHA-256).
    /// Format: "&lt;Iterationen&gt;:&lt;Salt Base64&gt;:&lt;Hash Base64&gt;".
    /// </summary>
    public static class PasswordHash
    {
        private const int cSaltSize = 16;
        private const int cHashSize = 32;
        private const int cIterations = 100000;

        /// <summary>
        /// Erzeugt einen neuen Hash mit zufälligem Salt (null wie leeres Passwort).
        /// Zwei Aufrufe mit demselben Passwort liefern verschiedene Texte; prüfen nur mit <see cref="ValidatePasswordHash"/>.
        /// </summary>
        public static string CreateHash(string aPassword)
        {
            try
            {
                byte[] lSalt = new byte[cSaltSize];
                using (RandomNumberGenerator lRandom = RandomNumberGenerator.Create())
                {
                    lRandom.GetBytes(lSalt);
                }

                byte[] lHash = DeriveHash(aPassword ?? string.Empty, lSalt, cIterations, cHashSize);
                return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", cIterations, Convert.ToBase64String(lSalt), Convert.ToBase64String(lHash));
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "PasswordHash.CreateHash", ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Prüft das Klartext-Passwort <paramref name="aPassword"/> gegen einen mit <see cref="CreateHash"/> erzeugten
        /// Hash; Vergleich in konstanter Zeit. Ungültiges Hash-Format → false.
        /// </summary>
        public static bool ValidatePasswordHash(string aPassword, string aHash)
        {
            if (string.IsNullOrWhiteSpace(aHash))
                return false;

            string[] lParts = aHash.Split(':');
            if (lParts.Length != 3 ||
                !int.TryParse(lParts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int lIterations) ||
                lIterations <= 0)
                return false;

            try
            {
                byte[] lSalt = Convert.FromBase64String(lParts[1]);
                byte[] lExpectedHash = Convert.FromBase64String(lParts[2]);
                if (lSalt.Length == 0 || lExpectedHash.Length == 0)
                    return false;

                byte[] lActualHash = DeriveHash(aPassword ?? string.Empty, lSalt, lIterations, lExpectedHash.Length);
                return FixedTimeEquals(lActualHash, lExpectedHash);
            }
            catch (FormatException)
            {
                return false;
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "PasswordHash.ValidatePasswordHash", ex.Message, ex);
                return false;
            }
        }

        private static byte[] DeriveHash(string aPassword, byte[] aSalt, int aIterations, int aLength)
        {
            using (Rfc2898DeriveBytes lKeyDerivation = new Rfc2898DeriveBytes(aPassword, aSalt, aIterations, HashAlgorithmName.SHA256))
            {
                return lKeyDerivation.GetBytes(aLength);
            }
        }

        /// <summary>
        /// Vergleich ohne vorzeitigen Abbruch (CryptographicOperations.FixedTimeEquals gibt es in net48 nicht).
        /// </summary>
        private static bool FixedTimeEquals(byte[] aLeft, byte[] aRight)
        {
            int lDifference = aLeft.Length ^ aRight.Length;
            for (int i = 0; i < aLeft.Length && i < aRight.Length; i++)
            {
                lDifference |= aLeft[i] ^ aRight[i];
            }
            return lDifference == 0;
        }
    }
}
