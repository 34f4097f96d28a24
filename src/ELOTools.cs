/*
 * Stateless static helpers that translate between repository formats and .NET values: two-letter
 * keywording ids, decimal strings with either separator, hex strings and byte arrays, compact ISO
 * date strings and integer minute counts, multi-value strings joined by ELOIXWrapper.ELODelimiter,
 * field and property names, bracketed uppercase GUIDs, wildcard matches, MD5 hashes and swapped
 * colour byte orders. Several methods are inverse pairs, such as GetISODate and
 * ConvertISODateNullable, GetELODate and ConvertELODate, and ConvertToMultiValueString and
 * ConvertToMultiValueArray. No method keeps state between calls, so they can be called in any
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using EloixClient.IndexServer;

using Ionic.Zip;

using Microsoft.Win32;

using Belveza.Security;

namespace  Belveza.Runtime.Wrappers.ELOIndexServerBS
{
  public class ELOTools
  {
    /// <summary>
    /// Maps an index to two letters in base 26: the quotient by 26 picks the first letter and the
    /// remainder the second, so 0 gives "AA", 27 gives "BB" and 675 gives "ZZ". An index of 676 or
    /// more throws, because the first letter would run past Z.
    /// </summary>
    public static string CalcKeywordingId(int idx)
    {
      string alpha = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

      int left = (int)Math.Floor(idx / (float)alpha.Length);
      if (left >= alpha.Length)
        throw new Exception("Keywording id must not be larger " + (alpha.Length*alpha.Length).ToString());

      int right = (idx - (alpha.Length * left));

      char cleft = alpha[left];
      char cright = alpha[right];

      return "" + cleft + "" + cright;
    }

    /// <summary>
    /// Null is returned as is. A non-nullable target goes through Convert.ChangeType, which throws
    /// on values it cannot convert. A Nullable&lt;T&gt; target goes through its TypeConverter, and
    /// a value the converter rejects is returned unchanged rather than converted or nulled.
    /// </summary>
    public static Object ChangeTypeWithNullable(Object val, Type t)
    {
      if (val != null)
      {
        Type underlyingType = Nullable.GetUnderlyingType(t);
        if (underlyingType == null)
          val = Convert.ChangeType(val, t);
        else
        {
          TypeConverter tc = TypeDescriptor.GetConverter(t);
          if (tc.IsValid(val))
            return tc.ConvertFrom(val);
        }
      }
      return val;
    }


    /// <summary>
    /// Returns true only when the list has at least one entry and every entry converts without an
    /// exception, so an empty list gives false. Null or empty entries count as convertible, because
    /// ConvertToDecimalSafe returns null for them without throwing.
    /// </summary>
    public static bool IsDecimalTypeStringArray(IList<string> valueArray)
    {
      bool result = false;

      int typeok = 0;
      int typeNok = 0;
      for(int i=0;i<valueArray.Count;i++)
      {
        try
        {
          ELOTools.ConvertToDecimalSafe(valueArray[i], true);
          typeok++;
        }
        catch(Exception excp)
        {
          typeNok++;
        }
      }
      if (typeok > 0 && typeNok == 0)
        result = true;
      return result;
    }


    /// <summary>
    /// Treats whichever of '.' or ',' occurs last as the decimal point and drops every other
    /// separator as grouping, then parses with en-US rules: "1.234,56" becomes "1234.56", and "1,5"
    /// becomes 1.5. Null or empty input gives null. A parse failure also gives null, unless
    /// throwError is set, in which case the exception is rethrown.
    /// </summary>
    public static decimal? ConvertToDecimalSafe(string strin, bool throwError = false)
    {
      decimal? result = null;
      CultureInfo culture = new CultureInfo("en-US");
      if (!String.IsNullOrEmpty(strin))
      {
        string decimalSeperators = ".,";
        Char seperator = '.';
        // lastIdx stays -1 when neither separator occurs, so no character is replaced by a decimal
        // point.
        int lastIdx = -1;
        foreach (Char seperatorIter in decimalSeperators)
        {
          int hit = strin.LastIndexOf(seperatorIter);
          if (hit > lastIdx)
          {
            seperator = seperatorIter;
            lastIdx = hit;
          }
        }

        string number = "";
        for (int i = 0; i < strin.Length; i++)
        {
          if (i == lastIdx)
            number += ".";
          else if (decimalSeperators.Contains(strin[i]))
            continue;
          else
            number += strin[i];
        }
        try
        {
          result = Convert.ToDecimal(number, culture);
        }
        catch (Exception exp)
        {
          if (throwError == true)
            throw;
        }
      }
      return result;
    }

    /// <summary>
    /// Picks en-US when the string contains '.', or else de-DE when it contains ','. With neither
    /// separator and no culture given, the null provider makes TryParse use the current culture.
    /// Only AllowDecimalPoint is permitted, so group separators, signs or surrounding spaces make
    /// the parse fail and return null; for example, "1,234.5" yields null.
    /// </summary>
    public static decimal? ConvertNumberToDecimal(string strin, CultureInfo cinfo = null)
    {
      decimal dout;
      decimal? result = null;
      if (cinfo == null)
      {
        if (strin.Contains("."))
          cinfo = new CultureInfo("en-US");
        else if (strin.Contains(","))
          cinfo = new CultureInfo("de-DE");
      }
      if (decimal.TryParse(strin, NumberStyles.AllowDecimalPoint, cinfo, out dout))
      {
        result = dout;
      }
      return result;
    }


    /// <summary>
    /// Copies from the stream's current position to its end in 32 KB chunks, stopping when Read
    /// returns zero. The stream is neither rewound nor closed.
    /// </summary>
    public static byte[] ConvertStreamToBytes(Stream stm)
    {
      byte[] contentBytes;
      using (MemoryStream mst = new MemoryStream())
      {
        byte[] buffer = new byte[32768];
        while (true)
        {
          int read = stm.Read(buffer, 0, buffer.Length);
          if (read <= 0)
            break;
          mst.Write(buffer, 0, read);
        }
        contentBytes = mst.ToArray();
      }

      return contentBytes;
    }

    /// <summary>
    /// Each pair of hex digits becomes one byte, e.g. "0AFF" gives {0x0A, 0xFF}. An odd length
    /// throws ArgumentException, and a non-hex pair makes byte.Parse throw.
    /// </summary>
    public static byte[] ConvertHexStringToByteArray(string hexString)
    {
      if (hexString.Length % 2 != 0)
      {
        throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));
      }

      byte[] data = new byte[hexString.Length / 2];
      for (int index = 0; index < data.Length; index++)
      {
        string byteValue = hexString.Substring(index * 2, 2);
        data[index] = byte.Parse(byteValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
      }

      return data;
    }

    /// <summary>
    /// Inverse of ConvertHexStringToByteArray, writing two uppercase hex digits per byte, so {0x0A,
    /// 0xFF} gives "0AFF".
    /// </summary>
    public static string ConvertToHexString(byte[] data)
    {
      StringBuilder builder = new StringBuilder();
      for (int i = 0; i < data.Length; i++)
      {
        builder.Append(data[i].ToString("X2"));
      }
      return builder.ToString();
    }

    /// <summary>
    /// Line types without a case fall back to the initial value, Text. Whole-number types (Integer,
    /// Long, Number, Number_F0) map to Integer, and fractional ones (Double, Float, Number_F1 to
    /// Number_F6) map to Double.
    /// </summary>
    public static AspectLineType ConvertToAspectLineType(LineType lt)
    {
      AspectLineType lineType = AspectLineType.Text;

      switch (lt)
      {
        case LineType.Double:
          lineType = AspectLineType.Double;
          break;
        case LineType.Float:
          lineType = AspectLineType.Double;
          break;
        case LineType.ISODate:
          lineType = AspectLineType.ISODateOnly;
          break;
        case LineType.Integer:
          lineType = AspectLineType.Integer;
          break;
        case LineType.Long:
          lineType = AspectLineType.Integer;
          break;
        case LineType.Relation:
          lineType = AspectLineType.Relation;
          break;
        case LineType.Type_User:
          lineType = AspectLineType.User;
          break;
        case LineType.Number:
          lineType = AspectLineType.Integer;
          break;
        case LineType.Number_F0:
          lineType = AspectLineType.Integer;
          break;
        case LineType.Number_F1:
          lineType = AspectLineType.Double;
          break;
        case LineType.Number_F2:
          lineType = AspectLineType.Double;
          break;
        case LineType.Number_F4:
          lineType = AspectLineType.Double;
          break;
        case LineType.Number_F6:
          lineType = AspectLineType.Double;
          break;
      }

      return lineType;
    }

    /// <summary>
    /// Unparseable or empty input yields DateTime.MinValue instead of null, which GetELODate in
    /// turn treats as no date.
    /// </summary>
    public static DateTime ConvertISODate(string isoDate)
    {
      DateTime? dtTemp = ConvertISODateNullable(isoDate);
      if (dtTemp.HasValue == false)
        return DateTime.MinValue;
      else
        return dtTemp.Value;
    }
    /// <summary>
    /// The integer counts minutes from the fixed epoch built below, so 1440 is one day after it.
    /// Null gives DateTime.MinValue.
    /// </summary>
    public static DateTime ConvertELODate(int? i)
    {
      DateTime dt = DateTime.MinValue;
      if (i.HasValue)
      {
        DateTime dtStart = new DateTime(1899, 12, 30);
        dt = dtStart.AddMinutes(i.Value);
      }
      return dt;
    }

    /// <summary>
    /// Tries the 14-digit form with time first, then the 8-digit date-only form. Input in neither
    /// exact form, including null or empty input, returns defValue.
    /// </summary>
    public static DateTime? ConvertISODateNullable(string isoDate, DateTime? defValue = null)
    {
      DateTimeFormatInfo fi = new DateTimeFormatInfo();
      DateTime? dt = defValue;

      if (!String.IsNullOrEmpty(isoDate))
      {
        fi.FullDateTimePattern = "yyyyMMddHHmmss";
        if (DateTime.TryParseExact(isoDate, fi.FullDateTimePattern, fi, System.Globalization.DateTimeStyles.None, out DateTime dtParsed))
          dt = dtParsed;
        else
        {
          fi.FullDateTimePattern = "yyyyMMdd";
          if (DateTime.TryParseExact(isoDate, fi.FullDateTimePattern, fi, System.Globalization.DateTimeStyles.None, out dtParsed))
          {
            dt = dtParsed;
          }
        }
      }
      return dt;
    }

    /// <summary>
    /// A string starting with the delimiter twice is a multi-value list: the prefix is removed and
    /// the rest is split on single delimiters, keeping empty items. Anything else becomes a
    /// one-element array, and null stays null.
    /// </summary>
    public static string[] ConvertToMultiValueArray(string encodedString)
    {
      string[] values = null;

      if (encodedString != null)
      {
        string MULTIVALUEPREFIX = ELOIXWrapper.ELODelimiter + ELOIXWrapper.ELODelimiter;

        if (encodedString.StartsWith(MULTIVALUEPREFIX))
          values = encodedString.Substring(MULTIVALUEPREFIX.Length).Split(new string[] { ELOIXWrapper.ELODelimiter }, StringSplitOptions.None);
        else
          values = new string[] { encodedString };
      }
      return values;
    }

    /// <summary>
    /// Inverse of ConvertToMultiValueArray: one element is written without a prefix, several
    /// elements get the doubled delimiter in front, and an empty array yields an empty string.
    /// </summary>
    public static string ConvertToMultiValueString(string[] data)
    {
      string result = String.Empty;
      if (data.Length == 1)
        result = data[0];
      else if (data.Length > 1)
        result = ELOIXWrapper.ELODelimiter + ELOIXWrapper.ELODelimiter + String.Join(ELOIXWrapper.ELODelimiter, data);
      return result;
    }

    /// <summary>
    /// Requires both objects to have exactly the same runtime type and throws otherwise. Every
    /// public instance property is then read from obj1 and written to obj2, so a property without a
    /// setter makes SetValue throw.
    /// </summary>
    public static void CopyProps(object obj1, object obj2)
    {
      Type t1;
      Type t2;

      // make sure objects have the same class

      t1 = obj1.GetType();
      t2 = obj2.GetType();

      if (t1.Equals(t2))
      {
        PropertyInfo[] props;

        // the objects are the same
        // copy property values from 1 to 2

        props = t1.GetProperties(BindingFlags.Public | BindingFlags.Instance);

        foreach (PropertyInfo prop in props)
        {
          object value;

          value = prop.GetValue(obj1, null);
          prop.SetValue(obj2, value, null);
        }
      }
      else
        throw new Exception("Source/Target type mismatch");
    }

    public static string EncodeGuid(Guid guid)
    {
      return EncodeGuid(guid.ToString());
    }

    /// <summary>
    /// A string that already starts with '(' is returned untouched, case included. Any other string
    /// is uppercased and wrapped in parentheses.
    /// </summary>
    public static string EncodeGuid(string guid)
    {
      if (!guid.StartsWith("("))
        guid = "(" + guid.ToUpper() + ")";

      return guid;
    }
    /// <summary>
    /// Names containing no lowercase letter are returned as they are. Any other name is rebuilt in
    /// buf with its lowercase letters uppercased and an underscore before each uppercase letter
    /// after the first position, so "CustomerName" gives "CUSTOMER_NAME".
    /// </summary>
    public static string TranslateToEloFieldName(string propertyName)
    {
      string result = null;

      // is propertyName all upper case ?
      bool allUpper = true;
      for (int i = 0; i < propertyName.Length; i++)
      {
        char ch = propertyName[i];
        if (Char.IsLower(ch))
        {
          allUpper = false;
        }
      }

      if (!allUpper)
      {
        bool firstWasUpper = false;
        StringBuilder buf = new StringBuilder();
        for (int i = 0; i < propertyName.Length; i++)
        {
          if (i != 0 && Char.IsUpper(propertyName[i]))
            buf.Append("_");

          char ch = propertyName[i];

          if (Char.IsUpper(ch))
          {
            if (i != 0)
            {
              firstWasUpper = true;
            }
          }
          if (Char.IsLower(ch))
            buf.Append(Char.ToUpper(ch));
          else
            buf.Append(ch);
        }

        result = buf.ToString();
      }
      else
      {
        // is all upper
        // we just pass through
        result = propertyName;
      }
      return result;
    }

    /// <summary>
    /// Removes namePrefix if present, drops underscores and capitalises the letter after each one,
    /// lowercasing the rest. "CUSTOMER_NAME" becomes "CustomerName", or "customerName" with
    /// camelCase. When removeLineIndex is set, a trailing digit is cut off, so "ITEM_PRICE3"
    /// becomes "ItemPrice".
    /// </summary>
    public static string TranslateToObjectPropertyName(string fieldName, string namePrefix = null, bool removeLineIndex = true, bool camelCase = false)
    {
      string result = "";

      if (!string.IsNullOrEmpty(namePrefix))
      {
        if (fieldName.StartsWith(namePrefix))
          fieldName = fieldName.Substring(namePrefix.Length);
      }

      bool upperNext = !camelCase; // introducing this to convert the first character only when camelCase is false
      for (int i = 0; i < fieldName.Length; i++)
      {
        char ch = fieldName[i];
        if (ch == '_') // start of new word
        {
          upperNext = true;
        }
        else
        {
          if (upperNext)
          {
            ch = Char.ToUpper(ch);
            upperNext = false;
          }
          else
          {
            ch = Char.ToLower(ch);
          }
          result = result + ch;
          if (ch == '.' && !camelCase) upperNext = true; // for EloExtension Aspect Multi Value Lines
        }
      }


      // cut line index from end
      if (removeLineIndex)
      {
        // ExtractNumberRight matches one final digit only, so exactly one character is removed
        // from result.
        int? lineIndex = ExtractNumberRight(fieldName);
        if (lineIndex.HasValue)
        {
          result = result.Substring(0, result.Length - lineIndex.Value.ToString().Length);
        }
      }
      return result;
    }

    /// <summary>
    /// Uppercases the name, turns every character other than ASCII letters and digits into '_', and
    /// trims underscores at both ends. It then prepends namePrefix unless the result already starts
    /// with it, ignoring case, so "fooBar" with prefix "X_" gives "X_FOO_BAR".
    /// </summary>
    public static string EscapeFieldName(string fieldName, string namePrefix = null)
    {
      string result = "";

      bool lastWasUpper = false;
      for (int i = 0; i < fieldName.Length; i++)
      {
        char ch = fieldName[i];

        bool isLower = (ch >= 'a' & ch <= 'z');
        bool isUpper = (ch >= 'A' & ch <= 'Z');

        if (char.IsDigit(ch) || isLower || isUpper)
        {
          if (isUpper)
          {
            if (lastWasUpper)
            {
              result = result + "_";
            }
          }
          result = result + ch;
        }
        else
          result = result + "_";


        // lastWasUpper holds whether the current character is a lowercase ASCII letter, so an
        // underscore goes in at each lowercase-to-uppercase boundary.
        lastWasUpper = isLower;
      }

      result = result.ToUpper().TrimStart('_').TrimEnd('_');

      if (!string.IsNullOrEmpty(namePrefix))
      {
        if (!result.ToUpper().StartsWith(namePrefix.ToUpper()))
        {
          result = namePrefix + result;
        }
      }

      return result;
    }

    /// <summary>
    /// Removes the trailing digit found by ExtractNumberRight, so "LINE3" becomes "LINE". Null,
    /// empty or names not ending in a digit come back unchanged.
    /// </summary>
    public static string ExtractBaseName(string strin)
    {
      if (!String.IsNullOrEmpty(strin))
      {
        int? lineIndex = ExtractNumberRight(strin);
        if (lineIndex.HasValue)
        {
          return strin.Substring(0, strin.Length - lineIndex.ToString().Length);
        }
      }
      return strin;
    }

    /// <summary>
    /// The pattern matches only the last character, and only when it is a digit, so "ITEM12"
    /// returns 2, not 12.
    /// </summary>
    public static int? ExtractNumberRight(string strin)
    {
      if (!String.IsNullOrEmpty(strin))
      {
        Regex rxNumRight = new Regex(@"\d$");
        Match mc = rxNumRight.Match(strin);
        if (mc.Success)
        {
          return Convert.ToInt32(mc.Value);
        }
      }
      return null;
    }

    /// <summary>
    /// Uses the same 14-digit format that ConvertISODateNullable tries first, so the result parses
    /// back to the same second.
    /// </summary>
    public static string GetISODate(DateTime dat)
    {
      return dat.ToString("yyyyMMddHHmmss");
    }
    public static string GetISODateNullable(DateTime? dat)
    {
      if (dat.HasValue == false)
        return null;
      else
        return GetISODate(dat.Value);
    }

    /// <summary>
    /// DateTime.MinValue means no date and gives null. Any other value gives the whole minutes
    /// since the same epoch as ConvertELODate, with seconds truncated by the int cast.
    /// </summary>
    public static int? GetELODate(DateTime dat)
    {
      int? result = null;
      if (dat != System.DateTime.MinValue)
      {
        DateTime dtStart = new DateTime(1899, 12, 30);
        result = (int)(dat - dtStart).TotalMinutes;
      }
      return result;
    }

    /// <summary>
    /// returns current datetime as int
    /// </summary>
    /// <returns></returns>
    public static int GetELODateNow()
    {
      // DateTime.Now is never MinValue, so GetELODate returns a value here.
      return GetELODate(DateTime.Now).Value;
    }


    /// <summary>
    /// Only ASCII digits 0-9 count, so signs, separators and spaces give false, as do null and
    /// empty strings.
    /// </summary>
    public static bool IsNumeric(string svalue)
    {
      bool bret = true;

      if (svalue == null || svalue == "")
        return false;
      else
      {
        for (int i = 0; i < svalue.Length; i++)
        {
          if ((svalue[i] >= '0' && svalue[i] <= '9'))
          {
          }
          else
          {
            bret = false;
            break;
          }
        }

        return bret;
      }
    }

    /// <summary>
    /// returns true when given string is numeric or a guid
    /// </summary>
    /// <param name="svalue"></param>
    /// <returns></returns>
    public static bool IsIDOrGUID(string svalue)
    {
      int id;
      bool bret = false;
      if (!string.IsNullOrEmpty(svalue))
      {
        // int.TryParse accepts a leading sign, so "-1" counts as an id here although IsNumeric
        // rejects it.
        if (int.TryParse(svalue, out id))
        {
          bret = true;
        }
        else if (IsGUID(svalue))
        {
          bret = true;
        }
      }
      return bret;
    }

    /// <summary>
    /// The single-argument ParseGuid throws on malformed text, and the catch turns that into false.
    /// Text that parses to Guid.Empty also gives false.
    /// </summary>
    public static bool IsGUID(string svalue)
    {
      try
      {
        if (ParseGuid(svalue) != System.Guid.Empty)
        {
          return true;
        }
        else
          return false;
      }
      catch (Exception exp)
      {
        return false;
      }
    }


    /// <summary>
    /// Hashes the whole file, opened read-only, and returns 32 lowercase hex digits.
    /// </summary>
    public static string MD5(string fileName)
    {
      string md5Hash;

      using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
      {
        // Compute the hash value from the file.
        md5Hash = MD5(fs);
      }
      // Return the hash value to the caller.
      return md5Hash;
    }
    /// <summary>
    /// Hashes from the stream's current position to its end.
    /// </summary>
    public static string MD5(Stream stm)
    {
      System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
      byte[] retVal = md5.ComputeHash(stm);
      return BitConverter.ToString(retVal).Replace("-", "").ToLower();
    }

    /// <summary>
    /// Encodes the text with Encoding.Default before hashing and returns uppercase hex. MD5 returns
    /// lowercase, so the two outputs differ in case for the same bytes.
    /// </summary>
    public static string MD5String(string str)
    {
      System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
      byte[] bytes = Encoding.Default.GetBytes(str);
      byte[] encodedBytes = md5.ComputeHash(bytes);
      return BitConverter.ToString(encodedBytes).Replace("-", "");
    }

    public static string NewGuid()
    {
      return EncodeGuid(Guid.NewGuid());
    }

    /*
      * ELO Guid is in the following format:
      * 
      * (3C774C12-093F-CE11-B5C8-0000C061D422)
      */
    /// <summary>
    /// Attempts to convert a string to a valid guid
    /// If conversion succeeds it returns the parsed Guid and the eloGuid with format
    /// (3C774C12-093F-CE11-B5C8-0000C061D422)
    /// </summary>
    /// <param name="guid"></param>
    /// <param name="eloGuid"></param>
    /// <returns></returns>
    public static Guid ParseGuid(string guid, ref string eloGuid)
    {
      // Parentheses and braces are stripped before TryParse, so bracketed, braced and bare forms
      // all parse. On failure, eloGuid is left as passed in and Guid.Empty is returned.
      Guid result = Guid.Empty;
      if (!string.IsNullOrEmpty(guid))
      {
        guid = guid.Replace("(", "").Replace(")", "");
        guid = guid.Replace("{", "").Replace("}", "");

        Guid tryGuid;
        if (Guid.TryParse(guid, out tryGuid))
        {
          result = tryGuid;
          eloGuid = "(" + result.ToString().ToUpper() + ")";
        }
      }
      return result;
    }

    /// <summary>
    /// Only parentheses are stripped here, and the Guid constructor throws on malformed text,
    /// whereas the two-argument overload returns Guid.Empty instead.
    /// </summary>
    public static Guid ParseGuid(string guid)
    {
      if (string.IsNullOrEmpty(guid))
        return Guid.Empty;
      else
        return new Guid(guid.Replace("(", "").Replace(")", ""));
    }

    /// <summary>
    /// '*' becomes zero or more word characters and '?' exactly one, anchored at both ends; other
    /// characters pass to Regex unchanged. "AB*" matches "ABC_1" but not "AB-C", since '-' is not a
    /// word character.
    /// </summary>
    public static bool StrLike(string values, string patern)
    {
      patern = patern.Replace("*", @"(\w){0,}");
      patern = patern.Replace("?", @"(\w){1}");
      patern = "^" + patern + @"\z";
      return Regex.Match(values, patern).Success;
    }

    public static int SimpleWildcardCompare(string strin, string cmp)
    {
      return SimpleWildcardCompare(strin, cmp, false);
    }

    /// <summary>
    /// Returns 0 on a match and 1 otherwise, never a negative value. ignoreCase lowercases both
    /// text and pattern first.
    /// </summary>
    public static int SimpleWildcardCompare(string strin, string cmp, bool ignoreCase)
    {
      if (ignoreCase)
      {
        strin = strin.ToLower();
        cmp = cmp.ToLower();
      }
      return ELOTools.StrLike(strin, cmp) ? 0 : 1;
    }
    /// <summary>
    /// Swaps bytes 0 and 2 and clears byte 3, so on a little-endian machine 0x00112233 becomes
    /// 0x00332211. ConvertRGBToBGR performs the same swap, so either method undoes the other when
    /// byte 3 is zero.
    /// </summary>
    public static int ConvertBGRToRGB(int rgb)
    {
      byte[] bc = BitConverter.GetBytes(rgb);
      byte byte2 = bc[2];
      byte byte0 = bc[0];
      bc[0] = byte2;
      bc[2] = byte0;
      bc[3] = 0;
      return BitConverter.ToInt32(bc, 0);
    }

    public static int ConvertRGBToBGR(int rgb)
    {
      byte[] bc = BitConverter.GetBytes(rgb);
      byte byte0 = bc[0];
      byte byte2 = bc[2];
      bc[0] = byte2;
      bc[2] = byte0;
      bc[3] = 0;
      return BitConverter.ToInt32(bc, 0);
    }
  }
}
