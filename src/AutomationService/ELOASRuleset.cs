/*
 * Loads a ruleset from XML rooted at <ruleset> into a base section plus a list of rules, then
 * derives Direct from the base's search mode. Direct, Exception, ReloadUrl and StopUrl are never
 * read from or written to XML. ELOASManager.ParseReloadUrls fills the two URLs, and IsError
 * reports whether an exception has been stored.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.AutomationService
{
    [XmlRoot("ruleset")]
    public class ELOASRuleset
    {
        /// <summary>
        /// The fields start as fresh instances, so a ruleset built in code has a non-null Base and
        /// Rules. XmlSerializer can replace them with deserialized values.
        /// </summary>
        private ELOASRulesetBase m_base = new ELOASRulesetBase();
        private List<ELOASRule> m_rules = new List<ELOASRule>();
        private bool m_direct = false;
        private Exception m_exception = null;
        private string m_reloadUrl = null;
        private string m_stopUrl = null;

        [XmlElement("base")]
        public ELOASRulesetBase Base { get => m_base; set => m_base = value; }

        [XmlIgnore]
        public bool Direct { get => m_direct; set => m_direct = value; }

        [XmlIgnore]
        public Exception Exception { get => m_exception; set => m_exception = value; }

        [XmlIgnore]
        public bool IsError
        {
            get
            {
                return (m_exception != null);
            }
        }

        /// <summary>
        /// With XmlElement on a list, each &lt;rule&gt; element directly under &lt;ruleset&gt;
        /// becomes one item, without a wrapping collection element.
        /// </summary>
        [XmlElement("rule")]
        public List<ELOASRule> Rules { get => m_rules; set => m_rules = value; }

        [XmlIgnore]
        public string ReloadUrl { get => m_reloadUrl; set => m_reloadUrl = value; }

        [XmlIgnore]
        public string StopUrl { get => m_stopUrl; set => m_stopUrl = value; }

        public static ELOASRuleset FromStream(Stream stm)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ELOASRuleset));
            ELOASRuleset ruleset = (ELOASRuleset)serializer.Deserialize(stm);
            // A Search.Mode of exactly "DIRECT" gives true. A missing base, a missing search
            // section or any other mode gives false through the null-conditional chain.
            ruleset.Direct = ruleset.Base?.Search?.Mode == ELOASConstants.SEARCH_DIRECT;
            return ruleset;
        }

        public static ELOASRuleset FromFile(string fileName)
        {
            // The stream is disposed once deserialization returns or throws, and XmlSerializer's
            // InvalidOperationException for malformed XML reaches the caller.
            using (FileStream fs = System.IO.File.OpenRead(fileName))
            {
                return ELOASRuleset.FromStream(fs);
            }
        }

        /// <summary>
        /// Returns null when there is no base, and the base's possibly null Name otherwise.
        /// </summary>
        public override string ToString()
        {
            if (Base != null)
            {
                return Base.Name;
            }
            else
            {
                return null;
            }
        }
    }

    public class ELOASRulesetBase
    {
        private String m_name = null;
        private String m_interval = null;
        private List<ELOASInclude> m_includes = new List<ELOASInclude>();
        private ELOASSearch m_search = null;
        private String m_onStart = null;

        [XmlElement("name")]
        public String Name { get => m_name; set => m_name = value; }

        [XmlElement("interval")]
        public String Interval { get => m_interval; set => m_interval = value; }

        /// <summary>
        /// Each repeated &lt;includes&gt; element becomes one ELOASInclude. Its Name has no
        /// XmlElement attribute, so it is read from a child element named "Name".
        /// </summary>
        [XmlElement("includes")]
        public List<ELOASInclude> Includes { get => m_includes; set => m_includes = value; }

        [XmlElement("onstart")]
        public string OnStart { get => m_onStart; set => m_onStart = value; }

        [XmlElement("search")]
        public ELOASSearch Search { get => m_search; set => m_search = value; }

        /// <summary>
        /// Gives the configured name, which stays null if the XML has no &lt;name&gt; element.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
