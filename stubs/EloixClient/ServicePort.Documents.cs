// Stand-in for the index server: the service calls on documents, versions and configuration files.
// A document is a sord (type LBT_DOCUMENT) whose content is checked in in two steps: checkinDocBegin
// hands out an upload URL for each new version, the client posts the content there and passes the
// answer (uploadResult) to checkinDocEnd, which stores the sord and makes the versions current.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        public void checkinConfigFiles(ConfigFile[] configFiles, LockZ lockZ)
        {
            lock (server.sync)
            {
                foreach (ConfigFile cf in configFiles)
                    server.configFiles[cf.dir + "/" + cf.name] = IXServer.copy(cf);
            }
        }

        /// <summary>Hands out an upload URL for each new version (one without an id).</summary>
        public Document checkinDocBegin(Document document)
        {
            lock (server.sync)
            {
                foreach (DocVersion dv in (document.docs ?? new DocVersion[0]).Concat(document.atts ?? new DocVersion[0]))
                {
                    if (dv.id != 0)
                        continue;
                    string token = Guid.NewGuid().ToString("N");
                    server.uploads[token] = null;
                    dv.url = server.httpBase + "/upload/" + token;
                }
                return document;
            }
        }

        /// <summary>Stores the sord and the uploaded versions, which become its current document and attachment.</summary>
        public Document checkinDocEnd(Sord sord, SordZ sordZ, Document document, LockZ lockZ)
        {
            lock (server.sync)
            {
                int id = checkinSord(sord, sordZ, lockZ);
                Sord stored = server.sords[id];
                Document result = new Document { docs = new DocVersion[0], atts = new DocVersion[0] };
                foreach (DocVersion dv in document.docs ?? new DocVersion[0])
                {
                    if (dv.id != 0)
                        continue;
                    stored.docVersion = server.addVersion(server.docVersions, id, dv, userId);
                    stored.doc = stored.docVersion.id;
                    result.docs = new DocVersion[] { IXServer.copy(stored.docVersion) };
                }
                foreach (DocVersion dv in document.atts ?? new DocVersion[0])
                {
                    if (dv.id != 0)
                        continue;
                    stored.attVersion = server.addVersion(server.attVersions, id, dv, userId);
                    stored.att = stored.attVersion.id;
                    result.atts = new DocVersion[] { IXServer.copy(stored.attVersion) };
                }
                return result;
            }
        }

        /// <summary>Files matching "dir/pattern" (* and ? in the name); mbNoFileData leaves out their data.</summary>
        public ConfigFile[] checkoutConfigFiles(string[] names, ConfigFileZ configFileZ, LockZ lockZ)
        {
            List<ConfigFile> result = new List<ConfigFile>();
            lock (server.sync)
            {
                foreach (string name in names)
                {
                    int slash = name.LastIndexOf('/');
                    Regex pattern = new Regex("^" + Regex.Escape(name.Substring(slash + 1)).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
                    foreach (ConfigFile cf in server.configFiles.Values)
                    {
                        if (string.Equals(cf.dir, name.Substring(0, Math.Max(slash, 0)), StringComparison.OrdinalIgnoreCase) && pattern.IsMatch(cf.name))
                        {
                            ConfigFile c = IXServer.copy(cf);
                            if (!configFileZ.withData)
                                c.fileData = null;
                            result.Add(c);
                        }
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The sord with its document: docId null gives the current version, "-1" all versions (newest
        /// first), else the version with that id or GUID. Attachments come along when editInfoZ asks (bit 4).
        /// </summary>
        public EditInfo checkoutDoc(string objId, string docId, EditInfoZ editInfoZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                EditInfo ei = checkoutSord(objId, editInfoZ, lockZ);
                ei.document = new Document { docs = versionsOf(server.docVersions, ei.sord.id, docId), atts = new DocVersion[0] };
                if ((editInfoZ.bset & 4L) != 0)
                    ei.document.atts = versionsOf(server.attVersions, ei.sord.id, docId == "-1" ? docId : null);
                return ei;
            }
        }

        private static DocVersion[] versionsOf(Dictionary<int, List<DocVersion>> versions, int sordId, string docId)
        {
            if (!versions.TryGetValue(sordId, out List<DocVersion> list))
                return new DocVersion[0];
            IEnumerable<DocVersion> newestFirst = Enumerable.Reverse(list);
            if (docId == null)
                newestFirst = newestFirst.Take(1);
            else if (docId != "-1")
                newestFirst = newestFirst.Where(v => v.id.ToString() == docId || v.guid == docId);
            return newestFirst.Select(IXServer.copy).ToArray();
        }

        public EditInfo createDoc(string parentId, string maskId, string docTemplate, EditInfoZ editInfoZ)
        {
            EditInfo ei = createSord(parentId, maskId ?? "0", editInfoZ);
            ei.sord.type = SordC.LBT_DOCUMENT;
            ei.document = new Document { docs = new DocVersion[0], atts = new DocVersion[0] };
            return ei;
        }
    }
}
