/*
 * Stands in for an index server connection backed by local scan folders instead of a remote
 * service. The constructor splits a pipe-separated "ScanPaths" option into folder roots, and
 * checkoutSubs turns each immediate subfolder of those roots into a subscription entry. Most other
 * members return fixed or empty objects: find results with no hits and moreResults false, one user
 * named after the current OS account, and a synthetic root entry only for object id "1". Session
 * options are the only state that changes after construction. Async overloads call their callback
 * at once, on the calling thread, with no error.
 */
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using System;
using System.Collections.Generic;
using System.IO;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.ScanClient
{
    public class ScanClientConnection : EloixClient.IndexServer.IXConnIXServicePortIF_2, EloixClient.IndexServer.IXServicePortIFAuth, byps.BRemote, IELOIXStoreCapabilities
    {
        // Connection options

        private EloixClient.IndexServer.SessionOptions m_sessionOptions;
        private string[] m_scanPaths = new string[0];

        #region Construction / Destruction

        public ScanClientConnection(ELOIXConfig ixConfig)
        {
            // Each pipe-separated segment becomes one root folder, so "C:\Scan|D:\Inbox" yields
            // two roots for checkoutSubs to enumerate.
            m_scanPaths = ixConfig.OtherParameters["ScanPaths"].Split('|');
        }

        #endregion

        /// <summary>
        /// Reports the Scan capability and nothing else.
        /// </summary>
        public StoreCapabilities Capabilities { get { return StoreCapabilities.Scan; } }
        
        public void alive()
        {
        }

        /// <summary>
        /// Returns an empty array whatever ids are requested.
        /// </summary>
        public EloixClient.IndexServer.SordType[] checkoutSordTypes(int[] sordTypeIds, EloixClient.IndexServer.SordTypeZ sordTypeZ, EloixClient.IndexServer.LockZ lockZ)
        {
            EloixClient.IndexServer.SordType[] sordTypes = new EloixClient.IndexServer.SordType[0];
            return sordTypes;
        }

        /// <summary>
        /// The note exists only in memory: checkinNotes keeps nothing, so a later checkoutNotes
        /// still returns an empty array.
        /// </summary>
        public EloixClient.IndexServer.Note createNote(string objId)
        {
            EloixClient.IndexServer.Note result = new EloixClient.IndexServer.Note();
            result.objId = objId;
            return result;
        }

        /// <summary>
        /// Nothing is stored, and the returned id array is always empty.
        /// </summary>
        public int[] checkinNotes(string objId, EloixClient.IndexServer.Note[] notes, EloixClient.IndexServer.NoteZ noteZ, EloixClient.IndexServer.LockZ unlockZ)
        {
            return new int[0];
        }

        /// <summary>
        /// Callers always get null here, never an edit info for a document.
        /// </summary>
        public EloixClient.IndexServer.EditInfo checkoutDoc(string objId, string docId, EloixClient.IndexServer.EditInfoZ editInfoZ, EloixClient.IndexServer.LockZ lockZ)
        {
            return null;
        }

        public EloixClient.IndexServer.EditInfo checkoutSord(string objId, EloixClient.IndexServer.EditInfoZ editInfoZ, EloixClient.IndexServer.LockZ lockZ)
        {
            EloixClient.IndexServer.EditInfo result = new EloixClient.IndexServer.EditInfo();

            // Only object id "1" gets a sord; any other id returns an EditInfo whose sord is left
            // unset.
            if (objId == "1")
            {
                result.sord = new EloixClient.IndexServer.Sord();
                result.sord.name = "Archive";
                result.sord.id = 1;
                // A new guid is generated on every call, so two checkouts of "1" report different
                // guids.
                result.sord.guid = "(" + Guid.NewGuid().ToString() + ")";
                result.sord.details = new EloixClient.IndexServer.SordDetails();
            }
            return result;
        }

        public EloixClient.IndexServer.UserInfo[] checkoutUsers(string[] ids, EloixClient.IndexServer.CheckoutUsersZ checkoutUsersZ, EloixClient.IndexServer.LockZ lockZ)
        {
            // Always returns exactly one user with id 1, whatever ids were passed in.
            EloixClient.IndexServer.UserInfo[] users = new EloixClient.IndexServer.UserInfo[1];
            users[0] = new EloixClient.IndexServer.UserInfo();
            users[0].name = Environment.UserName;
            users[0].id = 1;

            return users;
        }

        public EloixClient.IndexServer.Note[] checkoutNotes(string objId, string[] noteIds, EloixClient.IndexServer.NoteZ noteZ, EloixClient.IndexServer.LockZ lockZ)
        {
            return new EloixClient.IndexServer.Note[0];
        }

        public void endEditWorkFlowNode(int nFlowId, int nNodeId, bool bTerminate, bool bCancel, string sName, string sComment, int[] arrEnterNodesIds)
        {
        }

        public void findClose(string searchId)
        {
        }

        /// <summary>
        /// With no tasks and moreResults false, callers have no reason to page on with
        /// findNextTasks.
        /// </summary>
        public EloixClient.IndexServer.FindResult findFirstTasks(EloixClient.IndexServer.FindTasksInfo findInfo, int max)
        {
            EloixClient.IndexServer.FindResult findResult = new EloixClient.IndexServer.FindResult();
            findResult.moreResults = false;
            findResult.tasks = new EloixClient.IndexServer.UserTask[0];

            return findResult;
        }

        public EloixClient.IndexServer.FindResult findNextTasks(string searchId, int idx, int max)
        {
            EloixClient.IndexServer.FindResult findResult = new EloixClient.IndexServer.FindResult();
            findResult.moreResults = false;
            findResult.tasks = new EloixClient.IndexServer.UserTask[0];

            return findResult;
        }

        /// <summary>
        /// Searches never hit anything, and the search id and paging arguments are ignored here and
        /// in findNextSords.
        /// </summary>
        public EloixClient.IndexServer.FindResult findFirstSords(EloixClient.IndexServer.FindInfo findInfo, int max, EloixClient.IndexServer.SordZ sordZ)
        {
            EloixClient.IndexServer.FindResult findResult = new EloixClient.IndexServer.FindResult();
            findResult.moreResults = false;
            findResult.sords = new EloixClient.IndexServer.Sord[0];

            return findResult;
        }

        public EloixClient.IndexServer.FindResult findNextSords(string searchId, int idx, int max, EloixClient.IndexServer.SordZ sordZ)
        {
            EloixClient.IndexServer.FindResult findResult = new EloixClient.IndexServer.FindResult();
            findResult.moreResults = false;
            findResult.sords = new EloixClient.IndexServer.Sord[0];

            return findResult;
        }

        public EloixClient.IndexServer.SessionOptions getSessionOptions()
        {
            return m_sessionOptions;
        }

        public EloixClient.IndexServer.ServerInfo getServerInfo()
        {
            EloixClient.IndexServer.ServerInfo result = new EloixClient.IndexServer.ServerInfo();
            // Fixed values describing the server; the license object is created empty.
            result.databaseEngine = "Micro";
            result.version = "8.0";
            result.license = new EloixClient.IndexServer.License();

            return result;
        }

        public void logout()
        {
           
        }

        public void setSessionOptions(EloixClient.IndexServer.SessionOptions opts)
        {
            m_sessionOptions = opts;
        }

        public void alive(byps.BAsyncResult<object> asyncResult)
        {
            // The callback runs synchronously with a null result and a null error, which signals
            // success.
            asyncResult.Invoke(null, null);
        }

        public EloixClient.IndexServer.WFEditNode beginEditWorkFlowNode(int nFlowId, int nNodeId, EloixClient.IndexServer.LockZ lockZ)
        {
            return new EloixClient.IndexServer.WFEditNode();

        }

        public void beginEditWorkFlowNode(int nFlowId, int nNodeId, EloixClient.IndexServer.LockZ lockZ, byps.BAsyncResult<EloixClient.IndexServer.WFEditNode> asyncResult)
        {
            asyncResult.Invoke(new EloixClient.IndexServer.WFEditNode(), null);
        }

        public EloixClient.IndexServer.SubsInfo[] checkoutSubs(string userId, EloixClient.IndexServer.LockZ lockZ)
        {
            List<EloixClient.IndexServer.SubsInfo> subList = new List<EloixClient.IndexServer.SubsInfo>();

            // Walks every configured root in the order the ScanPaths option listed them.
            if (m_scanPaths != null)
            {
                foreach (string scanPath in m_scanPaths)
                {
                    DirectoryInfo dInfo = new DirectoryInfo(scanPath);

                    // GetDirectories lists only immediate subfolders, not deeper ones, and throws
                    // if a root folder does not exist.
                    foreach (DirectoryInfo childDInfo in dInfo.GetDirectories())
                    {
                        EloixClient.IndexServer.SubsInfo subsInfo = new EloixClient.IndexServer.SubsInfo();
                        subsInfo.active = true;
                        // Every entry shares subsId 1 and userId 1, so only subsName (the full
                        // path) and userName (the folder name) tell entries apart; root C:\Scan
                        // with subfolder Invoices gives subsName C:\Scan\Invoices and userName
                        // Invoices.
                        subsInfo.subsId = 1;
                        subsInfo.subsName = childDInfo.FullName;
                        subsInfo.userId = 1;
                        subsInfo.userName = childDInfo.Name;

                        subList.Add(subsInfo);
                    }
                }
            }
            return subList.ToArray();
        }

        /// <summary>
        /// Builds the same empty profile as the synchronous overload, ignores the profile passed in
        /// and calls the callback right away.
        /// </summary>
        public void checkoutUserProfile(EloixClient.IndexServer.UserProfile userProfile, EloixClient.IndexServer.LockZ lockZ, byps.BAsyncResult<EloixClient.IndexServer.UserProfile> asyncResult)
        {
            EloixClient.IndexServer.UserProfile result = new EloixClient.IndexServer.UserProfile();
            result.userOptions = new EloixClient.IndexServer.KeyValue[0];
            result.defaultOptions = new EloixClient.IndexServer.KeyValue[0];
            result.options = new EloixClient.IndexServer.KeyValue[0];
            result.groupOptions = new EloixClient.IndexServer.KeyValue[0];
            
            asyncResult.Invoke(result, null);
        }

        /// <summary>
        /// All four option arrays are set empty rather than left null, so callers can iterate them
        /// without null checks.
        /// </summary>
        public EloixClient.IndexServer.UserProfile checkoutUserProfile(EloixClient.IndexServer.UserProfile userProfile, EloixClient.IndexServer.LockZ lockZ)
        {
            EloixClient.IndexServer.UserProfile result = new EloixClient.IndexServer.UserProfile();
            result.userOptions = new EloixClient.IndexServer.KeyValue[0];
            result.defaultOptions = new EloixClient.IndexServer.KeyValue[0];
            result.options = new EloixClient.IndexServer.KeyValue[0];
            result.groupOptions = new EloixClient.IndexServer.KeyValue[0];

            return result;
        }
    }
}
