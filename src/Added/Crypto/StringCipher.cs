// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Crypto
{
    /// <summary>
    /// Symmetrische Verschlüsselung von Texten: AES-256-CBC, Schlüssel per PBKDF2 (Rfc2898DeriveBytes, SHA-256)
    /// aus der Pass-Phrase. Ergebnis = Base64( Salt[16] | IV[16] | Chiffretext ); Salt und IV sind aus Pass-Phrase
    /// und Text abgeleitet (HMAC-SHA256), damit derselbe Text stets gleich verschlüsselt wird (Aufrufer vergleichen Chiffretexte).
    /// </summary>
    public static class StringCipher
    {
        private const int cSaltSize = 16;
        private const int cIvSize = 16;
        private const int cKeySize = 32;
        private const int cIterations = 10000;

        /// <summary>
        /// Verschlüsselt <paramref name="aPlainText"/> (null wie leerer Text) mit der Pass-Phrase.
        /// </summary>
        public static string Encrypt(string aPlainText, string aPassPhrase)
        {
            if (aPassPhrase == null)
                throw new ArgumentNullException(nameof(aPassPhrase));

            try
            {
                byte[] lSalt = new byte[cSaltSize];
                byte[] lIv = new byte[cIvSize];
                byte[] lPlainBytes = Encoding.UTF8.GetBytes(aPlainText ?? string.Empty);
                using (HMACSHA256 lHmac = new HMACSHA256(Encoding.UTF8.GetBytes(aPassPhrase)))
                {
                    byte[] lHash = lHmac.ComputeHash(lPlainBytes);
                    Buffer.BlockCopy(lHash, 0, lSalt, 0, cSaltSize);
                    Buffer.BlockCopy(lHash, cSaltSize, lIv, 0, cIvSize);
                }
                using (Aes lAes = CreateAes(aPassPhrase, lSalt, lIv))
                using (ICryptoTransform lEncryptor = lAes.CreateEncryptor())
                using (MemoryStream lOutput = new MemoryStream())
                {
                    lOutput.Write(lSalt, 0, lSalt.Length);
                    lOutput.Write(lIv, 0, lIv.Length);
                    using (CryptoStream lCrypto = new CryptoStream(lOutput, lEncryptor, CryptoStreamMode.Write))
                    {
                        lCrypto.Write(lPlainBytes, 0, lPlainBytes.Length);
                        lCrypto.FlushFinalBlock();
                        return Convert.ToBase64String(lOutput.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "StringCipher.Encrypt", ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Entschlüsselt einen mit <see cref="Encrypt"/> erzeugten Text. Bei falscher Pass-Phrase oder
        /// beschädigtem Text wird eine Ausnahme geworfen (kein Ersatzwert), damit Aufrufer den Fehler bemerken.
        /// </summary>
        public static string Decrypt(string aCipherText, string aPassPhrase)
        {
            if (aPassPhrase == null)
                throw new ArgumentNullException(nameof(aPassPhrase));
            if (string.IsNullOrWhiteSpace(aCipherText))
                throw new ArgumentException("Cipher text is empty.", nameof(aCipherText));

            try
            {
                byte[] lAllBytes = Convert.FromBase64String(aCipherText);
                if (lAllBytes.Length < cSaltSize + cIvSize + 16)
                    throw new CryptographicException("Cipher text is too short.");

                byte[] lSalt = new byte[cSaltSize];
                byte[] lIv = new byte[cIvSize];
                Buffer.BlockCopy(lAllBytes, 0, lSalt, 0, cSaltSize);
                Buffer.BlockCopy(lAllBytes, cSaltSize, lIv, 0, cIvSize);

                using (Aes lAes = CreateAes(aPassPhrase, lSalt, lIv))
                using (ICryptoTransform lDecryptor = lAes.CreateDecryptor())
                {
                    byte[] lPlainBytes = lDecryptor.TransformFinalBlock(lAllBytes, cSaltSize + cIvSize, lAllBytes.Length - cSaltSize - cIvSize);
                    return Encoding.UTF8.GetString(lPlainBytes);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "StringCipher.Decrypt", ex.Message, ex);
                throw;
            }
        }

        private static Aes CreateAes(string aPassPhrase, byte[] aSalt, byte[] aIv)
        {
            using (Rfc2898DeriveBytes lKeyDerivation = new Rfc2898DeriveBytes(aPassPhrase, aSalt, cIterations, HashAlgorithmName.SHA256))
            {
                Aes lAes = Aes.Create();
                lAes.KeySize = cKeySize * 8;
                lAes.BlockSize = 128;
                lAes.Mode = CipherMode.CBC;
                lAes.Padding = PaddingMode.PKCS7;
                lAes.Key = lKeyDerivation.GetBytes(cKeySize);
                lAes.IV = aIv;
                return lAes;
            }
        }
    }
}
