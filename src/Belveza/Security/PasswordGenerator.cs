// The random password generator that the workflow transport uses for newly created users.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Belveza.Security
{
    /// <summary>
    /// Generates random passwords after a mask in which 'A' stands for an upper case letter, 'a'
    /// for a lower case letter, '9' for a digit and any other character for itself.
    /// </summary>
    public class PasswordGenerator
    {
        /// <summary>
        /// Twelve letters and digits without symbols, which any server accepts.
        /// </summary>
        public const string MASK_SIMPLE_SERVER = "AAaaaaaa9999";

        private const string UPPER = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string LOWER = "abcdefghijklmnopqrstuvwxyz";
        private const string DIGITS = "0123456789";
        private const string AMBIGUOUS = "0Oo1Il";

        private bool m_excludeAmbiguous;
        private bool m_noRepeats;
        private bool m_shuffle;
        private string m_mask;

        /// <param name="symbols">Not used: the masks have no symbol placeholder.</param>
        /// <param name="excludeChars">Not used.</param>
        /// <param name="excludeAmbiguous">Leaves out look-alikes such as 0, O, 1, I and l.</param>
        /// <param name="noRepeats">Never puts the same character twice in a row.</param>
        /// <param name="shuffle">Mixes the places of the mask's placeholders, so only their count is kept.</param>
        /// <param name="mask">The mask, for example MASK_SIMPLE_SERVER.</param>
        public PasswordGenerator(string symbols, string excludeChars, bool excludeAmbiguous, bool noRepeats, bool shuffle, string mask)
        {
            if (string.IsNullOrEmpty(mask))
                throw new ArgumentException("The mask is empty", "mask");

            m_excludeAmbiguous = excludeAmbiguous;
            m_noRepeats = noRepeats;
            m_shuffle = shuffle;
            m_mask = mask;
        }

        /// <summary>
        /// Generates a new password.
        /// </summary>
        public string Generate()
        {
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                char[] mask = m_mask.ToCharArray();
                if (m_shuffle)
                {
                    // Fisher-Yates over the placeholder places only; literal characters stay.
                    List<int> places = new List<int>();
                    for (int i = 0; i < mask.Length; i++)
                    {
                        if (charsFor(mask[i]) != null)
                            places.Add(i);
                    }
                    for (int k = places.Count - 1; k > 0; k--)
                    {
                        int j = next(rng, k + 1);
                        char c = mask[places[k]];
                        mask[places[k]] = mask[places[j]];
                        mask[places[j]] = c;
                    }
                }

                StringBuilder sb = new StringBuilder(mask.Length);
                foreach (char m in mask)
                {
                    string chars = charsFor(m);
                    if (chars == null)
                    {
                        sb.Append(m);
                        continue;
                    }
                    char c = chars[next(rng, chars.Length)];
                    while (m_noRepeats && chars.Length > 1 && sb.Length > 0 && sb[sb.Length - 1] == c)
                        c = chars[next(rng, chars.Length)];
                    sb.Append(c);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns the allowed characters for a placeholder, or null for a literal character.
        /// </summary>
        private string charsFor(char placeholder)
        {
            string chars;
            switch (placeholder)
            {
                case 'A': chars = UPPER; break;
                case 'a': chars = LOWER; break;
                case '9': chars = DIGITS; break;
                default: return null;
            }

            StringBuilder sb = new StringBuilder(chars.Length);
            foreach (char c in chars)
            {
                if (!(m_excludeAmbiguous && AMBIGUOUS.IndexOf(c) >= 0))
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns an unbiased random number from 0 to max - 1.
        /// </summary>
        private static int next(RandomNumberGenerator rng, int max)
        {
            byte[] buffer = new byte[4];
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)max);
            uint value;
            do
            {
                rng.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);
            return (int)(value % (uint)max);
        }
    }
}
