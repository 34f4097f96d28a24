/*
 * Reads the automation service's HTML status page and records the Stop and Reload links of each
 * ruleset in a caller-supplied list. ParseReloadUrls fetches the page through getPage with HTTP
 * Basic credentials, parses it with HtmlAgilityPack and walks every anchor whose text is exactly
 * "Stop" or "Reload". For each one it reads the rule name and mode from the anchor's table row,
 * finds or adds the matching ruleset, and stores the link as its StopUrl or ReloadUrl.
 */
using HtmlAgilityPack;
using System;
using System.Net;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml.Serialization;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.AutomationService
{
    public class WebClientX : WebClient
    {
        /// <summary>
        /// Hands back the base request cast to HttpWebRequest, so a URI whose scheme yields another
        /// request type (for example file:) makes the cast throw InvalidCastException.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            return (HttpWebRequest)base.GetWebRequest(address);
        }
    }

    public class ELOASManager
    {
        private string m_baseURL = null;
        private string m_userName = null;
        private string m_password = null;

        public ELOASManager(string baseUrl, string userName, string password)
        {
            m_userName = userName;
            m_password = password;
            m_baseURL = baseUrl;
        }

        private WebClient getWebClient()
        {
            WebClientX webClient = new WebClientX();
            // Credentials are "user:password" as ASCII and then Base64, as Basic auth expects; for
            // example user "a" and password "b" give "a:b" and the header "Basic YTpi".
            // Encoding.ASCII turns non-ASCII characters into '?'.
            string credentials = Convert.ToBase64String(
                System.Text.Encoding.ASCII.GetBytes(m_userName + ":" + m_password));

            webClient.Headers[HttpRequestHeader.Authorization] = "Basic " + credentials;

            return webClient;
        }

        /// <summary>
        /// Sends one blocking GET with Basic auth and Accept-Language en and de-DE, and returns the
        /// body as a string. EnsureSuccessStatusCode throws HttpRequestException for any non-2xx
        /// status, so no error page is ever returned as content.
        /// </summary>
        private string getPage(string url)
        {
            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(url);

            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.ConnectionClose = false;

            string credentials = m_userName + ":" + m_password;
            string encCredentials = Convert.ToBase64String(
                System.Text.Encoding.ASCII.GetBytes(credentials));

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, url);
            httpRequest.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", encCredentials);
            httpRequest.Headers.AcceptLanguage.Add(new System.Net.Http.Headers.StringWithQualityHeaderValue("en"));
            httpRequest.Headers.AcceptLanguage.Add(new System.Net.Http.Headers.StringWithQualityHeaderValue("de-DE"));

            var response = client.SendAsync(httpRequest).Result;
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Changes the list that is passed in. Entries that match a status row get their URLs
        /// overwritten, and each row that has no match adds a new ruleset.
        /// </summary>
        public void ParseReloadUrls(IList<ELOASRuleset> rules)
        {
            using (WebClient webClient = getWebClient())
            {
                try
                {
                    string statusPage = getPage(m_baseURL + "/login.jsp/?cmd=status");

                    HtmlDocument doc = new HtmlDocument();
                    doc.OptionFixNestedTags = true;
                    doc.LoadHtml(statusPage);

                    // SelectNodes returns null when the page has no anchors, and the empty
                    // collection lets the loop run zero times.
                    var links = doc.DocumentNode.SelectNodes("//a") ?? new HtmlNodeCollection(doc.DocumentNode);

                    foreach (HtmlNode link in links)
                    {
                        bool bStop = false;
                        bool bRefresh = false;
                        // The assignments sit inside the condition and short-circuit: for a "Stop"
                        // link bRefresh is never evaluated and stays false. The match is exact and
                        // case-sensitive, so text with surrounding whitespace is skipped.
                        if ((bStop = link.InnerText == "Stop") || (bRefresh = link.InnerText == "Reload"))
                        {
                            string href = link.GetAttributeValue("href", "").Trim();
                            // Turns page-relative links into absolute ones: "./x?cmd=reload"
                            // becomes "/x?cmd=reload" and then base URL + "/x?cmd=reload". An href
                            // that is already absolute, or one without a leading "." or "/", is
                            // stored unchanged.
                            if (href.StartsWith(".")) href = href.Substring(1);
                            if (href.StartsWith("/")) href = m_baseURL + href;

                            // Expects the anchor to sit directly in a td inside a tr, and the
                            // row's own td cells are collected from there.
                            HtmlNode tdNode = link.ParentNode;
                            HtmlNode trNode = tdNode.ParentNode;

                            HtmlNodeCollection cells = trNode.SelectNodes("td");
                            // Rows need at least four cells: cell 1 holds the rule name and cell 3
                            // the search mode.
                            if (cells != null && cells.Count > 3)
                            {
                                string ruleName = cells[1].InnerText.Trim();
                                string ruleMode = cells[3].InnerText.Trim();
                                // Only the exact text "Direct" counts as direct; any other mode is
                                // treated as non-direct.
                                bool bDirect = ruleMode.CompareTo("Direct") == 0;

                                // Matches by name and direct flag and skips rulesets with no Base.
                                // If two entries share both, SingleOrDefault throws
                                // InvalidOperationException.
                                ELOASRuleset ruleset = rules.Where(i => i.Base != null && i.Base.Name == ruleName && i.Direct == bDirect).SingleOrDefault();
                                if (ruleset == null)
                                {
                                    // A row's Reload and Stop links come in separate iterations.
                                    // The first one creates the ruleset here, and the second finds
                                    // it through the query above, so both URLs end up on one
                                    // entry.
                                    ruleset = new ELOASRuleset() { Base = new ELOASRulesetBase() { Name = ruleName }, Direct = bDirect };
                                    rules.Add(ruleset);
                                }

                                if (bRefresh)
                                    ruleset.ReloadUrl = href;
                                else
                                    ruleset.StopUrl = href;
                            }
                        }
                    }
                }
                catch (WebException ex)
                {
                    // Writes the error response body to the console. Rulesets already updated or
                    // added before the failure stay in the list.
                    System.IO.StreamReader reader = new System.IO.StreamReader(ex.Response.GetResponseStream());
                    Console.WriteLine(reader.ReadToEnd());
                }
            }
        }
    }
}
