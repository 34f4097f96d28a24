using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Builders
{
    public class IXURLBuilder
    {
        private string m_ixBaseUrl;
        public IXURLBuilder(string ixBaseUrl)
        {
            m_ixBaseUrl = ixBaseUrl;
        }

        public string GetIXWebAppUrl()
        {
            string result = null;
            if(!String.IsNullOrEmpty(m_ixBaseUrl))
            {
                result = m_ixBaseUrl;
                // Only an exact "/ix" ending is removed. "…/ix/" or "…/IX" stays unchanged.
                if (result.EndsWith("/ix"))
                {
                    result = result.Substring(0, result.Length - 3);
                }
            }

            return result;
        }

        /// <summary>
        /// With a null or empty base URL, GetIXWebAppUrl returns null and new Uri throws
        /// ArgumentNullException. The same holds for GetIXWebHost.
        /// </summary>
        public string GetIXWebAppUri()
        {
            return new Uri(GetIXWebAppUrl()).PathAndQuery;
        }

        public string GetIXWebHost()
        {
            return new Uri(GetIXWebAppUrl()).Host;
        }

        public bool IsSecure()
        {
            if (!String.IsNullOrEmpty(m_ixBaseUrl))
            {
                if (m_ixBaseUrl.StartsWith("https://"))
                    return true;
            }

            return false;
        }
    }
}
