/*
 * Personnel-file helper that fixes the solution name "HRPersonnel" and both mask names, leaving
 * only the wrapper and archive path to the caller.
 */
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions
{
    public class HRPersonnelFileHelper : BusinessSolHelper
    {
         public HRPersonnelFileHelper(ELOIXWrapper ixWrapper, string arcPath):base(ixWrapper, "HRPersonnel", "Personnel file", "Personnel file document", arcPath)
        {
        }
    }
}
