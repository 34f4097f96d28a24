/*
 * Classifies form field names by their IX_ prefixes, and verify strings by the keywords they
 * contain. Name checks are case-insensitive prefix tests, and verify checks are case-insensitive
 * substring tests. Decimal places come from an "nk:<digits>" token read by one shared compiled
 * regex, which IsDecimal combines with the amount keyword.
 */
using System;
using System.Text.RegularExpressions;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms
{
    public class FormConstants
    {
        public const string DATE_VERIFY = "date";

        public const string AMOUNT_VERIFY = "amount";

        public const string NUM_VERIFY = "num";

        /// <summary>
        /// Matches "nk:" followed by one or more digits anywhere in the string and captures the
        /// digits as DecimalPlaces; for example, "amount nk:2" captures "2".
        /// </summary>
        public const string DECIMAL_VERIFY = @"(nk\:(?<DecimalPlaces>[0-9]+))";

        public const string IX_GRP_PREFIX = "IX_GRP_";

        public const string IX_MAP_PREFIX = "IX_MAP_";

        public const string IX_BLOB_PREFIX = "IX_BLOB_";

        public const string IX_PREFIX = "IX_";

        public static bool IsMapField(string fieldName)
        {
            if(!string.IsNullOrEmpty(fieldName))
            {
                if(fieldName.StartsWith(FormConstants.IX_MAP_PREFIX, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsGroupField(string fieldName)
        {
            return !string.IsNullOrEmpty(fieldName) && fieldName.StartsWith(FormConstants.IX_GRP_PREFIX, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsBlobField(string fieldName)
        {
            return !string.IsNullOrEmpty(fieldName) && fieldName.StartsWith(FormConstants.IX_BLOB_PREFIX, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Also true for every group, map and blob name, since all those prefixes begin with IX_.
        /// </summary>
        public static bool IsIxField(string fieldName)
        {
            return !string.IsNullOrEmpty(fieldName) && fieldName.StartsWith(FormConstants.IX_PREFIX, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// This is a substring test, so any verify value containing "num" or "amount" counts, such
        /// as "numeric" or "AMOUNT;nk:2".
        /// </summary>
        public static bool IsNumeric(string verifyValue)
        {
            if (!string.IsNullOrEmpty(verifyValue))
            {
                if (verifyValue.IndexOf(FormConstants.NUM_VERIFY, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    verifyValue.IndexOf(FormConstants.AMOUNT_VERIFY, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsDate(string verifyValue)
        {
            return !string.IsNullOrEmpty(verifyValue) && verifyValue.IndexOf(FormConstants.DATE_VERIFY, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The amount keyword alone makes a field decimal; otherwise it needs an nk token above
        /// zero, so "nk:0" and "num" give false while "num nk:2" gives true.
        /// </summary>
        public static bool IsDecimal(string verifyValue)
        {
            if (!string.IsNullOrEmpty(verifyValue))
            {
                if (verifyValue.IndexOf(FormConstants.AMOUNT_VERIFY, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }

                int? dp = FormConstants.GetDecimalPlaces(verifyValue);
                if (dp.HasValue && dp.Value > 0) return true;
            }

            return false;
        }

        public static readonly Regex DecimalRegex = new Regex(FormConstants.DECIMAL_VERIFY, RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Returns null for blank input, for a missing nk token, or when the digits overflow int
        /// and TryParse fails; only the first match counts, so "nk:3 nk:5" yields 3.
        /// </summary>
        public static int? GetDecimalPlaces(string verifyValue)
        {
            if (string.IsNullOrWhiteSpace(verifyValue)) return null;

            Match match = FormConstants.DecimalRegex.Match(verifyValue);
            if (match.Success && int.TryParse(match.Groups["DecimalPlaces"]?.Value, out int dp))
                return dp;

            return null;
        }
    }
}
