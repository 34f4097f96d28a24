/*
 * Reads key/value properties text into a case-insensitive dictionary and derives a language code
 * from a file name suffix. Parse splits each line with IndexOfSeparator and decodes key and value
 * with Unescape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms
{
	public static class FormPropertiesFile
	{
		public static string DetectLanguage(string fileName)
		{
			string baseName = Path.GetFileNameWithoutExtension(fileName);
			// A trailing two-letter code, optionally with a region, becomes lower case with a
			// dash: "form_de_AT" gives "de-at"; without one the result is "en".
			Match match = Regex.Match(baseName, @"_([a-zA-Z]{2}(?:[_-][a-zA-Z]{2})?)$");
			if (match.Success)
				return match.Groups[1].Value.Replace('_', '-').ToLowerInvariant();

			return "en";
		}

		public static Dictionary<string, string> Parse(string content)
		{
			Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (string.IsNullOrWhiteSpace(content))
				return result;

			string[] lines = content.Replace("\r\n", "\n").Split('\n');
			foreach (string rawLine in lines)
			{
				string line = rawLine.Trim();
				if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("!"))
					continue;

				int separatorIndex = IndexOfSeparator(line);
				if (separatorIndex < 0)
					continue;

				string key = line.Substring(0, separatorIndex).Trim();
				string value = line.Substring(separatorIndex + 1).Trim();
				// A repeated key, compared ignoring case, overwrites the earlier value.
				result[Unescape(key)] = Unescape(value);
			}

			return result;
		}

		private static int IndexOfSeparator(string line)
		{
			for (int i = 0; i < line.Length; i++)
			{
				// A separator preceded by a backslash is escaped, so "a\:b=c" splits at '=' into
				// key "a:b" and value "c".
				if ((line[i] == '=' || line[i] == ':') &&
					(i == 0 || line[i - 1] != '\\'))
					return i;
			}

			return -1;
		}

		private static string Unescape(string value)
		{
			if (value == null)
				return string.Empty;

			return value.Replace("\\:", ":")
				.Replace("\\=", "=")
				.Replace("\\n", "\n")
				.Replace("\\\\", "\\");
		}
	}
}
