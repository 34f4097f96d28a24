/*
 * ELOIXWrapper: nodes, masks, aspects, map data and counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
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

        /// <summary>Reads a node; with ReadNodeFlags.Lock it is locked for the active user, with Localized it carries its captions.</summary>
        public ELORepositoryNode ReadNode(string objectId, ReadNodeFlags flags)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::ReadNode({0}, {1}) entering", objectId, flags);
            ELORepositoryNode repNode = null;
            try
            {
                Sord sord;
                lock (IndexServer)
                {
                    sord = m_eloix.checkoutSord(objectId, SordC.mbAll, (flags & ReadNodeFlags.Lock) != 0 ? LockC.YES : LockC.NO);
                }
                if ((flags & ReadNodeFlags.Localized) != 0)
                    repNode = new ELORepositoryNodeLocalized(sord, SordC.mbAll, this);
                else
                    repNode = new ELORepositoryNode(sord, SordC.mbAll, this);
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

        public void WriteMask(ELODocMask mask)
        {
            throw new NotImplementedException();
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

        public ELOAspect QueryAspect(string maskId, string aspectName)
        {
            throw new NotImplementedException();
        }

        public ELOMapData GetMapData(string objectId)
        {
            throw new NotImplementedException();
        }

        public ELOMapData GetMapData(string objectId, ELOMapName mapName)
        {
            throw new NotImplementedException();
        }

        public void WriteMap(ELOMapData mapData)
        {
            throw new NotImplementedException();
        }

        public override string GetArcPath(string guidObject, string delimiter, bool includeLast)
        {
            throw new NotImplementedException();
        }

        public string GetShortDescription(string objectId, bool withPath, bool withExtension)
        {
            throw new NotImplementedException();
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

        public int GetCounter(string counterName, bool increment)
        {
            throw new NotImplementedException();
        }

        public override string LookupRepositoryPath(string arcPath, string delimiter, bool create, string sortOrder, string arcIndex, string startParent, bool folderCheck)
        {
            throw new NotImplementedException();
        }

        public override void MoveObject(string guidObject, string guidParent, int manSortIndex)
        {
            throw new NotImplementedException();
        }

        private static string getISODate(DateTime date)
        {
            throw new NotImplementedException();
        }

        public static string GetISODate(DateTime date)
        {
            throw new NotImplementedException();
        }

        private static bool isNumeric(string text)
        {
            throw new NotImplementedException();
        }

        private static int getReplIndex(int replSetId)
        {
            throw new NotImplementedException();
        }

        private static int getReplPow(int replSetId)
        {
            throw new NotImplementedException();
        }

        private static int compareIntArray(int[] first, int[] second)
        {
            throw new NotImplementedException();
        }

        private AclItem[] castToAclItems(string[] aclTexts)
        {
            throw new NotImplementedException();
        }

        private static int extractNumberRight(string text, ref int number)
        {
            throw new NotImplementedException();
        }
    }
}
