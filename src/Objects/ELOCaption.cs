/*
 * A caption of an item in one language.
 */
using System;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [Serializable]
    public class ELOCaption
    {
        public ELOCaption()
        {
        }

        public ELOCaption(string language, string value)
        {
            Language = language;
            Value = value;
        }

        /// <summary>
        /// Neither constructor sets ItemGuid.
        /// </summary>
        public string ItemGuid { get; set; }
        public string Language { get; set; }
        public string Value { get; set; }
    }

    [Serializable]
    public class ELOCaptionCollection : List<ELOCaption>
    {
        /// <summary>The caption of a language, or null.</summary>
        public ELOCaption this[string language]
        {
            // Language matching ignores case, so "DE" finds a caption stored as "de"; with several
            // captions of one language the first in list order wins, and a null language matches
            // only a caption whose Language is null.
            get { return Find(c => string.Equals(c.Language, language, StringComparison.OrdinalIgnoreCase)); }
        }
    }
}
