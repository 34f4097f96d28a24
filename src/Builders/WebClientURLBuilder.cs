/*
 * Builds links into a web client. The base URL is either passed in or composed from host, port and
 * archive name, and it can be followed by the startup page with guid, flowId, nodeId and useSSO
 * query parameters. When no parameter is given, the base URL alone is returned.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Builders
{
    public class WebClientURLBuilder
    {
        public const string STARTUP_PAGE_URI = "pages/startup.jsp";
        
        private string m_baseUrl = null;
        private string m_hostName = null;
        private int? m_port = null;
        private string m_arcName = null;
        
        public WebClientURLBuilder()
        {
            m_hostName =Environment.MachineName;
            m_port = 9093;
        }

        protected string GetBaseUrl()
        {
            string url = null;

            // An explicit base URL takes precedence. Host-based composition applies only after the
            // parameterless constructor, because the other constructor leaves the host null.
            if (!String.IsNullOrEmpty(m_baseUrl))
            {
                url = m_baseUrl;
            }
            else if (!String.IsNullOrEmpty(m_hostName))
            {
                url = $"https://{m_hostName}:{m_port}/web-{m_arcName}/";
            }

            if (!String.IsNullOrEmpty(url))
            {
                // Guarantees one trailing slash, so the startup page path below joins without
                // doubling or missing a "/".
                if (!url.EndsWith("/")) url += "/";
            }

            return url;
        }

        /// <summary>
        /// Sets only the base URL and leaves host and port null.
        /// </summary>
        public WebClientURLBuilder(string baseUrl)
        {
            m_baseUrl = baseUrl;
        }

        public string ArcName
        {
            get { return m_arcName; }
            set { m_arcName = value; }
        }

        public string BuildURL(string objId = null, string flowId = null, string nodeId = null, bool useSSO = false)
        {
            string url = GetBaseUrl();
            List<string> queryStr = new List<string>();

            // Values are added without URL encoding, so they must already be valid in a query
            // string.
            if(!String.IsNullOrEmpty(objId))
                queryStr.Add("guid=" + objId);

            if (!String.IsNullOrEmpty(flowId))
                queryStr.Add("flowId=" + flowId);

            if (!String.IsNullOrEmpty(nodeId))
                queryStr.Add("nodeId=" + nodeId);

            if (useSSO)
                queryStr.Add("useSSO=true");

            string theUrl = url;
            if (queryStr.Count > 0)
            {
                if (!theUrl.EndsWith("/")) theUrl += "/";

                // For example, BuildURL("X1", useSSO: true) gives base +
                // "pages/startup.jsp?guid=X1&useSSO=true", with parameters in the fixed order
                // guid, flowId, nodeId, useSSO.
                theUrl = theUrl + STARTUP_PAGE_URI + "?" + String.Join("&", queryStr.ToArray());
            }

            return theUrl;
        }
    }
}
