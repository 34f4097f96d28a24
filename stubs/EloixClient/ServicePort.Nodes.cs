// Stand-in for the index server: the service calls on sords, masks, aspects, counters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EloixClient.IndexServer
{
    public partial interface IXConnIXServicePortIF_2
    {
        MapData checkoutMap(string domainName, string id, string[] keyNames, LockZ lockZ);
        void checkinMap(string domainName, string id, string objId, KeyValue[] items, LockZ lockZ);
    }

    public partial class IXServicePort
    {
        /// <summary>
        /// editInfoZ is ignored here, so the result always holds the whole changed sord and all
        /// mask names, where the index server returns only the parts that editInfoZ selects.
        /// </summary>
        public EditInfo changeSordMask(Sord sord, string maskId, EditInfoZ editInfoZ)
        {
            lock (server.sync)
            {
                DocMask mask = server.getMask(maskId);
                Sord changed = IXServer.copy(sord);
                changed.mask = mask.id;
                changed.maskName = mask.name;
                changed.objKeys = IXServer.alignKeys(mask, changed.objKeys);
                return new EditInfo { sord = changed, maskNames = server.maskNames() };
            }
        }

        public void checkinCounters(CounterInfo[] counterInfos, LockZ lockZ)
        {
            lock (server.sync)
            {
                foreach (CounterInfo info in counterInfos)
                    server.checkLock(server.counterLocks, info.name, userId);
                foreach (CounterInfo info in counterInfos)
                {
                    server.counters[info.name] = info.value;
                    server.counterLocks.Remove(info.name);
                }
            }
        }

        /// <summary>
        /// docMaskZ and lockZ are ignored here, so the whole mask given is stored and no lock is
        /// checked or kept.
        /// </summary>
        public int checkinDocMask(DocMask docMask, DocMaskZ docMaskZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                if (string.IsNullOrEmpty(docMask.name)) throw new IXException("A mask needs a name");
                DocMask same = server.findMask(docMask.name);
                if (same != null && same.id != docMask.id) throw new IXException("Mask name already exists: " + docMask.name);
                DocMask stored = IXServer.copy(docMask);
                if (!server.masks.ContainsKey(stored.id))
                {
                    stored.id = server.masks.Keys.Max() + 1;
                    if (string.IsNullOrEmpty(stored.guid)) stored.guid = IXServer.newGuid();
                }
                if (stored.lines == null) stored.lines = new DocMaskLine[0];
                if (stored.aspectAssocs == null) stored.aspectAssocs = new Dictionary<string, AspectAssoc>();
                server.masks[stored.id] = stored;
                return stored.id;
            }
        }

        /// <summary>
        /// sordZ is only read for the unlock-only flag, so every member of the sord given is
        /// written, where the index server writes only the members that sordZ selects; lockZ is
        /// ignored and the lock is always released.
        /// </summary>
        public int checkinSord(Sord sord, SordZ sordZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                Sord stored = sord.id > 0 ? server.getSord(sord.id.ToString()) : server.findSord(sord.guid);
                if (stored == null)
                {
                    server.getSord(sord.parentId.ToString());
                    stored = IXServer.copy(sord);
                    stored.id = server.nextId++;
                    if (string.IsNullOrEmpty(stored.guid)) stored.guid = IXServer.newGuid();
                    if (string.IsNullOrEmpty(stored.IDateIso)) stored.IDateIso = IXServer.isoNow();
                }
                else
                {
                    server.checkLock(server.sordLocks, stored.id, userId);
                    if (sordZ != null && (sordZ.bset & SordC.MB_ONLY_UNLOCK) != 0)
                    {
                        server.sordLocks.Remove(stored.id);
                        return stored.id;
                    }
                    Sord next = IXServer.copy(sord);
                    next.id = stored.id;
                    next.guid = stored.guid;
                    next.parentId = stored.parentId;
                    next.docVersion = stored.docVersion;
                    next.doc = stored.doc;
                    next.attVersion = stored.attVersion;
                    next.att = stored.att;
                    if (next.deleted && !stored.deleted) next.delDateIso = IXServer.isoNow();
                    stored = next;
                }
                if (!server.users.ContainsKey(stored.ownerId)) stored.ownerId = userId;
                stored.ownerName = server.users[stored.ownerId].name;
                DocMask mask = server.findMask(stored.mask.ToString()) ?? server.masks[0];
                stored.mask = mask.id;
                stored.maskName = mask.name;
                stored.objKeys = IXServer.alignKeys(mask, stored.objKeys);
                stored.TStamp = IXServer.isoNow();
                server.sords[stored.id] = stored;
                server.sordLocks.Remove(stored.id);
                return stored.id;
            }
        }

        public Aspect checkoutAspect(string aspectId, AspectZ aspectZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                Aspect aspect = server.aspects.Values.FirstOrDefault(a => a.id.ToString() == aspectId || string.Equals(a.name, aspectId, StringComparison.OrdinalIgnoreCase) || IXServer.sameGuid(a.guid, aspectId));
                if (aspect == null) throw new IXException("Aspect not found: " + aspectId);
                return IXServer.copy(aspect);
            }
        }

        public CounterInfo[] checkoutCounters(string[] counterNames, bool incrementCounters, LockZ lockZ)
        {
            lock (server.sync)
            {
                List<CounterInfo> result = new List<CounterInfo>();
                foreach (string name in counterNames)
                {
                    if (!server.counters.TryGetValue(name, out int value)) continue;
                    server.takeLock(server.counterLocks, name, userId, lockZ);
                    if (incrementCounters) server.counters[name] = value + 1;
                    result.Add(new CounterInfo { name = name, value = value });
                }
                return result.ToArray();
            }
        }

        public DocMask checkoutDocMask(string maskId, DocMaskZ docMaskZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                return IXServer.copy(server.getMask(maskId));
            }
        }

        /// <summary>
        /// editInfoZ is ignored here, so the sord comes back with all its members.
        /// </summary>
        public EditInfo checkoutSord(string objId, EditInfoZ editInfoZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                return new EditInfo { sord = checkoutSord(objId, (SordZ)null, lockZ), maskNames = server.maskNames() };
            }
        }

        /// <summary>
        /// sordZ is ignored here, so every member of the sord is returned, where the index server
        /// fills only the members that sordZ selects.
        /// </summary>
        public Sord checkoutSord(string objId, SordZ sordZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                Sord stored = server.getSord(objId);
                server.takeLock(server.sordLocks, stored.id, userId, lockZ);
                return server.sordOut(stored);
            }
        }

        public DocMask createDocMask(string maskId)
        {
            lock (server.sync)
            {
                DocMask mask = string.IsNullOrEmpty(maskId) ? new DocMask { name = "", lines = new DocMaskLine[0], aspectAssocs = new Dictionary<string, AspectAssoc>() } : IXServer.copy(server.getMask(maskId));
                mask.id = -1;
                mask.guid = IXServer.newGuid();
                return mask;
            }
        }

        public EditInfo createSord(string parentId, string maskId, EditInfoZ editInfoZ)
        {
            lock (server.sync)
            {
                return new EditInfo { sord = server.newSord(userId, parentId, maskId), maskNames = server.maskNames() };
            }
        }

        /// <summary>
        /// manSortIdx is not read here, so no manual sort position is set below the new parent.
        /// </summary>
        public void refSord(string oldParentId, string newParentId, string objId, int manSortIdx)
        {
            lock (server.sync)
            {
                Sord sord = server.getSord(objId);
                Sord newParent = server.getSord(newParentId);
                server.checkLock(server.sordLocks, sord.id, userId);
                for (Sord p = newParent; p != null; p = p.parentId > 0 ? server.findSord(p.parentId.ToString()) : null)
                    if (p.id == sord.id) throw new IXException("An object cannot be moved below itself");
                if (!server.sordRefs.TryGetValue(sord.id, out List<int> refs)) server.sordRefs[sord.id] = refs = new List<int>();
                if (string.IsNullOrEmpty(oldParentId))
                {
                    if (newParent.id == sord.parentId || refs.Contains(newParent.id))
                        throw new IXException("The relation to ixparent " + newParent.id + " already exists");
                    refs.Add(newParent.id);
                    return;
                }
                int oldParent = server.getSord(oldParentId).id;
                if (oldParent == sord.parentId) sord.parentId = newParent.id;
                else if (refs.Contains(oldParent)) refs[refs.IndexOf(oldParent)] = newParent.id;
                else throw new IXException("Object " + sord.id + " is not below " + oldParentId);
                refs.Remove(sord.parentId);
            }
        }

        public void restoreSord(string objId, RestoreOptions restoreOptions)
        {
            lock (server.sync)
            {
                List<Sord> todo = new List<Sord> { server.getSord(objId) };
                for (int i = 0; i < todo.Count; i++)
                {
                    todo[i].deleted = false;
                    todo[i].delDateIso = "";
                    if (restoreOptions == null || !restoreOptions.singleObject)
                        todo.AddRange(server.sords.Values.Where(s => s.parentId == todo[i].id && s.deleted));
                }
            }
        }
    
        /// <summary>The map data of an object in a domain; all keys, or those named.</summary>
        public MapData checkoutMap(string domainName, string id, string[] keyNames, LockZ lockZ)
        {
            lock (server.sync)
            {
                server.mapData.TryGetValue(domainName + "/" + server.getSord(id).id, out Dictionary<string, string> map);
                IEnumerable<KeyValuePair<string, string>> items = map ?? new Dictionary<string, string>();
                if (keyNames != null) items = items.Where(i => keyNames.Contains(i.Key, StringComparer.OrdinalIgnoreCase));
                return new MapData { domainName = domainName, id = id, items = items.Select(i => new KeyValue { key = i.Key, value = i.Value }).ToArray() };
            }
        }

        /// <summary>Writes map data of an object: each item is set; an item without a value is removed.</summary>
        public void checkinMap(string domainName, string id, string objId, KeyValue[] items, LockZ lockZ)
        {
            lock (server.sync)
            {
                string mapKey = domainName + "/" + server.getSord(objId ?? id).id;
                if (!server.mapData.TryGetValue(mapKey, out Dictionary<string, string> map))
                    server.mapData[mapKey] = map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValue item in items)
                {
                    if (string.IsNullOrEmpty(item.value)) map.Remove(item.key);
                    else map[item.key] = item.value;
                }
            }
        }
    }
}
