/*
 * Checks the wrapper's user and group lookups, access evaluation, password and lock handling,
 * user-profile options, keyword lists and the color list against a repository reached through
 * TestRepo. Most tests start from SetupStaff, which logs in as admin and builds a two-level group
 * tree, then read it back through the wrapper and compare names, ids and flags. ACL tests write
 * items onto a new folder with WriteNode before asking HasAccess. Profile tests store raw options
 * through IXServer before logging in as the user whose profile is read.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.IndexServer;
using Xunit;
using Wrapper = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper;

namespace ELOIXWrapper.Tests
{
    public class UserTests
    {
        /// <summary>
        /// Built once per test instance, since xUnit creates a new UserTests for each test, so
        /// every test logs in with a fresh config.
        /// </summary>
        private readonly ELOIXConfig m_config = TestRepo.NewConfig();

        /// <summary>
        /// Logs in as another user at the same index server URL as the admin config, so a test can
        /// check results from that user's point of view.
        /// </summary>
        private Wrapper LoginAs(string name, string pwd) => TestRepo.LoginAs(m_config.IndexServerURL, name, pwd);

        /// <summary>Staff (group) holds alice and the group Sales, which holds bob.</summary>
        private Wrapper SetupStaff(out int staff, out int sales, out int alice, out int bob)
        {
            Wrapper admin = TestRepo.Login(m_config);
            staff = TestRepo.NewUser(admin, "Staff", 0);
            // Sales and the two users pass staff or sales as their last argument, which places
            // them in that group; the tests read this back as GroupList and as group membership.
            sales = TestRepo.NewUser(admin, "Sales", 0, null, 0, staff);
            alice = TestRepo.NewUser(admin, "alice", 1, "a1", 0, staff);
            bob = TestRepo.NewUser(admin, "bob", 1, "b1", 0, sales);
            // The caller owns the returned admin session and disposes it in its using block.
            return admin;
        }

        [Fact]
        public void GetUserInfosReadsUsersAndHandlesUnknownNames()
        {
            using (Wrapper admin = SetupStaff(out int staff, out _, out int alice, out _))
            {
                ELOUserInfo info = admin.GetUserInfo("alice");
                Assert.Equal(alice, info.ID);
                Assert.False(info.IsGroup);
                // alice sits directly only in Staff, so GroupList holds just that id.
                Assert.Equal(new[] { staff }, info.GroupList);
                // A numeric id given as a string is accepted in place of a name.
                Assert.True(admin.GetUserInfo(staff.ToString()).IsGroup);
                // Without arguments all users are returned: the built-in Administrator first, then
                // the others in the order they were created.
                Assert.Equal(new[] { "Administrator", "Staff", "Sales", "alice", "bob" }, admin.GetUserInfos().ToUserNameArray());

                // An unknown name in the list makes the call fail; passing true as the second
                // argument drops it instead and returns only the known users.
                Assert.ThrowsAny<Exception>(() => admin.GetUserInfos(new[] { "alice", "nobody" }));
                Assert.Equal(new[] { "alice" }, admin.GetUserInfos(new[] { "alice", "nobody" }, true).ToUserNameArray());
                // LookupUserID maps an id to its name and LookupUserName maps a name to its id,
                // giving -1 for an unknown name.
                Assert.Equal("alice", admin.LookupUserID(alice));
                Assert.Equal(-1, admin.LookupUserName("nobody"));
            }
        }

        [Fact]
        public void GroupMembershipPlainAndRecursive()
        {
            using (Wrapper admin = SetupStaff(out _, out _, out _, out _))
            {
                // Without the flag only direct members are listed, so bob, who is in Sales, is
                // missing; with true the nested group is expanded.
                Assert.Equal(new[] { "Sales", "alice" }, admin.GetGroupMembers("Staff").Select(u => u.UserName));
                Assert.Equal(new[] { "Sales", "alice", "bob" }, admin.GetGroupMembers("Staff", true).Select(u => u.UserName));
                // With an array of groups and no recursion, the direct members of both are merged:
                // Sales and alice from Staff, and bob from Sales.
                Assert.Equal(new[] { "Sales", "alice", "bob" }, admin.GetGroupMembers(new[] { "Staff", "Sales" }, false).Select(u => u.UserName));

                // Membership lookups default to recursive: bob's groups are Sales alone when false
                // is passed, and Sales then Staff when it is not.
                Assert.Equal(new[] { "Sales" }, admin.GetUserMemberGroups("bob", false).Select(u => u.UserName));
                Assert.Equal(new[] { "Sales", "Staff" }, admin.GetUserMemberGroups("bob").Select(u => u.UserName));
                Assert.True(admin.IsMemberOf("bob", "Staff"));
                // bob is in Staff only through Sales, so the direct check with false fails.
                Assert.False(admin.IsMemberOf("bob", "Staff", false));
                Assert.False(admin.IsMemberOf("Administrator", "Staff"));
                using (Wrapper bob = LoginAs("bob", "b1"))
                {
                    // The one-argument overload checks the logged-in user, here bob, recursively.
                    Assert.True(bob.IsMemberOf("Staff"));
                    Assert.False(bob.IsMemberOf("Other"));
                }
            }
        }

        [Fact]
        public void HasAccessFromAclOfUserAndGroups()
        {
            using (Wrapper admin = SetupStaff(out int staff, out int sales, out int alice, out _))
            {
                string folder = admin.CreateFolder("1", "HR", "Default");
                ELORepositoryNode node = admin.ReadNode(folder, ReadNodeFlags.ACLItems);
                // The items are added to the list read with ReadNodeFlags.ACLItems; SetAclItems
                // and WriteNode then store them on the folder.
                node.ACLItems.Add(new AclItem { id = alice, name = "alice", type = 1, access = 1 });
                node.ACLItems.Add(new AclItem { id = staff, name = "Staff", type = 0, access = 2 | 16 });
                node.ACLItems.Add(new AclItem { id = sales, name = "Sales", type = 0, access = 4 | 8 });
                node.SetAclItems();
                admin.WriteNode(node);

                // alice's rights are the union of her own entry and the Staff entry, giving read,
                // write and list but neither delete nor edit.
                ELOAccessResult a = admin.HasAccess(admin.GetUserInfo("alice"), folder);
                Assert.Equal(new[] { true, true, true, false, false }, new[] { a.ReadAccess, a.WriteAccess, a.ListAccess, a.DeleteAccess, a.EditDocAccess });
                // For bob only the Sales entry counts, so he gets just delete and edit and not the
                // Staff rights reached through Sales. Administrator has no entry and gets nothing.
                // Results come back in the order of the input users.
                ELOAccessResult[] results = admin.HasAccess(new[] { admin.GetUserInfo("bob"), admin.GetUserInfo("Administrator") }, folder);
                Assert.Equal("bob", results[0].User.UserName);
                Assert.Equal(new[] { false, false, false, true, true }, new[] { results[0].ReadAccess, results[0].WriteAccess, results[0].ListAccess, results[0].DeleteAccess, results[0].EditDocAccess });
                Assert.False(results[1].ReadAccess || results[1].WriteAccess || results[1].ListAccess || results[1].DeleteAccess || results[1].EditDocAccess);
            }
        }

        [Fact]
        public void TransportACLPushesFolderAclDownItsTree()
        {
            using (Wrapper admin = SetupStaff(out int staff, out _, out _, out _))
            {
                string top = admin.CreateFolder("1", "Top", "Default");
                string child = admin.CreateFolder(top, "Child", "Default");
                string grandchild = admin.CreateFolder(child, "Grandchild", "Default");
                // Other is a sibling outside Top and serves as a control that must stay untouched.
                string other = admin.CreateFolder("1", "Other", "Default");
                ELORepositoryNode node = admin.ReadNode(top, ReadNodeFlags.ACLItems);
                node.ACLItems.Add(new AclItem { id = staff, name = "Staff", type = 0, access = 1 | 16 });
                node.SetAclItems();
                admin.WriteNode(node);

                // TransportACL copies Top's list onto every descendant, so child and grandchild
                // both end up with exactly the Staff entry, while Other keeps an empty list.
                admin.TransportACL(top);
                foreach (string guid in new[] { child, grandchild })
                    Assert.Equal(new[] { staff }, admin.ReadNode(guid, ReadNodeFlags.ACLItems).ACLItems.Select(a => a.id));
                Assert.Empty(admin.ReadNode(other, ReadNodeFlags.ACLItems).ACLItems);
                // The copied entry takes effect: alice, a direct Staff member, can list the
                // grandchild.
                Assert.True(admin.HasAccess(admin.GetUserInfo("alice"), grandchild).ListAccess);
            }
        }

        [Fact]
        public void GetKeywordingFormNamesGivesNamesWithIds()
        {
            using (Wrapper admin = TestRepo.Login(m_config))
            {
                // Writing a new mask adds it to the keywording form names read next.
                admin.WriteMask(new ELODocMask { Name = "Invoice" });
                Hashtable forms = admin.GetKeywordingFormNames();
                // The returned table maps form names to ids; Default has id 0, and the lowercase
                // key finds the mask written as Invoice with the id LookupMaskName gives.
                Assert.Equal(0, forms["Default"]);
                Assert.Equal(admin.LookupMaskName("Invoice"), forms["invoice"]);
                // With all three flags false no form is included, so the table is empty.
                Assert.Empty(admin.GetKeywordingFormNames(false, false, false));
            }
        }

        [Fact]
        public void SetUserPasswordAndUnlockUser()
        {
            using (Wrapper admin = TestRepo.Login(m_config))
            {
                TestRepo.NewUser(admin, "carol", 1, "old");
                // After the change only the new password works; the old one is rejected with a
                // Login failed message.
                admin.SetUserPassword("carol", "new");
                Assert.Equal("carol", LoginAs("carol", "new").ActiveUserName);
                Assert.Contains("Login failed", Assert.ThrowsAny<Exception>(() => LoginAs("carol", "old")).Message);

                // dave is created with FLAG_LOGIN_BLOCKED, so his login fails with a message about
                // the lock until UnlockUser clears it.
                TestRepo.NewUser(admin, "dave", 1, "d1", UserInfoC.FLAG_LOGIN_BLOCKED);
                Assert.Contains("locked", Assert.ThrowsAny<Exception>(() => LoginAs("dave", "d1")).Message);
                admin.UnlockUser("dave");
                Assert.False(admin.GetUserInfo("dave").IsLocked);
                Assert.Equal("dave", LoginAs("dave", "d1").ActiveUserName);
            }
        }

        [Fact]
        public void WorkflowFormServerUrlComesFromUserProfile()
        {
            // The session from SetupStaff is kept only for its users; the URL is written straight
            // to alice's profile through IXServer before she logs in, and GetWorkflowFormServerURL
            // returns it unchanged.
            using (SetupStaff(out _, out _, out _, out _))
            {
                IXServer.ForUrl(m_config.IndexServerURL).SetProfileOption("alice", ELOUserProfile.WORKFLOW_SERVER_URL, "http://wf/alice");
                using (Wrapper alice = LoginAs("alice", "a1"))
                    Assert.Equal("http://wf/alice", alice.GetWorkflowFormServerURL());
            }
        }

        [Fact]
        public void UserProfileStructuresSearchMasksAndFeedFlag()
        {
            using (SetupStaff(out _, out _, out _, out _))
            {
                IXServer server = IXServer.ForUrl(m_config.IndexServerURL);
                // STD_REG_NAMES holds a count followed by bar-separated structure names; only
                // slots 0 and 2 get a STD_REG entry, so GetStructures returns Customers and
                // Archive and skips Suppliers.
                server.SetProfileOption("bob", ELOUserProfile.STD_REG_NAMES, "3|Customers|Suppliers|Archive");
                server.SetProfileOption("bob", string.Format(ELOUserProfile.STD_REG, 0), "(A1)");
                server.SetProfileOption("bob", string.Format(ELOUserProfile.STD_REG, 2), "(C3)");
                // The two search-mask options are written with 7 first, yet GetSearchMasks returns
                // 5 then 7.
                server.SetProfileOption("bob", "Client.1064.2.3.Options.Suchmaske.", "7");
                server.SetProfileOption("bob", "Client.1064.2.1.Options.Suchmaske.", "5");
                // A stored 0 for FEED_SPLITTER_ARC reads as feed disabled; after
                // SetFeedEnabled(true) the profile reports the feed enabled, and the test expects
                // three entries in ChangedValues.
                server.SetProfileOption("bob", ELOUserProfile.FEED_SPLITTER_ARC, "0");
                using (Wrapper bob = LoginAs("bob", "b1"))
                {
                    ELOUserProfile profile = bob.UserProfile;
                    Assert.Equal(new[] { "Customers", "Archive" }, profile.GetStructures().Select(s => s.Name));
                    Assert.Equal(new[] { 5, 7 }, profile.GetSearchMasks());
                    Assert.False(profile.IsFeedEnabled());
                    profile.SetFeedEnabled(true);
                    Assert.True(profile.IsFeedEnabled());
                    Assert.Equal(3, profile.ChangedValues.Count);
                }
            }
        }

        /// <summary>
        /// Builds an enabled keyword with the given text, using the children array as passed.
        /// </summary>
        private static Keyword Kw(string text, params Keyword[] children)
        {
            return new Keyword { text = text, enabled = true, children = children };
        }

        private void SetupCountries()
        {
            // Countries holds Europe with Germany and France, and Asia with Japan. France is then
            // disabled, and France and Asia get add set, so the export and round-trip tests can
            // check both flags.
            Keyword root = new Keyword { id = "Countries", children = new[] { Kw("Europe", Kw("Germany"), Kw("France")), Kw("Asia", Kw("Japan")) } };
            root.children[0].children[1].enabled = false;
            root.children[0].children[1].add = true;
            root.children[1].add = true;
            // The list is written on the server, replacing any Countries list written before.
            IXServer.ForUrl(m_config.IndexServerURL).SetKeywordList(root);
        }

        [Fact]
        public void GetKeywordAndExportKeywordsCSV()
        {
            SetupCountries();
            using (Wrapper admin = TestRepo.Login(m_config))
            {
                ELOKeyword countries = admin.GetKeyword("Countries");
                Assert.Equal(new[] { "Europe", "Asia" }, countries.Children.Select(k => k.Text));
                // Each level adds two letters after the list id and §: Europe is AA, and its
                // second child France becomes AAAB.
                Assert.Equal("Countries§.AAAB", countries.Children[0].Children[1].ID);

                string file = Path.GetTempFileName();
                // The CSV has an ID column and one column per level; a parent row leaves the
                // deeper level empty, and each parent comes before its children.
                admin.ExportKeywordsCSV("Countries", file);
                Assert.Equal(new[] { "ID;Level 1;Level 2", "Countries§.AA;Europe;", "Countries§.AAAA;Europe;Germany", "Countries§.AAAB;Europe;France",
                    "Countries§.AB;Asia;", "Countries§.ABAA;Asia;Japan" }, File.ReadAllLines(file));
                File.Delete(file);

                // The server list is replaced with a single Africa entry; GetKeyword with true
                // still returns Europe from the list read earlier, while the plain call reads
                // Africa.
                IXServer.ForUrl(m_config.IndexServerURL).SetKeywordList(new Keyword { id = "Countries", children = new[] { Kw("Africa") } });
                Assert.Equal("Europe", admin.GetKeyword("Countries", true).Children[0].Text);
                Assert.Equal("Africa", admin.GetKeyword("Countries").Children[0].Text);
                Assert.Equal("Africa", admin.GetKeywords("Countries")[0].Text);
                // GetKeywords returns the children of the list, and null when no list of that name
                // exists.
                Assert.Null(admin.GetKeywords("Nothing"));
            }
        }

        [Fact]
        public void KeywordXMLExportImportRoundTrip()
        {
            SetupCountries();
            using (Wrapper admin = TestRepo.Login(m_config))
            {
                MemoryStream stream = new MemoryStream();
                // Export writes the inner Keyword as XML and Import parses a copy of those bytes,
                // so the check covers the id, the texts and both the enabled and add flags set in
                // SetupCountries.
                ELOKeywordXML.Export(stream, admin.GetKeyword("Countries").InnerKeyword);
                Keyword read = ELOKeywordXML.Import(new MemoryStream(stream.ToArray()));
                Assert.Equal("Countries", read.id);
                Assert.Equal(new[] { "Europe", "Asia" }, read.children.Select(k => k.text));
                Assert.Equal(new[] { "Germany", "France" }, read.children[0].children.Select(k => k.text));
                Assert.Equal(new[] { true, false }, read.children[0].children.Select(k => k.enabled));
                Assert.Equal(new[] { false, true }, read.children[0].children.Select(k => k.add));
                Assert.Equal(new[] { false, true }, read.children.Select(k => k.add));
            }
        }

        [Fact]
        public void GetColorListByIdAndName()
        {
            using (Wrapper admin = TestRepo.Login(m_config))
            {
                ELOColorList colors = admin.GetColorList();
                // Name lookup ignores case, since blue finds the Blue entry, and its id leads back
                // to the same entry through GetByID; an unknown name gives null.
                Assert.Equal("Blue", colors.GetByID(colors.GetByName("blue").ID).Name);
                Assert.Null(colors.GetByName("Mauve"));
            }
        }
    }
}
