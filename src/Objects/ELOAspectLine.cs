/*
 * Wraps an Index Server AspectLine so callers can read and set its fields through typed
 * properties, with explicit conversions in both directions. Most properties read and write the
 * wrapped object directly, so the wrapper and the unwrapped AspectLine show the same values for
 * those fields. Type is the one property that does extra work: setting it can also set SubType and
 * store a different base type taken from an attribute on the enum value. MaxTextLength and
 * LanguageCaptions live only in the wrapper and are not carried across a conversion to AspectLine.
 */
using System;
using System.Collections.Generic;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOAspectLine
    {
        /// <summary>
        /// The wrapped line; it is never null after construction, because the constructor
        /// substitutes a new line for a null argument and no member reassigns it.
        /// </summary>
        private AspectLine m_aspectLine = null;
        /// <summary>
        /// Per-language captions kept by the wrapper only; keys compare case-insensitively under
        /// the current culture, so "EN" and "en" name the same entry.
        /// </summary>
        private Dictionary<string, string> m_languageCaptions = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        /// <summary>
        /// Held only in the wrapper and starts at 0; nothing in this class applies it to the
        /// wrapped line.
        /// </summary>
        private int m_maxTextLength = 0;


        /// <summary>
        /// With no line given, a fresh AspectLine is created and typed as Text, so every wrapper
        /// has a usable inner line.
        /// </summary>
        public ELOAspectLine(AspectLine aspectLine = null)
        {
            if (aspectLine == null)
            {
                aspectLine = new AspectLine();
                aspectLine.type = (int)AspectLineType.Text;
            }
            m_aspectLine = aspectLine;
        }

        /// <summary>
        /// Hands back the wrapped instance itself, not a copy, so later edits through either
        /// reference affect both. A null wrapper throws NullReferenceException, and MaxTextLength
        /// and LanguageCaptions are left behind.
        /// </summary>
        public static explicit operator AspectLine(ELOAspectLine aspLine)
        {
            return aspLine.m_aspectLine;
        }
        /// <summary>
        /// Always wraps in a new object; a null AspectLine yields a new Text-typed line rather than
        /// null.
        /// </summary>
        public static explicit operator ELOAspectLine(AspectLine aspLine)
        {
            return new ELOAspectLine(aspLine);
        }


        public int Access
        {
            get
            {
                return m_aspectLine.access;
            }
            set
            {
                m_aspectLine.access = value;
            }
        }

        public IList<int> AllowedMaskIdsForKeywordingRelation
        {
            get
            {
                return m_aspectLine.allowedMaskIdsForKeywordingRelation;
            }
            set
            {
                m_aspectLine.allowedMaskIdsForKeywordingRelation = value;
            }
        }

        public string Comment
        {
            get
            {
                return m_aspectLine.comment;
            }
            set
            {
                m_aspectLine.comment = value;
            }
        }

        public string CommentTranslationKey
        {
            get
            {
                return m_aspectLine.commentTranslationKey;
            }
            set
            {
                m_aspectLine.commentTranslationKey = value;
            }
        }

        public string DefaultValue
        {
            get
            {
                return m_aspectLine.defaultValue;
            }
            set
            {
                m_aspectLine.defaultValue = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return m_aspectLine.displayName;
            }
            set
            {
                m_aspectLine.displayName = value;
            }
        }

        public string DynamicKeywordingReference
        {
            get
            {
                return m_aspectLine.dynamicKeywordReference;
            }
            set
            {
                m_aspectLine.dynamicKeywordReference = value;
            }
        }

        public bool ExcludeFromISearch
        {
            get
            {
                return m_aspectLine.excludeFromISearch;
            }
            set
            {
                m_aspectLine.excludeFromISearch = value;
            }
        }

        public string ExternalData
        {
            get
            {
                return m_aspectLine.externalData;
            }
            set
            {
                m_aspectLine.externalData = value;
            }
        }

        public bool Important
        {
            get
            {
                return m_aspectLine.important;
            }
            set
            {
                m_aspectLine.important = value;
            }
        }

        public string Key
        {
            get
            {
                return m_aspectLine.key;
            }
            set
            {
                m_aspectLine.key = value;
            }
        }

        public string KeywordListId
        {
            get
            {
                return m_aspectLine.keywordListId;
            }
            set
            {
                m_aspectLine.keywordListId = value;
            }
        }

        public int MaxTextLength
        {
            get
            {
                return m_maxTextLength;
            }
            set
            {
                m_maxTextLength = value;
            }
        }

        /// <summary>
        /// The setter stores the given dictionary as it is, so that dictionary's own comparer, not
        /// the case-insensitive one above, governs later lookups.
        /// </summary>
        public Dictionary<string, string> LanguageCaptions
        {
            get
            {
                return m_languageCaptions;
            }
            set
            {
                m_languageCaptions = value;
            }
        }

        public string NameTranslationKey
        {
            get
            {
                return m_aspectLine.nameTranslationKey;
            }
            set
            {
                m_aspectLine.nameTranslationKey = value;
            }
        }

        public bool PrefixAsterix
        {
            get
            {
                return m_aspectLine.prefixAsterix;
            }
            set
            {
                m_aspectLine.prefixAsterix = value;
            }
        }

        public bool PostfixAsterix
        {
            get
            {
                return m_aspectLine.postfixAsterix;
            }
            set
            {
                m_aspectLine.postfixAsterix = value;
            }
        }

        public bool Translate
        {
            get
            {
                return m_aspectLine.translate;
            }
            set
            {
                m_aspectLine.translate = value;
            }
        }

        public string SubType
        {
            get
            {
                return m_aspectLine.subType;
            }
            set
            {
                m_aspectLine.subType = value;
            }
        }

        public Runtime.Wrappers.ELOIndexServerBS.AspectLineType Type
        {
            get
            {
                // Casts the stored integer back, so after a set that substituted a base type this
                // returns that base type rather than the value assigned.
                return (Runtime.Wrappers.ELOIndexServerBS.AspectLineType)m_aspectLine.type;
            }
            set
            {
                int type = (int)value;
                // An AspectSubTypeAttribute on the enum value marks it as a subtype: its SubType
                // is written to the line, and a nonzero BaseType replaces the integer stored, so
                // SubType and the stored type change together. Values without the attribute store
                // their own integer and leave SubType untouched.
                var attr = value.GetAttribute<AspectSubTypeAttribute>();
                if (attr != null)
                {
                    SubType = attr.SubType;
                    if (attr.BaseType != 0)
                        type = (int)attr.BaseType;
                }
                m_aspectLine.type = type;
            }
        }

        /// <summary>
        /// Uses Key as the display text, so a line with no key shows as null.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }
    }
}
