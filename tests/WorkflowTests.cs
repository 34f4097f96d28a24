/*
 * Exercises the wrapper's workflow calls: starting and compiling flows from templates, reading
 * diagrams, nodes, tables and templates, and moving a flow on by confirm, forward, commit and
 * terminate. It also covers editing and syncing diagrams and the workflow functions of the
 * expression parser. The constructor gives each test a fresh session, folder, user bob and Invoice
 * template, because xUnit builds a new instance for each test. Most tests start a flow, act on it
 * by node id or name, then read the active node through Current or the diagram again.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Belveza.Parsers.Expressions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Parsers;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins;
using EloixClient.IndexServer;
using Xunit;
using Wrapper = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper;

namespace ELOIXWrapper.Tests
{
    public class WorkflowTests
    {
        // A repository with a folder, the user "bob" and the template "Invoice": Start -> Check -> Approve -> End.
        private readonly Wrapper w = TestRepo.Login();
        private readonly string folder;
        private readonly int bob;

        public WorkflowTests()
        {
            folder = w.CreateFolder("1", "Invoices", "Default");
            bob = TestRepo.NewUser(w, "bob");
            // The trailing numbers are edges given as from-to pairs, here 0→1, 1→2 and 2→3, which
            // chain the nodes by their WFNode ids.
            Template("Invoice", new[] { Node(0, "Start", 1), Node(1, "Check", 2), Node(2, "Approve", 2), Node(3, "End", 6) }, 0, 1, 1, 2, 2, 3);
        }

        private static WFNode Node(int id, string name, int type, string comment = null)
        {
            // posX spreads the nodes by id, and every node is assigned to Administrator until a
            // test replaces the user.
            return new WFNode { id = id, name = name, type = type, comment = comment, userName = "Administrator", posX = 100 * id };
        }

        private int Template(string name, WFNode[] nodes, params int[] fromTo) => TestRepo.Template(w, name, nodes, fromTo);

        private string[] Names(ELOWorkflowDiagram d) => d.Nodes.Select(n => n.Name).ToArray();

        /// <summary>
        /// -1 asks for the node that is active now, so this names where the flow stands.
        /// </summary>
        private string Current(int flow) => w.GetWorkflowNode(flow, -1).Name;

        [Fact]
        public void StartWorkflowEntersFirstPersonNodeAndReplacesUsers()
        {
            int plain = w.StartWorkflow(folder, "Invoice", "Inv 1");
            // The user array pairs an old user id with a new one: user 0, which holds Check in the
            // plain flow, is replaced by bob.
            int replaced = w.StartWorkflow(folder, "Invoice", "Inv 2", new[] { "0", bob.ToString() });

            ELOWorkflowDiagram d = w.GetWorkflowDiagram(plain.ToString());
            Assert.Equal("Inv 1", d.Name);
            // ObjID holds the folder's numeric object id, while StartWorkflow was given its GUID.
            Assert.Equal(w.ReadNode(folder).ID.ToString(), d.ObjID);
            Assert.Equal("Check", Current(plain));
            Assert.Equal(0, w.GetWorkflowNode(plain, 1).UserId);
            Assert.Equal(bob, w.GetWorkflowNode(replaced, 1).UserId);
            // A template name that does not exist makes StartWorkflow throw IXException.
            Assert.Throws<IXException>(() => w.StartWorkflow(folder, "Nothing", "x"));
        }

        [Fact]
        public void CompileWorkflowEvaluatesNodeCommentsAndIncludesWorkflows()
        {
            Template("Sub", new[] { Node(0, "SubStart", 1), Node(1, "Archive", 2), Node(2, "SubEnd", 6) }, 0, 1, 1, 2);
            // Node comments carry name:=expression lines that CompileWorkflow evaluates with the
            // dictionary. User sets the owner, Description the node text, ACLItem an entry of the
            // flow's ACL, YesNoCondition the condition, and IncludeWorkflow splices in a template.
            // The SWLMapping lines match a value against a keyword list under an alias.
            Template("Compiled", new[]
            {
                Node(0, "Start", 1),
                Node(1, "Check", 2, "User:=[CLERK]\r\nDescription:=Concat('Check invoice ', [INVNO])\r\nACLItem:=[CLERK]|RW\r\n" +
                    "SWLMappingName1:=Regions\r\nSWLMappingAlias1:=REG\r\nSWLMappingMatch1:=[COUNTRY]\r\nSWLMappingIgnoreCase1:=1"),
                Node(2, "Big?", 4, "YesNoCondition:=[AMOUNT] > 100"),
                Node(3, "Nobody", 2, "User:='-'"),
                Node(4, "Include", 2, "IncludeWorkflow:='Sub'\nDescription:=Concat({REG.LEVEL0}, '/', {REG.LEVEL1})"),
                Node(5, "End", 6),
            }, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5);
            var dic = new ExpressionDictionary();
            dic.Add("[CLERK]", "bob");
            dic.Add("[INVNO]", "4711");
            dic.Add("[AMOUNT]", "250");
            dic.Add("[COUNTRY]", "germany");
            // Regions serves the SWLMapping: germany, matched ignoring case, is found under
            // Europe, so REG.LEVEL0 is Europe and REG.LEVEL1 is Germany in the Include
            // description.
            IXServer.ForUrl(w.Config.IndexServerURL).SetKeywordList(new Keyword { id = "Regions", children = new[] { new Keyword { text = "Asia" }, new Keyword { text = "Europe", children = new[] { new Keyword { text = "Germany" } } } } });

            int flow = w.CompileWorkflow(folder, "Compiled", "Inv 4711", dic);

            ELOWorkflowDiagram d = w.GetWorkflowDiagram(flow.ToString());
            ELOWorkflowNode check = d.Nodes.Single(n => n.Name == "Check");
            // [CLERK] resolves to bob, so the Check node is assigned to him and its comment is the
            // evaluated Description.
            Assert.Equal(bob, check.UserId);
            Assert.Equal("Check invoice 4711", check.InnerNode.comment);
            // [AMOUNT] is 250, so the condition 250 > 100 is stored already evaluated as True.
            Assert.Equal("True", d.Nodes.Single(n => n.Name == "Big?").YesNoCondition);
            Assert.Equal("Europe/Germany", d.Nodes.Single(n => n.Name == "Include").InnerNode.comment);
            // The ACLItem line yields one flow ACL entry for bob, and the test expects RW to
            // become access 3.
            Assert.Equal(new object[] { "bob", 3 }, new object[] { d.InnerDiagram.aclItems[0].name, d.InnerDiagram.aclItems[0].access });
            // User:='-' removes the Nobody node, while the nodes of Sub, such as Archive, are
            // added to the compiled diagram.
            Assert.DoesNotContain("Nobody", Names(d));
            Assert.Contains("Archive", Names(d));
            Assert.Equal("Compiled", d.TemplateName);
            Assert.Equal("Check", Current(flow));
            // The IF node waits; past it the removed node is bridged and the included workflow follows "Include".
            w.ConfirmWorkflowNode(flow, check.Id);
            w.ConfirmWorkflowNode(flow, 2);
            Assert.Equal("Include", Current(flow));
            // Confirming Include enters Archive from Sub, and confirming that ends the flow, so it
            // is then read as a finished workflow.
            w.ConfirmWorkflowNode(flow, 4);
            Assert.Equal("Archive", Current(flow));
            w.ConfirmWorkflowNode(flow, w.GetWorkflowNode(flow, -1).Id);
            Assert.Equal(WorkflowType.Finished, w.GetWorkflowDiagram(flow.ToString(), WorkflowType.Finished).Type);

            // Each compile starts a new flow with its own id.
            Assert.NotEqual(flow, w.CompileWorkflow(folder, "Compiled", "Inv 4712", dic));
            // An unknown user name in User:= makes compilation fail with a message naming it.
            dic["[CLERK]"] = "nobody";
            Exception ex = Assert.ThrowsAny<Exception>(() => w.CompileWorkflow(folder, "Compiled", "Inv 4712", dic));
            Assert.Contains("Unknown user 'nobody'", ex.Message);
        }

        [Fact]
        public void ReadWorkflowsListsTablesAndTemplates()
        {
            int flow = w.StartWorkflow(folder, "Invoice", "Inv 1");
            // Invoice Big shares the Invoice prefix and Travel does not; the template filter below
            // relies on both.
            Template("Invoice Big", new[] { Node(0, "Start", 1), Node(1, "Boss", 2), Node(2, "End", 6) }, 0, 1, 1, 2);
            Template("Travel", new[] { Node(0, "Start", 1), Node(1, "Book", 2) }, 0, 1);

            Assert.Equal(new[] { "Start", "Check", "Approve", "End" }, Names(w.GetWorkflowDiagram(flow.ToString())));
            Assert.Equal("Approve", w.GetWorkflowNode(flow, 2).Name);
            Assert.Equal(flow, w.GetWorkflowNode(flow, 2).FlowId);
            Assert.Contains(w.GetWorkflowList(false), d => d.id == flow);
            // The table is filtered by state and by object: the folder has one active flow and no
            // finished one.
            ELOWorkflowTable table = w.GetWorkflowTable(WorkflowType.Active, folder);
            Assert.Equal(new[] { "Inv 1" }, table.Rows.Cast<ELOWorkflowTableRow>().Select(r => r.Name));
            Assert.Empty(w.GetWorkflowTable(WorkflowType.Finished, folder).Rows);
            // The name filter matches Invoice and Invoice Big but not Travel; with no filter all
            // three templates are listed.
            Assert.Equal(new[] { "Invoice", "Invoice Big" }, w.GetWorkflowTemplates("Invoice").Rows.Cast<ELOWorkflowTableRow>().Select(r => r.Name));
            Assert.Equal(3, w.GetWorkflowTemplates().Rows.Count);
            // StartManually is changed on the raw template, checked out and back in through
            // IndexServer with LockC.NO, and GetWorkflowTemplates then reports the new value.
            var travel = new ELOWorkflowDiagram(w.IndexServer.checkoutWorkflowTemplate("Travel", null, WFDiagramC.mbAll, LockC.NO)) { StartManually = false };
            w.IndexServer.checkinWorkflowTemplate(travel.InnerDiagram, WFDiagramC.mbAll, LockC.NO);
            Assert.False(w.GetWorkflowTemplates("Travel").Rows.Cast<ELOWorkflowTableRow>().Single().StartManually);
        }

        [Fact]
        public void ConfirmAndForwardMoveTheWorkflowOn()
        {
            int flow = w.StartWorkflow(folder, "Invoice", "Inv 1");

            // Confirming node 1 moves the flow to Approve; confirming the same node again fails
            // because it is no longer active.
            w.ConfirmWorkflowNode(flow, 1);
            Assert.Equal("Approve", Current(flow));
            Assert.ThrowsAny<Exception>(() => w.ConfirmWorkflowNode(flow, 1));
            Assert.Equal("End", w.GetWorkflowNode(flow, -2).Name);
            Assert.Equal(WorkflowType.Finished, w.GetWorkflowDiagram(flow.ToString(), WorkflowType.Finished).Type);

            int other = w.StartWorkflow(folder, "Invoice", "Inv 2");
            // An unknown target name throws; with false, ForwardWorkflow only returns the target
            // id 2 and the flow stays at Check, while true also moves it to Approve.
            Assert.ThrowsAny<Exception>(() => w.ForwardWorkflow(other, "Nowhere", true));
            Assert.Equal(2, w.ForwardWorkflow(other, "Approve", false));
            Assert.Equal("Check", Current(other));
            Assert.Equal(2, w.ForwardWorkflow(other, "Approve", true));
            Assert.Equal("Approve", Current(other));
        }

        [Fact]
        public void CommitAndCollectNextNodesFollowTheMatrix()
        {
            int flow = w.StartWorkflow(folder, "Invoice", "Inv 1");
            WFDiagram d = w.GetWorkflowDiagram(flow.ToString()).InnerDiagram;

            // The cases show the third argument as a depth, with -1 for no limit, and the fourth
            // as a direction. With 1, edges are followed forward from Start; with -1 they are
            // walked back from Approve to Check and Start; depth 1 stops at Check.
            Assert.Equal(new[] { "Check", "Approve", "End" }, w.collectNextNodes(d, d.nodes[0], -1, 1).Select(n => n.name));
            Assert.Equal(new[] { "Check", "Start" }, w.collectNextNodes(d, d.nodes[2], -1, -1).Select(n => n.name));
            Assert.Equal(new[] { "Check" }, w.collectNextNodes(d, d.nodes[0], 1, 1).Select(n => n.name));
            // Committing with UseFromWorkflow leaves the flow at Check and releases the lock, so
            // LockUserId reads -1.
            w.CommitWorkflowNode(flow, WorkflowConditionBehaviour.UseFromWorkflow);
            Assert.Equal("Check", Current(flow));
            Assert.Equal(-1, w.GetWorkflowDiagram(flow.ToString()).LockUserId);
        }

        [Fact]
        public void EditWorkflowInsertsRenamesAndUpdatesNodes()
        {
            int flow = w.StartWorkflow(folder, "Invoice", "Inv 1");

            // true inserts Review after Check, assigned to bob, and returns its new id; a node
            // name not in the flow gives -1 instead.
            int inserted = w.InsertWorkflowNode(flow, "Check", 2, true, "Review", "bob", "look again");
            Assert.Equal(-1, w.InsertWorkflowNode(flow, "Missing", 2, true, "x", "bob", null));
            // SetWorkflowText renames node 2, Approve, to Sign.
            w.SetWorkflowText(flow, 2, "Sign");
            // Confirming Check now leads to the inserted Review, not to Sign.
            w.ConfirmWorkflowNode(flow, 1);
            ELOWorkflowNode review = w.GetWorkflowNode(flow, -1);
            Assert.Equal(new object[] { inserted, "Review", bob, 2 }, new object[] { review.Id, review.Name, review.UserId, review.Type });

            ELOWorkflowNode sign = w.GetWorkflowNode(flow, 2);
            Assert.Equal("Sign", sign.Name);
            // Writing IsNext and the user on Sign through UpdateWorkflowNode makes Sign the
            // current node with bob as its user, and Review's IsNext drops to 0.
            sign.IsNext = 2;
            sign.UserId = bob;
            w.UpdateWorkflowNode(sign);
            Assert.Equal(new object[] { "Sign", bob }, new object[] { Current(flow), w.GetWorkflowNode(flow, -1).UserId });
            Assert.Equal(0, w.GetWorkflowNode(flow, inserted).IsNext);
        }

        [Fact]
        public void SyncWorkflowMakesTheDestinationLikeTheSource()
        {
            // Short has node ids 0, 5 and 3, with edges 0→5 and 5→3.
            Template("Short", new[] { Node(0, "Start", 1), Node(5, "Only", 2), Node(3, "End", 6) }, 0, 5, 5, 3);
            ELOWorkflowDiagram src = w.GetWorkflowDiagram(w.StartWorkflow(folder, "Invoice", "A").ToString());
            ELOWorkflowDiagram dst = w.GetWorkflowDiagram(w.StartWorkflow(folder, "Short", "B").ToString());

            // SyncWorkflow rewrites dst to match src: node 5 goes, nodes 1 and 2 come in, and the
            // edges become 0-1, 1-2 and 2-3.
            w.SyncWorkflow(src, dst);

            Assert.Equal(new[] { 0, 1, 2, 3 }, dst.InnerDiagram.nodes.Select(n => n.id).OrderBy(i => i));
            Assert.Equal(new[] { "0-1", "1-2", "2-3" }, dst.InnerDiagram.matrix.assocs.Select(a => a.nodeFrom + "-" + a.nodeTo).OrderBy(s => s));
        }

        [Fact]
        public void TerminateWorkflowEndsItOrHandsItToAUser()
        {
            int plain = w.StartWorkflow(folder, "Invoice", "Inv 1");
            int named = w.StartWorkflow(folder, "Invoice", "Inv 2");
            int handed = w.StartWorkflow(folder, "Invoice", "Inv 3");

            // Plain termination returns the flow id; with a user, comment and true it returns a
            // value other than -1; with a user id and a trailing false it returns 1 and leaves the
            // flow open.
            Assert.Equal(plain, w.TerminateWorkflow(plain));
            Assert.NotEqual(-1, w.TerminateWorkflow(named, "bob", "stopped", true));
            Assert.Equal(1, w.TerminateWorkflow(handed, bob.ToString(), "yours", true, false));

            // A flow ended the plain way keeps no node with IsNext 1.
            Assert.DoesNotContain(w.GetWorkflowDiagram(plain.ToString(), WorkflowType.Finished).Nodes, n => n.IsNext == 1);
            // Given a user and a comment, the end node, named Workflow-Ende, records bob and the
            // comment.
            ELOWorkflowNode end = w.GetWorkflowDiagram(named.ToString(), WorkflowType.Finished).Nodes.Single(n => n.Name == "Workflow-Ende");
            Assert.Equal(new object[] { bob, "stopped" }, new object[] { end.UserId, end.InnerNode.comment });
            // The handed-over flow stays open with Workflow-Ende as its active node, assigned to
            // bob and carrying the comment.
            ELOWorkflowNode open = w.GetWorkflowNode(handed, -1);
            Assert.Equal(new object[] { "Workflow-Ende", "bob", "yours" }, new object[] { open.Name, open.UserName, open.InnerNode.comment });
            // Terminating a flow that is already finished throws.
            Assert.ThrowsAny<Exception>(() => w.TerminateWorkflow(plain));
        }

        [Fact]
        public void WorkflowSummarySavesAndTransforms()
        {
            int flow = w.StartWorkflow(folder, "Invoice", "Inv 1");
            // The summary combines the diagram and its object; Save writes it as XML, and
            // Transform runs the stylesheet over that XML.
            var summary = new ELOWorkflowSummary(w.GetWorkflowDiagram(flow.ToString()), w.ReadNode(folder));
            var xsl = new XslCompiledTransform();
            // The stylesheet prints the diagram name, a colon, then each node name followed by a
            // comma.
            xsl.Load(XmlReader.Create(new StringReader(
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:output method='text'/>" +
                "<xsl:template match='/'><xsl:value-of select='//workflowdiagram/name'/>:<xsl:for-each select='//nodes/node'><xsl:value-of select='Name'/>,</xsl:for-each></xsl:template></xsl:stylesheet>")));

            var saved = new MemoryStream();
            summary.Save(saved);
            var output = new MemoryStream();
            summary.Transform(xsl, output);

            Assert.Contains("<name>Inv 1</name>", Encoding.UTF8.GetString(saved.ToArray()));
            // The text output may start with a byte order mark, which is trimmed before comparing.
            Assert.Equal("Inv 1:Start,Check,Approve,End,", Encoding.UTF8.GetString(output.ToArray()).TrimStart('\uFEFF'));
        }

        [Fact]
        public void TaskFromWorkflowResultJsonReadsItsWorkflowAndObject()
        {
            int flow = w.StartWorkflow(folder, "Invoice", "Inv 1");
            // Columns name the fields of each data row; the single row describes node 1 of the new
            // flow on the folder, with wf_is_next 1.
            var result = new GetWorkflowResult { Columns = { "wf_flowid", "wf_nodeid", "wf_name", "objguid", "wf_is_next" }, Data = new[] { new object[] { flow, 1, "Check", folder, 1 } } };

            // The result goes to JSON and back before GetTasks builds one UserTask, whose node is
            // active because wf_is_next is 1.
            UserTask task = GetWorkflowResult.FromJson(result.ToJson()).GetTasks().Single();
            // ELOTaskInfo uses the wrapper to load the task's workflow diagram and repository
            // node.
            var info = new ELOTaskInfo(task, w);

            Assert.Equal(new object[] { "Check", folder, true }, new object[] { info.Name, info.ObjID, task.wfNode.active });
            Assert.Equal("Inv 1", info.GetWorkflowDiagram().Name);
            Assert.Equal(folder, info.GetRepositoryNode().GUID);
        }

        [Fact]
        public void ExpressionParserCountsWorkflowsAndFindsObjects()
        {
            w.StartWorkflow(folder, "Invoice", "Inv 1");
            w.StartWorkflow(folder, "Invoice", "Inv 2");
            // The document under the folder carries INVNO 4711, so the search functions can find
            // it through its mask.
            ELORepositoryNode doc = w.CreateNode(folder);
            doc.ShortName = "Invoice 4711";
            doc.Keys.SetValue("INVNO", "4711");
            w.WriteNode(doc);
            ExpressionParser ep = w.GetExpressionParser();
            var dic = new ExpressionDictionary();
            dic.Add("[OBJ]", folder);
            dic.Add("[INVNO]", "4711");
            dic.Add("[MASK]", doc.MaskID.ToString());

            // Function names match regardless of case; the count filters by template name, and
            // object 1 has no open flows.
            Assert.Equal(2, ep.Eval("COUNTWORKFLOWS([OBJ], 'Invoice')", dic));
            Assert.Equal(0, ep.Eval("CountWorkflows('1')", dic));
            // Concat turns the numeric count into text.
            Assert.Equal("2 open", ep.Eval("Concat(CountWorkflows([OBJ]), ' open')", dic));
            // FindFirst returns the object id as a string, or an empty string when nothing
            // matches. FINDBYINDEX takes arrays of fields and patterns, here the wildcard 47*, and
            // returns an array of ids.
            Assert.Equal(doc.ID.ToString(), ep.Eval("FindFirst('INVNO', [INVNO], [MASK])", dic));
            Assert.Equal(new[] { doc.ID.ToString() }, ep.Eval("FINDBYINDEX(Array('INVNO'), Array('47*'), [MASK])", dic));
            Assert.Equal("", ep.Eval("FindFirst('INVNO', '4712', [MASK])", dic));
            // DoTestCases throws InvalidOperationException on this parser.
            Assert.Throws<InvalidOperationException>(() => ((ELOIXExpressionParser)ep).DoTestCases());
        }
    }
}
