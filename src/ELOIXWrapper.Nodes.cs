/*
 * ELOIXWrapper: nodes, masks, aspects, map data and counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EloixClient.IndexServer;
using Belveza.Parsers.Expressions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Transport;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper
    {
        public static string ELODelimiter = "¶";

        private ELODocMaskCache m_maskCache;

        /// <summary>The masks read so far; a mask is read from the repository on first use.</summary>
        public ELODocMaskCache MaskCache
        {
            get
            {
                if (m_maskCache == null) m_maskCache = new ELODocMaskCache(this);
                return m_maskCache;
            }
        }

        public ELORepositoryNode ReadNode(string objectId)
        {
            return ReadNode(objectId, ReadNodeFlags.None);
        }

        /// <summary>
        /// Reads a node; with ReadNodeFlags.Lock it is locked for the active user, with DocVersions it carries
        /// all versions of its document, with Localized its captions.
        /// </summary>
        public ELORepositoryNode ReadNode(string objectId, ReadNodeFlags flags)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::ReadNode({0}, {1}) entering", objectId, flags);
            ELORepositoryNode repNode = null;
            try
            {
                Sord sord;
                DocVersion[] versions = null;
                LockZ lockZ = (flags & ReadNodeFlags.Lock) != 0 ? LockC.YES : LockC.NO;
                lock (IndexServer)
                {
                    if ((flags & ReadNodeFlags.DocVersions) != 0)
                    {
                        EditInfo ei = m_eloix.checkoutDoc(objectId, "-1", EditInfoC.mbSordDoc, lockZ);
                        sord = ei.sord;
                        versions = ei.document != null ? ei.document.docs : null;
                    }
                    else
                        sord = m_eloix.checkoutSord(objectId, SordC.mbAll, lockZ);
                }
                if ((flags & ReadNodeFlags.Localized) != 0)
                    repNode = new ELORepositoryNodeLocalized(sord, SordC.mbAll, this);
                else
                    repNode = new ELORepositoryNode(sord, SordC.mbAll, this);
                if (versions != null)
                {
                    foreach (DocVersion version in versions) repNode.DocVersions.Add(new ELODocVersion(version));
                }
                repNode.IXWrapper = this;
                repNode.ReadNodeFlags = flags;
                repNode.SetClean();
            }
            catch (Exception generalError)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::ReadNode() error occured: ", generalError);
                checkException(generalError);
                throw;
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::ReadNode() leaving");
            return repNode;
        }

        /// <summary>Checks a node in; a new node gets its id. The node is clean afterwards.</summary>
        public void WriteNode(ELORepositoryNode node)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::WriteNode({0}) entering", node.GUID);
            try
            {
                Sord sord = (Sord)node;
                node.SetAclItems();
                lock (IndexServer)
                {
                    sord.id = m_eloix.checkinSord(sord, (SordZ)node, LockC.NO);
                    setIxOmitFlag();
                }
                node.SetClean();
            }
            catch (Exception generalError)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::WriteNode() error occured: ", generalError);
                checkException(generalError);
                throw;
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::WriteNode() leaving");
        }

        /// <summary>Reads a mask by id, name or GUID; an unknown mask is an error.</summary>
        public ELODocMask ReadMask(string maskId)
        {
            DocMask docMask;
            lock (IndexServer)
            {
                docMask = m_eloix.checkoutDocMask(maskId, DocMaskC.mbAll, LockC.NO);
            }
            return new ELODocMask(docMask, this);
        }

        /// <summary>Checks a mask in with its lines; a new mask gets its number. The mask cache is cleared.</summary>
        public void WriteMask(ELODocMask mask)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::WriteMask({0}) entering", mask.Name);
            try
            {
                lock (IndexServer)
                {
                    mask.Number = m_eloix.checkinDocMask(mask.ToDocMask(), DocMaskC.mbAll, LockC.NO);
                }
                MaskCache.Clear();
            }
            catch (Exception generalError)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::WriteMask() error occured: ", generalError);
                checkException(generalError);
                throw;
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::WriteMask() leaving");
        }

        /// <summary>The id of a mask, or -1 if there is no such mask.</summary>
        public int LookupMaskName(string maskName)
        {
            try
            {
                ELODocMask mask = MaskCache[maskName];
                return mask != null ? mask.Number : -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>The name of a mask.</summary>
        public string LookupMaskNumber(int maskId)
        {
            ELODocMask mask = MaskCache[maskId];
            return mask != null ? mask.Name : null;
        }

        /// <summary>The aspect that a mask associates under a name; null if there is none.</summary>
        public ELOAspect QueryAspect(string maskId, string aspectName)
        {
            ELODocMask mask = MaskCache[maskId];
            return mask != null ? mask.GetAspect(aspectName) : null;
        }

        public ELOMapData GetMapData(string objectId)
        {
            return GetMapData(objectId, ELOMapName.Objekte);
        }

        /// <summary>The map data of an object in a map domain.</summary>
        public ELOMapData GetMapData(string objectId, ELOMapName mapName)
        {
            MapData mapData;
            lock (IndexServer)
            {
                mapData = m_eloix.checkoutMap(mapName.ToString().ToLower(), objectId, null, LockC.NO);
            }
            ELOMapData result = new ELOMapData();
            result.ObjectId = objectId;
            result.DomainName = mapData.domainName;
            result.KeyValues = (mapData.items ?? new KeyValue[0]).Select(kv => new ELOKeyValue(kv)).ToArray();
            return result;
        }

        /// <summary>Writes the pairs of a map data object; a pair with an empty value is removed.</summary>
        public void WriteMap(ELOMapData mapData)
        {
            lock (IndexServer)
            {
                m_eloix.checkinMap(mapData.DomainName, mapData.ObjectId, mapData.ObjectId, (mapData.KeyValues ?? new ELOKeyValue[0]).Select(kv => kv.InnerValue).ToArray(), LockC.NO);
                setIxOmitFlag();
            }
        }

        /// <summary>The names of the folders above an object, each after the delimiter; with includeLast the object's own name too.</summary>
        public override string GetArcPath(string guidObject, string delimiter, bool includeLast)
        {
            Sord sord;
            lock (IndexServer)
            {
                sord = m_eloix.checkoutSord(guidObject, SordC.mbLean, LockC.NO);
            }
            StringBuilder path = new StringBuilder();
            if (sord.refPaths != null && sord.refPaths.Length > 0)
            {
                foreach (IdName element in sord.refPaths[0].path) path.Append(delimiter).Append(element.name);
            }
            if (includeLast) path.Append(delimiter).Append(sord.name);
            return path.ToString();
        }

        /// <summary>The short name of an object, with the path above it and the extension of its document if asked.</summary>
        public string GetShortDescription(string objectId, bool withPath, bool withExtension)
        {
            Sord sord;
            lock (IndexServer)
            {
                sord = m_eloix.checkoutSord(objectId, SordC.mbLean, LockC.NO);
            }
            string description = withPath ? GetArcPath(objectId, ELODelimiter, true) : sord.name;
            if (withExtension && sord.docVersion != null && !string.IsNullOrEmpty(sord.docVersion.ext))
                description += "." + sord.docVersion.ext;
            return description;
        }

        public int GetSordID(string objectId)
        {
            lock (IndexServer)
            {
                return m_eloix.checkoutSord(objectId, SordC.mbOnlyId, LockC.NO).id;
            }
        }

        public int GetSordType(string objectId)
        {
            lock (IndexServer)
            {
                return m_eloix.checkoutSord(objectId, SordC.mbMin, LockC.NO).type;
            }
        }

        /// <summary>The value of a counter; with increment the counter moves on by one and the value before is returned.</summary>
        public int GetCounter(string counterName, bool increment)
        {
            CounterInfo[] counterInfos;
            lock (IndexServer)
            {
                counterInfos = m_eloix.checkoutCounters(new string[] { counterName }, increment, LockC.NO);
            }
            if (counterInfos == null || counterInfos.Length == 0)
                throw new Exception(string.Format("Counter '{0}' not available", counterName));
            return counterInfos[0].value;
        }

        /// <summary>
        /// The id of the last folder of a path below startParent (the root without one); an element that is
        /// missing is created when asked, else the result is empty. With folderCheck documents do not count.
        /// </summary>
        public override string LookupRepositoryPath(string arcPath, string delimiter, bool create, string sortOrder, string arcIndex, string startParent, bool folderCheck)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::LookupRepositoryPath({0}, {1}, {2}) entering", arcPath, delimiter, create);
            string currentId = string.IsNullOrEmpty(startParent) ? "1" : startParent;
            try
            {
                lock (IndexServer)
                {
                    currentId = m_eloix.checkoutSord(currentId, SordC.mbOnlyId, LockC.NO).id.ToString();
                    foreach (string name in arcPath.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        Sord sord = null;
                        try
                        {
                            sord = m_eloix.checkoutSord("ARCPATH[" + currentId + "]:" + ELODelimiter + name, SordC.mbMin, LockC.NO);
                        }
                        catch (Exception)
                        {
                        }
                        if (sord != null && (!folderCheck || sord.type < SordC.LBT_DOCUMENT))
                        {
                            currentId = sord.id.ToString();
                            continue;
                        }
                        if (!create) return string.Empty;

                        EditInfo ei = m_eloix.createSord(currentId, string.IsNullOrEmpty(arcIndex) ? m_config.StructureMaskID : arcIndex, EditInfoC.mbSord);
                        ei.sord.name = name;
                        int order;
                        if (int.TryParse(sortOrder, out order)) ei.sord.details.sortOrder = order;
                        currentId = m_eloix.checkinSord(ei.sord, SordC.mbAll, LockC.NO).ToString();
                    }
                    setIxOmitFlag();
                }
            }
            catch (Exception generalError)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::LookupRepositoryPath() error occured: ", generalError);
                checkException(generalError);
                throw;
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::LookupRepositoryPath() leaving: {0}", currentId);
            return currentId;
        }

        /// <summary>Moves an object from its parent into another folder.</summary>
        public override void MoveObject(string guidObject, string guidParent, int manSortIndex)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::MoveObject({0}, {1}) entering", guidObject, guidParent);
            try
            {
                lock (IndexServer)
                {
                    Sord sord = m_eloix.checkoutSord(guidObject, SordC.mbMin, LockC.NO);
                    m_eloix.refSord(sord.parentId.ToString(), guidParent, guidObject, manSortIndex);
                    setIxOmitFlag();
                }
            }
            catch (Exception generalError)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::MoveObject() error occured: ", generalError);
                checkException(generalError);
                throw;
            }
        }

        private static string getISODate(DateTime date)
        {
            return ELOTools.GetISODate(date);
        }

        public static string GetISODate(DateTime date)
        {
            return ELOTools.GetISODate(date);
        }

        private static bool isNumeric(string text)
        {
            return ELOTools.IsNumeric(text);
        }

        /// <summary>The element of the 64 replication words that holds a replication set's bit.</summary>
        private static int getReplIndex(int replSetId)
        {
            return replSetId / 32;
        }

        /// <summary>The bit of a replication set within its word.</summary>
        private static int getReplPow(int replSetId)
        {
            return replSetId % 32;
        }

        /// <summary>0 when both arrays hold the same numbers, else the order of the first difference.</summary>
        private static int compareIntArray(int[] first, int[] second)
        {
            if (first.Length != second.Length) return first.Length.CompareTo(second.Length);
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i]) return first[i].CompareTo(second[i]);
            }
            return 0;
        }

        /// <summary>
        /// ACL items of "user or group|rights" texts; the rights are a number or the letters R(ead), W(rite),
        /// D(elete), E(dit), L(ist), P(ermission).
        /// </summary>
        private AclItem[] castToAclItems(string[] aclTexts)
        {
            List<AclItem> items = new List<AclItem>();
            foreach (string aclText in aclTexts)
            {
                string[] parts = aclText.Split('|');
                int access;
                if (!int.TryParse(parts[1], out access))
                {
                    foreach (char right in parts[1].ToUpper())
                    {
                        int bit = "RWDELP".IndexOf(right);
                        if (bit >= 0) access |= 1 << bit;
                    }
                }
                UserInfo user = m_eloix.checkoutUsers(new string[] { parts[0] }, CheckoutUsersC.BY_IDS_RAW, LockC.NO)[0];
                AclItem item = new AclItem();
                item.id = user.id;
                item.name = user.name;
                item.type = user.type == 0 ? 0 : 1;
                item.access = access;
                items.Add(item);
            }
            return items.ToArray();
        }

        /// <summary>The number at the end of a text, or -1; digitCount gets the count of its digits.</summary>
        private static int extractNumberRight(string text, ref int digitCount)
        {
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(text ?? string.Empty, @"\d+$");
            digitCount = match.Length;
            return match.Success ? int.Parse(match.Value) : -1;
        }
    }
}
