// Stand-in for the index server: the service calls on searching sords.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        public void findClose(string searchId)
        {
            throw new NotImplementedException();
        }

        public FindResult findFirstSords(FindInfo findInfo, int max, SordZ sordZ)
        {
            throw new NotImplementedException();
        }

        public FindResult findNextSords(string searchId, int idx, int max, SordZ sordZ)
        {
            throw new NotImplementedException();
        }
    }
}
