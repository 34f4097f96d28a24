/*
 * Creates and looks up recruiting candidates through the Index Server. CreateItem turns a
 * candidate into a JSON request for a registered function and returns the new object's id from the
 * JSON reply. QueryItem searches folders of the helper's mask by private e-mail and returns the
 * GUID of the first result in the requested order, or null.
 */
using EloixClient.IndexServer;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions
{
    public class RecruitingSolHelper:BusinessSolHelper
    {
        public RecruitingSolHelper(ELOIXWrapper ixWrapper, string arcPath = null) : base(ixWrapper, "Recruiting", 
            "Recruiting Candidate", "Recruiting Candidate Document", arcPath)
        {
        }

        public string CreateItem(RecruitingItem item, string requisitionOrPostingGuid)
        {
            RecruitingRequisition requisition = new RecruitingRequisition();
            string function = "RF_sol_recruiting_function_CreateCandidateHeadless";
            // The posting or requisition GUID goes into mapKeys, while the candidate's own fields
            // go into objKeys.
            requisition.sordMetadata.mapKeys["RECRUITING_POSTING_GUID"] = requisitionOrPostingGuid;

            // Each public property with a non-null value becomes a key "RECRUITING_CANDIDATE_" +
            // upper-cased name; for example FirstName "Ann" gives RECRUITING_CANDIDATE_FIRSTNAME =
            // "Ann". Null properties are left out.
            foreach (var p in item.GetType().GetProperties())
            {
                var val =p.GetValue(item);
                if (val != null)
                {
                    requisition.sordMetadata.objKeys["RECRUITING_CANDIDATE_" + p.Name.ToUpper()] = val.ToString();
                }
            }

            string pmString = JsonConvert.SerializeObject(requisition);

            // The cast throws InvalidCastException if the wrapper's IndexServer is not an
            // IXServicePortIFAuth.
            string result = ((IXServicePortIFAuth)m_ixWrapper.IndexServer).executeRegisteredFunctionString(function, pmString);

            RecruitingCandidateResult res = JsonConvert.DeserializeObject<RecruitingCandidateResult>(result);

            // Only data.objId is read; the reply's code field is not examined here.
            return res.data.objId;
        }

        public string QueryItem(string email)
        {
            FindByIndex findByIndex = new FindByIndex();
            findByIndex.objKeys = new ObjKey[1];

            findByIndex.objKeys[0] = new ObjKey();
            findByIndex.objKeys[0].name = "RECRUITING_CANDIDATE_PRIVATEEMAIL";
            findByIndex.objKeys[0].data = new string[] { email };

            // Restricts the search to the mask name given in the constructor, "Recruiting
            // Candidate" by default.
            findByIndex.maskId = this.m_maskName;

            FindByType findByType = new FindByType();
            // Searches only structure entries (folders), not documents.
            findByType.typeDocuments = false;
            findByType.typeStructures = true;

            FindInfo findInfo = new FindInfo();
            findInfo.findByType = findByType;
            findInfo.findByIndex = findByIndex;
            
            findInfo.findOptions = new FindOptions();
            // Results come back in descending order of this sort key, so element 0 is the first of
            // that order.
            findInfo.findOptions.orderBy = "objidate DESC";
            
            // Fetches at most 10 lean results and closes the search right away, because only the
            // first hit is used.
            FindResult findResult =((IXServicePortIFAuth)m_ixWrapper.IndexServer).findFirstSords(findInfo,10, SordC.mbLean);
            m_ixWrapper.IndexServer.findClose(findResult.searchId);

            // With no match the method returns null instead of throwing.
            if (findResult.sords.Length > 0)
            {
                return findResult.sords[0].guid;
            }
            else
                return null;
        }
    }
}
