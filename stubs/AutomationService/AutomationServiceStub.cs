// Stand-in for the automation service (the server that runs rulesets) that
// ELOASManager.ParseReloadUrls talks to. It runs one ruleset per *.xml file in a folder and
// serves, behind Basic authentication:
//   GET /login.jsp/?cmd=status                 HTML table, one row per ruleset:
//                                              <td>state</td><td>name</td><td>interval</td><td>mode</td>
//                                              <td><a href="./login.jsp/?cmd=reload&ruleset=NAME">Reload</a></td>
//                                              <td><a href="./login.jsp/?cmd=stop&ruleset=NAME">Stop</a></td>
//   GET /login.jsp/?cmd=reload&ruleset=NAME    marks the ruleset reloaded (running again)
//   GET /login.jsp/?cmd=stop&ruleset=NAME      marks the ruleset stopped
// Name, interval and mode are read from each file (/ruleset/base/name, .../interval, .../search/mode).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace AutomationServiceStub
{
    public class AutomationServiceStub : IDisposable
    {
        private readonly string m_folder;
        private readonly string m_userName;
        private readonly string m_password;
        private readonly object m_lock = new object();
        private readonly HashSet<string> m_stopped = new HashSet<string>();
        private HttpListener m_listener;
        private Thread m_thread;

        public AutomationServiceStub(string rulesetFolder, string userName, string password)
        {
            m_folder = rulesetFolder;
            m_userName = userName;
            m_password = password;
        }

        /// <summary>http://127.0.0.1:PORT (no trailing slash), as ELOASManager takes it; null until Start().</summary>
        public string BaseUrl { get; private set; }

        public void Start()
        {
            if (m_listener != null) return;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            BaseUrl = "http://127.0.0.1:" + port;
            m_thread = new Thread(Loop) { IsBackground = true, Name = "AutomationServiceStub" };
            m_thread.Start();
        }

        public void Stop()
        {
            HttpListener listener = m_listener;
            m_listener = null;
            if (listener == null) return;
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            m_thread.Join(5000);
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>True after its Stop link was followed, until it is reloaded.</summary>
        private bool IsStopped(string rulesetName)
        {
            lock (m_lock) return m_stopped.Contains(rulesetName);
        }

        /// <summary>The rulesets the stub runs now: one per *.xml file in the folder, sorted by file name.</summary>
        public IList<RulesetInfo> GetRulesets()
        {
            List<RulesetInfo> list = new List<RulesetInfo>();
            string[] files = Directory.GetFiles(m_folder, "*.xml");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                string name = Text(doc, "/ruleset/base/name");
                if (string.IsNullOrEmpty(name)) continue;
                string mode = Text(doc, "/ruleset/base/search/mode");
                list.Add(new RulesetInfo
                {
                    Name = name,
                    Interval = Text(doc, "/ruleset/base/interval") ?? "",
                    Direct = string.Equals(mode, "DIRECT", StringComparison.OrdinalIgnoreCase),
                    FileName = file
                });
            }
            return list;
        }

        private static string Text(XmlDocument doc, string xpath)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            return node == null ? null : node.InnerText.Trim();
        }

        private void Loop()
        {
            HttpListener listener = m_listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; } // listener stopped
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            try
            {
                HttpListenerRequest req = ctx.Request;
                string path = req.Url.AbsolutePath;
                if (path != "/login.jsp/" && path != "/login.jsp")
                {
                    Reply(ctx, 404, "Not found", "<p>Not found: " + Html(path) + "</p>");
                    return;
                }
                if (!Authorized(req.Headers["Authorization"]))
                {
                    ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Automation Service\"");
                    Reply(ctx, 401, "Unauthorized", "<p>Unauthorized</p>");
                    return;
                }
                string cmd = req.QueryString["cmd"];
                string name = req.QueryString["ruleset"];
                if (cmd == "status")
                {
                    Reply(ctx, 200, "Automation Service Status", StatusTable());
                }
                else if ((cmd == "reload" || cmd == "stop") && name != null && Find(name) != null)
                {
                    lock (m_lock)
                    {
                        // Reload and stop only change the in-memory stopped set that the status
                        // table reads, and no ruleset is ever run here, whereas the automation
                        // service itself runs its rulesets.
                        if (cmd == "reload") m_stopped.Remove(name);
                        else m_stopped.Add(name);
                    }
                    string done = cmd == "reload" ? "reloaded" : "stopped";
                    Reply(ctx, 200, "Ruleset " + done, "<p>Ruleset " + Html(name) + " " + done + ".</p>"
                        + "<p><a href=\"./login.jsp/?cmd=status\">Status</a></p>");
                }
                else
                {
                    Reply(ctx, 404, "Not found", "<p>Unknown command or ruleset.</p>");
                }
            }
            catch (Exception ex)
            {
                try { Reply(ctx, 500, "Error", "<pre>" + Html(ex.ToString()) + "</pre>"); } catch (Exception) { }
            }
        }

        private RulesetInfo Find(string name)
        {
            foreach (RulesetInfo r in GetRulesets())
                if (r.Name == name) return r;
            return null;
        }

        private bool Authorized(string header)
        {
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
            try
            {
                string pair = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                return pair == m_userName + ":" + m_password;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private string StatusTable()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<table border=\"1\">\n");
            sb.Append("<tr><th>State</th><th>Ruleset</th><th>Interval</th><th>Mode</th><th></th><th></th></tr>\n");
            foreach (RulesetInfo r in GetRulesets())
            {
                string escapedName = Uri.EscapeDataString(r.Name);
                sb.Append("<tr>");
                sb.Append("<td>").Append(IsStopped(r.Name) ? "Stopped" : "Running").Append("</td>");
                sb.Append("<td>").Append(Html(r.Name)).Append("</td>");
                sb.Append("<td>").Append(Html(r.Interval)).Append("</td>");
                sb.Append("<td>").Append(r.Direct ? "Direct" : "Treewalk").Append("</td>");
                // Escaped names hold no HTML-special characters, so a raw '&' is safe here.
                sb.Append("<td><a href=\"./login.jsp/?cmd=reload&ruleset=").Append(escapedName).Append("\">Reload</a></td>");
                sb.Append("<td><a href=\"./login.jsp/?cmd=stop&ruleset=").Append(escapedName).Append("\">Stop</a></td>");
                sb.Append("</tr>\n");
            }
            sb.Append("</table>\n");
            return sb.ToString();
        }

        private static void Reply(HttpListenerContext ctx, int status, string title, string body)
        {
            string html = "<html><head><title>" + Html(title) + "</title></head><body>\n<h1>" + Html(title)
                + "</h1>\n" + body + "</body></html>\n";
            byte[] bytes = Encoding.UTF8.GetBytes(html);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/html; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.OutputStream.Close();
        }

        private static string Html(string s)
        {
            return (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }

    /// <summary>One ruleset the stub runs, as read from its file.</summary>
    public class RulesetInfo
    {
        public string Name { get; set; }
        public string Interval { get; set; }
        public bool Direct { get; set; }
        public string FileName { get; set; }
    }
}
