using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    public class ELOIXUrlParser
    {
        private Uri m_uri;

        public ELOIXUrlParser(string ixUrl)
        {
            // Requires an absolute URL; a relative or malformed string throws UriFormatException.
            m_uri = new Uri(ixUrl);
        }

        public string GetArcName()
        {
            // At least one path segment is required; with none, parts[0] throws
            // IndexOutOfRangeException.
            string[] parts = m_uri.AbsolutePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string arcName = null;
            if (parts[0].Contains("-"))
            {
                // Splitting into at most two pieces keeps later hyphens inside the archive name.
                string[] pathParts = parts[0].Split(new char[] { '-' }, 2);
                arcName = pathParts[1];
            }

            return arcName;
        }
    }
}
