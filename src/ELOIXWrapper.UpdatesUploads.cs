/*
 * Wraps index-server calls for changing workflows, access rights, restored entries, locks and
 * users, and sends file content to an upload URL by HTTP POST. Workflow edits follow a pattern of
 * checkout with lock, change in memory, then check-in. The methods that track a pending check-in
 * retry it in a finally block after a failure. Several methods serialise their server calls by
 * locking the shared IndexServer or m_eloix object. Overloads of TerminateWorkflow, Upload,
 * UndeleteSord and UploadConfigFile fill in defaults and pass on to one fuller version. The
 * keyword helpers build hierarchical IDs from sibling positions, with
 * collectDeletedModifiedKeywords calling calcLevelId for keywords that have none.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using EloixClient.IndexServer;
using log4net;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS {
    
    public partial class ELOIXWrapper : IELOIXWrapper, IELOHasIxInterface
    {

        /// <summary>
        /// Makes diagDst mirror diagSrc, matching nodes by Id and associations by their (nodeFrom,
        /// nodeTo) pair. Missing entries are added first, then destination entries absent from the
        /// source are removed. Passing syncAssocs false leaves associations untouched in both
        /// directions. Nothing is checked in here, so saving diagDst is up to the caller.
        /// </summary>
        public void SyncWorkflow(ELOWorkflowDiagram diagSrc,
            ELOWorkflowDiagram diagDst, bool syncAssocs = true)
        {

            System.Collections.Generic.List<string> logInfo =
                new System.Collections.Generic.List<string>();

            // find nodes to add...
            foreach (ELOWorkflowNode wfNode in diagSrc.Nodes)
            {
                // SingleOrDefault throws InvalidOperationException if the other diagram holds two
                // nodes with the same Id, so Ids must be unique within each diagram.
                ELOWorkflowNode
                    res = System.Linq.Enumerable.SingleOrDefault(diagDst.Nodes, i => i.Id == wfNode.Id);
                if (res == null)
                {
                    // The source node object itself is added to the destination collection.
                    diagDst.Nodes.Add(wfNode);
                    logInfo.Add("Adding new node from source "+wfNode.ToString());
                }
            }

            // find assocs to add...
            if (syncAssocs)
            {
                foreach (EloixClient.IndexServer.WFNodeAssoc wfNodeAssoc in diagSrc.InnerDiagram.matrix.assocs)
                {
                    EloixClient.IndexServer.WFNodeAssoc
                        res = System.Linq.Enumerable.SingleOrDefault(
                                diagDst.InnerDiagram.matrix.assocs,
                                i => i.nodeFrom == wfNodeAssoc.nodeFrom && i.nodeTo == wfNodeAssoc.nodeTo);
                    if (res == null)
                    {
                        diagDst.Nodes.NewAssoc(wfNodeAssoc.nodeFrom, wfNodeAssoc.nodeTo);
                        logInfo.Add("Adding new assoc from source "+wfNodeAssoc.ToString());
                    }
                }
            }

            // find nodes to remove...
            foreach (ELOWorkflowNode wfNode in diagDst.Nodes.ToArray())
            {
                // Iteration runs over a ToArray snapshot, so removing from diagDst.Nodes inside
                // the loop does not disturb the enumeration.
                ELOWorkflowNode
                    res = System.Linq.Enumerable.SingleOrDefault(diagSrc.Nodes, i => i.Id == wfNode.Id);
                if (res == null)
                {
                    diagDst.Nodes.Remove(wfNode);
                    logInfo.Add("Removing existing node from destination "+wfNode.ToString());
                }
            }

            // find assocs to remove
            if (syncAssocs)
            {
                foreach (EloixClient.IndexServer.WFNodeAssoc wfNodeAssoc in diagDst.InnerDiagram.matrix.assocs)
                {
                    EloixClient.IndexServer.WFNodeAssoc
                        res = System.Linq.Enumerable.SingleOrDefault(
                                diagSrc.InnerDiagram.matrix.assocs,
                                i => i.nodeFrom == wfNodeAssoc.nodeFrom && i.nodeTo == wfNodeAssoc.nodeTo);
                    if (res == null)
                    {
                        diagDst.Nodes.RemoveAssoc(wfNodeAssoc.nodeFrom, wfNodeAssoc.nodeTo, true);
                        logInfo.Add("Removing assoc from destination "+wfNodeAssoc.ToString());
                    }
                }
            }

        }

        /// <summary>
        /// Terminates the workflow with reference to the connected user or anonymous
        /// </summary>
        /// <param name="wfId"></param>
        /// <returns></returns>
        public int TerminateWorkflow(int wfId)
        {
            // An empty user name routes to the anonymous branch, and confirmCurrentNodes true
            // closes every open node before the server terminates the flow.
            return TerminateWorkflow(wfId, string.Empty, string.Empty, true);
        }

        /// <summary>
        /// Terminates the workflow with reference to the user given by the paramater
        /// </summary>
        /// <param name="wfId"></param>
        /// <param name="userNameOrId"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        public int TerminateWorkflow(int wfId, string userNameOrId, string comment, bool confirmCurrentNodes)
        {
            // This overload always terminates; the mode that keeps the workflow running is reached
            // only through the five-argument overload.
            return TerminateWorkflow(wfId, userNameOrId, comment, confirmCurrentNodes, true);
        }

        /// <summary>
        /// Terminates the workflow with reference to the user given by the paramater
        /// 
        /// In some very special cases a workflow might stay open and there is problem to end it
        /// </summary>
        /// <param name="wfId"></param>
        /// <param name="userNameOrId"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        public int TerminateWorkflow(int wfId, string userNameOrId, string comment, bool confirmCurrentNodes, bool doTerminate)
        {
            int retVal = -1;

            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::TerminateWorkflow() entering");
            try {
                bool anonymTermination = true;

                // A null or empty userNameOrId selects the anonymous path. Any other value,
                // numeric or not, selects the path that appends an end node for a named user.
                if (!string.IsNullOrEmpty(userNameOrId))
                    anonymTermination = false;
                LockZ zParams = LockC.NO;

                if (anonymTermination)  {

                    // confirmCurrentNodes is read only on this anonymous path; the named path
                    // below handles open nodes according to doTerminate instead.
                    if (confirmCurrentNodes) {
                        // confirm the workflow nodes...
                        WFDiagram diag = checkoutWorkflowLock(wfId);

                        foreach (WFNode wfNode in diag.nodes) {
                            // A node with isNext 1 is treated as open; clearing the flag and
                            // stamping exitDateIso with the local time marks it as finished.
                            if (wfNode.isNext == 1) {
                                wfNode.isNext = 0;
                                wfNode.exitDateIso = getISODate(DateTime.Now);
                            }
                        }

                        // The diagram is checked in before terminateWorkFlow runs, so the node
                        // changes are written first.
                        checkinWorkflowUnlock(diag);
                    }

                    // Returns the int reported by terminateWorkFlow; the workflow id is passed in
                    // string form, with no lock requested.
                    retVal = IndexServer.terminateWorkFlow(wfId.ToString(), zParams);

                } else {
                    //for terminating the workflow as specified user
                    // - checkout the workflow, create a new end node associated to all
                    // current open flows 
                    WFDiagram diag = checkoutWorkflowLock(wfId);
                    System.Collections.ArrayList activeNodes = new System.Collections.ArrayList();

                    //find highest node id and current active nodes
                    int maxNodeId = 0;
                    WFNode lastNode = null;

                    // A single pass collects the open nodes, tracks the largest node id and picks
                    // the node with id 0 as the anchor for placing the new node.
                    foreach(WFNode node in diag.nodes) {
                        if (node.isNext == 1) {
                            activeNodes.Add(node);
							// With doTerminate false the workflow keeps running, so the previously
							// open nodes are closed here and the new end node below becomes the
							// open one.
							if (!doTerminate) {
								node.isNext = 0;
								node.exitDateIso = getISODate(DateTime.Now);
							}
                        }
                        if (node.id > maxNodeId)
                            maxNodeId = node.id;

                        if (node.id == 0)
                            lastNode = node;
                    }

                    // The new node id is one above the highest existing id. For ids 0, 1 and 5,
                    // the end node gets id 6, so it cannot collide with an existing node.
                    maxNodeId++;

                    WFNode[] activeNodeArr = (WFNode[])activeNodes.ToArray(typeof(WFNode)); 

                    //create the new workflow node

                    WFNode endNode = new WFNode();

                    int userId = -1;
                    string userName = "";

                    // A numeric string is taken as a user id and its name is looked up. Anything
                    // else is taken as a name and its id is looked up, so both userName and userId
                    // are filled either way.
                    if (isNumeric(userNameOrId)) {
                        userId = int.Parse(userNameOrId);
                        userName = LookupUserID(userId);
                    } else {
                        userName = userNameOrId;
                        userId = LookupUserName(userName);
                    }

                    endNode.name = "Workflow-Ende";
                    endNode.userName = userName;
                    endNode.userId = userId;
                    endNode.id = maxNodeId;
                    endNode.enterDateIso = getISODate(DateTime.Now);
                    endNode.department2 = -1;
                    endNode.tag = -1;
					// When terminating, the end node is entered and exited at the same moment;
					// otherwise isNext 1 leaves it open for the named user.
					if (doTerminate)
						endNode.exitDateIso = getISODate(DateTime.Now);
					else
						endNode.isNext = 1;
                    endNode.comment = comment;
                    // Places the end node 200 units to the right of the node with id 0, at the
                    // same height. This step requires a node with id 0 to be present in the
                    // diagram.
                    endNode.posX = lastNode.posX + 200;
                    endNode.posY = lastNode.posY;
                    endNode.type = (int)WorkflowNodeType.PersonNode;

                    //prepare for workflow matrix
                    WFNode[] wfNodeArr = new WFNode[diag.nodes.Length + 1];
                    // The nodes array has a fixed size, so it is copied into an array one slot
                    // larger and the end node goes into the last slot.
                    Array.Copy(diag.nodes, 0, wfNodeArr, 0, diag.nodes.Length);
                    wfNodeArr[wfNodeArr.Length - 1] = endNode;
                    diag.nodes = wfNodeArr;

                    //connect active nodes to new end node
                    WFNodeAssoc[] wfAssocArr = new WFNodeAssoc[diag.matrix.assocs.Length + activeNodeArr.Length];
                    // Existing associations keep their order. One new association per open node is
                    // appended after them, each marked done and pointing to the end node. With no
                    // open nodes, the array keeps its old length.
                    Array.Copy(diag.matrix.assocs, 0, wfAssocArr, 0, diag.matrix.assocs.Length);
                    for(int i=0; i < activeNodeArr.Length; i++) {
                        WFNodeAssoc assoc = new WFNodeAssoc();
                        assoc.done = true;
                        assoc.nodeFrom = activeNodeArr[i].id;
                        assoc.nodeTo = endNode.id;
                        wfAssocArr[diag.matrix.assocs.Length + i] = assoc;
                    }
                    diag.matrix.assocs = wfAssocArr;

                    checkinWorkflowUnlock(diag);

					// Without doTerminate, the workflow is left running with the new open end
					// node, and the method reports 1 instead of a server result.
					if (doTerminate)
						retVal = IndexServer.terminateWorkFlow(wfId.ToString(), zParams);
					else
						retVal = 1;
                }

            } catch (Exception e) {
                // The error is logged and rethrown with a bare throw, which keeps the original
                // exception and stack trace for the caller.
                if (log.IsErrorEnabled) log.Error("terminateWorkflow() error occured: ", e);
                throw;
            }

            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::TerminateWorkflow() leaving");
            return retVal;
        }

        /// <summary>
        /// Test the objid if it exists
        /// </summary>
        /// <param name="objId"></param>
        /// <returns></returns>
        public bool TestObjectID(string objId) {
            // Any exception from the checkout is swallowed and yields false.
            bool retVal = false;

            try {
                // Checkout with mbOnlyId and LockC.NO requests only the id and places no lock. A
                // returned sord with an id above 0 counts as existing.
                Sord sord = IndexServer.checkoutSord(objId, SordC.mbOnlyId, LockC.NO);
                if (sord != null && sord.id > 0)
                    retVal = true;
            } catch(Exception) {
                // do nothing
            }

            return retVal;

        }

        /// <summary>
        /// Reads the access list of guidParent and pushes it onto everything beneath that node; the
        /// node itself is not rewritten.
        /// </summary>
        public void TransportACL(string guidParent)
        {
            ELORepositoryNode node = ReadNode(guidParent, ReadNodeFlags.ACLItems);
            TransportACL(guidParent, node.ACLItems);
        }
        /// <summary>
        /// Replaces the access list of every descendant of guidParent with coll, walking container
        /// entries depth-first. Each page of children is checked in one entry at a time. Containers
        /// found are queued and recursed into only after the current search is closed. The
        /// recursive calls re-enter the lock on m_eloix, which a C# lock permits on the same
        /// thread.
        /// </summary>
        public void TransportACL(string guidParent, ELOACLItemCollection coll)
        {
            // The collection's explicit conversion yields the AclItem array, and this same array
            // is assigned to every child below.
            AclItem[] items = (AclItem[])coll;

            lock (m_eloix)
            {
                FindOptions options = new FindOptions();
                FindInfo fi = new FindInfo();
                FindChildren fc = new FindChildren();
                fc.parentId = guidParent;
                fi.findChildren = fc;
                fi.findOptions = options;
                // Children are fetched in pages of up to 100 entries.
                int maxResults = 100;
                SordZ sordZ = new SordZ();
                sordZ.bset |= 2L; //optimize
                sordZ.bset |= 1125899906842624L; //optimize
                StringCollection subTrees = new StringCollection();

                FindResult
                    findResult = m_eloix.findFirstSords(fi, maxResults, sordZ);

                // counter holds the number of sords processed so far and is passed to
                // findNextSords as the start of the next page. After two full pages, for example,
                // it is 200.
                int counter = 0;

                while (true)
                {
                    // A null sords array ends the paging loop.
                    if (findResult.sords != null)
                    {
                        for (int i = 0; i < findResult.sords.Length; i++)
                        {
                            findResult.sords[i].aclItems = items;
                            m_eloix.checkinSord(findResult.sords[i], sordZ, LockC.NO);
                            // Entries with a type below SordC.LBT_DOCUMENT are queued by guid for
                            // recursion; the others get the new list but are not descended into.
                            if (findResult.sords[i].type < SordC.LBT_DOCUMENT)
                                subTrees.Add(findResult.sords[i].guid);
                            counter++;
                        }
                    } else
                        break;

                    if (findResult.moreResults)
                    {
                        findResult = m_eloix.findNextSords(
                            findResult.searchId, counter, maxResults, sordZ
                        );
                    } else
                        break;
                }

                // The search is closed before recursing, so at most one search is open at any time
                // during the walk.
                m_eloix.findClose(findResult.searchId);

                foreach (String child in subTrees)
                {
                    TransportACL(child, coll);
                }
            }
        }


        public void UndeleteSord(String guid)
        {
            // Restores without traversal, so singleObject is set to true.
            UndeleteSord(guid, false);
        }

        public void UndeleteSord(String guid, bool traverse)
        {
            if (log.IsDebugEnabled)
                log.DebugFormat("ELOIXWrapper::UndeleteSord({0}, {1}) entering", guid, traverse);

            // Calls on IndexServer are serialised by locking it. Restore errors are logged at
            // error level and rethrown unchanged.
            lock (IndexServer)
            {
                try
                {
                    EloixClient.IndexServer.RestoreOptions options = new RestoreOptions();
                    options.singleObject = !traverse;

                    IndexServer.restoreSord(guid, options);

                    if (log.IsInfoEnabled) log.InfoFormat("Sord {0} successfully restored", guid);
                }
                catch (Exception e)
                {
                    if (log.IsErrorEnabled) log.Error("Error while restoring sord: ", e);
                    throw;
                }
            }

            if (log.IsDebugEnabled)
                log.DebugFormat("ELOIXWrapper::UndeleteSord() leaving");
        }

        /// <summary>
        /// Wraps the single node in an array so it goes through the same batch update and lock
        /// handling.
        /// </summary>
        public void UpdateWorkflowNode(ELOWorkflowNode node)
        {
            UpdateWorkflowNodes(new ELOWorkflowNode[] { node });
        }

        /// <summary>
        /// Writes the given nodes back into their workflow under one checkout lock. All nodes are
        /// taken to belong to nodes[0].FlowId, and the array must hold at least one node. A node
        /// with IsNext 2 asks to become the open node: it is stored as 1, and every open node
        /// outside the batch is closed.
        /// </summary>
        public void UpdateWorkflowNodes(ELOWorkflowNode[] nodes)
        {

            if (log.IsDebugEnabled) log.Debug("ELOIXWrapper::updateWorkflowNode() entering");

            lock (IndexServer)
            {
                // mustCheckinOnFail is true only between a successful checkout and a successful
                // check-in. The finally block therefore retries the check-in exactly when the
                // diagram was checked out but not yet written back.
                bool mustCheckinOnFail = false;
                WFDiagram wfd = null;

                try
                {
                    if (log.IsInfoEnabled)
                        log.Info("Going to update workflow nodes (FlowID := " + nodes[0].FlowId + ")");
                    // uNodes is indexed like nodes and receives the server node object matched to
                    // each entry.
                    WFNode[] uNodes = new WFNode[nodes.Length];

                    wfd = checkoutWorkflowLock(nodes[0].FlowId);
                    mustCheckinOnFail = true;

                    int nextNodeId = -1;
                    int idx = 0;

                    foreach (ELOWorkflowNode wfNode in nodes)
                    {
                        // If several nodes carry IsNext 2, all are set to 1, and nextNodeId ends
                        // up as the last one's Id.
                        if (wfNode.IsNext == 2)
                        {
                            log.Info("Set as next workflow node code. Disable other nodes.");
                            nextNodeId = wfNode.Id;
                            // The value is set to 1 before the copy below, so the server node
                            // receives isNext 1, not 2.
                            wfNode.IsNext = 1;
                        }
                    }

                    for (int ix = 0; ix < wfd.nodes.Length; ix++)
                    {
                        WFNode wfn = wfd.nodes[ix];
                        bool mustUpdate = false;
                        idx = 0;

                        // Every batch entry with a matching id copies its inner node's properties
                        // onto the server node. If the batch holds duplicates, they are applied in
                        // order and the last one wins.
                        for (; idx < nodes.Length; idx++)
                        {
                            if (nodes[idx].Id == wfn.id)
                            {
                                uNodes[idx] = wfn;
                                ELOTools.CopyProps(nodes[idx].InnerNode, uNodes[idx]);
                                mustUpdate = true;
                            }
                        }

                        // Example: the batch holds node 4 with IsNext 2, and the server has nodes
                        // 3 and 7 open. Nodes 3 and 7 get isNext 0 and an exit date, while node 4
                        // gets isNext 1 from its copied properties.
                        if (!mustUpdate && nextNodeId != -1) {
                            if (wfn.isNext == 1 && wfn.id != nextNodeId) {
                                wfn.isNext = 0;
                                wfn.exitDateIso = ELOTools.GetISODate(System.DateTime.Now);
                            }
                        }
                    }

                    // The whole diagram is checked in with mbAll, including the nodes outside the
                    // batch that were closed above.
                    IndexServer.checkinWorkFlow(wfd, WFDiagramC.mbAll, LockC.YES);
                    mustCheckinOnFail = false;
                }
                catch (Exception e)
                {
                    log.Error("ELOIXWrapper::updateWorkflowNode() error occured");
                    log.Error(e.ToString());
                    checkException(e);
                    throw e;
                }
                finally
                {
                    // On failure, the same check-in is retried once. Its own error is only logged,
                    // so the original exception is the one that reaches the caller.
                    if (mustCheckinOnFail)
                    {
                        try
                        {
                            IndexServer.checkinWorkFlow(wfd, WFDiagramC.mbAll, LockC.YES);
                        }
                        catch (Exception)
                        {
                            log.Error("Error checking in workflow in second attempt.");
                        }
                    }
                }
            }
            log.Debug("ELOIXWrapper::updateWorkflowNode() leaving");
        }

        public string Upload(string uploadUrl, string fileName)
        {
            // A new ELOTransferStatus is created, so progress is still recorded even though the
            // caller holds no reference to it.
            return Upload(uploadUrl, fileName, new ELOTransferStatus());
        }

        public string Upload(string uploadUrl, string fileName, ELOTransferStatus transferStatus)
        {
            // A null stream makes the later overloads open fileName from disk.
            return Upload(uploadUrl, fileName, null, transferStatus);
        }

        public string Upload(string uploadUrl, string fileName, System.IO.Stream fstream)
        {
            return Upload(uploadUrl, fileName, fstream, new ELOTransferStatus());
        }

        public string Upload(string uploadUrl, string fileName, System.IO.Stream fstream, ELOTransferStatus transferStatus)
        {
            return Upload(uploadUrl, fileName, fstream, transferStatus, null);
        }

        /// <summary>
        /// Determines the byte count: the full Length of a supplied stream, otherwise the size of
        /// fileName on disk. The count becomes the request ContentLength and the stop condition of
        /// the copy loop.
        /// </summary>
        public string Upload(string uploadUrl, string fileName, System.IO.Stream fstream, ELOTransferStatus transferStatus,
            ELOMD5Hash md5Hash)
        {
         
            long fileLen = 0;

            if (fstream != null)
                fileLen = fstream.Length;
            else
                fileLen = new System.IO.FileInfo(fileName).Length;

            return Upload(uploadUrl, fileName, fstream, transferStatus, md5Hash, fileLen);
        }

        /// <summary>
        /// Sends the content as an HTTP POST body to uploadUrl and returns the response body as
        /// text. The stream is read from its current position until fileLen bytes have been sent,
        /// and fewer bytes raise an exception. The MD5 hash, when given, is fed the same chunks. A
        /// stream opened here is closed here, while a caller's stream is left open.
        /// </summary>
        public string Upload(string uploadUrl, string fileName, System.IO.Stream fstream, ELOTransferStatus transferStatus,
            ELOMD5Hash md5Hash, long fileLen, string altFileName = null)
        {

            string retVal = "";

            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(uploadUrl);
            HttpWebResponse webResponse = null;
            Stream webReqFs = null;
            Stream webRespStream = null;
            bool mustCloseFile = false;

            // A null status is replaced so the loop can write progress and read Cancel without
            // null checks.
            if (transferStatus == null)
                transferStatus = new ELOTransferStatus();

            log.DebugFormat("Uploading file {0} to {1}...", fileName, uploadUrl);

            if (fstream == null) {
                fstream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                mustCloseFile = true;
            }

            try
            {
                log.DebugFormat("File size: {0}", fstream.Length);
                // The content type carries the extension: report.pdf gives application/elodm-pdf.
                // The extension of altFileName overrides that of fileName, and a missing extension
                // becomes unk.
                string extension = Path.GetExtension(fileName);

                if (! string.IsNullOrEmpty(altFileName))
                    extension = Path.GetExtension(altFileName);

                if (string.IsNullOrEmpty(extension))
                    extension = "unk";

                if (extension.StartsWith("."))
                    extension = extension.Substring(1);

                webReq.Method = "POST";
                webReq.ContentType = string.Format("application/elodm-{0}", extension);
                // ContentLength is fixed to fileLen before any byte is written, and a Timeout of
                // -1 means the request never times out.
                webReq.ContentLength = fileLen;
                webReq.Timeout = -1;

                webReqFs = webReq.GetRequestStream();
                long bytesRead = 0;
                transferStatus.TotalBytes = fileLen;
                // The 16384-byte buffer is used for the upload chunks and later reused for reading
                // the response.
                byte[] buffer = new byte[16384];

                // Example: with fileLen 40000, reads return 16384, 16384 and 7232 bytes. The third
                // chunk reaches fileLen, so it goes to TransformFinalBlock and the loop ends.
                while (bytesRead != fileLen)
                {
                    int read = fstream.Read(buffer, 0, buffer.Length);
                    if (read > 0)
                    {
                        webReqFs.Write(buffer, 0, read);
                        if (md5Hash != null)
                        {
                            if (bytesRead + read != fileLen)
                                md5Hash.TransformBlock(buffer, read);
                            else
                                md5Hash.TransformFinalBlock(buffer, read);
                        }

                    }
                    else
                    {
                        // The stream ended before fileLen bytes; the check after the loop turns
                        // this into an error.
                        break;
                    }

                    bytesRead += read;
                    transferStatus.BytesTransferred = bytesRead;

                    // Cancellation is checked after each chunk, so a cancel takes effect at a
                    // chunk boundary and passes through the catch and finally blocks.
                    if (transferStatus.Cancel)
                        throw new System.Exception("Transfer was cancelled by transferStatus.Cancel flag");

                }
                // An empty file never enters the loop body, so the hash is finalised here with
                // zero bytes.
                if (md5Hash != null && fileLen == 0) md5Hash.TransformFinalBlock(buffer, 0);
                log.DebugFormat("Bytes written: {0}", bytesRead);
                if (bytesRead != fileLen)
                    throw new System.Exception("Error while uploading the file");

                // The request stream is closed before GetResponse and then set to null, so the
                // finally block does not close it again.
                webReqFs.Close();
                webReqFs = null;

                // receive response
                webResponse = (HttpWebResponse)webReq.GetResponse();
                webRespStream = webResponse.GetResponseStream();
                string strResult = string.Empty;
                // The response is read to its end, and each chunk is decoded with Encoding.Default
                // and appended to the result.
                while (true)
                {
                    int read = webRespStream.Read(buffer, 0, buffer.Length);
                    if (read > 0)
                        strResult += System.Text.Encoding.Default.GetString(buffer, 0, read);
                    else 
                    {
                        break;
                    }
                }
                webRespStream.Close();
                webRespStream = null;

                retVal = strResult;

            } catch (Exception e) {
                log.ErrorFormat("ELOIXWrapper::Upload() error occured");
                log.Error(e);
                checkException(e);
                throw e;
            } finally {
                // Each resource is closed in its own try block, so one failing close does not skip
                // the others. The file stream is closed only when this method opened it.
                try {
                    if (fstream != null && mustCloseFile) {
                        fstream.Close();
                        fstream.Dispose();
                    }
                } catch {}
                try {
                    if (webRespStream != null) {
                        webRespStream.Close();
                        webRespStream.Dispose();
                    }
                } catch {}
                try {
                    if (webReqFs != null) {
                        webReqFs.Close();
                        webReqFs.Dispose();
                    }
                } catch {}
                try {
                    if (webResponse != null) {
                        webResponse.Close();
                    }
                } catch {}
                System.GC.Collect();
            }

            return retVal;
        }

        /// <summary>
        /// Takes the file's last write time and passes the opened file to the stream overload,
        /// which stamps the config entry with that time.
        /// </summary>
        public void UploadConfigFile(ConfigFileType fileType, string configFileName, string fileName)
        {
            log.DebugFormat("ELOIXWrapper::UploadConfigFile({0}) entering", configFileName);
            FileInfo fi = new FileInfo(fileName);
            using (FileStream fstream = new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                UploadConfigFile(fileType, configFileName, fstream, fi.LastWriteTime);
            }
            log.DebugFormat("ELOIXWrapper::UploadConfigFile() leaving");
        }

        /// <summary>
        /// Uploads the whole stream as one config file entry, reading it fully into memory and
        /// checking it in under the IndexServer lock. Errors are logged and rethrown. On success,
        /// the elapsed time from TickCount is logged in milliseconds.
        /// </summary>
        public void UploadConfigFile(ConfigFileType fileType, string configFileName, Stream dataStream, DateTime lastWriteTime)
        {
            log.DebugFormat("ELOIXWrapper::UploadConfigFile({0}) entering", configFileName);
            int beginTime = System.Environment.TickCount;
            try
            {
                lock (IndexServer)
                {
                    ConfigFile cf = new ConfigFile();
                    cf.dir = castConfigFileType(fileType);
                    cf.name = configFileName;
                    cf.isDirectory = false;
                    cf.lastModifiedISO = getISODate(lastWriteTime);
                    cf.fileData = new FileData();
                    cf.fileData.contentType = "application/octet-stream";
                    cf.fileData.data = readAllBytes(dataStream);
                    IndexServer.checkinConfigFiles(new ConfigFile[] { cf }, LockC.NO);
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("UploadConfigFile() error occured");
                log.ErrorFormat(e.ToString());
                throw;
            }
            log.DebugFormat("ELOIXWrapper::UploadConfigFile() exiting [Duration:=" + (System.Environment.TickCount - beginTime) + "]");
        }

        /// <summary>
        /// Builds a hierarchical keyword id: groupName, then "§.", then two letters for each entry
        /// of levelArray, followed by two letters for currentLevel. Each level is written as two
        /// base-26 digits, with A standing for 0. For example, group G with levelArray [0, 2] and
        /// currentLevel 3 gives G§.AAACAD. A null levelArray returns groupName alone, and any
        /// exception is logged with the string built so far returned.
        /// </summary>
        private static string calcLevelId(string groupName, int[] levelArray, int currentLevel)
        {
            string table = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string retVal = groupName;

            int a=0;
            int b=0;

            try {
                if (levelArray != null) {

                    retVal += "§.";

                    for(int ix=0; ix < levelArray.Length + 1; ix++) {
                        int lvl = 0;

                        if (ix < levelArray.Length)
                            lvl = levelArray[ix];
                        else
                            lvl = currentLevel;

                        // a is the quotient and b the remainder of division by 26. For 27, a and b
                        // are both 1, giving BB.
                        a = (int)Math.Floor((decimal)lvl / 26);
                        b = lvl - a * 26;

                        retVal += table.Substring(a, 1) +
                                  table.Substring(b, 1);
                    }
                }
            } catch (Exception e) {
                log.ErrorFormat(e.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// Walks the children of kwParent, sorting them into deleted and modified lists and
        /// rebuilding the parent's inner children array from the kept ones only. levelArray is the
        /// path of sibling indices down to kwParent and must not be null. The incoming currentLevel
        /// is ignored and restarts at 0. Once a keyword counts as deleted, takeOverDeleted makes
        /// all its descendants count as deleted too.
        /// </summary>
        private void collectDeletedModifiedKeywords(
            System.Collections.ArrayList alDeletedKeywords,
            System.Collections.ArrayList alModifiedKeywords,
            ELOKeyword kwParent,
            bool takeOverModified, bool takeOverDeleted,
            string groupName, int[] levelArray, int currentLevel) {

            // levelArrayNew adds a slot for the current child's sibling index. It is passed down,
            // so the ids of grandchildren extend their parent's path.
            int[] levelArrayNew = new int[levelArray.Length +1];
            levelArray.CopyTo(levelArrayNew, 0);

            System.Collections.ArrayList arList = new System.Collections.ArrayList();
            currentLevel = 0;

            levelArrayNew.SetValue(currentLevel, levelArrayNew.GetUpperBound(0));

            foreach(ELOKeyword keyword in kwParent.Children) {
                // A keyword counted as deleted but lacking an ID is neither listed nor kept, so it
                // simply drops out of the rebuilt children.
                if (keyword.IsDeleted || takeOverDeleted) {
                    if ((null != keyword.ID) && (keyword.ID != string.Empty)) {
                        alDeletedKeywords.Add(keyword);
                        if (kwParent.Children.Count > 0)
                            collectDeletedModifiedKeywords(alDeletedKeywords, alModifiedKeywords, keyword, false, true, 
                                groupName, levelArrayNew, currentLevel+1);
                    }
                } else if (keyword.IsModified || takeOverModified || (true)) {
                    // A keyword without an ID gets one from its parent path and its own index. For
                    // group G with an empty levelArray, the third child gets G§.AC, and that
                    // child's first child then gets G§.ACAA.
                    if ((null == keyword.ID) || (keyword.ID == string.Empty)) {
                        keyword.ID = calcLevelId(groupName, levelArray, currentLevel);
                        keyword.Text = keyword.InnerKeyword.text;
                    }
                    alModifiedKeywords.Add(keyword);
                    arList.Add(keyword.InnerKeyword);
                    if (kwParent.Children.Count > 0)
                        collectDeletedModifiedKeywords(alDeletedKeywords, alModifiedKeywords, keyword,true, false, 
                                groupName, levelArrayNew, currentLevel+1);
                }
                // currentLevel advances for every child, kept or not, so sibling indices follow
                // the position in Children rather than in the rebuilt array.
                currentLevel++;
                levelArrayNew.SetValue(currentLevel, levelArrayNew.GetUpperBound(0));
            }
            // Only the inner keywords of kept children remain, so deleted keywords disappear from
            // the parent's inner tree.
            kwParent.InnerKeyword.children = (Keyword[])arList.ToArray(typeof(Keyword));
        }

        /// <summary>
        /// Places a lock by checking out with LockC.YES, or LockC.FORCE when force is set. The
        /// returned sord is discarded, so the lock is the only effect.
        /// </summary>
        public void LockSord(string sordId, bool force = false) {
            Sord sord = IndexServer.checkoutSord(sordId, new EditInfoZ(0, SordC.mbLean), (force ? LockC.FORCE : LockC.YES)).sord;
        }

        /// <summary>
        /// Checks out without a lock, or with FORCE when force is set. The sord is checked in with
        /// mbOnlyUnlock when the current user holds the lock or force is set. A lock held by
        /// another user raises an exception naming that user, and a lockId of -1 leaves the sord
        /// unchanged.
        /// </summary>
        public void UnlockSord(string sordId, bool force = false) {
            Sord sord = IndexServer.checkoutSord(sordId, new EditInfoZ(0, SordC.mbLean), (force ? LockC.FORCE : LockC.NO)).sord;
            if (sord.lockId == ActiveUserId || force)
                IndexServer.checkinSord(sord, new SordZ(SordC.mbOnlyUnlock), LockC.YES);
            else if (sord.lockId != -1)
                throw new Exception("Object is being edited by " + sord.lockName);
        }

        /// <summary>
        /// Clears the login-blocked flag of one user. The checkout takes a lock on the user record,
        /// and the check-in runs whether or not the flag was set. If anything fails after the
        /// checkout, the finally block retries the check-in once and swallows its error.
        /// </summary>
        public void UnlockUser(string userNameOrId)
        {
            log.DebugFormat("ELOIXWrapper::UnlockUser({0}) entering", userNameOrId);

            UserInfo[] userInfoArr = null;
            bool mustCheckinOnFail = false;

            try {
                userInfoArr = IndexServer.checkoutUsers(new String[] {  userNameOrId }, CheckoutUsersC.BY_IDS_RAW, LockC.YES);

                mustCheckinOnFail = true;
                if ((userInfoArr[0].flags & UserInfoC.FLAG_LOGIN_BLOCKED) == UserInfoC.FLAG_LOGIN_BLOCKED) {
                    // XOR clears the bit here only because the test above ensures it is set; the
                    // other flag bits are unchanged.
                    userInfoArr[0].flags = userInfoArr[0].flags ^ UserInfoC.FLAG_LOGIN_BLOCKED;
                }
                IndexServer.checkinUsers(userInfoArr, CheckinUsersC.WRITE, LockC.YES);
                mustCheckinOnFail = false;

            } finally {
                if (mustCheckinOnFail) {
                    // throw no exceptions in second catch-block. do not mask the original error...
                    try {
                        IndexServer.checkinUsers(userInfoArr, CheckinUsersC.WRITE, LockC.YES);
                    } catch(Exception) {
                        // do nothing
                    }
                }
            }

            log.DebugFormat("ELOIXWrapper::UnlockUser({0}) leaving", userNameOrId);
        }

    }
}
