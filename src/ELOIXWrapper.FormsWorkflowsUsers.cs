/*
 * Wraps index-server calls for web forms, workflows, users and groups. GetWebForm locates a form
 * folder under a fixed archive path and checks it out to read its GUID and owning solution. It
 * then downloads each child as either an HTML template or a .properties caption file, and
 * afterwards merges solution-level caption files. Most workflow methods check out a diagram, or
 * page through workflow searches 200 entries at a time, while holding a lock on IndexServer; the
 * user and group methods lock on m_eloix or IndexServer. Membership checks and HasAccess build on
 * checkoutUsers results that castToUserInfo converts.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Belveza.Parsers.Expressions;
using System.Runtime.InteropServices;
using System.Net;
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Shared.Objects;

using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS 
{
	public partial class ELOIXWrapper
	{
        /// <summary>
        /// Retrieves title, content, and path of a Web Form stored in an archive.
        /// </summary>
        /// <param name="formName">Name of the form. e.g. WFCMDL.FORM.DEFAULT</param>
        /// <param name="throwEx">If true if form is invalid an exception will be thrown.</param>
        /// <returns>A Web Form definition object for local store.</returns>
        public FormDefinition GetWebForm(string formName, bool throwEx = false)
        {
            // Both folders are always tried in this order and the loop does not stop after a hit.
            // A form present in both folders therefore gets templates appended from each, and the
            // second folder's GUID and solution name overwrite the first's.
            string[] formFolders = new string[] { "Forms", "Forms Custom" };
            string wfBasePath = "ARCPATH[(E10E1000-E100-E100-E100-E10E10E10E00)]:/ELOwf Base";
            FormDefinition form = new FormDefinition();
            form.Name = formName;
            for (int i = 0; i < formFolders.Length; i++)
            {
                ELOFindOptions findOptions = new ELOFindOptions();
                // The parent ID is an archive path, e.g. the base path followed by
                // "/Forms/WFCMDL.FORM.DEFAULT" on the first pass and "/Forms
                // Custom/WFCMDL.FORM.DEFAULT" on the second.
                findOptions.ParentID = wfBasePath + "/" + formFolders[i] + "/" + formName;
                try
                {
                    // The extra member bits are OR'ed into the lean member set before the
                    // checkout. If this checkout throws, the catch below skips the rest of this
                    // folder's pass.
                    SordZ sordZ = new SordZ(SordC.mbLean.bset | 576460752303423488L);
                    Sord parentDoc = IndexServer.checkoutSord(findOptions.ParentID, sordZ, LockC.NO);
                    // Only the first reference path is inspected; an object without reference
                    // paths keeps an empty SolutionName, so the solution caption lookup further
                    // down is skipped.
                    if (parentDoc.refPaths != null && parentDoc.refPaths.Length > 0)
                    {
                        ArcPath arcPath = parentDoc.refPaths[0];
                        // The solution name is taken by position from the end of the path. E.g. a
                        // path ending in "Business Solutions", "hr", "ELOwf Base", "Forms" has
                        // "Business Solutions" at Length-4, which contains the marker
                        // case-insensitively, so "hr" at Length-3 becomes the solution name. Paths
                        // shorter than four entries are never checked.
                        if (arcPath.path.Length >= 4 && arcPath.path[arcPath.path.Length - 4].name.ToLower().Contains("business solutions"))
                        {
                            string solutionName = arcPath.path[arcPath.path.Length - 3].name;
                            form.SolutionName = solutionName;
                        }
                    }
                    form.GUID = parentDoc.guid;
                    // Searching with ParentID set lists the children of the form folder. Each
                    // child is downloaded as UTF-8 text before its extension decides how it is
                    // handled.
                    using (var results = FindFirstSords(findOptions))
                    {
                        foreach (ELORepositoryNode node in results.Nodes)
                        {
                            var content = DownloadDocumentAsString(node.GUID, Encoding.UTF8);
                            var ext = node.GetExtension();
                            // A .properties child supplies captions for the language detected from
                            // its file name, falling back to ShortName plus extension when
                            // FileName is empty. Every other child, whatever its extension, is
                            // parsed as an HTML template named after its ShortName.
                            if (string.Equals(ext, ".properties", StringComparison.OrdinalIgnoreCase))
                            {
                                var lang = FormPropertiesFile.DetectLanguage(string.IsNullOrEmpty(node.FileName) ? node.ShortName + ext : node.FileName);
                                var map = FormPropertiesFile.Parse(content);
                                form.ApplyFieldLanguageCaptions(lang, map);
                                continue;
                            }
                            var template = FormTemplate.FromHtml(content);
                            template.Name = node.ShortName;
                            form.Templates.Add(template);
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(form.SolutionName))
                    {
                        // The wildcard search by short name covers the repository rather than the
                        // form folder, so it can return names that merely begin with the solution
                        // name; the check below narrows them.
                        ELOFindOptions solTextFindOptions = new ELOFindOptions
                        {
                            ShortName = $"text_sol.{form.SolutionName}*"
                        };
                        using (ELOFindResult solTextResults = FindFirstSords(solTextFindOptions))
                        {
                            foreach (ELORepositoryNode txtNode in solTextResults.Nodes)
                            {
                                var txtShort = txtNode.ShortName;
                                if (string.IsNullOrWhiteSpace(txtShort))
                                    continue;
                                var expectedBase = $"text_sol.{form.SolutionName}";
                                // A name matches if it equals the base, or equals the base plus
                                // "_" and a suffix with no further underscore. For solution "hr":
                                // "text_sol.hr" and "text_sol.hr_de" match, "text_sol.hr_de_x"
                                // fails the IndexOf test, and "text_sol.hrx" passes the wildcard
                                // but fails both tests.
                                var isMatch = string.Equals(txtShort, expectedBase, StringComparison.OrdinalIgnoreCase) ||
                                    (txtShort.StartsWith(expectedBase + "_", StringComparison.OrdinalIgnoreCase) && txtShort.IndexOf('_', expectedBase.Length + 1) < 0);
                                if (!isMatch)
                                    continue;
                                var ext2 = txtNode.GetExtension();
                                if (!string.Equals(ext2, ".properties", StringComparison.OrdinalIgnoreCase))
                                    continue;
                                // Here the language is detected from the name before any download,
                                // so non-matching or non-.properties nodes are skipped without
                                // being fetched.
                                var lang = FormPropertiesFile.DetectLanguage(string.IsNullOrEmpty(txtNode.FileName) ? txtShort + ext2 : txtNode.FileName);
                                var content = DownloadDocumentAsString(txtNode.GUID, Encoding.UTF8);
                                var map = FormPropertiesFile.Parse(content);
                                // Solution captions are applied after the form folder's own
                                // caption files, in the order the search returns them.
                                form.ApplyFieldLanguageCaptions(lang, map);
                            }
                        }
                    }
                    // IsValid is set only when the whole pass succeeds, including the solution
                    // caption lookup. An exception part-way through leaves the GUID and any
                    // templates already added on the form but does not mark it valid.
                    form.IsValid = true;
                }
                catch (Exception)
                {
                    // not in this folder; a form found in another folder stays valid
                }
            }
            // Both operands are plain bools, so this is true only when neither folder pass
            // completed and throwEx was requested. Otherwise an unresolved form is returned with
            // IsValid false.
            if (!form.IsValid & throwEx)
            {
                throw new ArgumentException("Cannot find webform " + formName + " in repository");
            }
            return form;
        }

        /// <summary>
        /// Returns the distinct short names of the children of a Forms folder, sorted with the
        /// default string comparer.
        /// </summary>
        public string[] GetWebFormNames(string solutionName = null)
        {
            var wfOptions = new ELOFindOptions();
            var wfFormNames = new List<string>();

            var count = 0;
            wfOptions.ParentID = "ARCPATH[(E10E1000-E100-E100-E100-E10E10E10E00)]:";
            // With a solution name the path becomes root + "/Business Solutions/<name>/ELOwf
            // Base/Forms"; without one it is root + "/ELOwf Base/Forms".
            if (!string.IsNullOrEmpty(solutionName)) wfOptions.ParentID += "/Business Solutions/" + solutionName;
            wfOptions.ParentID += "/ELOwf Base/Forms";
            using (var wfFormResults = FindFirstSords(wfOptions))
            {
                // Each page's names are collected before MoreResults is checked. The offset passed
                // to FindNextSords grows by each page's node count, e.g. pages of 100 and 40 nodes
                // request the second page at offset 100.
                while (true)
                {
                    foreach (var node in wfFormResults.Nodes)
                        if (!wfFormNames.Contains(node.ShortName)) wfFormNames.Add(node.ShortName);
                    if (!wfFormResults.MoreResults) break;
                    count += wfFormResults.Nodes.Count;
                    FindNextSords(wfFormResults, count, wfOptions.FindStep);
                }
            }
            wfFormNames.Sort();
            return wfFormNames.ToArray();
        }

        /// <summary>
        /// Returns null when no user profile is loaded, and otherwise whatever value the profile
        /// holds under the workflow server URL key.
        /// </summary>
        public string GetWorkflowFormServerURL()
        {
            string retVal = null;
            if (UserProfile != null)
            {
                retVal = UserProfile[ELOUserProfile.WORKFLOW_SERVER_URL];
            }
            return retVal;
        }

        public ELOWorkflowDiagram GetWorkflowDiagram(string flowid)
        {
            // Defaults to active workflows.
            return GetWorkflowDiagram(flowid, WorkflowType.Active);
        }

        public ELOWorkflowDiagram GetWorkflowDiagram(string flowid, WorkflowType wfType)
        {
            ELOWorkflowDiagram retVal = null;

			if (log.IsDebugEnabled) log.Debug("ELOIXWrapper::GetWorkflowDiagram(FlowID := " + flowid + ") entering");
			lock (IndexServer)
            {
                try
                {
                    // The diagram is checked out with all members and without a lock, then wrapped
                    // together with this wrapper instance.
                    var wfDiagram = m_eloix.checkoutWorkFlow(flowid, castWorkflowType(wfType), WFDiagramC.mbAll, LockC.NO);
                    retVal = new ELOWorkflowDiagram(wfDiagram, this);
                }
                catch (Exception exc)
                {
                    if (log.IsErrorEnabled) log.Error("ELOIXWrapper::GetWorkflowDiagram(WorkflowID := " + flowid + ") error occured: ", exc);
                    checkException(exc);
                    // A bare throw rethrows the original exception after it has been logged and
                    // passed to checkException.
                    throw;
                }
            }
            return retVal;
        }

        public ELOWorkflowNode GetWorkflowNode(int flowid, int nodeid)
        {
            // Defaults to active workflows.
            return GetWorkflowNode(flowid, nodeid, WorkflowType.Active);
        }

        /// <summary>
        /// Special node IDs: -1 selects the node whose isNext flag is 1, and -2 forwards the
        /// workflow and returns the node it lands on. Non-negative values select a node by its ID.
        /// </summary>
        public ELOWorkflowNode GetWorkflowNode(int flowid, int nodeid, WorkflowType wfType)
        {
            ELOWorkflowNode retVal = null;
            log.Debug("ELOIXWrapper::GetWorkflowNode(FlowID := " + flowid.ToString() + ", NodeID := " + nodeid.ToString() + ") entering");
            lock (IndexServer)
            {
                try
                {
                    bool forward = false;
                    // -2 is remapped to -1 so the scan below still runs, and the forward flag
                    // remembers the request. Error messages after this point therefore show -1.
                    if (nodeid == -2)
                    {
                        forward = true;
                        nodeid = -1;
                    }
                    WFNode node = null;
                    WFDiagram diagram = m_eloix.checkoutWorkFlow(flowid.ToString(), castWorkflowType(wfType), WFDiagramC.mbAll, LockC.NO);
                    if (diagram == null) throw new Exception("Workflow ID #" + flowid.ToString() + " not found");
                    // The scan does not break, so when several nodes match, the last match in
                    // array order wins.
                    for (int i = 0; i < diagram.nodes.Length; i++)
                    {
                        WFNode wfNode = diagram.nodes[i];
                        if (nodeid == -1 && wfNode.isNext == 1) node = wfNode;
                        else if (nodeid >= 0 && wfNode.id == nodeid) node = wfNode;
                    }
                    if (forward)
                    {
                        // The index that ForwardWorkflow returns is used directly as a position in
                        // the nodes array of the diagram checked out above, before the forward. A
                        // result of -1 clears the node so that the not-found exception below is
                        // thrown.
                        int ret = ForwardWorkflow(flowid, string.Empty, true);
                        if (ret == -1) node = null;
                        else node = diagram.nodes[ret];
                    }
                    if (node == null) throw new Exception("Node #" + nodeid.ToString() + " not found within workflow " + flowid.ToString());
                    // The node is wrapped with a diagram wrapper built from the same checkout.
                    retVal = new ELOWorkflowNode(node, new ELOWorkflowDiagram(diagram));
                }
                catch (Exception exc)
                {
                    log.Error("ELOIXWrapper::GetWorkflowNode(WorkflowID := " + flowid.ToString() + ", NodeID:=" + nodeid.ToString() + ") error occured");
                    log.Error(exc.ToString());
                    checkException(exc);
                    throw exc;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Pages through active or finished workflows into a table, optionally restricted to those
        /// attached to one object. Each row holds the ID, name and a wrapped lean diagram.
        /// </summary>
        public ELOWorkflowTable GetWorkflowTable(WorkflowType wfType, string objectId)
        {
            ELOWorkflowTable wfTable = new ELOWorkflowTable();
            log.DebugFormat("GetWorkflowTemplates() entering");
            try
            {
                lock (IndexServer)
                {
                    FindWorkflowInfo wfinfo = new FindWorkflowInfo();
                    wfinfo.inclDeleted = false;
                    // Only Active and Finished set a type; any other WorkflowType leaves type
                    // unset on the search info.
                    switch (wfType)
                    {
                        case WorkflowType.Active:
                            wfinfo.type = WFTypeC.ACTIVE;
                            break;

                        case WorkflowType.Finished:
                            wfinfo.type = WFTypeC.FINISHED;
                            break;
                    }
                    if (!string.IsNullOrEmpty(objectId)) wfinfo.objId = objectId;
                    // Page size for the workflow search. E.g. 450 matches are read in three calls:
                    // the first at offset 0, then findNextWorkflows at offsets 200 and 400, with
                    // findCount reaching 450.
                    int maxSearch = 200;
                    FindResult findResult = m_eloix.findFirstWorkflows(wfinfo, maxSearch, WFDiagramC.mbLean);
                    int findCount = 0;
                    if (findResult != null)
                    {
                        while (true)
                        {
                            if (findResult.workflows != null && findResult.workflows.Length > 0)
                            {
                                foreach (WFDiagram wfItem in findResult.workflows)
                                {
                                    ELOWorkflowTableRow row = (ELOWorkflowTableRow)wfTable.NewRow();
                                    row.Id = wfItem.id;
                                    row.Name = wfItem.name;
                                    row.Diagram = new ELOWorkflowDiagram(wfItem);
                                    wfTable.Rows.Add(row);
                                }
                                findCount += findResult.workflows.Length;
                            }
                            // The loop ends only when the server reports no more results. Every
                            // page's length is added to findCount before the next request, so that
                            // offset is the number of rows already read.
                            if (!findResult.moreResults) break;
                            findResult = m_eloix.findNextWorkflows(findResult.searchId, findCount, maxSearch);
                        }
                    }
                    // The server-side search is closed through its searchId once paging ends.
                    m_eloix.findClose(findResult.searchId);
                }
            }
            catch (Exception exc)
            {
                log.Error("ELOIXWrapper::GetWorkflowTemplates() error occured: ", exc);
                checkException(exc);
                throw exc;
            }
            log.DebugFormat("GetWorkflowTemplates() leaving");
            return wfTable;
        }

        public ELOWorkflowTable GetWorkflowTemplates()
        {
            return GetWorkflowTemplates(string.Empty);
        }

        /// <summary>
        /// Same paging scheme as GetWorkflowTable but for workflow templates; an empty or null
        /// filter leaves name unset, which searches all templates.
        /// </summary>
        public ELOWorkflowTable GetWorkflowTemplates(string nameFilter)
        {
            ELOWorkflowTable wfTable = new ELOWorkflowTable();
            if (log.IsDebugEnabled) log.DebugFormat("GetWorkflowTemplates() entering");
            try
            {
                lock (IndexServer)
                {
                    FindWorkflowInfo wfinfo = new FindWorkflowInfo();
                    wfinfo.inclDeleted = false;
                    wfinfo.type = WFTypeC.TEMPLATE;
                    if (!string.IsNullOrEmpty(nameFilter)) wfinfo.name = nameFilter;
                    int maxSearch = 200;
                    FindResult findResult = m_eloix.findFirstWorkflows(wfinfo, maxSearch, WFDiagramC.mbLean);
                    int findCount = 0;
                    if (findResult != null)
                    {
                        while (true)
                        {
                            if (findResult.workflows != null && findResult.workflows.Length > 0)
                            {
                                foreach (WFDiagram wfItem in findResult.workflows)
                                {
                                    ELOWorkflowTableRow row = (ELOWorkflowTableRow)wfTable.NewRow();
                                    row.Id = wfItem.id;
                                    row.Name = wfItem.name;
                                    row.Diagram = new ELOWorkflowDiagram(wfItem);
                                    row.Hidden = wfItem.hidden;
                                    // StartManually is true exactly when bit 2048 of flags is
                                    // clear: flags 1 gives true, flags 2049 gives false.
                                    row.StartManually = !((wfItem.flags & 2048) == 2048);
                                    wfTable.Rows.Add(row);
                                }
                                findCount += findResult.workflows.Length;
                            }
                            if (!findResult.moreResults)
                            {
                                break;
                            }
                            else
                            {
                                findResult = m_eloix.findNextWorkflows(findResult.searchId, findCount, maxSearch);
                            }
                        }
                    }
                    m_eloix.findClose(findResult.searchId);
                }
            }
            catch (Exception exc)
            {
                log.ErrorFormat("ELOIXWrapper::GetWorkflowTemplates() error occured");
                log.ErrorFormat(exc.ToString());
                checkException(exc);
                throw exc;
            }
            log.DebugFormat("GetWorkfloeTemplates() leaving");
            return wfTable;
        }

		/// <summary>
		/// Returns checked-out diagrams for the active workflows, making one full checkout call per
		/// workflow ID, without taking a lock.
		/// </summary>
		public WFDiagram[] GetWorkflowList(bool filterOverdue)
		{
            IdName[] actWF = m_eloix.collectWorkFlows(WFTypeC.ACTIVE);
            ArrayList retArr = new ArrayList();
            log.DebugFormat("ELOIXWrapper::GetWorkflowList() entering");
            for (int i = 0; i < actWF.Length; i++)
            {
                WFDiagram wfDiagram = m_eloix.checkoutWorkFlow(actWF[i].id.ToString(), WFTypeC.ACTIVE, WFDiagramC.mbAll, LockC.NO);
                bool addItem = false;
                if (filterOverdue)
                {
                    // The deadline is start time plus timeLimit minutes, compared with local time.
                    // E.g. a start at 10:00 with a limit of 90 gives 11:30, so the workflow is
                    // included at 12:00; a limit of 0 makes any workflow that has already started
                    // count as overdue.
                    DateTime startDate = ELOTools.ConvertISODate(wfDiagram.startDateIso);
                    DateTime terminDate = startDate.AddMinutes(wfDiagram.timeLimit);
                    if (DateTime.Now > terminDate)
                    {
                        int wfFlag = 0;
                        if (wfDiagram.nodes.Length > 0) wfFlag = wfDiagram.nodes[0].flags;
                        addItem = true;
                    }
                }
                else addItem = true;
                if (addItem) retArr.Add(wfDiagram);
            }
            log.DebugFormat("ELOIXWrapper::GetWorkflowList() leaving");
            // The untyped list is copied into a typed WFDiagram array.
            return (WFDiagram[])retArr.ToArray(typeof(WFDiagram));
        }

        /// <summary>
        /// Retrieves a user list which is contained in the speciefed ELO group.
        /// </summary>
        /// <param name="groupName">Name of the ELO group.</param>
        /// <returns>An object representing an ELO-user.</returns>
        public ELOUserInfo[] GetGroupMembers(string groupName)
        {
			// Non-recursive lookup for a single group.
			return GetGroupMembers(new string[] { groupName }, false);
        }

        /// <summary>
        /// Retrieves a user list which is contained in the speciefed ELO group.
        /// </summary>
        /// <param name="groupName">Name of the ELO group.</param>
        /// <param name="recursive">Recursive flag.</param>
        /// <returns>An object representing an ELO-user.</returns>
        public ELOUserInfo[] GetGroupMembers(string groupName, bool recursive)
        {
            // Wraps the single group in an array for the multi-group overload.
            return GetGroupMembers(new string[] { groupName }, recursive);
        }

		/// <summary>
		/// Retrieves a user list which is contained in the speciefed ELO groups.
		/// </summary>
		/// <param name="groupNames">Names of the ELO groups.</param>
		/// <param name="recursive">Recursive flag.</param>
		/// <returns>An object representing an ELO-user.</returns>
		public override ELOUserInfo[] GetGroupMembers(string[] groupNames, bool recursive)
		{
            // Members are gathered group by group; addedUsers tracks user IDs so that a user found
            // in several groups appears once, at the position where it was first seen.
            ELOUserInfoList userList = new ELOUserInfoList();
			List<int> addedUsers = new List<int>();
			lock (m_eloix)
			{
				CheckoutUsersZ checkOption = CheckoutUsersC.MEMBERS_OF_GROUP;
				// Recursive mode asks the server to include members of nested groups.
				if (recursive) checkOption = CheckoutUsersC.MEMBERS_OF_GROUP_RECURSIVE;
				for (int i = 0; i < groupNames.Length; i++)
				{
					// One checkoutUsers call is made per group name, while the m_eloix lock is
					// held.
					UserInfo[] groupUsers = m_eloix.checkoutUsers(new string[] { groupNames[i] }, checkOption, LockC.NO);
					if (groupUsers.Length > 0)
					{
						for (int z = 0; z < groupUsers.Length; z++)
						{
							if (addedUsers.Contains(groupUsers[z].id)) continue;
							userList.Add(castToUserInfo(groupUsers[z]));
                            addedUsers.Add(groupUsers[z].id);
						}
					}
				}
			}
            return userList.ToArray();
		}

		/// <summary>
		/// Determine wether an ELO User is a member of a specific ELO group.
		/// </summary>
		/// <param name="parentGroup">Name of the Group to check.</param>
		/// <returns>true if the logged on user is a member of the specified group, otherwise false.</returns>
		public bool IsMemberOf(string parentGroup)
		{
			// Checks the active user recursively, so membership through nested groups counts.
			return IsMemberOf(ActiveUserName, parentGroup, true);
		}

        /// <summary>
        /// The member's groups are fetched (recursively by default) and compared with parentGroup
        /// by UserName, ignoring case. An empty group list yields false.
        /// </summary>
        public bool IsMemberOf(string member, string parentGroup, bool recursive = true)
        {
            bool retVal = false;
            ELOUserInfo[] userMemberGroups = GetUserMemberGroups(member, recursive);
            foreach (ELOUserInfo userGroup in userMemberGroups)
            {
                if (string.Compare(userGroup.UserName, parentGroup, true) == 0)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        public ELOUserInfo[] GetUserMemberGroups(string userNameGroupId, bool recursive = true)
        {
            ELOUserInfo[] retVal = null;
            lock (m_eloix)
            {
                // The recursive flag chooses between direct and transitive group lookup; the
                // result keeps the server's order and is converted one entry at a time.
                UserInfo[] groups = m_eloix.checkoutUsers(new string[] { userNameGroupId }, recursive ? CheckoutUsersC.GROUPS_OF_MEMBER_RECURSIVE : CheckoutUsersC.GROUPS_OF_MEMBER, LockC.NO);
                retVal = new ELOUserInfo[groups.Length];
                for (int i = 0; i < retVal.Length; i++) retVal[i] = castToUserInfo(groups[i]);
            }
            return retVal;
        }

        /// <summary>
        /// Retrieve user information for a specific user.
        /// </summary>
        /// <param name="userNameOrId">Name or ID of the user.</param>
        /// <returns>An object representing an ELO-user.</returns>
        public ELOUserInfo GetUserInfo(string userNameOrId)
        {
            // Returns the first converted entry, or null when the list comes back empty.
            ELOUserInfoList iList = GetUserInfos(new string[] { userNameOrId });
            if (iList.Count > 0) return iList[0];
            else return null;
        }

        /// <summary>
        /// Retrieves a list of all ELO-users and groups.
        /// </summary>
        /// <returns></returns>
        public ELOUserInfoList GetUserInfos()
        {
			// A null list requests every user and group.
			return GetUserInfos(null);
        }

		/// <summary>
		/// Retrieve user information for a list of users.
		/// </summary>
		/// <param name="userNamesStr">Users or ID's of the users. If null all users are requested.</param>
		/// <returns>A collection of ELOUserInfo instances.</returns>
		public ELOUserInfoList GetUserInfos(string[] userNamesStr)
		{
			return GetUserInfos(userNamesStr, false);
		}
		
		/// <summary>
		/// Retrieve user information for a list of users.
		/// </summary>
		/// <param name="userNamesStr">Users or ID's of the users. If null all users are requested.</param>
		/// <param name="catchExceptions">If true any users which couldn't be found, does not throw an exception.</param>
		/// <returns>A collection of ELOUserInfo instances.</returns>
        public ELOUserInfoList GetUserInfos(string[] userNamesStr, bool catchExceptions)
        {
            ELOUserInfoList retVal = new ELOUserInfoList();
            log.DebugFormat("ELOIXWrapper::GetUserInfos() entering");
			
            // A null list uses a single ALL_USERS_AND_GROUPS call. A name list uses BY_IDS, either
            // in one call or, when catchExceptions is set, one call per name.
            lock (IndexServer)
            {
                try
                {
                    CheckoutUsersZ cuz = CheckoutUsersC.ALL_USERS_AND_GROUPS;
                    if (userNamesStr != null) cuz = CheckoutUsersC.BY_IDS;
                    EloixClient.IndexServer.UserInfo[] userInfos = null;
					if (!catchExceptions || userNamesStr == null) userInfos = m_eloix.checkoutUsers(userNamesStr, cuz, LockC.NO);
					else
					{
						// In per-name mode a failing lookup leaves its slot null. Those slots are
						// skipped below, so the result can be shorter than the input and its
						// positions need not line up with the names.
						userInfos = new EloixClient.IndexServer.UserInfo[userNamesStr.Length];
						for (int i = 0; i < userInfos.Length; i++)
						{
							try
							{
								var uis = m_eloix.checkoutUsers(new string[] { userNamesStr[i] }, cuz, LockC.NO);
								userInfos[i] = uis[0];
							}
							catch (Exception)
							{
								// Exceptions are catched to support NO search result
							}
						}
					}
                    for (int x = 0; x < userInfos.Length; x++)
                    {
                        if (userInfos[x] == null) continue;
                        retVal.Add(castToUserInfo(userInfos[x]));
                    }
					// Called only after every user has been converted successfully.
					setIxOmitFlag();
                }
                catch (Exception exc)
                {
                    log.ErrorFormat("GetUserInfos() error occured");
                    log.ErrorFormat(exc.ToString());
                    checkException(exc);
                    throw exc;
                }
            }
            log.DebugFormat("ELOIXWrapper::GetUserInfos() leaving");
            return retVal;
        }
		
        public ELOAccessResult HasAccess(ELOUserInfo userInfo, string guidObject)
		{
            // Returns the only entry of the array overload's result.
            return HasAccess(new ELOUserInfo[] { userInfo }, guidObject)[0];
		}

        /// <summary>
        /// Reads the object's ACL once and, for each user, ORs the rights of every ACL entry whose
        /// ID equals the user's ID or any ID in its GroupList. Results are keyed by input position,
        /// so the returned array follows the input order and duplicates get their own entries.
        /// </summary>
        public ELOAccessResult[] HasAccess(ELOUserInfo[] userInfoArr, string guidObject)
        {
            Dictionary<int, ELOAccessResult> userList = new Dictionary<int, ELOAccessResult>();
            if (log.IsDebugEnabled) log.Debug("ELOIXWrapper::HasAccess(UserInfoArrLength := " + userInfoArr.Length.ToString() + ") entering");
            try
            {
				lock (IndexServer)
                {
					// The object is checked out with the sord member set so that its ACL items are
					// available.
					EditInfo eInfo = m_eloix.checkoutSord(guidObject, EditInfoC.mbSord, LockC.NO);
                    Sord ixSord = eInfo.sord;
                    var aclItems = ixSord.aclItems;
                    for (int userIndex = 0; userIndex < userInfoArr.Length; userIndex++)
                    {
                        ELOUserInfo info = userInfoArr[userIndex];
                        bool noAccess = true;
                        for (int aclCounter = 0; aclCounter < aclItems.Length; aclCounter++)
                        {
                            int aclID = aclItems[aclCounter].id;
                            bool match = false;
                            if (aclID == info.ID) match = true;
                            else
                            {
                                for (int z = 0; z < info.GroupList.Length; z++)
                                {
                                    if (info.GroupList[z] == aclID)
                                    {
                                        match = true;
                                        break;
                                    }
                                }
                            }
                            if (match)
                            {
                                // Right bits: read 1, write 2, delete 4, edit 8, list 16. E.g.
                                // user 5 in group 12 with entries {5: 1} and {12: 6} ends with
                                // read, write and delete set, and list and edit clear.
                                int readAccess = 0b_0001;
                                int writeACccess = 0b_0010;
                                int editAccess = 0b_1000;
                                int deleteAccess = 0b_0100;
                                int listAccess = 0b_1_0000;

                                bool read = ((aclItems[aclCounter].access & readAccess) == readAccess);
                                bool write = ((aclItems[aclCounter].access & writeACccess) == writeACccess);
                                bool edit = ((aclItems[aclCounter].access & editAccess) == editAccess);
                                bool delete = ((aclItems[aclCounter].access & deleteAccess) == deleteAccess);
                                bool list = ((aclItems[aclCounter].access & listAccess) == listAccess);
                                // The constructor takes the rights in the order read, write, list,
                                // edit, delete, which differs from the order of the masks above.
                                // Later matching entries only set further rights and never clear
                                // them.
                                if (!userList.ContainsKey(userIndex)) userList.Add(userIndex, new ELOAccessResult(read, write, list, edit, delete, info));
                                else
                                {
                                    var ar = userList[userIndex];
                                    if (read) ar.ReadAccess = true;
                                    if (write) ar.WriteAccess = true;
                                    if (list) ar.ListAccess = true;
                                    if (delete) ar.DeleteAccess = true;
                                    if (edit) ar.EditDocAccess = true;
                                }
                                noAccess = false;
                            }
                        }
                        // A user with no matching ACL entry gets a result with all rights false.
                        if (!userList.ContainsKey(userIndex)) userList.Add(userIndex, new ELOAccessResult(false, false, false, false, false, info));
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures here are logged only and not rethrown, so the code continues to build
                // the return array from whatever results were gathered.
                if (log.IsErrorEnabled) log.Error("HasAccess() error occured", exc);
            }
            var retArr = new ELOAccessResult[userInfoArr.Length];
            for (int z = 0; z < retArr.Length; z++) retArr[z] = userList[z];
            return retArr;
        }

		/// <summary>
		/// Insert a new wokflow node relative to another node.
		/// </summary>
		/// <param name="flowid">The flow ID of the workflow.</param>
		/// <param name="nodeNameOrId">The node name or ID which should be base of the new node.</param>
		/// <param name="beforeOrAfter">1 = before node, 2 = after node</param>
		/// <param name="yesOrNo">Node specification of the new node (after yes or no).</param>
		/// <param name="newNodeName">The node name of the new node.</param>
		/// <param name="userOrGroupName">The user our groupname which has to process the new node.</param>
		/// <param name="desc">The description of the new workflow node.</param>
		/// <returns>-1 if the node could not inserted otherwise the node ID.</returns>
        public int InsertWorkflowNode(int flowid, string nodeNameOrId, int beforeOrAfter, bool yesOrNo, string newNodeName, string userOrGroupName, string desc)
        {
            // Inserts without explicit coordinates.
            return InsertWorkflowNode(flowid, nodeNameOrId, beforeOrAfter, yesOrNo, newNodeName, userOrGroupName, desc, null, null);
        }

        public int InsertWorkflowNode(int flowid, string nodeNameOrId, int beforeOrAfter, bool yesOrNo, string newNodeName, string userOrGroupName, string desc, int? posX, int? posY)
        {
            // The flow ID is passed on as a string, and the node is created as a person node with
            // two further arguments left null.
            return InsertWorkflowNode(flowid.ToString(), nodeNameOrId, beforeOrAfter, yesOrNo, newNodeName, userOrGroupName, desc, posX, posY, null, null, ELONodeType.Person);
        }
    }
}
