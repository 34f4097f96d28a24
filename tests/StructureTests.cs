/*
 * Integration tests that run ELOStructureGenerator against a freshly logged-in repository and then
 * check the result by checking sords out again by archive path. Each test builds an
 * ELOStructureElementCollection of expression-named elements, with an optional
 * ExpressionDictionary for placeholders, runs Generate, and compares folder kinds, ACLs, masks and
 * the indented tree in Results. A second Generate on the same elements checks that existing
 * folders are found and updated, not created again. The last test covers RecruitingSolHelper,
 * which files candidate entries below a posting folder and finds them by email.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belveza.Parsers.Expressions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.IndexServer;
using Xunit;
using Wrapper = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper;

namespace ELOIXWrapper.Tests
{
    public class StructureTests
    {
        /// <summary>The sord at an archive path below the root ("¶a¶b"); null if there is none.</summary>
        static Sord At(Wrapper w, string path)
        {
            try { return w.IndexServer.checkoutSord("ARCPATH:" + path, SordC.mbAll, LockC.NO); }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Builds a folder with raw client calls instead of the generator: createSord prepares a
        /// sord below parentId with mask id "0", and checkinSord returns the new object id, which
        /// callers chain to nest folders.
        /// </summary>
        static int NewFolder(Wrapper w, string parentId, string name)
        {
            Sord s = w.IndexServer.createSord(parentId, "0", EditInfoC.mbSord).sord;
            s.name = name;
            return w.IndexServer.checkinSord(s, SordC.mbAll, LockC.NO);
        }

        [Fact]
        public void GenerateBuildsFoldersFromExpressionsAndFindsThemAgain()
        {
            // TestRepo.Login builds a config with a random archive name, so each test starts in
            // its own repository and paths such as ¶Inbox cannot collide between tests.
            using (var w = TestRepo.Login())
            {
                var dic = new ExpressionDictionary();
                dic["[CUSTOMER]"] = "ACME";
                dic["[YEAR]"] = 2024;
                var els = new ELOStructureElementCollection();
                // The ¶ inside the name expression yields two levels, Customers and the
                // placeholder-filled child, and the expected tree shows both with this element's
                // colour.
                var customer = els.Add("Concat('Customers¶', [CUSTOMER])");
                customer.ColorId = "Red";
                customer.SortMode = SortOrder.Alphabetic;
                // The Document child adds no tree entry, and GetParentId is expected to return the
                // Contracts folder it sits in.
                customer.Add("Concat('Contracts ', [YEAR])").Children.Add(new ELOStructureElement { Type = StructureElementType.Document });
                // With YEAR set to 2024 this condition is false, so no Archive folder is created
                // and none appears in Results.
                els.Add("'Archive'").Condition = "[YEAR] < 2000";
                els.Add("'Inbox'");
                els.Add(new ELOStructureElement { Type = StructureElementType.Reference });
                els.Add(new ELOStructureElement { Type = StructureElementType.Reference });

                var gen = new ELOStructureGenerator(w);
                gen.Generate(els, dic);

                Sord acme = At(w, "¶Customers¶ACME");
                Assert.Equal(1, acme.kind);
                Assert.Equal(1001, acme.details.sortOrder);
                Assert.Equal(1, At(w, "¶Customers").kind);
                Assert.Equal(At(w, "¶Customers¶ACME¶Contracts 2024").id.ToString(), gen.GetParentId());
                Assert.Equal(new[] { "1" }, gen.GetReferences().Keys);
                Assert.NotNull(At(w, "¶Inbox"));
                Assert.Null(At(w, "¶Archive"));
                // ToTree indents two dashes per level and appends the colour, Black where no
                // ColorId is set; line endings are normalised so the comparison does not depend on
                // the platform newline.
                Assert.Equal("-- Customers [Color := Red]\n---- ACME [Color := Red]\n------ Contracts 2024 [Color := Black]\n-- Inbox [Color := Black]\n",
                    gen.Results.ToTree().Replace("\r\n", "\n"));

                // A second run finds every folder instead of creating it again, and writes a changed colour.
                customer.ColorId = "Blue";
                var again = new ELOStructureGenerator(w);
                again.Generate(els, dic);
                // Equal ObjectIds for the customer folder (first child of the first result) and
                // for Inbox show that the second run resolved the existing folders.
                Assert.Equal(gen.Results[0].Children[0].ObjectId, again.Results[0].Children[0].ObjectId);
                Assert.Equal(gen.Results[1].ObjectId, again.Results[1].ObjectId);
                // The kind read back is no longer the first run's 1, which is how the test sees
                // that the changed colour was checked in.
                Assert.Equal(3, At(w, "¶Customers¶ACME").kind);
            }
        }

        [Fact]
        public void EmptyPartsAndMissingFoldersFollowTheElementRules()
        {
            using (var w = TestRepo.Login())
            {
                var els = new ELOStructureElementCollection();
                var ignore = els.Add("Array('I1', null)");
                // Ignore: the null entry makes no folder, but its children are still built at the
                // parent level, so SubI exists both below I1 and directly at the root.
                ignore.EmptyFolderBehavior = EmptyFolderBehavior.Ignore;
                ignore.Add("'SubI'");
                var ifNull = els.Add("Array('N1', null)");
                // IgnoreIfNull: the null entry is dropped together with its children, so no ¶SubN
                // exists.
                ifNull.EmptyFolderBehavior = EmptyFolderBehavior.IgnoreIfNull;
                ifNull.Add("'SubN'");
                // SkipLevel: the empty segment between the two separators is skipped, giving
                // ¶S1¶S2.
                els.Add("'S1¶¶S2'").EmptyFolderBehavior = EmptyFolderBehavior.SkipLevel;
                new ELOStructureGenerator(w).Generate(els);

                Assert.NotNull(At(w, "¶I1¶SubI"));
                Assert.NotNull(At(w, "¶SubI"));
                Assert.NotNull(At(w, "¶N1¶SubN"));
                Assert.Null(At(w, "¶SubN"));
                Assert.NotNull(At(w, "¶S1¶S2"));

                var error = new ELOStructureElementCollection();
                // ThrowError: the trailing separator leaves an empty last segment, and Generate
                // must fail with a message about the empty short name.
                error.Add("'T1¶'").EmptyFolderBehavior = EmptyFolderBehavior.ThrowError;
                Assert.Contains("empty short name", Assert.ThrowsAny<Exception>(() => new ELOStructureGenerator(w).Generate(error)).Message);
                var missing = new ELOStructureElementCollection();
                // MustExist makes Generate fail instead of creating the folder; the Assert.Null
                // below checks that nothing was left behind.
                missing.Add("'Missing'").MustExist = true;
                Assert.Contains("MustExist", Assert.ThrowsAny<Exception>(() => new ELOStructureGenerator(w).Generate(missing)).Message);
                Assert.Null(At(w, "¶Missing"));
            }
        }

        [Fact]
        public void AclItemsGiveRightsAndCreateMissingUsersAndGroups()
        {
            using (var w = TestRepo.Login())
            {
                var dic = new ExpressionDictionary();
                dic["[TEAM]"] = "Sales";
                var el = new ELOStructureElementCollection().Add("'Offers'");
                el.ACLItems.Add(new ELOStructureElementAclItem { UserOrGroupId = "Administrator", Rights = "READ,WRITE,DELETE,EDIT,LIST,PERMISSION" });
                el.ACLItems.Add(new ELOStructureElementAclItem { UserOrGroupId = "[TEAM]", Rights = "READ,LIST", ItemType = "group" });
                el.ACLItems.Add(new ELOStructureElementAclItem { UserOrGroupId = "jdoe", Rights = "READ", ItemType = "user" });
                // The folder is new on this run, so the condition is false, the item is skipped
                // and the Guests group is never created, as the failing checkoutUsers shows.
                el.ACLItems.Add(new ELOStructureElementAclItem { UserOrGroupId = "Guests", Rights = "READ", ItemType = "group", Condition = "{Generator.IsNewElement} = false" });
                var els = new ELOStructureElementCollection { el };
                new ELOStructureGenerator(w).Generate(els, dic);

                AclItem[] acl = At(w, "¶Offers").aclItems;
                Assert.Equal(new[] { "Administrator", "Sales", "jdoe" }, acl.Select(a => a.name));
                // Access values follow the item order: READ alone gives 1, READ with LIST gives
                // 17, and the six rights of the first item give 63.
                Assert.Equal(new[] { 63, 17, 1 }, acl.Select(a => a.access));
                UserInfo[] created = w.IndexServer.checkoutUsers(new[] { "Sales", "jdoe" }, CheckoutUsersC.BY_IDS_RAW, LockC.NO);
                // Types as in TestRepo.NewUser: 0 for the created group, 1 for the created user,
                // and their ids must match the ACL entries after the first.
                Assert.Equal(new[] { 0, 1 }, created.Select(u => u.type));
                Assert.Equal(created.Select(u => u.id), acl.Skip(1).Select(a => a.id));
                Assert.ThrowsAny<Exception>(() => w.IndexServer.checkoutUsers(new[] { "Guests" }, CheckoutUsersC.BY_IDS_RAW, LockC.NO));

                // Without ItemType a missing name is not created, so the next Generate must fail
                // with "does not exist".
                el.ACLItems.Add(new ELOStructureElementAclItem { UserOrGroupId = "Nobody", Rights = "READ" });
                Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => new ELOStructureGenerator(w).Generate(els, dic)).Message);
            }
        }

        [Fact]
        public void TemplateElementCopiesTheTemplateTreeAndMaskElementsUseTheirMask()
        {
            using (var w = TestRepo.Login())
            {
                var mask = new ELODocMask { Name = "Project" };
                mask.Lines.AddLine("PRJNO", "Number");
                w.WriteMask(mask);
                int template = NewFolder(w, "1", "Template");
                NewFolder(w, NewFolder(w, template.ToString(), "Plans").ToString(), "Drafts");

                var els = new ELOStructureElementCollection();
                var fromTemplate = els.Add("'Project A'");
                fromTemplate.TemplateId = At(w, "¶Template").guid;
                fromTemplate.DocumentContainer = true;
                els.Add("'Project B'").MaskId = "Project";
                new ELOStructureGenerator(w).Generate(els);

                Sord a = At(w, "¶Project A");
                // The template tree is copied with new ids: Project A is not the template folder,
                // and its nested Drafts differs from the template's.
                Assert.NotEqual(template, a.id);
                Assert.True(a.details.documentContainer);
                Assert.NotEqual(At(w, "¶Template¶Plans¶Drafts").id, At(w, "¶Project A¶Plans¶Drafts").id);
                Assert.Equal("Project", At(w, "¶Project B").maskName);
                Assert.Equal("Default", a.maskName);
            }
        }

        [Fact]
        public void SimulateBuildsNothingAndHandlersSeeEveryElement()
        {
            using (var w = TestRepo.Login())
            {
                var els = new ELOStructureElementCollection();
                els.Add("'Reports'").Add("'2024'");
                var seen = new List<string>();
                // The third argument runs before the fourth for each element: the fourth records
                // name, IsNewElement and NeedsCheckin and already sees the NeedsCheckin set by the
                // third.
                var gen = new ELOStructureGenerator(w, null,
                    ctx => { ctx.TargetSord.desc = ctx.IsNewElement ? "new" : "updated"; ctx.NeedsCheckin = true; },
                    ctx => seen.Add(ctx.TargetSord.name + ":" + ctx.IsNewElement + ":" + ctx.NeedsCheckin));

                // Simulate still runs both handlers and fills Results but writes nothing, so
                // ¶Reports is absent afterwards.
                gen.Simulate = true;
                gen.Generate(els);
                Assert.Null(At(w, "¶Reports"));
                Assert.Equal("-- Reports [Color := Black]\n---- 2024 [Color := Black]\n", gen.Results.ToTree().Replace("\r\n", "\n"));
                Assert.Equal(new[] { "Reports:True:True", "2024:True:True" }, seen);

                gen.Simulate = false;
                gen.Generate(els);
                gen.Generate(els);
                // Skip(2) drops the two simulated entries; the first real run creates both folders
                // and the second finds them, so IsNewElement turns False and desc ends as
                // "updated".
                Assert.Equal(new[] { "Reports:True:True", "2024:True:True", "Reports:False:True", "2024:False:True" }, seen.Skip(2));
                Assert.Equal("updated", At(w, "¶Reports¶2024").desc);
            }
        }

        [Fact]
        public void RecruitingCandidateIsFiledBelowPostingAndFoundByEmail()
        {
            using (var w = TestRepo.Login())
            {
                var mask = new ELODocMask { Name = "Recruiting Candidate" };
                foreach (string key in new[] { "FIRSTNAME", "LASTNAME", "PRIVATEEMAIL", "CITY" })
                    mask.Lines.AddLine("RECRUITING_CANDIDATE_" + key, key);
                w.WriteMask(mask);
                NewFolder(w, "1", "Posting Developer");
                string posting = At(w, "¶Posting Developer").guid;
                var helper = new RecruitingSolHelper(w);

                string id = helper.CreateItem(new RecruitingItem { FirstName = "Ann", LastName = "Lee", PrivateEmail = "ann@example.org", City = "Graz" }, posting);

                Sord candidate = w.IndexServer.checkoutSord(id, SordC.mbAll, LockC.NO);
                Assert.Equal(At(w, "¶Posting Developer").id, candidate.parentId);
                Assert.Equal("Graz", candidate.objKeys.Single(k => k.name == "RECRUITING_CANDIDATE_CITY").data[0]);
                // Reads the private searches dictionary of the IXServer for this URL by
                // reflection; equal counts before and after the queries show that QueryItem leaves
                // no search open.
                var open = (System.Collections.IDictionary)typeof(IXServer).GetField("searches", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(IXServer.ForUrl(w.Config.IndexServerURL));
                int before = open.Count;
                Assert.Equal(candidate.guid, helper.QueryItem("ann@example.org"));
                Assert.Null(helper.QueryItem("bob@example.org"));
                Assert.Equal(before, open.Count);
                Assert.ThrowsAny<Exception>(() => helper.CreateItem(new RecruitingItem { LastName = "X" }, "(no-such-posting)"));
            }
        }
    }
}
