/*
 * Builds a repository node whose captions in several languages are read from its child entries.
 * Each child whose ShortName passes ELOGlobal.IsLangCode becomes an ELOCaption holding that
 * language, the child's caption value and its GUID. GetCaption looks a caption up by language code
 * and falls back to ShortName. SetCaption updates the caption for a code or appends a new one.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using EloixClient.IndexServer;

    [System.Serializable]
    public class ELORepositoryNodeLocalized : ELORepositoryNode
    {
        protected ELOCaptionCollection m_captions = new ELOCaptionCollection();

        /// <summary>
        /// The base constructor receives null in place of the wrapper. Without a wrapper no
        /// children are read and Captions stays empty.
        /// </summary>
        public ELORepositoryNodeLocalized(Sord innerSord, SordZ sordz, ELOIXWrapper wrapper) : base(innerSord, sordz, null)
        {
            if (wrapper is not null)
            {
                ELORepositoryNodeCollection items = wrapper.CollectChildList(innerSord.guid, "", false, true);
                int folderCount = innerSord.childCount;
                foreach (ELORepositoryNode item in items)
                {
                    if (!Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOGlobal.IsLangCode(item.ShortName)) continue;

                    // The CAPTION key is preferred; if the child has none, its first key is used
                    // instead.
                    ELOObjectKey key = item.Keys["CAPTION"];
                    if (key == null) key = item.Keys[0];
                    if (key is not null)
                    {
                        ELOCaption caption = new()
                        {
                            Language = item.ShortName,
                            Value = key.Value,
                            ItemGuid = item.GUID
                        };
                        m_captions.Add(caption);
                        // Each caption child is taken off the child count, so the internal count
                        // covers only the other children. For example, childCount 5 with two
                        // language children gives 4 and then 3. The internal count is written only
                        // when at least one caption is found.
                        folderCount = this.m_internalChildCount = folderCount - 1;
                    }
                }
            }
        }


        /// <summary>
        /// Gets the list of captions.
        /// </summary>
        public ELOCaptionCollection Captions { get => m_captions; }


        /// <summary>
        /// Returns the correct caption for the given language code.
        /// </summary>
        /// <param name="langCode">Language code</param>
        /// <returns>Caption or, if absent, the value of ShortName</returns>
        public string GetCaption(string langCode)
        {
            string retVal = this.ShortName;
            foreach (ELOCaption caption in m_captions)
            {
                // The comparison ignores case, so "EN" matches a caption stored as "en"; the first
                // match in list order wins.
                if (string.Compare(caption.Language, langCode, true) == 0)
                {
                    retVal = caption.Value;
                    break;
                }
            }

            return retVal;
        }


        /// <summary>
        /// Set the caption for the given language code.
        /// </summary>
        /// <param name="langCode">Language code</param>
        /// <param name="val">caption</param>
        public void SetCaption(string langCode, string val)
        {
            // When the collection's indexer returns null for this language code, a new caption is
            // appended instead of being updated.
            if (m_captions[langCode] != null)
            {
                m_captions[langCode].Value = val;

            }
            else
            {
                m_captions.Add(new ELOCaption(langCode, val));
            }
        }
    }
}
