/*
 * Reads and writes the sidecar metadata file that accompanies a repository document, mapping it to
 * and from an ELORepositoryNode. Load derives the sidecar name from the document name and
 * extension, then LoadDirect sniffs the content. Text starting with a brace goes through a
 * regex-based JSON reader, and anything else is parsed as an INI file with a GENERAL section and
 * KEY1 to KEY61 sections. Save writes the INI form with fixed defaults plus the node's values,
 * under the same name rule Load uses. The wrapper supplies the active user id and translates
 * between mask names and numbers in both directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOESWSerializer
    {
        /// <summary>
        /// The two extensions also change how the sidecar name is formed. With .esw the document's
        /// own extension is replaced, and with .es8 the sidecar is appended to the full file name.
        /// </summary>
        public const string EXT_WINCLIENT = ".esw";
        public const string EXT_JAVACLIENT = ".es8";

        /// <summary>
        /// Defaults to the .esw naming rule.
        /// </summary>
        public ELOESWSerializer(IELOIXWrapper ixWrapper) : this(ixWrapper, EXT_WINCLIENT)
        {
        }

        /// <summary>
        /// Wrapper-Reference
        /// </summary>
        private IELOIXWrapper m_ixWrapper = null;

        /// <summary>
        /// File extension
        /// </summary>
        private string m_extension = EXT_WINCLIENT;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ixWrapper">Wrapper reference</param>
        /// <param name="extension">File extension</param>
        public ELOESWSerializer(IELOIXWrapper ixWrapper, string extension)
        {
            m_ixWrapper = ixWrapper;
            m_extension = extension;
        }

        /// <summary>
        /// File extension
        /// </summary>
        public string Extension
        {
            get
            {
                return m_extension;
            }
            set
            {
                m_extension = value;
            }
        }

        /// <summary>
        /// Converts to ISO Date
        /// </summary>
        /// <param name="dat"></param>
        /// <returns></returns>
        private string convertToIsoDate(DateTime dat)
        {
            var qresult = System.String.Empty;

            if (dat != System.DateTime.MinValue)
            {
                qresult = dat.ToUniversalTime().ToString("yyyyMMddHHmmss");
            }

            return qresult;
        }

        /// <summary>
        /// The ISO value wins when present and is read as UTC, then converted to local time, which
        /// mirrors convertToIsoDate. Otherwise the dd.MM.yyyy value is used, and with neither the
        /// current time is returned. A value that does not fit its format makes ParseExact throw
        /// FormatException.
        /// </summary>
        private DateTime convertFromStringDate(string isoDate, string normalDate)
        {
            var qresult = System.DateTime.Now;

            if (!string.IsNullOrEmpty(isoDate))
            {
                var qparsed = System.DateTime.ParseExact(isoDate, "yyyyMMddHHmmss", null);
                qresult = System.DateTime.SpecifyKind(qparsed, System.DateTimeKind.Utc).ToLocalTime();
            }
            else if (!string.IsNullOrEmpty(normalDate))
            {
                qresult = System.DateTime.ParseExact(normalDate, "dd.MM.yyyy", null);
            }

            return qresult;

        }

        /// <summary>
        /// Loads an ELO-Document from its ESW-File or its ES8-File
        /// Direct-Mode: 
        /// Direct-Mode means, that we just read the content of the ESW-File.
        /// This does not mean, that there must be any ELO-Document attached - an import-scenario
        /// will fail, because the derived object is missing a node-id.
        /// </summary>
        /// <param name="eswFileName">Directly the ESW/ES8-File-Name</param>
        /// <returns>null if not possible</returns>
        public ELORepositoryNode LoadDirect(string eswFileName)
        {
            var qresult = (ELORepositoryNode)null;

            var qpeekedJson = System.IO.File.ReadAllText(eswFileName, System.Text.Encoding.UTF8);
            // Only the first non-space character decides the format, and the text already read is
            // reused for JSON so the file is not opened twice.
            if (!string.IsNullOrWhiteSpace(qpeekedJson) && qpeekedJson.TrimStart().StartsWith("{")) return LoadDirectJson(eswFileName, qpeekedJson);

            INIFile qini = INIFile.Load(eswFileName);

            qresult = new ELORepositoryNode();

            var qgeneral = qini["GENERAL"];

            qresult.ShortName = qgeneral.GetString("SHORTDESC", "Document");
            qresult.Type = qgeneral.GetInteger("OBJTYPE", SordC.LBT_DOCUMENT);
            qresult.GUID = qgeneral.GetString("GUID");
            qresult.ColorID = qgeneral.GetInteger("KIND", 0);

            qresult.ExternalDate = convertFromStringDate(qgeneral.GetString("DOCDATEISO"), qgeneral.GetString("DOCDATE"));
            qresult.InsertDate = convertFromStringDate(qgeneral.GetString("ABLDATEISO"), qgeneral.GetString("ABLDATE"));

            qresult.UserID = qgeneral.GetInteger("USER", m_ixWrapper.ActiveUserId);
            // A negative lookup result is clamped to 0 so the node never carries a negative mask
            // id.
            qresult.MaskID = m_ixWrapper.LookupMaskName(qgeneral.GetString("DOCTYPE"));

            if (qresult.MaskID < 0) qresult.MaskID = 0;

            // Sections KEY1 to KEY61 map to key indexes 0 to 60. Absent sections are skipped, so
            // the key list can have gaps. KEYKEY supplies the field name and KEYTEXT its value,
            // the same pair Save writes.
            for (int qi = 0; qi < 61; qi += 1)
            {
                var qsec = qini["KEY" + (qi + 1).ToString()];

                if (qsec == null) continue;

                var qkeyname = qsec.GetString("KEYKEY");
                var qkeyvalue = qsec.GetString("KEYTEXT");

                var qelokey = new ELOObjectKey();
                qelokey.Index = qi;
                qelokey.Name = qkeyname;
                qelokey.Value = qkeyvalue;

                qresult.Keys.Add(qelokey);
            }

            // Remembers the source sidecar path on the node.
            qresult.ESWFileName = eswFileName;

            return qresult;
        }

        /// <summary>
        /// No JSON parser is used: each value comes from a regex search over the raw text. The
        /// first occurrence of a member name anywhere in the document wins, nested or not.
        /// </summary>
        private ELORepositoryNode LoadDirectJson(string eswFileName, string json)
        {
            var qresult = new ELORepositoryNode();

            var qname = GetJsonString(json, "name");
            var qguid = GetJsonString(json, "guid");
            var qxdate = GetJsonString(json, "XDateIso");
            var qidate = GetJsonString(json, "IDateIso");
            var qmaskname = GetJsonString(json, "maskName");

            qresult.ShortName = string.IsNullOrEmpty(qname) ? "Document" : qname;
            qresult.Type = GetJsonInteger(json, "type", SordC.LBT_DOCUMENT);
            qresult.GUID = qguid;
            qresult.ColorID = GetJsonInteger(json, "kind", 0);

            qresult.ExternalDate = convertFromStringDate(qxdate, null);
            qresult.InsertDate = convertFromStringDate(qidate, null);

            // Without a wrapper the user id falls back to 0 and the mask must come from the
            // numeric "mask" member.
            qresult.UserID = m_ixWrapper != null ? m_ixWrapper.ActiveUserId : 0;

            if (m_ixWrapper != null && !string.IsNullOrEmpty(qmaskname)) qresult.MaskID = m_ixWrapper.LookupMaskName(qmaskname);
            else qresult.MaskID = GetJsonInteger(json, "mask", 0);

            if (qresult.MaskID < 0) qresult.MaskID = 0;

            // Matches brace-free objects whose members appear in the order data, id, name. For
            // example {"data":["A","B"],"id":3,"name":"X"} yields key index 3, name X and value A.
            // An object listing name before id, or containing nested braces, is not picked up.
            var qfieldRx = new System.Text.RegularExpressions.Regex(
                @"\{[^\{\}]*""data""\s*:\s*\[(?<data>.*?)\][^\{\}]*""id""\s*:\s*(?<id>-?\d+)[^\{\}]*""name""\s*:\s*""(?<name>(?:\\.|[^""])*)""[^\{\}]*\}",
                System.Text.RegularExpressions.RegexOptions.Singleline
                );

            foreach (System.Text.RegularExpressions.Match qm in qfieldRx.Matches(json))
            {
                var qkey = new ELOObjectKey();
                qkey.Index = System.Convert.ToInt32(qm.Groups["id"].Value);
                qkey.Name = JsonUnescape(qm.Groups["name"].Value);
                qkey.Value = GetFirstJsonArrayString(qm.Groups["data"].Value);
                qresult.Keys.Add(qkey);
            }

            var qmapData = LoadJsonMapData(json);
            // MapData is attached only when at least one string pair was found.
            if (qmapData.Count > 0) qresult.ExtendedProperties["MapData"] = qmapData;

            qresult.ESWFileName = eswFileName;
            return qresult;
        }

        /// <summary>
        /// The body runs from the opening brace to the first closing brace and must be followed by
        /// a comma. Only string-to-string pairs are kept, keys ignore case, and a later duplicate
        /// overwrites an earlier one.
        /// </summary>
        private static Dictionary<string, string> LoadJsonMapData(string json)
        {
            var qresult = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var qmatch = System.Text.RegularExpressions.Regex.Match(
                json,
                @"""mapData""\s*:\s*\{(?<body>.*?)\}\s*,",
                System.Text.RegularExpressions.RegexOptions.Singleline
                );

            if (!qmatch.Success) return qresult;
            var qrx = new System.Text.RegularExpressions.Regex(
                @"""(?<key>(?:\\.|[^""])*)""\s*:\s*""(?<value>(?:\\.|[^""])*)""",
                System.Text.RegularExpressions.RegexOptions.Singleline
                );

            foreach (System.Text.RegularExpressions.Match qm in qrx.Matches(qmatch.Groups["body"].Value))
                qresult[JsonUnescape(qm.Groups["key"].Value)] = JsonUnescape(qm.Groups["value"].Value);
            return qresult;
        }

        /// <summary>
        /// Returns an empty string when the member is missing or its value is not a quoted string.
        /// Escaped quotes inside the value are kept in the match and resolved by JsonUnescape.
        /// </summary>
        private static string GetJsonString(string json, string name)
        {
            var qm = System.Text.RegularExpressions.Regex.Match(
                json,
                "\"" + System.Text.RegularExpressions.Regex.Escape(name) + "\"\\s*:\\s*\"(?<value>(?:\\\\.|[^\"])*)\"",
                System.Text.RegularExpressions.RegexOptions.Singleline
                );

            return qm.Success ? JsonUnescape(qm.Groups["value"].Value) : string.Empty;
        }

        /// <summary>
        /// Only unquoted integers match. A quoted number, or digits beyond the int range where
        /// TryParse fails, returns defaultValue.
        /// </summary>
        private static int GetJsonInteger(string json, string name, int defaultValue)
        {
            var qm = System.Text.RegularExpressions.Regex.Match(
                json,
                "\"" + System.Text.RegularExpressions.Regex.Escape(name) + "\"\\s*:\\s*(?<value>-?\\d+)",
                System.Text.RegularExpressions.RegexOptions.Singleline
                );

            int qvalue;
            return qm.Success && int.TryParse(qm.Groups["value"].Value, out qvalue) ? qvalue : defaultValue;
        }

        /// <summary>
        /// Takes the first quoted string in the array body. An array holding only numbers or nulls
        /// yields an empty string.
        /// </summary>
        private static string GetFirstJsonArrayString(string jsonArrayBody)
        {
            var qm = System.Text.RegularExpressions.Regex.Match(
                jsonArrayBody,
                "\"(?<value>(?:\\\\.|[^\"])*)\"",
                System.Text.RegularExpressions.RegexOptions.Singleline
                );

            return qm.Success ? JsonUnescape(qm.Groups["value"].Value) : string.Empty;
        }

        private static string JsonUnescape(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            return System.Text.RegularExpressions.Regex.Unescape(value.Replace("\\/", "/"));
        }

        /// <summary>
        /// Loads an ELO-Document from its ESW-File or its ES8-File
        /// </summary>
        /// <param name="docFileName">Just the ELO-Docfile (or esw/es8-file-name or any full file name with changed extension)</param>
        /// <returns>null if not possible</returns>
        public ELORepositoryNode Load(string docFileName)
        {
            var qresult = (ELORepositoryNode)null;

            string qesw = null;

            if (docFileName.EndsWith(m_extension))
            {
                qesw = docFileName;
            }
            else
            {
                qesw = Path.Combine(
                    Path.GetDirectoryName(docFileName),
                    (m_extension.CompareTo(EXT_JAVACLIENT) == 0 ? Path.GetFileName(docFileName) : Path.GetFileNameWithoutExtension(docFileName)) + m_extension
                );
            }

            if (File.Exists(qesw))
            {
                qresult = this.LoadDirect(qesw);
            }

            return qresult;
        }

        public void SaveDirect(string eswFileName, ELORepositoryNode repNode)
        {
            // Do nothing
        }

        /// <summary>
        /// Save an ELO-Doc and skip the resulting esw-file-name
        /// </summary>
        /// <param name="docFileName"></param>
        /// <param name="repNode"></param>
        public void Save(string docFileName, ELORepositoryNode repNode)
        {
            INIFile qini = new INIFile();

            String qdocname = null;

            if (m_extension.CompareTo(EXT_JAVACLIENT) == 0) qdocname = Path.GetFileName(docFileName);
            else qdocname = Path.GetFileNameWithoutExtension(docFileName);

            var qesw = Path.Combine(
                Path.GetDirectoryName(docFileName),
                qdocname + m_extension
            );

            // Sixty-four entries of "0" joined by commas form the REPLSET value.
            var qreplset = new String[64];

            for (int qi = 0; qi < qreplset.Length; qi += 1) qreplset[qi] = "0";

            // The document extension is stored lowercase without its dot, so Report.PDF yields
            // "pdf".
            var qfiletype = Path.GetExtension(docFileName).ToLower();
            if (qfiletype.StartsWith(".")) qfiletype = qfiletype.Substring(1);

            var qgeneral = qini.Add("GENERAL");
            qgeneral.Add("Version", "9");
            qgeneral.Add("SHORTDESC", repNode.ShortName);
            qgeneral.Add("ABLDATE", String.Empty);
            qgeneral.Add("ABLDATE2", String.Empty);
            // Dates are written both as text and in ISO form. LoadDirect prefers the ISO form, so
            // an insert date survives the round trip with its time.
            qgeneral.Add("ABLDATEISO", convertToIsoDate(repNode.InsertDate));
            qgeneral.Add("OBJTYPE", repNode.Type.ToString());
            qgeneral.Add("KEY", "0");
            qgeneral.Add("ACL", string.IsNullOrEmpty(repNode.ACL) ? "7A555H" : repNode.ACL);
            qgeneral.Add("GUID", repNode.GUID);
            qgeneral.Add("KIND", repNode.ColorID.ToString());
            qgeneral.Add("PATH", "0");
            qgeneral.Add("FLAGS", "65");
            qgeneral.Add("MASKFLAGS", "25");
            qgeneral.Add("DOCDATE", repNode.ExternalDate.ToString("dd.MM.yyyy"));
            qgeneral.Add("DOCDATEISO", convertToIsoDate(repNode.ExternalDate));
            qgeneral.Add("DOCDATE2", String.Empty);
            // The mask id is turned back into the DOCTYPE text that LoadDirect feeds to
            // LookupMaskName.
            qgeneral.Add("DOCTYPE", m_ixWrapper.LookupMaskNumber(repNode.MaskID));
            qgeneral.Add("MASKFLOWID", "-1");
            qgeneral.Add("USER", repNode.UserID.ToString());
            qgeneral.Add("DELDATE", "0");
            qgeneral.Add("DELDATE2", "0");
            qgeneral.Add("SREG", String.Empty);
            qgeneral.Add("REPLSET", String.Join(",", qreplset));
            qgeneral.Add("MASKIDX", String.Empty);
            qgeneral.Add("DOCEXT", qfiletype);
            qgeneral.Add("DTPATH", "0");
            qgeneral.Add("IDXTEXT", string.Empty);
            qgeneral.Add("SIGID", "0");

            // All 61 KEY sections are written with an Acl entry. KEYTEXT and KEYKEY appear only
            // where the node holds a key at that index, and the sections without them are skipped
            // again by LoadDirect.
            for (int qi = 0; qi < 61; qi += 1)
            {
                var qkeysec = qini.Add("KEY" + (qi + 1).ToString());
                qkeysec.Add("Acl", "75PYJA");

                var qelokey = repNode.Keys.GetByIndex(qi);
                if (qelokey != null)
                {
                    qkeysec.Add("KEYNAME", String.Empty);
                    qkeysec.Add("KEYTEXT", qelokey.Value);
                    qkeysec.Add("KEYKEY", qelokey.Name);
                }
            }

            qini.Save(qesw);
        }
    }
}
