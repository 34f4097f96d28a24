// Stand-in for the index server: the service calls on sords, masks, aspects, counters.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        public EditInfo changeSordMask(Sord sord, string maskId, EditInfoZ editInfoZ)
        {
            throw new NotImplementedException();
        }

        public void checkinCounters(CounterInfo[] counterInfos, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public int checkinDocMask(DocMask docMask, DocMaskZ docMaskZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public int checkinSord(Sord sord, SordZ sordZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                Sord stored = sord.id > 0 ? server.getSord(sord.id.ToString()) : server.findSord(sord.guid);
                if (stored == null)
                {
                    server.getSord(sord.parentId.ToString());
                    server.getMask(sord.mask.ToString());
                    stored = IXServer.copy(sord);
                    stored.id = server.nextId++;
                    if (string.IsNullOrEmpty(stored.guid)) stored.guid = IXServer.newGuid();
                    if (string.IsNullOrEmpty(stored.IDateIso)) stored.IDateIso = IXServer.isoNow();
                    stored.ownerId = userId;
                    stored.ownerName = server.users[userId].name;
                }
                else
                {
                    server.checkLock(stored.id, userId);
                    if (sordZ != null && (sordZ.bset & SordC.MB_ONLY_UNLOCK) != 0)
                    {
                        server.sordLocks.Remove(stored.id);
                        return stored.id;
                    }
                    server.getMask(sord.mask.ToString());
                    Sord next = IXServer.copy(sord);
                    next.id = stored.id;
                    next.guid = stored.guid;
                    next.parentId = stored.parentId;
                    if (next.deleted && !stored.deleted) next.delDateIso = IXServer.isoNow();
                    stored = next;
                }
                stored.TStamp = IXServer.isoNow();
                server.sords[stored.id] = stored;
                server.sordLocks.Remove(stored.id);
                return stored.id;
            }
        }

        public Aspect checkoutAspect(string aspectId, AspectZ aspectZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public CounterInfo[] checkoutCounters(string[] counterNames, bool incrementCounters, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public DocMask checkoutDocMask(string maskId, DocMaskZ docMaskZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                return IXServer.copy(server.getMask(maskId));
            }
        }

        public EditInfo checkoutSord(string objId, EditInfoZ editInfoZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                return new EditInfo { sord = checkoutSord(objId, (SordZ)null, lockZ), maskNames = server.maskNames() };
            }
        }

        public Sord checkoutSord(string objId, SordZ sordZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                Sord stored = server.getSord(objId);
                server.lockSord(stored.id, userId, lockZ);
                return server.sordOut(stored);
            }
        }

        public DocMask createDocMask(string maskId)
        {
            throw new NotImplementedException();
        }

        public EditInfo createSord(string parentId, string maskId, EditInfoZ editInfoZ)
        {
            lock (server.sync)
            {
                return new EditInfo { sord = server.newSord(userId, parentId, maskId), maskNames = server.maskNames() };
            }
        }

        public void refSord(string oldParentId, string newParentId, string objId, int manSortIdx)
        {
            throw new NotImplementedException();
        }

        public void restoreSord(string objId, RestoreOptions restoreOptions)
        {
            throw new NotImplementedException();
        }
    }
}
