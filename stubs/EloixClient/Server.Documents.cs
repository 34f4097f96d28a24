// Stand-in for the index server: document content, versions, attachments and configuration files of
// one repository, and the HTTP part that moves content. Started lazily on 127.0.0.1 on a free port:
//   POST /upload/TOKEN    body = the content; TOKEN was handed out by checkinDocBegin; answers TOKEN
//                         (the upload result that the client hands to checkinDocEnd)
//   GET  /document/ID     the bytes of document version ID
//   GET  /fulltext/ID     the full text of document version ID (UTF-8)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace EloixClient.IndexServer
{
    public partial class DocVersion
    {
        public string comment;
        public string version;
        public string md5;
        public string fulltextUrl;
    }

    public partial class Document
    {
        public DocVersion[] atts;
    }

    public partial class IXServer
    {
        /// <summary>Document versions per sord id, oldest first.</summary>
        internal readonly Dictionary<int, List<DocVersion>> docVersions = new Dictionary<int, List<DocVersion>>();
        /// <summary>Attachment versions per sord id, oldest first.</summary>
        internal readonly Dictionary<int, List<DocVersion>> attVersions = new Dictionary<int, List<DocVersion>>();
        /// <summary>The bytes of each version (document or attachment) by version id.</summary>
        internal readonly Dictionary<int, byte[]> content = new Dictionary<int, byte[]>();
        /// <summary>Upload tokens handed out by checkinDocBegin; null until the content is posted.</summary>
        internal readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
        /// <summary>Configuration files by "dir/name" (case-insensitive).</summary>
        internal readonly Dictionary<string, ConfigFile> configFiles = new Dictionary<string, ConfigFile>(StringComparer.OrdinalIgnoreCase);
        internal int nextDocId = 1;

        private string m_httpBase;

        /// <summary>http://127.0.0.1:PORT of this repository's content server; starts it on first use.</summary>
        internal string httpBase
        {
            get
            {
                lock (sync)
                {
                    if (m_httpBase == null)
                    {
                        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                        probe.Start();
                        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                        probe.Stop();
                        HttpListener listener = new HttpListener();
                        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                        listener.Start();
                        new Thread(() => listen(listener)) { IsBackground = true, Name = "IXServer content " + arcName }.Start();
                        m_httpBase = "http://127.0.0.1:" + port;
                    }
                    return m_httpBase;
                }
            }
        }

        /// <summary>Stores posted content as a new version and returns it (with its download URLs).</summary>
        internal DocVersion addVersion(Dictionary<int, List<DocVersion>> versions, int sordId, DocVersion dv, int ownerId)
        {
            if (dv.uploadResult == null || !uploads.TryGetValue(dv.uploadResult, out byte[] data) || data == null)
                throw new IXException("No uploaded content for '" + dv.uploadResult + "'");
            uploads.Remove(dv.uploadResult);
            string now = isoNow();
            int id = nextDocId++;
            DocVersion v = new DocVersion
            {
                id = id, guid = Guid.NewGuid().ToString("B").ToUpper(), ownerId = ownerId, size = data.Length,
                ext = (dv.ext ?? "").TrimStart('.'), comment = dv.comment, version = dv.version,
                createDateIso = dv.createDateIso ?? now, updateDateIso = dv.updateDateIso ?? now,
                md5 = BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "").ToLower(),
                url = httpBase + "/document/" + id, fulltextUrl = httpBase + "/fulltext/" + id,
            };
            content[id] = data;
            if (!versions.TryGetValue(sordId, out List<DocVersion> list))
                versions[sordId] = list = new List<DocVersion>();
            list.Add(v);
            return v;
        }

        /// <summary>The text of a version: its content when that is UTF-8 text, else empty.</summary>
        internal string fulltext(int versionId)
        {
            try
            {
                string text = new UTF8Encoding(false, true).GetString(content[versionId]).TrimStart('\uFEFF');
                return text.IndexOf('\0') >= 0 ? "" : text;
            }
            catch (DecoderFallbackException)
            {
                return "";
            }
        }

        private void listen(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => serve(ctx));
            }
        }

        private void serve(HttpListenerContext ctx)
        {
            byte[] answer = null;
            try
            {
                string[] parts = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
                string key = parts.Length == 2 ? parts[1] : "";
                if (ctx.Request.HttpMethod == "POST" && parts[0] == "upload")
                {
                    MemoryStream body = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(body);
                    lock (sync)
                    {
                        if (uploads.ContainsKey(key))
                        {
                            uploads[key] = body.ToArray();
                            answer = Encoding.ASCII.GetBytes(key);
                        }
                    }
                }
                else if (ctx.Request.HttpMethod == "GET" && int.TryParse(key, out int id))
                {
                    lock (sync)
                    {
                        if (content.ContainsKey(id) && parts[0] == "document")
                            answer = content[id];
                        else if (content.ContainsKey(id) && parts[0] == "fulltext")
                            answer = Encoding.UTF8.GetBytes(fulltext(id));
                    }
                }
                if (answer == null)
                    ctx.Response.StatusCode = 404;
                else
                {
                    ctx.Response.ContentLength64 = answer.Length;
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                }
                ctx.Response.Close();
            }
            catch (Exception)
            {
                ctx.Response.Abort();
            }
        }
    }
}
