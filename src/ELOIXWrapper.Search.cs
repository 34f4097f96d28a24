/*
 * ELOIXWrapper: searching.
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
        public ELOFindResult FindFirstSords(ELOFindOptions options)
        {
            throw new NotImplementedException();
        }

        public ELOFindResult FindNextSords(ELOFindResult result, int index, int count)
        {
            throw new NotImplementedException();
        }

        public void FindClose(ELOFindResult result)
        {
            throw new NotImplementedException();
        }

        public Array FindIdsByIndex(string[] fieldNames, string[] fieldValues, string maskId)
        {
            throw new NotImplementedException();
        }

        public ELORepositoryNodeCollection CollectChildList(string parentId, string filter, bool documents, bool folders)
        {
            throw new NotImplementedException();
        }

        public List<Sord> CollectFolderSords(string parentId, int maxLevels)
        {
            throw new NotImplementedException();
        }
    }
}
