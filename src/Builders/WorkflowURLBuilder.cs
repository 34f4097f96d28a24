/*
 * Builds a form URL under a configured base. The page is eloobjid.jsp, or formName + ".jsp" when a
 * form name is given. The query carries objid, wfid and nodeid when given, the current culture's
 * two-letter language and a random value from Environment.TickCount, each escaped with
 * Uri.EscapeDataString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Builders
{
    public class WorkflowURLBuilder
    {
        private string m_wfUrlBase = null;
        public WorkflowURLBuilder(string workflowUrlBase = null)
        {
            m_wfUrlBase = workflowUrlBase;
        }

        public string BuildURL(string eloObjId, string wfId = null, string nodeId = null, string formName = null)
        {
            CultureInfo ci = CultureInfo.CurrentCulture;

            string baseUrl = m_wfUrlBase;

            string ticket = null;
            string fileName = "eloobjid.jsp";
            // Depends on the calling thread's culture: en-US gives "en" and de-DE gives "de".
            string lang = ci.TwoLetterISOLanguageName;

            if (!String.IsNullOrEmpty(formName))
            {
                // The form name goes into the path unescaped, so it must be a valid path segment.
                fileName = formName + ".jsp";
            }

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (!String.IsNullOrEmpty(eloObjId))
                parameters.Add("objid", eloObjId);
            if (!String.IsNullOrEmpty(wfId))
                parameters.Add("wfid", wfId);
            if (!String.IsNullOrEmpty(nodeId))
                parameters.Add("nodeid", nodeId);

            if (!String.IsNullOrEmpty(ticket))
                parameters.Add("ticket", ticket);
            if (!String.IsNullOrEmpty(lang))
                parameters.Add("lang", lang);

            // The tick count changes between calls, so repeated calls usually give different URLs.
            // It can also be negative after the counter wraps.
            parameters.Add("random", Environment.TickCount.ToString());

            if (baseUrl != null && !baseUrl.EndsWith("/"))
            {
                baseUrl += "/";
            }

            List<string> query = new List<string>();
            foreach (KeyValuePair<string, string> parameter in parameters)
                query.Add(parameter.Key + "=" + Uri.EscapeDataString(parameter.Value));

            return baseUrl + fileName + "?" + String.Join("&", query.ToArray());
        }
    }
}
