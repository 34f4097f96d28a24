/*
 * Wraps Index Server calls for workflows, folders, documents, notes, references, reminders and
 * metadata copying. Most methods lock on IndexServer, so only one thread at a time talks to the
 * server through this instance. Workflow compilation reads a template diagram and evaluates
 * "Param:=expression" lines in its node comments against an ExpressionDictionary built from an
 * object's keys. It then checks in a new active diagram. collectNextNodes follows node
 * associations for CommitWorkflowNode. Many write paths call setIxOmitFlag after their server
 * work, and most catch blocks log the error, pass it to checkException and rethrow it.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;
using EloixClient.IndexServer;
using EloixClient;
using System.Text;
using Belveza.Parsers.Expressions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper : IELOIXWrapper, IDisposable, IELOHasIxInterface
    {
        /// <summary>
        /// Walks the diagram's associations one step at a time, starting at wfNode, and returns the
        /// nodes reached in visiting order. With direction 1 it moves forward from nodeFrom to
        /// nodeTo; with -1 it moves backward. Each step takes the first association, in matrix
        /// order, that touches the current node on the right side and whose key is not yet in
        /// ttasks. limit is a step budget counted down to zero: with limit 2 the walk stops after
        /// two steps, while 0 or any negative value never lands on zero, so the walk runs until no
        /// association matches.
        /// </summary>
        public WFNode[] collectNextNodes(WFDiagram diagram, WFNode wfNode, int limit, int direction)
        {
            // tnodes collects the WFNode objects reached; ttasks records the association keys
            // already taken.
            ArrayList tnodes = new ArrayList();
            ArrayList ttasks = new ArrayList();
            int tnode = wfNode.id;
            int limitCounter = limit;
            // Runs at most two passes. tnode, limitCounter and ttasks carry over, so a second pass
            // resumes from the last node reached with the same visited keys, and this loop ends as
            // soon as the budget hits zero.
            for (int i = 0; i < 2; i++)
            {
                do
                {
                    bool found = false;
                    string taskString = string.Empty;

                    foreach (WFNodeAssoc tnodeassoc in diagram.matrix.assocs)
                    {
                        // The key is the node being left plus the association type. Going forward
                        // from node 5 over a type-0 association gives "5,0"; once recorded, no
                        // other type-0 association leaving node 5 is followed.
                        taskString = (direction == 1 ? tnodeassoc.nodeFrom : tnodeassoc.nodeTo).ToString() + "," + tnodeassoc.type.ToString();

                        // Type -3 associations bypass the visited check, so they can be followed
                        // again on later steps.
                        if (ttasks.Contains(taskString) && tnodeassoc.type != -3) continue;
                        if (direction == -1 && tnodeassoc.nodeTo == tnode)
                        {
                            tnode = tnodeassoc.nodeFrom;
                            limitCounter--;
                            found = true;
                            ttasks.Add(taskString);
                            break;
                        }

                        if (direction == 1 && tnodeassoc.nodeFrom == tnode)
                        {

                            tnode = tnodeassoc.nodeTo;
                            limitCounter--;
                            found = true;
                            ttasks.Add(taskString);
                            break;
                        }
                    }

                    // No usable association means the chain has ended here; the step loop stops
                    // and the pass loop decides whether to try again.
                    if (!found) break;

                    // Looks up the details of the node just stepped to. If that id is missing from
                    // diagram.nodes, nothing is added, but the walk still continues from that id.
                    foreach (WFNode tnodeDetails in diagram.nodes)
                        if (tnodeDetails.id == tnode)
                        {
                            Console.WriteLine("Track TO1: {0}, {1}", tnodeDetails.name, tnodeDetails.id);
                            if (!ttasks.Contains(tnodeDetails.id)) tnodes.Add(tnodeDetails);
                            break;
                        }
                } while (limitCounter != 0);
                if (limitCounter == 0) break;
            }
            return (WFNode[])tnodes.ToArray(typeof(WFNode));
        }


        /// <summary>
        /// Checks out the active workflow flowid, finds the first node flagged isNext == 1 and
        /// walks forward from it with no step limit. The finally block checks the diagram back in
        /// whenever the checkout succeeded.
        /// </summary>
        public void CommitWorkflowNode(int flowid, WorkflowConditionBehaviour conditionBehaviour)
        {


            bool wfCheckedOut = false;
            // The checkout sits outside the try, so a failed checkout reaches the caller directly
            // and no checkin is attempted.
            WFDiagram wfDiag = m_eloix.checkoutWorkFlow(flowid.ToString(), WFTypeC.ACTIVE, WFDiagramC.mbAll, LockC.YES);
            wfCheckedOut = true;
            try
            {
                // Get the first object!
                WFNode wfNode = null;
                // If no node has isNext == 1, wfNode stays null and collectNextNodes throws on
                // wfNode.id. The catch only logs that, and the diagram is still checked in.
                foreach (WFNode tnodeDetails in wfDiag.nodes)
                    if (tnodeDetails.isNext == 1)
                    {
                        wfNode = tnodeDetails;
                        break;
                    }

                WFNode[] nodeList = collectNextNodes(wfDiag, wfNode, -1, 1);
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the caller does not learn that the walk
                // failed.
                log.ErrorFormat("CommitWorkflowNode() error occured");
                log.ErrorFormat(e.ToString());
            }
            finally
            {
                // CLEANUP PART
                if (wfCheckedOut)
                {
                    // Nothing in this method edits wfDiag, so the diagram is checked in as it was
                    // checked out.
                    m_eloix.checkinWorkFlow(wfDiag, WFDiagramC.mbAll, LockC.YES);
                    wfCheckedOut = false;
                }
            }
        }
        /*****************************************************************
          *           I m p l e m e n t a t i o n   M e t h o d s
          *****************************************************************
          */

        #region Implementation Methods

        public int CompileWorkflow(string objectId, string wfTemplateName, string wfInstanceName)
        {
            // Builds the expression variables from the object's keys. A key named CUST with value
            // 4711 becomes the entry "[CUST]" → "4711". When two keys share a name, only the first
            // one is kept.
            ExpressionDictionary exprDic = new ExpressionDictionary();
            Objects.ELORepositoryNode repNode = ReadNode(objectId);
            for (int i = 0; i < repNode.Keys.Count; i++)
            {
                Objects.ELOObjectKey key = repNode.Keys[i];
                string expressionString = string.Format("[{0}]", key.Name);
                if (exprDic.ContainsKey(expressionString)) continue;
                exprDic.Add(expressionString, key.Value);
            }
            exprDic.MissingItems.Clear();

            // The node's GUID, not the objectId passed in, is used from here on, so any identifier
            // that ReadNode accepts works as input.
            return CompileWorkflow(repNode.GUID, wfTemplateName, wfInstanceName, exprDic);
        }

        /// <summary>
        /// Compiles template wfTemplateName into a new active workflow named wfInstanceName,
        /// attached to objectId, and returns the id from checkinWorkFlow. If a node sets
        /// EscalationCondition, it returns the id of the escalation workflow instead. dic supplies
        /// the values for all expressions and also receives buzz-list level entries as they are
        /// resolved.
        /// </summary>
        public int CompileWorkflow(string objectId, string wfTemplateName, string wfInstanceName, ExpressionDictionary dic)
        {
            int wfInstId = -1;
            if (log.IsDebugEnabled) log.DebugFormat(string.Format("ELOIXWrapper::CompileWorkflow({0}, {1}, {2}, {3}) entering", objectId, wfTemplateName, wfInstanceName, dic.Count));

            try
            {
                lock (IndexServer)
                {
                    // The template is read without a lock. Its node objects are edited in memory
                    // below and then reused by the instance, and this method never checks the
                    // template back in.
                    WFDiagram tempWFDiag = IndexServer.checkoutWorkFlow(wfTemplateName, WFTypeC.TEMPLATE, WFDiagramC.mbAll, LockC.NO);
                    ExpressionParser ep = GetExpressionParser();
                    ELOWorkflowBuzzlistMappingCollection buzzMap = new ELOWorkflowBuzzlistMappingCollection();
                    ArrayList convertToAssigneeTasks = new ArrayList();
                    ArrayList aclItemValues = new ArrayList();
                    // includeTasks maps a node to the template to splice in at that node.
                    // Hashtable.Add throws if one node carries two IncludeWorkflow lines.
                    Hashtable includeTasks = new Hashtable();
                    // Escalation settings persist from node to node. If EscalationCondition
                    // appears on a node before the node carrying both names, the check after that
                    // node finds a name empty and throws.
                    string escWFName = string.Empty, escWFInst = string.Empty;
                    int escCond = 0;

                    for (int i = 0; i < tempWFDiag.nodes.Length; i++)
                    {
                        WFNode node = tempWFDiag.nodes[i];
                        // Only nodes with a comment are parsed. Each line of the form
                        // Param:=expression configures that node; lines without ":=" are skipped.
                        if (node.comment != null && node.comment != string.Empty)
                        {
                            string text = node.comment;
                            string[] textLines = text.Split('\n');

                            for (int j = 0; j < textLines.Length; j++)
                            {
                                // Removes carriage returns so comments written with CRLF line ends
                                // split cleanly on '\n'.
                                string textLine = textLines[j].Replace("\r", "");
                                // Splits at the first ":=". For example, "User:=[OWNER]" gives
                                // parameter "User" and expression "[OWNER]". Nothing is trimmed,
                                // so spaces around the parameter name stop it from matching any
                                // branch below.
                                int posSep = textLine.IndexOf(":=");
                                if (posSep == -1) continue;

                                string textParam = textLine.Substring(0, posSep);
                                string textValueExpr = textLine.Substring(posSep + 2);

                                string numberParam = "";
                                int nLen = 0, level = 0;

                                if (textParam.CompareTo("ACLItem") == 0)
                                {
                                    // The part before the first '|' is evaluated and the part
                                    // after it is kept literally. "[DEPT]|RW" with [DEPT] →
                                    // "sales" stores "sales|RW". A value without '|' makes acl[1]
                                    // throw IndexOutOfRangeException, and any text after a second
                                    // '|' is dropped.
                                    string[] acl = textValueExpr.Split('|');
                                    string tval = Convert.ToString(ep.Eval(acl[0], dic));
                                    aclItemValues.Add(tval + "|" + acl[1]);
                                }
                                else if (textParam.CompareTo("EscalationCondition") == 0) escCond = Convert.ToInt32(ep.Eval(textValueExpr, dic));
                                else if (textParam.CompareTo("EscalationWorkflowName") == 0) escWFName = Convert.ToString(ep.Eval(textValueExpr, dic));
                                else if (textParam.CompareTo("EscalationWorkflowInstance") == 0) escWFInst = Convert.ToString(ep.Eval(textValueExpr, dic));
                                else if (textParam.CompareTo("Status") == 0 || textParam.CompareTo("YesNoCondition") == 0)
                                    node.yesNoCondition = Convert.ToString(ep.Eval(textValueExpr, dic));
                                else if (textParam.CompareTo("User") == 0)
                                {
                                    // An evaluated user of "-" marks the node for removal once the
                                    // instance is built. Any other value is resolved to a user id
                                    // and also stored as the node's userName.
                                    string user = Convert.ToString(ep.Eval(textValueExpr, dic));

                                    if (user.CompareTo("-") == 0) convertToAssigneeTasks.Add(node);
                                    else
                                    {
                                        node.userId = LookupUserName(user);
                                        node.userName = user;
                                    }

                                    // This check also runs for "-" nodes, using whatever userId
                                    // the template node already carried.
                                    if (node.userId == -1) throw new Exception(string.Format("Unknown user '{0}' for node #{1}", user, i));
                                }
                                else if (textParam.CompareTo("Description") == 0)
                                {
                                    string descr = Convert.ToString(ep.Eval(textValueExpr, dic));
                                    // Replaces the comment that is being parsed. The remaining
                                    // lines are still processed because textLines was split
                                    // beforehand, but the parameter text itself does not reach the
                                    // instance.
                                    node.comment = descr;
                                }
                                else if (textParam.CompareTo("Properties") == 0)
                                {
                                    string descr = Convert.ToString(ep.Eval(textValueExpr, dic));
                                    node.properties = descr;
                                }
                                else if (textParam.CompareTo("IncludeWorkflow") == 0)
                                {
                                    // The template name is evaluated now; the template is read and
                                    // spliced in after the instance diagram exists.
                                    string wfName = Convert.ToString(ep.Eval(textValueExpr, dic));
                                    includeTasks.Add(node, wfName);
                                }
                                else if (textParam.StartsWith("SWLMapping"))
                                {
                                    // Removes the 10-character "SWLMapping" prefix, leaving a
                                    // field name followed by a mapping number; "SWLMappingAlias2"
                                    // leaves "Alias2".
                                    numberParam = textParam.Substring(10);
                                    nLen = 0;
                                    // level is the trailing number as returned by
                                    // extractNumberRight, with nLen set by reference; a return of
                                    // -1 leads to the exception below.
                                    level = extractNumberRight(numberParam, ref nLen);
                                    if (level != -1)
                                    {
                                        // Cuts nLen characters off the end, leaving only the field
                                        // name, so "Alias2" with nLen 1 gives "Alias".
                                        numberParam = numberParam.Substring(0, numberParam.Length - nLen);
                                        // Mappings are shared by number, so lines for the same
                                        // number on any node fill the same mapping; a missing
                                        // number creates it.
                                        ELOWorkflowBuzzlistMapping mapping = buzzMap[level];
                                        if (mapping == null)
                                        {
                                            mapping = buzzMap.Add(new ELOWorkflowBuzzlistMapping());
                                            mapping.ID = level;
                                        }

                                        // Alias, Name and Match store the raw text without
                                        // evaluation; Match is evaluated later, when the mapping
                                        // is resolved. Unrecognised field names are silently
                                        // ignored.
                                        switch (numberParam)
                                        {
                                            case "Alias":
                                                mapping.Alias = textValueExpr;
                                                break;
                                            case "Name":
                                                mapping.Name = textValueExpr;
                                                break;
                                            case "Match":
                                                mapping.Match = textValueExpr;
                                                break;
                                            case "IgnoreCase":
                                                // Any value other than exactly "0" turns the flag
                                                // on, including "false" or an empty value.
                                                mapping.IgnoreCase = textValueExpr.CompareTo("0") != 0;
                                                break;
                                            case "ReverseLevels":
                                                mapping.ReverseLevels = textValueExpr.CompareTo("0") != 0;
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception(string.Format("Invalid SWLMapping parameter {0} on wf node #{1}", textLine, i));
                                    }
                                }
                            }
                        }

                        // Check for escalation; this is marked with the equation, that escWFName and escWFInst are != string.Empty
                        if (escCond != 0)
                        {
                            // This check runs after every node, so the first node that leaves
                            // escCond non-zero ends compilation. The escalation template is
                            // compiled for the same object through the three-argument overload,
                            // which rebuilds the variables from the object's keys. Re-entering the
                            // IndexServer lock on the same thread is allowed by Monitor.
                            if (log.IsInfoEnabled) log.InfoFormat("Escalation condition detected while compiling workflow: {0}", escCond);
                            if (escWFName != string.Empty && escWFInst != string.Empty)
                            {
                                wfInstId = CompileWorkflow(objectId, escWFName, escWFInst);
                            }
                            // Missing escalation names, or a nested compile that returns -1, raise
                            // an exception rather than falling back to the normal template.
                            if (wfInstId == -1) throw new Exception(string.Format("Unhandling escalation condition while compiling workflow: {0}", escCond));
                            return wfInstId;
                        }

                        // Also runs after every node, so a mapping declared on one node is
                        // resolved before the next node's expressions are evaluated. Those later
                        // expressions can then use its {Alias.LEVELn} entries.
                        foreach (ELOWorkflowBuzzlistMapping mapping in buzzMap)
                        {
                            if (mapping.IsInitialized) continue;

                            string value = Convert.ToString(ep.Eval(mapping.Match, dic));

                            ArrayList aval = new ArrayList();
                            // Reads the keyword list named by the mapping's Name; only the first
                            // list returned is searched.
                            Keyword[] buzzlist = m_eloix.checkoutKeywords(new String[] { mapping.Name }, KeywordC.mbView, -1, LockC.NO);
                            if (buzzlist.Length == 0) throw new Exception(string.Format("Buzz list '{0}' not found within system", mapping.Name));
                            // searchForKeyword fills aval. When it returns null, the mapping stays
                            // unresolved and is tried again after the next node.
                            Keyword parent = searchForKeyword(buzzlist[0].children, value, mapping.IgnoreCase, aval);
                            if (parent != null)
                            {
                                if (mapping.ReverseLevels) aval.Reverse();
                                mapping.Levels = (string[])aval.ToArray(typeof(string));
                                for (int lvl = 0; lvl < mapping.Levels.Length; lvl++)
                                {
                                    // Alias "REG" with three levels adds "{REG.LEVEL0}",
                                    // "{REG.LEVEL1}" and "{REG.LEVEL2}". With ReverseLevels,
                                    // LEVEL0 holds what was the last entry. The indexer overwrites
                                    // any existing entry.
                                    string sm = string.Format("{{{0}.LEVEL{1}}}", mapping.Alias, lvl);
                                    dic[sm] = mapping.Levels[lvl];
                                }

                                mapping.IsInitialized = true;
                            }
                        }
                    }

                    WFDiagram wfDiag = IndexServer.createWorkFlow(wfInstanceName, WFTypeC.ACTIVE);
                    wfDiag.objId = objectId;
                    wfDiag.nodes = new WFNode[tempWFDiag.nodes.Length];
                    wfDiag.matrix = new WFNodeMatrix();
                    wfDiag.matrix.assocs = new WFNodeAssoc[tempWFDiag.matrix.assocs.Length];
                    wfDiag.templateId = tempWFDiag.id;
                    wfDiag.templateName = tempWFDiag.name;

                    for (int i = 0; i < tempWFDiag.nodes.Length; i++)
                    {
                        WFNode node = new WFNode();
                        WFNode tempNode = tempWFDiag.nodes[i];
                        // The instance receives the template's node objects themselves, so every
                        // change made above to userId, userName, comment, properties and
                        // yesNoCondition carries over.
                        wfDiag.nodes[i] = tempNode;
                    }

                    // Copy the node-matrix from the temporary to our final workflow diagram
                    for (int i = 0; i < tempWFDiag.matrix.assocs.Length; i++) wfDiag.matrix.assocs[i] = tempWFDiag.matrix.assocs[i];

                    // Convert all special assignee nodes to normal ones
                    for (int i = 0; i < convertToAssigneeTasks.Count; i++)
                    {
                        WFNode node = (WFNode)convertToAssigneeTasks[i];
                        // Removal works on the instance, after nodes and associations are copied,
                        // using the id of each node whose User evaluated to "-".
                        removeWorkflowNode(wfDiag, node.id);
                    }

                    IDictionaryEnumerator wfIter;
                    wfIter = includeTasks.GetEnumerator();
                    while (wfIter.MoveNext())
                    {
                        WFNode workflowConnectNode = (WFNode)wfIter.Key;
                        WFDiagram templateDiag = null;   // Retrieve template-diagram and store final diagram
                        string workflowTemplate = (string)wfIter.Value;

                        // Each included template is read without a lock and spliced into the
                        // instance at its connecting node; the order follows Hashtable
                        // enumeration.
                        templateDiag = IndexServer.checkoutWorkFlow(workflowTemplate, WFTypeC.TEMPLATE, WFDiagramC.mbAll, LockC.NO);
                        insertWorkflow(templateDiag, wfDiag, workflowConnectNode);
                    }

                    // Map the collected ACL items onto the workflow
                    if (aclItemValues.Count > 0)
                    {
                        // Entries keep the "value|rest" form built while parsing, and
                        // castToAclItems turns them into the diagram's ACL.
                        string[] aclItems = (string[])aclItemValues.ToArray(typeof(string));
                        wfDiag.aclItems = castToAclItems(aclItems);
                    }

                    // This checkin creates the instance on the server, and its return value
                    // becomes the method's result.
                    wfInstId = IndexServer.checkinWorkFlow(wfDiag, WFDiagramC.mbAll, LockC.YES);
                }
            }
            catch (Exception x)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::CompileWorkflow() error occured: ", x);
                // checkException sees the error before it is rethrown with its original stack
                // trace.
                checkException(x);
                throw;
            }
            if (log.IsDebugEnabled) log.DebugFormat(string.Format("ELOIXWrapper::CompileWorkflow() leaving"));
            return wfInstId;
        }

        /// <summary>
        /// Opens the node for editing and closes the edit with the node's own name and comment,
        /// passing every successor id as the next nodes.
        /// </summary>
        public void ConfirmWorkflowNode(int workflowid, int nodeid)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::confirmWorkflowNode(" + workflowid.ToString() + "," + nodeid.ToString() + ") entering");
            try
            {
                lock (IndexServer)
                {
                    WFEditNode wfEditNode = IndexServer.beginEditWorkFlowNode(workflowid, nodeid, LockC.YES);
                    int[] intNextNodes = new int[wfEditNode.succNodes.Length];
                    // A node without successors yields an empty array.
                    for (int i = 0; i < intNextNodes.Length; i++) intNextNodes[i] = wfEditNode.succNodes[i].id;

                    IndexServer.endEditWorkFlowNode(workflowid, nodeid, false, false,
                        wfEditNode.node.name, wfEditNode.node.comment,
                        intNextNodes);
                }
            }
            catch (Exception generalException)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::confirmWorkflowNode() error occured: ", generalException);
                throw;
            }
            if (log.IsDebugEnabled) log.Debug("ELOIXWrapper::confirmWorkflowNode() leaving");
        }
        /// <summary>
        /// Both conversions delegate to ELOTools, where the multi-value encoding is defined.
        /// </summary>
        public string ConvertToMultiValueString(string[] data)
        {
            return ELOTools.ConvertToMultiValueString(data);
        }

        public string[] ConvertToMultiValueArray(string encodedString)
        {
            return ELOTools.ConvertToMultiValueArray(encodedString);
        }
        /**
         * Determines, whether the parent object contains documents. This method can be used
         * to check whether an a directory is empty. 
         * @param guidParent The GUID of the parent.
         * @param recursive If true the sub directories of the parent directory is also scanned.
         * If one of the sub directories contains documents the methods usually returns true.
         * @param useELOSearch If TRUE it uses ELOSearch, which is logically faster but doesn't go down the whole path tree(it usually just checks for the first level but does it very fast).
         * Is set by default to FALSE
         * @return True if there are documents, otherwise false. 
         */
        public bool ContainsDocument(string guidParent, bool recursive = false, bool useELOSearch = false)
        {
            bool docFound = false;
            int pageSize = 100; // default batch size
            FindResult res = null;
            List<string> subdirList = new List<string>();

            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::ContainsDocument({0}, {1})", guidParent, recursive);
            try
            {
                lock (IndexServer)
                {
                    // Searches the children of guidParent. useELOSearch asks the server for
                    // documents down to 200 levels in one call; the default path pages through
                    // children itself.
                    FindInfo findInfo = new FindInfo();

                    // 1. Find out all child nodes
                    FindChildren findChildren = new FindChildren();
                    SordZ flags = new SordZ();
                    flags = SordC.mbMin;
                    findChildren.parentId = guidParent;
                    findInfo.findChildren = findChildren;

                    if (useELOSearch)
                    {
                        // On this path a single returned document decides the result, and
                        // recursive is not used because subdirList stays empty.
                        findChildren.endLevel = 200;
                        FindByType findByType = new FindByType();
                        findByType.typeDocuments = true;
                        findInfo.findByType = findByType;
                        pageSize = 1;
                        res = m_eloix.findFirstSords(findInfo, pageSize, flags);
                        docFound = res.sords != null && res.sords.Length > 0;
                    }
                    else
                    {
                        // Pages hold 100 entries. For 250 children the loop asks for offsets 0,
                        // 100 and 200, with processed counting the entries seen so far.
                        res = m_eloix.findFirstSords(findInfo, pageSize, flags); // first lookup
                        int processed = 0;
                        while (true)
                        {
                            Sord[] sords = res.sords;
                            if (sords != null)
                            {
                                for (int i = 0; i < sords.Length; i++)
                                {
                                    int type = sords[i].type;
                                    // Sord types at or above SordC.LBT_DOCUMENT count as documents
                                    // and smaller ones as folders; the first document ends the
                                    // scan.
                                    if (type >= SordC.LBT_DOCUMENT) // hit
                                    {
                                        docFound = true; // something found in the directory
                                        break;
                                    }
                                    else if (recursive) // descend recursively
                                    {
                                        // Folders are only remembered here; they are searched
                                        // after this search has been closed.
                                        subdirList.Add(sords[i].guid);
                                    }
                                }
                                processed += sords.Length;
                                // The next page is fetched only while nothing has been found and
                                // the server reports more results.
                                if (!docFound && res.moreResults)
                                {
                                    res = m_eloix.findNextSords(res.searchId, processed, pageSize, flags); // fetch next page
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else // res = 0->no matching entries
                            {
                                break;
                            }
                        }
                    }

                    setIxOmitFlag();
                }
            }
            catch (Exception x)
            {
                if (log.IsErrorEnabled) log.ErrorFormat("ContainsDocument() error occured: ", x);
                checkException(x);
                throw;
            }
            finally
            {
                // don't forget to close the search
                if (res != null) m_eloix.findClose(res.searchId);
            }
            // 2. descend all subdirectories (depth first)
            for (int i = 0; !docFound && i < subdirList.Count; i++)
            {
                // Subfolders are checked depth first, outside the lock, with useELOSearch off;
                // each call opens and closes its own search, and the loop stops at the first hit.
                docFound = ContainsDocument(subdirList[i], recursive, false);
                if (docFound)
                {
                    break;
                }
            }
            return docFound;
        }

        /// <summary>
        /// Create an ECD-Link based on an ELORepositoryNode-Object; the arcname is determined by the Object itself
        /// </summary>
        /// <param name="repNode">A valid ELO-Object</param>
        /// <returns></returns>
        public string CreateECDLink(ELORepositoryNode repNode)
        {
            // Passes no archive name, so the three-argument overload fills it in from
            // GetArcName().
            return CreateECDLink(repNode.GUID, repNode.ID, null);
        }

        /// <summary>
        /// Create an ECD-Link based on the Global-Unique-ID(GUID) and the Object-ID; the arcname will be taken by the current ELO-RC-File (snetwork.ini)
        /// </summary>
        /// <param name="guid"> Global-Unique-ID(GUID) of a valid ELO-Object</param>
        /// <param name="id">Object-ID of a valid ELO-Object</param>
        /// <returns></returns>
        public string CreateECDLink(string guid, int id, string arcName = null)
        {
            // A null or empty arcName falls back to the current archive name.
            if (string.IsNullOrEmpty(arcName)) arcName = GetArcName();

            StringBuilder ecdLink = new StringBuilder();
            // Each AppendLine ends with Environment.NewLine. For archive "Main" and id 42, the
            // text is the lines EP, AMain, the guid prefixed with G, I42, WTOP and T.
            ecdLink.AppendLine("EP");

            ecdLink.AppendLine(string.Format("A{0}", arcName));
            ecdLink.AppendLine(string.Format("G{0}", guid));
            ecdLink.AppendLine(string.Format("I{0}", id));

            ecdLink.AppendLine("WTOP");
            ecdLink.AppendLine("T");

            return ecdLink.ToString();
        }

        public string CreateELOMobileProfile(string webServerURL = null, string userName = null, string password = null)
        {
            Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOMobileProfile profile = new Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOMobileProfile();

            // Null takes the configured user, an empty string leaves the profile's default
            // untouched, and any other value is used as given. The password follows the same rule.
            if(userName == null) profile.User = m_config.UserName;
            else if(!"".Equals(userName)) profile.User = userName;

            if (password == null) profile.Password = m_config.Password;
            else if (!"".Equals(password)) profile.Password = password;

            profile.Name = GetArcName();
            // The server is set even when webServerURL is null, and the profile is returned as the
            // JSON from ToJson.
            profile.Server = webServerURL;

            return profile.ToJson();
        }

        /* Creates a subfolder within a valid directory and returns that ELO object ID to the caller. */
        public string CreateFolder(string guidParent, string shortName, string kfName)
        {
            string guidSord = "";
            log.DebugFormat("ELOIXWrapper::createFolder(" + guidParent + "," + shortName + "," + kfName + ") entering");
            try
            {
                lock (IndexServer)
                {
                    // The new folder's type is the parent's type plus one, with 9999 counted as 0.
                    // A parent of type 2 gives 3; a parent of type 9999 gives 1.
                    int crType = GetSordType(guidParent);
                    if (crType == 9999)
                        crType = 0;
                    // Uses the configured StructureMaskID, or null without configuration; the mask
                    // is replaced below by the one found for kfName.
                    EditInfo ei = m_eloix.createSord(guidParent, (m_config != null) ? m_config.StructureMaskID.ToString() : null, EditInfoC.mbSord);
                    Sord sord = ei.sord;
                    SordZ flags = new SordZ();
                    int kfNum = LookupMaskName(kfName);
                    flags.bset |= 2L;
                    flags.bset |= 32L;
                    flags.bset |= 8192L;
                    flags.bset |= 4L;
                    flags.bset |= 8L;
                    sord.name = shortName;
                    sord.mask = kfNum;
                    sord.type = crType + 1;
                    int objId = m_eloix.checkinSord(sord, flags, LockC.NO);
                    // The GUID read from the sord after checkin is the result; objId is only
                    // logged.
                    guidSord = sord.guid;

                    log.InfoFormat("createFolder resulted with ObjectID:=" + objId.ToString() + ", ObjectGUID:=" + guidSord);
                    setIxOmitFlag();
                }
            }
            catch (Exception x)
            {
                log.ErrorFormat("createFolder() error occured");
                log.ErrorFormat(x.ToString());
                checkException(x);
                throw x;
            }
            return guidSord;
        }
        /* Create an Post-IT-Note; the default Post-It-Note-Template will be used. Less options are available. */
        public ELONote CreateNote(string guidParent)
        {
            ELONote repNote = null;
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::CreateNote(guidParent := {0}) entering", guidParent);
            try
            {
                lock (IndexServer)
                {
                    // The note is created for guidParent and wrapped together with this wrapper;
                    // nothing is checked in here.
                    Note note = m_eloix.createNote(guidParent);
                    repNote = new ELONote(note, this);
                }
            }
            catch (Exception generalError)
            {
                if (log.IsErrorEnabled) log.Error("CreateNote() error occured: ", generalError);
                checkException(generalError);
                throw;
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::CreateNote() leaving");
            return repNote;
        }
        public ELORepositoryNode CreateNode(string guidParent)
        {
            return CreateNode(guidParent, false);
        }

        /// <summary>
        /// Create a new node within the Archive with it's form.<br/>
        /// NOTE: This function is extended in 25.1.26051.1312. 
        /// In case you pass a valid maskId, you can create objects without forms to be used internally.<br/>
        /// <note type="important">When passing a maskId make sure that the <see cref="EloixClient.IndexServer.EditInfoC.mbSord"/> doesn't contain flag 
        /// <see cref="EloixClient.IndexServer.EditInfoC.SORD_COPY_KEYS"/> as this throws an error with the NodeId</note>
        /// </summary>
        /// <param name="guidParent"></param>
        /// <param name="localized"></param>
        /// <param name="maskId">NOTE: The parameter is available from 25.1.26051.1312 onwards</param>
        /// <returns></returns>
        public ELORepositoryNode CreateNode(string guidParent, bool localized, string maskId)
        {
            ELORepositoryNode repNode = null;

            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::CreateNode(" + guidParent + "," + guidParent + ") entering");
            try
            {
                lock (IndexServer)
                {
                    // A null or empty maskId falls back to the configured StructureMaskID, or to
                    // null without configuration.
                    if (string.IsNullOrEmpty(maskId)) maskId = (m_config != null) ? m_config.StructureMaskID.ToString() : null;
                    EditInfo editinfo = m_eloix.createSord(guidParent, maskId, EditInfoC.mbSord);

                    // localized selects the localized node type. Both types are built without a
                    // wrapper, which is assigned right after.
                    if (localized)
                        repNode = new ELORepositoryNodeLocalized(editinfo.sord, EditInfoC.mbSord.sordZ, null);
                    else
                        repNode = new ELORepositoryNode(editinfo.sord, EditInfoC.mbSord.sordZ, null);

                    repNode.IXWrapper = this;
                    setIxOmitFlag();
                }
            }
            catch (Exception generalError)
            {
                if (log.IsErrorEnabled) log.ErrorFormat("CreateNode() error occured: ", generalError);
                checkException(generalError);
                throw;
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::CreateNode() leaving");
            return repNode;
        }

        /// <summary>
        /// Create a new node within the Archive with it's form.
        /// </summary>
        /// <param name="guidParent"></param>
        /// <param name="localized"></param>
        /// <returns></returns>
        public ELORepositoryNode CreateNode(string guidParent, bool localized)
        {
            return CreateNode(guidParent, localized, null);
        }

        public void CopyMetaData(int sourceid, int targetid, string[] fieldList)
        {
            // Forwards the numeric ids as strings to the string overload.
            CopyMetaData(sourceid.ToString(), targetid.ToString(), fieldList);
        }

        /// <summary>
        /// Allows to copy keywords one to another; redmines issue #60132.
        /// </summary>
        /// <param name="sourceid">Repository-ID to read from</param>
        /// <param name="targetid">Repository-ID to write to</param>
        /// <param name="fieldList">List of strings, each describing a field ELORepositoryNode to copy. It's squential due to an optimized processing.</param>
        public void CopyMetaData(string sourceid, string targetid, string[] fieldList)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::CopyMetaData(sourceid:={0}, targetid:={1}) entering", sourceid, targetid);

            try
            {
                // Both nodes are read before anything changes, so a failed read leaves the target
                // untouched.
                ELORepositoryNode sourceNode = ReadNode(sourceid.ToString());
                ELORepositoryNode targetNode = ReadNode(targetid.ToString());

                for (int i = 0; i < fieldList.Length; i++)
                {
                    string keyName = fieldList[i];
                    // A field that is missing or null in the source is skipped, so the target
                    // keeps its existing value.
                    string keyValue = sourceNode.Keys.GetValue(keyName, (string)null);

                    if (keyValue == null)
                    {
				        continue;
			        }

                    // Only the target name is renamed; the source is still read under "JOB". If a
                    // field is listed twice, the later write wins.
                    if (keyName.CompareTo("JOB") == 0) keyName = "JOBNR";  // JOB in ELO system is named JOBNR
                    targetNode.Keys.SetValue(keyName, keyValue);
                }

                // There is one WriteNode after all fields; with an empty fieldList, the unchanged
                // target is still written.
                WriteNode(targetNode);
            }
            catch (Exception generalError)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::CopyMetaData() error occured: ", generalError);
                checkException(generalError);
                throw;
            }

            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::CopyMetaData() leaving");
        }

        /**
         * I know the following hack is not that nice as one could expect from a directory abstraction lib, but it works fine and we don't need to do a DB access.
         */
        public ELORepositoryNode CreateDocument(string guidParent)
        {
            ELORepositoryNode repNode = null;

            log.DebugFormat("ELOIXWrapper::CreateNode(" + guidParent + "," + guidParent + ") entering");
            try
            {
                lock (IndexServer)
                {
                    // Prepares a new document entry under guidParent with mask "0" and the
                    // document-and-attachment member set. The node keeps this wrapper, but nothing
                    // is checked in here.
                    EditInfo editinfo = m_eloix.createDoc(guidParent, "0", null, EditInfoC.mbSordDocAtt);
                    repNode = new ELORepositoryNode(editinfo.sord, EditInfoC.mbSordDocAtt.sordZ, this);
                    setIxOmitFlag();  // Prevent ELO from indexing the object
                }
            }
            catch (Exception generalError)
            {
                if (log.IsErrorEnabled) log.ErrorFormat("CreateDocument() error occured: ", generalError);
                checkException(generalError);
                throw;
            }
            return repNode;
        }

        public void CreateReference(string guidObject, string guidParent)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::CreateReference(" + guidObject + "," + guidParent + ") entering");
            try
            {
                lock (IndexServer)
                {
                    // Links guidObject under guidParent by reference.
                    m_eloix.refSord(string.Empty, guidParent, guidObject, 0);
                    setIxOmitFlag();
                }
                log.InfoFormat("Reference installed successfully. GuidObject := {0}, GuidParent := {1}", guidObject, guidParent);
            }
            catch (Exception x)
            {
                string sError = x.Message;
                // An error message containing both "relation" and "ixparent" is taken to mean the
                // reference already exists. It is logged and swallowed, so repeating the call for
                // the same pair does not throw; all other errors are rethrown.
                if (sError.IndexOf("relation") != -1 && sError.IndexOf("ixparent") != -1)
                {
                    log.ErrorFormat("Reference already existing. GuidParent := {0}", guidParent);
                }
                else
                {
                    log.ErrorFormat("ELOIXWrapper::CreateReference() error occured. GuidObject := {0}, GuidParent := {1}", guidObject, guidParent);
                    log.ErrorFormat(x.ToString());
                    checkException(x);
                    throw;
                }
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::createReference() leaving");
        }

        public ELOReminder CreateReminder(string guidParent)
        {
            // Prepares a reminder for guidParent and stamps CreateDate with the local time;
            // nothing is checked in here.
            Reminder reminder = m_eloix.createReminder(guidParent);
            ELOReminder result = new ELOReminder(reminder);
            result.CreateDate = DateTime.Now;
            return result;
        }

        public int CreateReminder(string guidObject, DateTime dueDate, string senderName, string receiverName, string shortDescription)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::createReminder(" + guidObject + "," + getISODate(dueDate) + "," + senderName + ",receiverName) entering");

            int reminderId = -1;
            lock (IndexServer)
            {
                Reminder reminder = m_eloix.createReminder(guidObject);
                // The due date is sent as an ISO string built by GetISODate.
                reminder.promptDateIso = GetISODate(dueDate);
                reminder.senderName = senderName;
                reminder.receiverName = receiverName;
                reminder.name = shortDescription;

                int[] reminderIds = m_eloix.checkinReminder(reminder, null, false, LockC.NO); // !IMPORTANT. @see ELODIR-20

                // An empty id array leaves the result at -1. This overload has no catch, so server
                // errors reach the caller without logging or checkException.
                if (reminderIds.Length != 0)
                {
                    reminderId = reminderIds[0];
                    if (log.IsInfoEnabled) log.InfoFormat("checkinReminder() result: " + reminderId.ToString());
                }
                setIxOmitFlag();
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::createReminder() leaving");
            return reminderId;
        }

        public string CreateRepositoryPath(string arcPath, string delimiter)
        {
            return CreateRepositoryPath(arcPath, delimiter, null, null);
        }

        public string CreateRepositoryPath(string arcPath, string delimiter, string sortOrder)
        {
            return CreateRepositoryPath(arcPath, delimiter, sortOrder, null);
        }

        public string CreateRepositoryPath(string arcPath, string delimiter, string sortOrder, string arcIndex)
        {
            return CreateRepositoryPath(arcPath, delimiter, sortOrder, arcIndex, null);
        }

        public string CreateRepositoryPath(string arcPath, string delimiter, string sortOrder, string arcIndex, string startParent)
        {
            // All four overloads end here, with omitted arguments passed as null. They delegate to
            // LookupRepositoryPath with its third argument fixed to true.
            return LookupRepositoryPath(arcPath, delimiter, true, sortOrder, arcIndex, startParent);
        }
        #endregion
    }
}
