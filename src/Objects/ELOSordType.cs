namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System;
    using System.Drawing;
    using EloixClient.IndexServer;

    public class ELOSordType
    {
        public ELOSordType() : this(new SordType())
        {
        }

        private SordType m_innerType = null;
        private Image m_icon = null;
        private string m_guid = null;

        public ELOSordType(SordType st)
        {
            this.m_innerType = st;
        }

        /// <summary>
        /// Gets or sets list of registered extensions for that sord type.
        /// </summary>
        public string[] Extensions { get => this.m_innerType.extensions; set => this.m_innerType.extensions = value; }
        public SordType InnerType { get => m_innerType; set => m_innerType = value; }

        /// <summary>
        /// Gets or sets the localized value of the sordtype.
        /// </summary>
        public string Name { get => this.m_innerType.name; set => this.m_innerType.name = value; }


        /// <summary>
        /// Gets or sets an icon for this sord type.
        /// This member is not part of the SordType.
        /// </summary>
        public Image Icon { get => m_icon; set => m_icon = value; }


        /// <summary>
        /// Gets or sets the unique id of this sord type.
        /// </summary>
        public int ID { get => this.m_innerType.id; set => this.m_innerType.id = value; }


        /// <summary>
        /// Gets or sets the unique GUID of this sord type.
        /// </summary>
        public string GUID { get => string.IsNullOrWhiteSpace(m_guid) ? this.m_innerType.guid : m_guid; set { m_guid = value; if (m_innerType != null) this.m_innerType.guid = value; } }


        /// <summary>
        /// Gets or sets the name of the package from which the sord type was loaded.
        /// </summary>
        public string PackageName { get => this.m_innerType.packageName; set => this.m_innerType.packageName = value; }


        /// <summary>
        /// Gets or sets the displayname of this sord type.
        /// </summary>
        public string DisplayName { get => this.m_innerType.displayName; set => this.m_innerType.displayName = value; }


        /// <summary>
        /// Gets or sets the translation key of the name of the sord type.
        /// </summary>
        public string NameTranslationKey { get => this.m_innerType.nameTranslationKey; set => this.m_innerType.nameTranslationKey = value; }


        /// <summary>
        /// Gets or sets the type of the sord type.
        /// </summary>
        public SordTypeEnum Type { get => this.m_innerType.type; set => this.m_innerType.type = value; }

        /// <summary>
        /// Gets or sets the unique id of this sord type as string.
        /// </summary>
        public string IDString { get => Convert.ToString(this.m_innerType.id); set => this.m_innerType.id = Convert.ToInt32(value); }


        public bool HasExtension(string ext)
        {
            if (!string.IsNullOrEmpty(ext))
            {
                if(ext.StartsWith("."))
                    ext = ext.Substring(1);

                if (this.Extensions is not null)
                {
                    foreach (string item in this.Extensions) 
                    {
                        if(string.Compare(ext, item, true) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
