using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.AutomationService;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Functions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting.JavaScript;
using EloixClient.IndexServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ELOIXWrapper.Tests
{
    public class MiscTests
    {
        [Fact]
        public void ScriptBuilderWritesOneFunctionPerEventFirstCodeWins()
        {
            var b = new JavaClientScriptBuilder();
            b.AddScriptEvent(JavaClientScriptEvents.WorkspaceStarted, "\tlog.info('up');\n");
            b.AddScriptEvent(JavaClientScriptEvents.WorkspaceStarted, "\tlog.info('again');\n");
            b.AddScriptEvent(JavaClientScriptEvents.DocVersionsCompareStart);
            string js = b.Build().Replace("\r\n", "\n");

            Assert.Contains("importPackage(Packages.de.elo.ix.client);", js);
            Assert.Contains("function WorkspaceStarted()\n{\n\tlog.info('up');\n}\n", js);
            Assert.DoesNotContain("again", js);
            Assert.Contains("function DocVersionsCompareStart()\n{\n\t// TODO: implement your event code here\n}\n", js);
        }

        [Fact]
        public void PluginPayloadsRoundTripAsJson()
        {
            Assert.Equal("plugin-a", (string)JObject.Parse(new PluginParameters { Name = "plugin-a" }.ToJson())["name"]);

            SimpleResult sr = SimpleResult.FromJson("{\"responseCode\":1,\"exceptionText\":\"boom\"}");
            Assert.Equal(ResponseCode.Error, sr.ResponseCode);
            Assert.Equal("boom", sr.ExceptionText);

            SimpleListResult lr = SimpleListResult.FromJson("{\"id\":\"7\",\"detail\":\"d\",\"result\":[\"a\",2],\"responseCode\":2}");
            Assert.Equal(new object[] { "a", 2L }, lr.Result);
            Assert.Equal(ResponseCode.Warning, lr.ResponseCode);
            Assert.Equal("7", lr.Id);

            var list = new SimpleParameterList(new object[] { "x", 3, null });
            Assert.Equal("[\"x\",3,null]", list.ToJson());
            Assert.Equal("x;3;", list.ToString(";"));
            Assert.Equal("{\"a\":1,\"b\":\"c\"}", new SimpleParameterMap { { "a", 1 }, { "b", "c" } }.ToJson());
            Assert.Equal("{\"a\":1}", new SimpleParameterMap { { "a", 1 } }.ToString());

            var wp = GetWorkflowParameters.FromJson(new GetWorkflowParameters { UserId = "5", IncludeGroups = true, ObjId = new[] { "9" } }.ToJson());
            Assert.Equal(new object[] { "5", true, null, false, new[] { "9" } }, (object[])wp.ToAny().value);

            var wr = GetWorkflowResult.FromJson("{\"columns\":[\"wf_flowid\",\"wf_name\",\"objguid\",\"wf_is_next\",\"wf_department\"],"
                + "\"data\":[[12,\"Approve\",\"(G1)\",1,-1],[13,\"Check\",null,0,4]]}");
            List<UserTask> tasks = wr.GetTasks();
            Assert.Equal(new[] { 12, 13 }, tasks.Select(t => t.wfNode.flowId));
            Assert.Equal(new[] { "Approve", "Check" }, tasks.Select(t => t.wfNode.nodeName));
            Assert.Equal(new[] { "(G1)", "" }, tasks.Select(t => t.wfNode.objGuid));
            Assert.Equal(new[] { true, false }, tasks.Select(t => t.wfNode.active));
            Assert.Equal(new[] { 0, 4 }, tasks.Select(t => t.wfNode.userId));
        }

        [Fact]
        public void PluginSearcherGroupsJarVersionsByName()
        {
            string dir = TestRepo.NewDir();
            foreach (string f in new[] { "tools_1.2.jar", "Tools_1.10.jar", "ocr_2.0.jar", "readme.jar", "misc_latest.jar", "tools_3.0.txt" })
                File.WriteAllText(Path.Combine(dir, f), "");

            var plugins = new ELOPluginSearcher(dir).Plugins.OrderBy(p => p.Name).ToList();

            Assert.Equal(new[] { "ocr", "tools" }, plugins.Select(p => p.Name.ToLower()));
            Assert.Equal(new[] { "1.10", "1.2" }, plugins[1].Versions.Keys.OrderBy(k => k));
            Assert.Equal(Path.Combine(dir, "Tools_1.10.jar"), plugins[1].Versions["1.10"]);
            Assert.Equal("1.10", plugins[1].GetMaxVersion());
        }

        [Fact]
        public void SolutionParametersAndMoveObjectAsJson()
        {
            JObject del = JObject.Parse(new DeleteObjectParameters { DeleteFinally = true }.ToJson());
            Assert.True((bool)del["DeleteFinally"]);
            Assert.Equal(JTokenType.Null, del["AsAdmin"].Type);

            ChangeUserParameters cu = new ChangeUserParameters().FromJson("{\"FromWfTable\":\"T\",\"DefaultUser\":\"admin\"}");
            Assert.Equal("admin", cu.DefaultUser);
            Assert.Equal("T", cu.FromWfTable);
            Assert.Equal(typeof(ChangeUserParameters), BusinessSolutionsWorkflowScripts.GetParametersType(BusinessSolutionsWorkflowScripts.CHANGE_USER));

            Assert.Equal("{\"SourceId\":\"(A)\",\"TargetId\":\"12\"}", new RFMoveObject { SourceId = "(A)", TargetId = "12" }.ToJson());
        }

        static void WriteRuleset(string dir, string name, string mode)
        {
            File.WriteAllText(Path.Combine(dir, name + ".xml"),
                "<ruleset><base><name>" + name + "</name><interval>1M</interval>"
                + "<includes><Name>lib_Class</Name></includes><includes><Name>lib_sol.common.IxUtils</Name></includes>"
                + "<search><name>STATUS</name><value>new</value><mask>Invoice</mask><max>50</max><mode>" + mode + "</mode></search></base>"
                + "<rule><name>Rule1</name><condition>EM_INDEX_LOADED</condition><script>log.info('1');</script></rule></ruleset>");
        }

        [Fact]
        public void AutomationServiceReloadUrlsComeFromStatusPage()
        {
            string dir = TestRepo.NewDir();
            WriteRuleset(dir, "InvoiceImport", ELOASConstants.SEARCH_TREEWALK);
            WriteRuleset(dir, "Archiver", ELOASConstants.SEARCH_DIRECT);
            WriteRuleset(dir, "Cleanup", ELOASConstants.SEARCH_DIRECT);

            var invoice = ELOASRuleset.FromFile(Path.Combine(dir, "InvoiceImport.xml"));
            Assert.Equal("1M", invoice.Base.Interval);
            Assert.Equal(new[] { "lib_Class", "lib_sol.common.IxUtils" }, invoice.Base.Includes.Select(i => i.Name));
            Assert.Equal("log.info('1');", invoice.Rules.Single().Script);

            ELOASRuleset archiver;
            using (var fs = File.OpenRead(Path.Combine(dir, "Archiver.xml")))
                archiver = ELOASRuleset.FromStream(fs);
            var rules = new List<ELOASRuleset> { invoice, archiver };

            using (var stub = new AutomationServiceStub.AutomationServiceStub(dir, "asuser", "secret"))
            {
                stub.Start();
                new ELOASManager(stub.BaseUrl, "asuser", "secret").ParseReloadUrls(rules);

                Assert.Equal(3, rules.Count);
                Assert.Equal("Cleanup", rules[2].Base.Name);
                Assert.True(rules[2].Direct);
                foreach (var r in rules)
                {
                    Assert.StartsWith(stub.BaseUrl + "/login.jsp/", r.ReloadUrl);
                    Assert.StartsWith(stub.BaseUrl + "/login.jsp/", r.StopUrl);
                }

                foreach (string f in Directory.GetFiles(dir)) File.Delete(f);
                var none = new List<ELOASRuleset>();
                new ELOASManager(stub.BaseUrl, "asuser", "secret").ParseReloadUrls(none);
                Assert.Empty(none);
            }
        }

        [Fact]
        public void AutomationServiceWrongPasswordIsRefused()
        {
            string dir = TestRepo.NewDir();
            WriteRuleset(dir, "InvoiceImport", ELOASConstants.SEARCH_TREEWALK);
            using (var stub = new AutomationServiceStub.AutomationServiceStub(dir, "asuser", "secret"))
            {
                stub.Start();
                var rules = new List<ELOASRuleset>();
                Assert.ThrowsAny<Exception>(() => new ELOASManager(stub.BaseUrl, "asuser", "wrong").ParseReloadUrls(rules));
                Assert.Empty(rules);
            }
        }

        [Fact]
        public void JobListHoldsAddedJobsAndTellsBoundViews()
        {
            var added = new List<ELOJobStateHolder>();
            ELOJobManager.JobList.ListChanged += (s, e) =>
            {
                if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded) added.Add(ELOJobManager.JobList[e.NewIndex]);
            };
            var holder = new ELOJobStateHolder { State = new JobState { jobGuid = "(J1)", jobRunning = true }, IsCleanup = true };
            ELOJobManager.AddJob(holder);

            Assert.Contains(holder, ELOJobManager.JobList);
            Assert.Contains(holder, added);
        }
    }
}
