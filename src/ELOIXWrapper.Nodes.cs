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

        public ELODocMaskCache MaskCache => throw new NotImplementedException();

        public ELORepositoryNode ReadNode(string objectId)
        {
            throw new NotImplementedException();
        }

        public ELORepositoryNode ReadNode(string objectId, ReadNodeFlags flags)
        {
            throw new NotImplementedException();
        }

        public void WriteNode(ELORepositoryNode node)
        {
            throw new NotImplementedException();
        }

        public ELODocMask ReadMask(string maskId)
        {
            throw new NotImplementedException();
        }

        public void WriteMask(ELODocMask mask)
        {
            throw new NotImplementedException();
        }

        public int LookupMaskName(string maskName)
        {
            throw new NotImplementedException();
        }

        public string LookupMaskNumber(int maskId)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }

        public int GetSordType(string objectId)
        {
            throw new NotImplementedException();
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
