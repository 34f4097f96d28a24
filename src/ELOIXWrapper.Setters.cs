/*
 * Changes single properties of repository objects and server records: counters, an object's mask
 * and index values, its replication set, type and short name, a user's password and a workflow
 * node's text. The file also starts workflows and forwards document storage. Most methods take the
 * IndexServer lock, read the record, change it, check it back in and then usually call
 * setIxOmitFlag. Where they catch, failures are logged, passed to checkException and rethrown.
 * Both counter methods check the counter out with LockC.YES and use a finally block to check it in
 * again while the array is still set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Web;
using System.Xml.XPath;
using EloixClient.IndexServer;
using log4net;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper :
        IELOIXWrapper ,
        IDisposable,
        IELOHasIxInterface
    {
        /// <summary>
        /// Increments or sets a counter in ELO
        /// </summary>
        /// <param name="name"></param>
        /// <param name="counterValue"></param>
        /// <param name="compareValue">Optional: If a compareValue is specified and the current value does not match the compareValue, the method will fail. 
        /// This can be used to guarantee that no race conditions occure)</param>
        public void SetCounter(string name, int counterValue, int? compareValue)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::SetCounter({0}, {1}) entering", name, counterValue);

            lock (IndexServer)
            {
                // Method call 
                CounterInfo[] ci = null;
                try
                {
                    // Checks the counter out with LockC.YES without moving it on; compareValue is
                    // tested against the value read here.
                    ci = IndexServer.checkoutCounters(new string[] { name }, false, LockC.YES);
                    if ( ci != null && ci.Length > 0 )
                    {
                        int currValue = ci[0].value;
                        if( compareValue != null )
                        {
                            // A mismatch, such as compareValue 41 while the counter holds 42,
                            // throws before anything is written, and the finally block checks the
                            // counter in with 42 as read.
                            if (currValue != compareValue.Value)
                                throw new Exception ( string.Format("Compare values do not match {0} <> {1}" , compareValue.Value, currValue));
                        }
                        ci[0].value = counterValue;
                        // Writes the new value; ci is still non-null, so the finally block checks
                        // the same values in a second time.
                        IndexServer.checkinCounters(ci, LockC.YES);
                    }
                    else
                        throw new Exception (string.Format("Counter '{0}' not available", name) );
                }
                catch (Exception ex)
                {
                    log.Error("ELOIXWrapper::SetCounter() error occured: ", ex);
                    checkException(ex);
                    throw;
                }
                finally
                {
                    if (ci != null)
                    {
                        try
                        {
                            // Errors of this second checkin are ignored, so they neither mask an
                            // exception already on its way out nor fail a call that has succeeded.
                            IndexServer.checkinCounters(ci, LockC.YES);
                        }
                        catch(Exception )
                        {
                        }
                    }
                }
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::SetCounter() leaving");
        }

         /// <summary>
        /// Increments or sets a counter in ELO
        /// </summary>
        /// <param name="name"></param>
        /// <returns>The new counter Value on the SourceObject</returns>
        public string SetCounterValueOnObject( string guidObject, string groupName, string counterName, bool overwrite, string valueTemplate )
        {        
            // Read without a lock; the node is written back by WriteNode below.
            ELORepositoryNode rn = this.ReadNode(guidObject);
            ELOObjectKey key = rn.Keys[groupName];
            // With no counter name, the index field's group name doubles as the counter's name.
            if (String.IsNullOrEmpty(counterName))
                counterName = groupName;

            // A missing key or an empty value counts as free; a filled one is replaced only when
            // overwrite is true.
            if (key != null && !string.IsNullOrEmpty(key.Value) && !overwrite)
                throw new Exception("Value already existing in " + groupName + ". Specify overwrite to reset the value.");
  
            CounterInfo[] ci = null;
            string sRet = null;
            try
            {
                // Checks the counter out with LockC.YES before GetCounter moves it on, so ci holds
                // the value from before the increment.
                ci = IndexServer.checkoutCounters(new string[] { counterName }, false, LockC.YES);
                // GetCounter returns the value before its increment, and that value is what the
                // object receives.
                int value = GetCounter(counterName, true);

                if ( string.IsNullOrEmpty(valueTemplate) )
                {
                    valueTemplate = "{0}";
                }

                // The template gets the counter value as argument {0}: with "INV-{0:D5}" and 42
                // the field becomes "INV-00042", and an empty template yields just "42".
                sRet = string.Format(valueTemplate, value);
             
                rn.Keys.SetValue(groupName, sRet);
                WriteNode(rn);
                
                // The counter is checked in as value + 1, one past the number used, and ci is
                // cleared so the finally block does nothing more.
                ci[0].value = value + 1;
                IndexServer.checkinCounters(ci, LockC.YES);
                ci = null;
            }
            finally
            {
                // ci is still set here only when a step above failed; checking the counters in as
                // read at checkout writes back the value from before GetCounter's increment.
                if (ci != null)
                {
                    IndexServer.checkinCounters(ci, LockC.YES);
                }
            }

            return sRet;
        }

        /// <summary>
        /// Sets the KeywordingForm on an Object
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="kfName"></param>
        public void SetKeywordingForm(string guid, string kfName)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::SetKeywordingForm(" + guid + "," + kfName + ") entering");
            // TickCount is read here and subtracted in the closing debug line to log the duration
            // in milliseconds.
            int iStartMs = Environment.TickCount;


            try
            {
                lock (IndexServer)
                {
                    int iKeywordingFormId = -1;

                    // A numeric name is taken as the mask id, so "12" gives 12; any other text is
                    // looked up as a mask name to get its id.
                    if (isNumeric(kfName))
                    {
                        iKeywordingFormId = int.Parse(kfName);
                    }
                    else
                    {
                        // get kf_id from its name
                        DocMaskZ docMaskZ = new DocMaskZ();
                        docMaskZ.bset = 1L;
                        // Checks the mask out without a lock and with the member selection built
                        // above; only its id is read from it.
                        DocMask docMask = m_eloix.checkoutDocMask(kfName, docMaskZ, LockC.NO);
                        iKeywordingFormId = docMask.id;
                    }
               
                    // Method call

                    // checkout sord
                    EditInfo editInfo = m_eloix.checkoutSord(guid, EditInfoC.mbSord, LockC.YES);
                    Sord so = editInfo.sord;
                    // Only mask is changed; the checkin writes back the index part of the sord
                    // (SordC.mbAllIndex) with the new mask id.
                    so.mask = iKeywordingFormId;

                    m_eloix.checkinSord(so, SordC.mbAllIndex, LockC.YES);
                    setIxOmitFlag();
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("SetKeywordingForm() error occured");
                log.ErrorFormat(ex.ToString());
                checkException(ex);
                throw ex;
            }
            log.DebugFormat("ELOIXWrapper::SetKeywordingForm() exiting [Duration:=" + (Environment.TickCount - iStartMs).ToString() + "]");
        }

        /// <summary>
        /// setKeywordingFormElement
        /// </summary>
        /// <param name="guidObject"></param>
        /// <param name="indexName"></param>
        /// <param name="indexValue"></param>
        public void SetKeywordingFormElement(string guidObject, string indexName, string indexValue)
        {
            // Wraps one name and one value in one-element arrays for the overload below.
            SetKeywordingFormElement(guidObject, new string[] { indexName }, new string[] { indexValue });
        }

        /// <summary>
        /// setKeywordingFormElement
        /// </summary>
        /// <param name="guidObject"></param>
        /// <param name="indexNames"></param>
        /// <param name="indexValues"></param>
        public void SetKeywordingFormElement(string guidObject, string[] indexNames, string[] indexValues)
        {
            try
            {
                lock (IndexServer)
                {
                    Sord so = null;
                    // Method call
                    EditInfo editinfo = m_eloix.checkoutSord(guidObject, EditInfoC.mbSord, LockC.YES);
                    so = editinfo.sord;
                    // Starts with every requested name; each name matched to an index field is
                    // removed, so whatever is left was not found.
                    StringCollection scMissingIndexNames = new StringCollection();
                    scMissingIndexNames.AddRange(indexNames);
                    int retVal;

                    for (int i = 0; i < so.objKeys.Length; i++)
                    {
                        ObjKey ok = so.objKeys[i];

                        for (int j = 0; j < indexNames.Length; j++)
                        {
                            // Names compare without regard to case. At the first match the value
                            // is converted by ConvertToMultiValueArray and the inner loop stops,
                            // so a name given twice is removed only once and then reported
                            // missing.
                            if (0 == string.Compare(ok.name, indexNames[j], true))
                            {
                                ok.data = ConvertToMultiValueArray(indexValues[j]);
                                scMissingIndexNames.Remove(indexNames[j]);
                                break;
                            }
                        }
                    }

                    // The sord is checked in before the missing names are tested, so the fields
                    // that did match are saved even when the method then throws.
                    retVal = m_eloix.checkinSord(so, SordC.mbAllIndex, LockC.YES);

                    if( scMissingIndexNames.Count >0 )
                    {
                        string[] sarrMissingIndexNames = new string[scMissingIndexNames.Count];
                        scMissingIndexNames.CopyTo(sarrMissingIndexNames, 0);
                        // Lists the unmatched names joined by ';', for example "Missing index
                        // names: INVNO;DATE".
                        throw new Exception("Missing index names: " + string.Join(";", sarrMissingIndexNames));
                    }

                    setIxOmitFlag();
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("setKeywordingFormElement() error occured");
                log.ErrorFormat(ex.ToString());
                checkException(ex);
                throw ex;
            }
        }


        /// <summary>
        /// Adds replInfos to an object
        /// </summary>
        /// <param name="guidObject"></param>
        /// <param name="replsetid"></param>
        /// <param name="recursive"></param>
        /// <param name="checklogic"></param>
        public void SetReplInfo(string guidObject, int[] replsetid, ReplSetMode replsetmode, bool recursive, bool checklogic)
        {
            try
            {
                lock (IndexServer)
                {
                    // Method call 
                    EditInfo ei;
                    Sord s;
                    // Checked out with LockC.YES; both branches below check it in again.
                    ei = m_eloix.checkoutSord(guidObject, EditInfoC.mbSord, LockC.YES);
                    s = ei.sord;

                    // A sord without replication words is treated as 64 zero words, that is, as in
                    // no replication set.
                    int[] orgReplSet = s.replSet.dw == null ? new int[64] : s.replSet.dw;
                    int[] newReplSet = new int[64];

                    // Replace starts from all-zero words and sets only the given bits; any other
                    // mode edits a copy of the current set.
                    if (replsetmode == ReplSetMode.Replace)
                    {
                        for (int lauf = 0; lauf < replsetid.Length; lauf++)
                        {
                            // Set id n lives in word n / 32 at bit n % 32, so id 37 is bit 5 of
                            // word 1, the mask 32. Ids beyond 2047 fall outside the 64 words and
                            // throw.
                            int index = getReplIndex(replsetid[lauf]);
                            int pow = getReplPow(replsetid[lauf]);

                            newReplSet[index] = newReplSet[index] | (int)System.Math.Pow(2.0, pow);
                        }
                    }
                    else
                    {
                        // The copy keeps orgReplSet unchanged for the comparison below, even when
                        // it is the sord's own array.
                        Array.Copy(orgReplSet, newReplSet, newReplSet.Length);

                        for (int lauf = 0; lauf < replsetid.Length; lauf++)
                        {
                            int index = getReplIndex(replsetid[lauf]);
                            int pow = getReplPow(replsetid[lauf]);

                            // Add ORs the bit in; any other mode clears it with AND NOT.
                            if ((ReplSetMode.Add == replsetmode))
                                newReplSet[index] = newReplSet[index] | (int)Math.Pow(2.0, pow);
                            else
                                newReplSet[index] = newReplSet[index] & ~(int)Math.Pow(2.0, pow);
                        }
                    }

                    // Only a changed set is written with all members; an unchanged one is checked
                    // in with SordC.mbOnlyUnlock, so the lock taken at checkout is still given
                    // back.
                    if (compareIntArray(orgReplSet, newReplSet) != 0)
                    {
                        s.replSet.dw = newReplSet;

                        m_eloix.checkinSord(s, SordC.mbAll, LockC.YES);
                    }
                    else m_eloix.checkinSord(s, SordC.mbOnlyUnlock, LockC.YES);

                    setIxOmitFlag();
                }
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled) log.Error("SetReplInfo() error occured: ", ex);
                checkException(ex);
                throw;
            }
        }

        /// <summary>
        /// Changes the Sordtype on an Object
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="sordType"></param>
        public void SetSordType(String guid, int sordType)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::SetSordType(" + guid + "," + sordType.ToString() + ") entering");
            int iStartMs = Environment.TickCount;

            try
            {
                lock (IndexServer)
                {
                    // Method call 
                    Sord so;
                    EditInfo ei = m_eloix.checkoutSord(guid, EditInfoC.mbSord, LockC.YES);
                    so = ei.sord;
                    // Only type is changed before the sord is checked in with the lean member set
                    // and LockC.YES.
                    so.type = sordType;

                    int retVal = m_eloix.checkinSord(so, SordC.mbLean, LockC.YES);
                }
                log.InfoFormat("SetSordType successfully done on ObjectGUID:=" + guid);
                setIxOmitFlag();
            }
            catch (Exception ex)
            {
                log.Error("SetSordType() error occured: ", ex);
                checkException(ex);
                throw;
            }
            log.DebugFormat("ELOIXWrapper::SetSordType() exiting [Duration:=" + (Environment.TickCount - iStartMs).ToString() + "]");
        }

        /// <summary>
        /// Changes the Short Description of an Object
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="value"></param>
        public void SetShortDescription(string guid, string value)
        {
            log.DebugFormat("ELOIXWrapper::setShortDescription(" + guid + "," + value + ") entering");
            int iStartMs = Environment.TickCount;

            try
            {
                lock (IndexServer)
                {
                    // Method call 
                    Sord so;
                    EditInfo ei = m_eloix.checkoutSord(guid, EditInfoC.mbSord, LockC.YES);
                    so = ei.sord;
                    // The short description is the sord's name member; the checkin works as in
                    // SetSordType.
                    so.name = value;
                    int retVal = m_eloix.checkinSord(so, SordC.mbLean, LockC.YES);
                }
                log.InfoFormat("setShortDescription successfully done on ObjectGUID:=" + guid);
                setIxOmitFlag();
            }
            catch (Exception ex)
            {
                log.Error("setShortDescription() error occured: ", ex);
                checkException(ex);
                throw;
            }
            log.DebugFormat("ELOIXWrapper::setShortDescription() exiting [Duration:=" + (Environment.TickCount - iStartMs).ToString() + "]");
        }

         /// <summary>
        /// Sets or Changes the Password for an User
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public void SetUserPassword(string userName, string password)
        {
            int iStartMs = Environment.TickCount;
            // Looked up without a lock; exactly one user must match, and zero or several throw
            // before anything is written.
            UserInfo[] ui = m_eloix.checkoutUsers(new string[] { userName }, CheckoutUsersC.BY_IDS, LockC.NO);

            if (ui.Length == 1)
            {
                ui[0].pwd = password;
                ui[0].userProps[3] = "";

                m_eloix.checkinUsers(ui, CheckinUsersC.WRITE_PASSWORD, LockC.NO);
                setIxOmitFlag();
            }
            else if (ui.Length > 1)
            {
                throw new Exception(string.Format("Error setting password on multiple users having the name '{0}'", userName));
            }
            else
            {
                throw new Exception(string.Format("Error setting password on user '{0}'. No user applying name criteria", userName));
            }

            // m_duration is set only when the password was written; a throw leaves the previous
            // value.
            m_duration = Environment.TickCount - iStartMs;
        }

        public int SetWorkflowText(int workflowid, int nodeid, string text)
        {
            int retVal = -1;
            log.DebugFormat("ELOIXWrapper::SetWorkflowText(workflowid:={0}, nodeid:={1}, text:={2}) entering", workflowid, nodeid, text);


            try
            {
                lock (IndexServer)
                {
                    WFDiagramZ diagramZ = EloixClient.IndexServer.WFDiagramC.mbAll;
                    // Loads the active workflow with all members and without a lock; the node is
                    // then found by id in a linear pass.
                    WFDiagram wfDiagram = m_eloix.checkoutWorkFlow(workflowid.ToString(), EloixClient.IndexServer.WFTypeC.ACTIVE, diagramZ, EloixClient.IndexServer.LockC.NO);
                    WFNode node = null;
                    for (int i = 0; i < wfDiagram.nodes.Length; i++)
                    {
                        if (wfDiagram.nodes[i].id == nodeid)
                        {
                            node = wfDiagram.nodes[i];
                            break;
                        }
                    }

                    // An id that is not among the nodes throws before anything is checked in.
                    if (node == null)
                        throw new Exception(string.Format("NodeID := {0} not present in Workflow with id #{1}", nodeid, workflowid));

                    // The text replaces the node's name, and the whole diagram is checked in
                    // again.
                    node.name = text;
                    retVal = m_eloix.checkinWorkFlow(wfDiagram, diagramZ, LockC.NO);

                    log.InfoFormat(string.Format("SetWorkflowText succeeded on WorkflowID:={0}, FlowID:={1} --> Retval := {2}", workflowid, nodeid, text));
                }

                // The checkin result is replaced by 1, and every failure rethrows, so callers get
                // 1 or an exception, never -1.
                retVal = 1;

            }
            catch (Exception ex)
            {
                log.Error("ELOIXWrapper::SetWorkflowText() error occured: ", ex);
                checkException(ex);
                throw;
            }
            log.DebugFormat("ELOIXWrapper::SetWorkflowText() leaving");
            return retVal;
        }


        public void StartBackgroundLogin()
        {
            // pollerThreadMain reads this flag. While the connection is null it retries Login, and
            // after a failed ticket check it fires "Disconnected" and keeps running instead of
            // ending.
            m_backgroundLogin = true;
            m_poller = new ELOIXPoller(this);
        }

        /// <summary>
        /// Starts a new Workflowinstance on an object
        /// </summary>
        /// <param name="objectGuid"></param>
        /// <param name="workflowName"></param>
        /// <param name="workflowInstanceName"></param>
        /// <param name="replaceUserNames"></param>
        public int StartWorkflow(string objectGuid, string workflowName, string workflowInstanceName, string[] replaceUserNames)
        {
            int retVal = -1;

            try
            {
                lock (IndexServer)
                {
                    // startWorkFlow takes the template name, the instance name and the object; its
                    // result is the return value unless users are replaced below.
                    retVal = m_eloix.startWorkFlow(workflowName, workflowInstanceName, objectGuid);

                    // replaceUserNames must not be null; an empty array skips the second checkout.
                    if (replaceUserNames.Length > 0)
                    {
                        WFDiagram wfDiagram = m_eloix.checkoutWorkFlow(retVal.ToString(), WFTypeC.ACTIVE, WFDiagramC.mbAll, LockC.YES);
                        WFNode[] nodes = wfDiagram.nodes;
                        int counter = 0;
                        for (int h = 0; h < nodes.Length; h++)
                        {
                            WFNode node = nodes[h];
                            // The array holds pairs of numeric user ids, from then to. Every pair
                            // is tried on every node in order, so with "5","9","9","12" a node of
                            // user 5 ends at user 12. An odd count or a non-number throws.
                            for (int g = 0; g < replaceUserNames.Length; g += 2)
                            {
                                int iUserIdFrom = int.Parse(replaceUserNames[g]);
                                int iUserIdTo = int.Parse(replaceUserNames[g + 1]);

                                if (node.userId == iUserIdFrom)
                                {
                                    node.userId = iUserIdTo;
                                    counter++;
                                }

                            }
                        }
                        // With replacements, the return value becomes checkinWorkFlow's result
                        // instead of the id from startWorkFlow.
                        retVal = m_eloix.checkinWorkFlow(wfDiagram, WFDiagramC.mbAll, LockC.YES);
                    }

                    setIxOmitFlag();

                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("startWorkflow() error occured");
                log.ErrorFormat(ex.Message);
                checkException(ex);
                throw ex;
			}
            
			return retVal;
        }


        /// <summary>
        /// Starts a workflow
        /// </summary>
        /// <param name="guid">Uuid which shall run through workflow</param>
        /// <param name="wfTemplate">Workflow template name</param>
        /// <param name="wfInstanceName">Workflow instance name</param>
        /// <returns>Workflow identification number</returns>
        public int StartWorkflow(string guid, string wfTemplate, string wfInstanceName)
        {
            // Calls startWorkFlow directly: there is no IndexServer lock, logging or
            // checkException, and the omit flag is not set.
            return m_eloix.startWorkFlow(wfTemplate, wfInstanceName, guid);
        }

        public string StoreDocument(string docFileName, string sigFileName, string shortName, string memoText, DateTime insertDate, DateTime externalDate, string keywordingFormName, string[] keywordingFormIndexes, string[] keywordingFormValues, string parentGuid, String aclItems)
        {
            // Same as the overload below, with a fresh ELOTransferStatus that the caller never
            // sees.
            return StoreDocument(docFileName, sigFileName, shortName, memoText, insertDate, externalDate, keywordingFormName, keywordingFormIndexes, keywordingFormValues, parentGuid, aclItems, new ELOTransferStatus());
        }


        public string StoreDocument(string docFileName, string sigFileName, string shortName, string memoText, DateTime insertDate, DateTime externalDate, string keywordingFormName, string[] keywordingFormIndexes, string[] keywordingFormValues, string parentGuid, String aclItems, ELOTransferStatus transferStatus)
        {
            // Packs the arguments, in order, into one ELOStoreDocumentParameters and hands it to
            // the overload that takes it.
            return StoreDocument(new ELOStoreDocumentParameters(docFileName, sigFileName, shortName, memoText, insertDate, externalDate, keywordingFormName, keywordingFormIndexes, keywordingFormValues, parentGuid, aclItems, transferStatus));
        }
    }

}
