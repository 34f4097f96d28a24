// Stand-in for the index server: the state of the repository's nodes (locks, references) and the
// lookups of sords and masks by id, GUID, name or archive path that the service calls share.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace EloixClient.IndexServer
{
    public partial class CounterInfo
    {
        public string name;
    }

    /// <summary>The key/value pairs of one object in one map domain.</summary>
    public partial class MapData
    {
        public string domainName;
        public string id;
        public KeyValue[] items;
    }

    // The records a node carries, so that nodes can be deep-copied.
    [Serializable] public partial class Sord { }
    [Serializable] public partial class AclItem { }
    [Serializable] public partial class ObjKey { }
    [Serializable] public partial class IdName { }
    [Serializable] public partial class IdPath { }
    [Serializable] public partial class ArcPath { }
    [Serializable] public partial class SordDetails { }
    [Serializable] public partial class DocVersion { }
    [Serializable] public partial class ReplSetCombination { }
    [Serializable] public partial class KeyValue { }

    public partial class IXServer
    {
        /// <summary>The delimiter of archive path strings.</summary>
        internal const string PathDelimiter = "¶";

        /// <summary>Sord locks: object id to the id of the user who holds the lock.</summary>
        internal readonly Dictionary<int, int> sordLocks = new Dictionary<int, int>();

        /// <summary>References: object id to the ids of its further parents.</summary>
        internal readonly Dictionary<int, List<int>> sordRefs = new Dictionary<int, List<int>>();

        /// <summary>Aspect definitions by id.</summary>
        internal readonly Dictionary<int, Aspect> aspects = new Dictionary<int, Aspect>();

        /// <summary>Counters by name, and who holds their locks.</summary>
        internal readonly Dictionary<string, int> counters = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, int> counterLocks = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Map data: "domain/id" to the object's key/value pairs.</summary>
        internal readonly Dictionary<string, Dictionary<string, string>> mapData = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        private static readonly Regex s_arcPath = new Regex(@"^(?<kind>ARCPATH|FSPATH)(\[(?<start>[^\]]+)\])?:(?<path>.*)$", RegexOptions.IgnoreCase);

        internal static string newGuid()
        {
            return "(" + Guid.NewGuid().ToString().ToUpper() + ")";
        }

        internal static bool sameGuid(string a, string b)
        {
            return !string.IsNullOrEmpty(a) && !string.IsNullOrEmpty(b)
                && string.Equals(a.Trim('(', ')', '{', '}'), b.Trim('(', ')', '{', '}'), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The sord of an id, a GUID or an "ARCPATH[start]:¶a¶b" path; null if there is none.</summary>
        internal Sord findSord(string objId)
        {
            if (string.IsNullOrEmpty(objId)) return null;
            Match m = s_arcPath.Match(objId);
            if (m.Success) return findPath(m.Groups["start"].Success ? m.Groups["start"].Value : "1", m.Groups["path"].Value, m.Groups["kind"].Value.ToUpper() == "FSPATH");
            if (int.TryParse(objId, out int id)) return sords.TryGetValue(id, out Sord s) ? s : null;
            return sords.Values.FirstOrDefault(s => sameGuid(s.guid, objId));
        }

        /// <summary>The sord of an id, GUID or path; an unknown one is an error.</summary>
        internal Sord getSord(string objId)
        {
            Sord sord = findSord(objId);
            if (sord == null) throw new IXException("Object not found: " + objId);
            return sord;
        }

        /// <summary>Walks a path whose first character is its delimiter, by child names (folders first), from a start folder;
        /// a file-system path also matches a document by its name with the extension of its version.</summary>
        private Sord findPath(string startId, string path, bool fileNames)
        {
            Sord current = findSord(startId);
            if (current == null || path.Length == 0) return current;
            foreach (string name in path.Substring(1).Split(new string[] { path.Substring(0, 1) }, StringSplitOptions.RemoveEmptyEntries))
            {
                current = childrenOf(current.id, false).Where(c => string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase)
                    || (fileNames && c.docVersion != null && string.Equals(c.name + "." + c.docVersion.ext, name, StringComparison.OrdinalIgnoreCase)))
                    .OrderBy(c => c.type >= SordC.LBT_DOCUMENT ? 1 : 0).FirstOrDefault();
                if (current == null) return null;
            }
            return current;
        }

        /// <summary>The children of a folder: the sords below it and those referenced into it, by id.</summary>
        internal List<Sord> childrenOf(int parentId, bool inclDeleted)
        {
            return sords.Values
                .Where(s => s.id != parentId && (s.parentId == parentId || (sordRefs.TryGetValue(s.id, out List<int> refs) && refs.Contains(parentId))))
                .Where(s => inclDeleted || !s.deleted)
                .OrderBy(s => s.id).ToList();
        }

        /// <summary>The mask of an id, name or GUID; null or empty is the default mask 0.</summary>
        internal DocMask findMask(string maskId)
        {
            if (string.IsNullOrEmpty(maskId)) return masks[0];
            if (int.TryParse(maskId, out int id)) return masks.TryGetValue(id, out DocMask m) ? m : null;
            return masks.Values.FirstOrDefault(m => string.Equals(m.name, maskId, StringComparison.OrdinalIgnoreCase) || sameGuid(m.guid, maskId));
        }

        internal DocMask getMask(string maskId)
        {
            DocMask mask = findMask(maskId);
            if (mask == null) throw new IXException("Mask not found: " + maskId);
            return mask;
        }

        /// <summary>
        /// The index fields of a sord under a mask: one per mask line, with the value of the field of the same
        /// name, then the fields that are no mask line (such as the file name).
        /// </summary>
        internal static ObjKey[] alignKeys(DocMask mask, ObjKey[] keys)
        {
            DocMaskLine[] lines = mask.lines ?? new DocMaskLine[0];
            keys = keys ?? new ObjKey[0];
            return lines.Select(l =>
            {
                ObjKey old = keys.FirstOrDefault(k => string.Equals(k.name, l.key, StringComparison.OrdinalIgnoreCase));
                return new ObjKey { id = l.id, name = l.key, data = old != null && old.data != null ? old.data : new string[0] };
            }).Concat(keys.Where(k => !lines.Any(l => string.Equals(k.name, l.key, StringComparison.OrdinalIgnoreCase)))).ToArray();
        }

        internal MaskName[] maskNames()
        {
            return masks.Values.OrderBy(m => m.id).Select(m => new MaskName { id = m.id, name = m.name, guid = m.guid, folderMask = true, documentMask = true, searchMask = true }).ToArray();
        }

        /// <summary>A new, unsaved sord below a parent with the mask's lines as empty index fields; an unknown mask is the default mask.</summary>
        internal Sord newSord(int userId, string parentId, string maskId)
        {
            Sord parent = getSord(parentId);
            DocMask mask = findMask(maskId) ?? masks[0];
            return new Sord
            {
                id = -1, parentId = parent.id, guid = newGuid(), name = "", desc = "", type = 1,
                mask = mask.id, maskName = mask.name,
                objKeys = alignKeys(mask, null),
                ownerId = userId, ownerName = users[userId].name, IDateIso = isoNow(), XDateIso = "",
                lockId = -1, lockIdDoc = -1, lockIdSord = -1, aclItems = new AclItem[0],
                details = new SordDetails(), replSet = new ReplSetCombination(), aspects = new Dictionary<string, IList<IDictionary<string, IndexValue>>>()
            };
        }

        /// <summary>A copy of a stored sord as a client receives it: locks, mask name, child count and paths filled in.</summary>
        internal Sord sordOut(Sord stored)
        {
            Sord sord = copy(stored);
            bool locked = sordLocks.TryGetValue(stored.id, out int lockUser);
            sord.lockId = sord.lockIdSord = locked ? lockUser : -1;
            sord.lockName = locked && users.ContainsKey(lockUser) ? users[lockUser].name : null;
            sord.lockIdDoc = -1;
            if (masks.TryGetValue(sord.mask, out DocMask mask)) sord.maskName = mask.name;
            sord.childCount = childrenOf(stored.id, false).Count;
            List<int> parents = new List<int> { stored.parentId };
            if (sordRefs.TryGetValue(stored.id, out List<int> refs)) parents.AddRange(refs);
            sord.refPaths = parents.Where(p => p > 0).Select(arcPathOf).ToArray();
            if (sord.details == null) sord.details = new SordDetails();
            if (sord.replSet == null) sord.replSet = new ReplSetCombination();
            if (sord.aspects == null) sord.aspects = new Dictionary<string, IList<IDictionary<string, IndexValue>>>();
            return sord;
        }

        /// <summary>The path of a folder from below the root down to the folder itself.</summary>
        internal ArcPath arcPathOf(int folderId)
        {
            List<IdName> path = new List<IdName>();
            for (int id = folderId; id > 1 && sords.TryGetValue(id, out Sord s) && path.Count < 1000; id = s.parentId)
                path.Insert(0, new IdName { id = s.id, guid = s.guid, name = s.name });
            return new ArcPath { path = path.ToArray(), pathAsString = string.Concat(path.Select(p => PathDelimiter + p.name)) };
        }

        /// <summary>Defines an aspect, as the server's administration does; gives its id. Masks refer to it by id in their aspect associations.</summary>
        public int DefineAspect(Aspect aspect)
        {
            lock (sync)
            {
                Aspect stored = copy(aspect);
                stored.id = aspects.Count == 0 ? 1 : aspects.Keys.Max() + 1;
                if (string.IsNullOrEmpty(stored.guid)) stored.guid = newGuid();
                aspects[stored.id] = stored;
                return stored.id;
            }
        }

        /// <summary>Takes or checks a lock in a table of locks: YES refuses a lock of another user, FORCE takes it anyway.</summary>
        internal void takeLock<TKey>(Dictionary<TKey, int> locks, TKey key, int userId, LockZ lockZ)
        {
            if (lockZ == null || lockZ.kind == 0) return;
            if (lockZ.kind == 1) checkLock(locks, key, userId);
            locks[key] = userId;
        }

        /// <summary>Refuses when another user holds the lock.</summary>
        internal void checkLock<TKey>(Dictionary<TKey, int> locks, TKey key, int userId)
        {
            if (locks.TryGetValue(key, out int owner) && owner != userId)
                throw new IXException("" + key + " is locked by " + (users.ContainsKey(owner) ? users[owner].name : owner.ToString()));
        }
    }
}
