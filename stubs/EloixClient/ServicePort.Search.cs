// Stand-in for the index server: the service calls on searching sords. A search keeps its hits (object
// ids) open under its search id; each page gives the sords as they are when it is fetched.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        /// <summary>Frees an open search (of sords or workflows); closing twice does no harm.</summary>
        public void findClose(string searchId)
        {
            lock (server.sync)
            {
                if (searchId == null) return;
                server.searches.Remove(searchId);
                server.workflowSearches.Remove(searchId);
            }
        }

        public FindResult findFirstSords(FindInfo findInfo, int max, SordZ sordZ)
        {
            lock (server.sync)
            {
                int[] ids = server.findSordIds(findInfo);
                return sordPage(server.openSearch(ids.Cast<object>().ToArray()), 0, max);
            }
        }

        public FindResult findNextSords(string searchId, int idx, int max, SordZ sordZ)
        {
            lock (server.sync)
            {
                return sordPage(searchId, idx, max);
            }
        }

        private FindResult sordPage(string searchId, int idx, int max)
        {
            object[] page = server.searchPage(searchId, idx, max, out bool more);
            Sord[] found = page.Where(id => server.sords.ContainsKey((int)id)).Select(id => server.sordOut(server.sords[(int)id])).ToArray();
            return new FindResult { searchId = searchId, sords = found, moreResults = more, estimatedCount = server.searches[searchId].hits.Length };
        }
    }
}
