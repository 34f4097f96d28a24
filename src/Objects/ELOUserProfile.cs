/*
 * Wraps an index server UserProfile whose options array is a list of key/value settings. The
 * indexer looks settings up by key ignoring case and records every write in a change map.
 * ChangedProfile packs only those written options into a new profile, while the explicit cast and
 * InnerProfile hand out the full wrapped profile. The feed, default structure and search mask
 * helpers build on the indexer, reading or writing option keys defined by the static patterns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOUserProfile
    {
        #region members

        private EloixClient.IndexServer.UserProfile m_innerProfile = null;
        /// <summary>
        /// Keyed by the option's stored key with the default case-sensitive comparer; a second
        /// write to the same option replaces the earlier entry.
        /// </summary>
        private Dictionary<string, EloixClient.IndexServer.KeyValue> m_changedValues = new Dictionary<string, EloixClient.IndexServer.KeyValue>();

        /// <summary>
        /// Regex used by GetSearchMasks, where group 1 captures the mask slot number. The dots are
        /// unescaped, so each one matches any character.
        /// </summary>
        public static string SEARCH_MASK_NAMES_REX = "Client.1064.2.([0-9]+).Options.Suchmaske.";
        /// <summary>
        /// Format pattern whose {0} GetStructures replaces with a zero-based structure index.
        /// </summary>
        public static string STD_REG = "Client.1222.8.{0}.StdRegs.";
        public static string STD_REG_NAMES = "Client.1221.8.0.Options.StdRegNames.";
        public static string WORKFLOW_SERVER_URL = "Client.1398.1.0.Options.EloWfUrl.";
        public static string FEED_SPLITTER_ARC = "Client.1456.4.0.Options.ArcViewShowSocialSplitter.";
        public static string FEED_SPLITTER_CLIPBOARD = "Client.1458.4.0.Options.ClipViewShowSocialSplitter.";
        public static string FEED_SPLITTER_TASKS = "Client.1460.4.0.Options.WvViewShowSocialSplitter.";
        private object m_syncObject = new object();

        #endregion members

        #region ctors/dtors

        public ELOUserProfile()
        {
            this.m_innerProfile = new EloixClient.IndexServer.UserProfile();
            // An empty options array lets the indexer search and append without a null check.
            this.m_innerProfile.options = new EloixClient.IndexServer.KeyValue[0];
        }

        public ELOUserProfile(EloixClient.IndexServer.UserProfile innerProfile)
        {
            // The given profile is used as is. Its options array must not be null, because the
            // indexer, Options and GetSearchMasks iterate it directly.
            this.m_innerProfile = innerProfile;
        }

        #endregion ctors/dtors

        #region interfaces

         public static explicit operator EloixClient.IndexServer.UserProfile(ELOUserProfile profile)
        {
            // Returns the wrapped object itself, so writes made through the indexer are visible in
            // it.
            return profile.m_innerProfile;
        }

        #endregion interfaces

        #region methods

        public bool IsFeedEnabled()
        {
            bool enabled = true;
            // Only the archive splitter is read; a missing option or any value other than "0"
            // counts as enabled.
            string arcSplitter = this[FEED_SPLITTER_ARC];
            if (!String.IsNullOrEmpty(arcSplitter) && arcSplitter.CompareTo("0") == 0)
            {
                enabled = false;
            }
            return enabled;
        }

        /// <summary>
        /// enables/disables "Profile and Feed" splitter on desktop
        /// </summary>
        public void SetFeedEnabled(bool enabled)
        {
            // All three splitters get the same value, and each write also lands in the change map.
            this[FEED_SPLITTER_ARC] = (!enabled ? "0" : "1");
            this[FEED_SPLITTER_CLIPBOARD] = (!enabled ? "0" : "1");
            this[FEED_SPLITTER_TASKS] = (!enabled ? "0" : "1");
        }

        public ELODefaultStructureCollection GetStructures() 
        {
            ELODefaultStructureCollection result = new ELODefaultStructureCollection();
            string stdRegNames = this[STD_REG_NAMES];
            if (!string.IsNullOrWhiteSpace(stdRegNames))
            {
                // Expected shape is a leading number followed by one name per structure, separated
                // by '|'. The leading number must parse, but its value is not used. For example,
                // "2|A|B" yields names A and B, looked up under STD_REG with indexes 0 and 1.
                string[] items = stdRegNames.Split('|');
                int val;
                if (int.TryParse(items[0], out val))
                {
                    for (int i = 1; i < items.Length; i++)
                    {
                        string settingName = String.Format(STD_REG, i - 1);
                        string guid = this[settingName];
                        // A name whose structure option is missing or empty is skipped, so
                        // positions in the result need not match the indexes.
                        if(!string.IsNullOrEmpty(guid))
                        {
                            ELODefaultStructure regInfo = new ELODefaultStructure();
                            regInfo.SettingName = settingName;
                            regInfo.Name = items[i];
                            result.Add(regInfo);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a collection of learned searchmasks.
        /// </summary>
        public int[] GetSearchMasks()
        {
            List<int> result = new List<int>();
            Regex rexMaskValue = new Regex(SEARCH_MASK_NAMES_REX);
            // Slots 0 to 19 each hold the last parsed value for that slot number; higher slot
            // numbers are dropped.
            int?[] masks = new int?[20];
            foreach (EloixClient.IndexServer.KeyValue option in this.m_innerProfile.options)
            {
                // The match is not anchored, so the pattern may occur anywhere in the key.
                Match m = rexMaskValue.Match(option.key);
                if (m.Success)
                {
                    int val;
                    if (Int32.TryParse(option.value, out val))
                    {
                        // A slot number too large for int makes Convert.ToInt32 throw
                        // OverflowException.
                        int mask = Convert.ToInt32(m.Groups[1].Value);
                        if (mask < masks.Length)
                        {
                            masks[mask] = val;
                        }
                    }
                }
            }
            // Results are ordered by slot number, not by option order. For example, slot 3 = "7"
            // followed by slot 1 = "4" yields [4, 7].
            foreach (int? i in masks)
            {
                if (i.HasValue)
                {
                    result.Add(i.Value);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Gets or sets an option.
        /// If option is not found it will be created first.
        /// </summary>
        public string this[string option]
        {
            get
            {
                string value = null;
                foreach (EloixClient.IndexServer.KeyValue innerValue in m_innerProfile.options)
                {
                    if (innerValue == null) continue;
                    // Compares ignoring case and skips null entries; the getter returns null when
                    // no key matches.
                    if (String.Compare(innerValue.key, option, true) == 0)
                    {
                        value = innerValue.value;
                        break;
                    }
                }
                return value;
            }
            set
            {
                EloixClient.IndexServer.KeyValue innerValue = null;
                foreach (EloixClient.IndexServer.KeyValue val in m_innerProfile.options)
                {
                    if (val == null) continue;
                    if (String.Compare(val.key, option, true) == 0)
                    {
                        innerValue = val;
                        break;
                    }
                }
                if (innerValue == null)
                {
                    innerValue = new EloixClient.IndexServer.KeyValue();
                    innerValue.key = option;
                    // Appends by copying into an array one element longer and replacing the
                    // options array with it.
                    EloixClient.IndexServer.KeyValue[] newArr = new EloixClient.IndexServer.KeyValue[m_innerProfile.options.Length + 1];
                    m_innerProfile.options.CopyTo(newArr, 0);
                    newArr[newArr.GetUpperBound(0)] = innerValue;
                    m_innerProfile.options = newArr;
                }
                innerValue.value = value;
                // Only the change-map update is inside the lock; the search and array append above
                // run outside it.
                lock (m_syncObject)
                {
                    // The key comes from the stored entry, so writes whose keys differ only in
                    // case from an existing key share one change-map entry.
                    if (m_changedValues.ContainsKey(innerValue.key))
                    {
                        m_changedValues[innerValue.key] = innerValue;
                    }
                    else
                    {
                        m_changedValues.Add(innerValue.key, innerValue);
                    }
                }
            }
        }

        public Dictionary<string, EloixClient.IndexServer.KeyValue> ChangedValues
        {
            get { return m_changedValues; }
            set { m_changedValues = value; }
        }

        internal EloixClient.IndexServer.UserProfile ChangedProfile
        {
            get
            {
                EloixClient.IndexServer.UserProfile changed = new EloixClient.IndexServer.UserProfile();
                // Contains only options written through the indexer since the change map was last
                // replaced; userId is left unset.
                changed.options = m_changedValues.Values.ToArray();
                return changed;
            }
        }

        internal EloixClient.IndexServer.UserProfile InnerProfile
        {
            get { return m_innerProfile; }
            set { m_innerProfile = value; }
        }

        /// <summary>
        /// Read-only counterpart of UserId, returning the same value.
        /// </summary>
        public string UserID
        {
            get
            {
                return m_innerProfile.userId;
            }
        }

        public ELOKeyValue[] Options
        {
            get
            {
                ELOKeyValue[] result = new ELOKeyValue[m_innerProfile.options.Length];
                for (int i = 0; i < m_innerProfile.options.Length; i++)
                {
                    result[i] = new ELOKeyValue(m_innerProfile.options[i]);
                }
                return result;
            }
            set
            {
                // A null assignment is ignored; otherwise the options array is rebuilt from each
                // wrapper's InnerValue.
                if (value != null)
                {
                    EloixClient.IndexServer.KeyValue[] innerValues = new EloixClient.IndexServer.KeyValue[value.Length];
                    for (int i = 0; i < innerValues.Length; i++)
                    {
                        innerValues[i] = value[i].InnerValue;
                    }
                    m_innerProfile.options = innerValues;
                }
            }
        }

        public string UserId
        {
            get { return m_innerProfile.userId; }
            set { m_innerProfile.userId = value; }
        }

        #endregion methods

        public override string ToString()
        {
            // Writes one line per option, in stored order.
            StringBuilder builder = new StringBuilder();
            foreach (ELOKeyValue keyVal in this.Options)
            {
                builder.AppendLine(keyVal.ToString());
            }
            return builder.ToString();
        }
    }
}
