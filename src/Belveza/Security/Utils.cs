// The reversible password encryption that the connection profile uses for its stored password.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Belveza.Security
{
    /// <summary>
    /// Encrypts passwords for configuration files as "{ENC}" + Base64(IV + AES cipher text). The
    /// key is fixed, so this only keeps passwords from being read at a glance.
    /// </summary>
    public static class Utils
    {
        private const string PREFIX = "{ENC}";
        private static readonly byte[] m_salt = Encoding.ASCII.GetBytes("Belveza.Security.Utils");
        private static readonly byte[] m_key = new Rfc2898DeriveBytes("B3lv3za-Pr0f1le-Pa55w0rd", m_salt, 1000).GetBytes(32);

        /// <summary>
        /// Tells whether a text was made by EncryptPassword.
        /// </summary>
        public static bool IsEncrypted(string text)
        {
            if (text == null || !text.StartsWith(PREFIX, StringComparison.Ordinal))
                return false;

            byte[] data;
            try
            {
                data = Convert.FromBase64String(text.Substring(PREFIX.Length));
            }
            catch (FormatException)
            {
                return false;
            }
            return data.Length >= 32 && data.Length % 16 == 0;
        }

        /// <summary>
        /// Encrypts a password with a random IV; null stays null.
        /// </summary>
        [Obsolete]
        public static string EncryptPassword(string password)
        {
            if (password == null)
                return null;

            using (Aes aes = Aes.Create())
            {
                aes.Key = m_key;
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(password);
                        cs.Write(plain, 0, plain.Length);
                    }
                    return PREFIX + Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Decrypts a text made by EncryptPassword; any other text is returned unchanged.
        /// </summary>
        public static string DecryptPassword(string text)
        {
            if (!IsEncrypted(text))
                return text;

            byte[] data = Convert.FromBase64String(text.Substring(PREFIX.Length));
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_key;
                byte[] iv = new byte[16];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
