/*
 * Holds rendering settings: an alias name, a format string, width, height and quality. The class
 * only stores these values and does not check or interpret them.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Serialization
{
    public class ELORenderDetails
    {

        /// <summary>
        /// The strings start empty rather than null and the numbers start at zero, so unset
        /// settings read as empty or zero.
        /// </summary>
        private string m_format = string.Empty;
        private string m_aliasName = string.Empty;
        private int m_height = 0;
        private int m_quality = 0;
        private int m_width = 0;

        public string AliasName
        {
            get
            {
                return m_aliasName;
            }

            set
            {
                m_aliasName = value;
            }
        }

        public string Format
        {
            get
            {
                return m_format;
            }
            set
            {
                m_format = value;
            }
        }

        public int Height
        {
            get
            {
                return m_height;
            }
            set
            {
                m_height = value;
            }
        }

        public int Quality
        {
            get
            {
                return m_quality;
            }
            set
            {
                m_quality = value;
            }
        }

        public int Width
        {
            get
            {
                return m_width;
            }
            set
            {
                m_width = value;
            }
        }
    }
}
