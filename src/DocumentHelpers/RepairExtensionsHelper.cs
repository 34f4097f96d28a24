using System;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.DocumentHelpers
{
    public class RepairExtensionsHelper
    {
        public RepairExtensionsHelper(ELOIXWrapper ixWrapper, string parentId, string searchExtension = null) {
            FindChildren pFindChildrenPara = new FindChildren();
            // Finde nach Type
            FindByType pFindByType = new FindByType();

            FindInfo pFindInfo = new FindInfo();

            pFindChildrenPara.parentId = parentId;
            pFindChildrenPara.endLevel = 10;

            pFindInfo.findByType = pFindByType;
            pFindInfo.findChildren = pFindChildrenPara;

            pFindByType.typeDocuments = true;

            FindResult result = ixWrapper.IndexServer.findFirstSords(pFindInfo, 200, SordC.mbLean);
            int nPosition = 0;

            while (true)
            {
                foreach (Sord pChildSord in result.sords)
                {

                }
                nPosition = nPosition + result.sords.Length;

                if (!result.moreResults) break;
                result = ixWrapper.IndexServer.findNextSords(result.searchId, nPosition, 200, SordC.mbLean);
            }
            ixWrapper.IndexServer.findClose(result.searchId);
        }
    }
}
