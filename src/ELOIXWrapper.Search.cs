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
        /// <summary>
        /// Starts a search; the result holds the first page (FindStep hits) and stays open until
        /// FindClose or Dispose. Index servers from version 11 on get the iSearch 11 query.
        /// </summary>
        public ELOFindResult FindFirstSords(ELOFindOptions options)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::FindFirstSords() entering");
            try
            {
                // The whole call runs under the IndexServer lock, so the version query and the
                // search don't interleave with other calls on this wrapper that lock the same
                // object.
                lock (IndexServer)
                {
                    // Takes the major part of the version text: "11.02.000" gives 11 and selects
                    // the iSearch 11 query. A leading part that is not a number throws and goes
                    // through the catch below.
                    bool useISearch11 = int.Parse(GetIXVersion().Split('.')[0]) >= 11;
                    FindResult res = m_eloix.findFirstSords(options.GetFindInfo(useISearch11), options.FindStep, SordC.mbAll);
                    ELOFindResult result = new ELOFindResult(res) { FindOptions = options, IXWrapper = this };
                    fillNodes(result);
                    setIxOmitFlag();
                    return result;
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("FindFirstSords() error occured: ", exc);
                checkException(exc);
                throw;
            }
        }

        /// <summary>Fetches count hits from index on into the same result (its Nodes and MoreResults) and returns it.</summary>
        public ELOFindResult FindNextSords(ELOFindResult result, int index, int count)
        {
            try
            {
                lock (IndexServer)
                {
                    // Replaces the raw result, and fillNodes then replaces Nodes, so the result
                    // holds only the page just fetched; callers that want all hits must gather
                    // them, as collectNodes does.
                    result.InnerResult = m_eloix.findNextSords(result.SearchID, index, count, SordC.mbAll);
                    fillNodes(result);
                    setIxOmitFlag();
                    return result;
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("FindNextSords() error occured: ", exc);
                checkException(exc);
                throw;
            }
        }

        public void FindClose(ELOFindResult result)
        {
            try
            {
                lock (IndexServer)
                {
                    // Ends the server-side search by the result's SearchID.
                    m_eloix.findClose(result.SearchID);
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("FindClose() error occured: ", exc);
                checkException(exc);
                throw;
            }
        }

        /// <summary>Ids of the objects of a mask whose index fields hold the given values (wildcards allowed).</summary>
        public Array FindIdsByIndex(string[] fieldNames, string[] fieldValues, string maskId)
        {
            // Pairs names and values by position; fieldValues needs at least as many entries as
            // fieldNames, or the indexing throws.
            ELOFindOptions options = ELOFindOptions.New().Mask(maskId);
            for (int i = 0; i < fieldNames.Length; i++)
                options.SetKeyCriteria(fieldNames[i], fieldValues[i]);
            List<string> ids = new List<string>();
            foreach (ELORepositoryNode node in collectNodes(options))
                ids.Add(node.ID.ToString());
            return ids.ToArray();
        }

        /// <summary>The documents and/or folders right below a parent whose short names match the filter (wildcards allowed).</summary>
        public ELORepositoryNodeCollection CollectChildList(string parentId, string filter, bool documents, bool folders)
        {
            ELOFindOptions options = new ELOFindOptions { ParentID = parentId, IncludeDocuments = documents, IncludeFolders = folders };
            // Basic applies the short-name filter; the two flags choose whether documents, folders
            // or both come back.
            options.Basic(filter);
            ELORepositoryNodeCollection nodes = collectNodes(options);
            // Marks the collection with the parent it was built from.
            nodes.ParentID = parentId;
            return nodes;
        }

        /// <summary>All sords right below a parent, fetched chunkSize at a time.</summary>
        public List<Sord> CollectFolderSords(string parentId, int chunkSize)
        {
            // Only ParentID and FindStep are set, so every other option keeps its default;
            // chunkSize is the page size of each round trip.
            ELOFindOptions options = new ELOFindOptions { ParentID = parentId, FindStep = chunkSize };
            List<Sord> sords = new List<Sord>();
            foreach (ELORepositoryNode node in collectNodes(options))
                sords.Add((Sord)node);
            return sords;
        }

        /// <summary>
        /// Builds a fresh collection from the current raw page; a page with no sords gives an empty
        /// collection rather than null.
        /// </summary>
        private void fillNodes(ELOFindResult result)
        {
            ELORepositoryNodeCollection nodes = new ELORepositoryNodeCollection();
            if (result.InnerResult.sords != null)
            {
                foreach (Sord sord in result.InnerResult.sords)
                    nodes.Add(new ELORepositoryNode(sord, SordC.mbAll, this));
            }
            result.Nodes = nodes;
        }

        /// <summary>All hits of a search, page by page.</summary>
        private ELORepositoryNodeCollection collectNodes(ELOFindOptions options)
        {
            ELORepositoryNodeCollection nodes = new ELORepositoryNodeCollection();
            // The using block disposes the result when paging ends or a call throws, which ends
            // the open search.
            using (ELOFindResult result = FindFirstSords(options))
            {
                while (true)
                {
                    foreach (ELORepositoryNode node in result.Nodes)
                        nodes.Add(node);
                    // The next page starts at the count of hits gathered so far: with FindStep 100
                    // the second call asks for hits from index 100, the third from 200.
                    if (!result.MoreResults) break;
                    FindNextSords(result, nodes.Count, options.FindStep);
                }
            }
            return nodes;
        }
    }
}
