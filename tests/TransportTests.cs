/*
 * Integration tests for notes and reminders, for copying objects, folder trees and workflow
 * templates from one repository to another, for reading web forms with their property-file
 * captions, and for mobile profiles. TransportBase gives each transport test a source repository
 * with the mask Contract, an empty target repository and a scratch folder; xUnit builds a new
 * instance per test and calls Dispose after it, so no repository or folder is shared. Most
 * transport tests run the same transport twice, first to check what is created and then to check
 * that a rerun updates the existing target objects instead of duplicating them.
 */
using System;
using System.IO;
using System.Linq;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Transport;
using System.Text;
using System.Threading.Tasks;
using Wrapper = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper;
using EloixClient.IndexServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ELOIXWrapper.Tests
{
    public class NoteTests
    {
        [Fact]
        public void NotesAreWrittenUpdatedAndDeleted()
        {
            using (var wrapper = TestRepo.Login())
            {
                // Two notes on one folder, persisted once through WriteNote and once through the
                // note's own Update; both are expected to get increasing ids.
                string folder = wrapper.CreateFolder("1", "Letters", "Folder");
                var first = wrapper.CreateNote(folder);
                first.Text = "first";
                wrapper.WriteNote(first);
                var second = wrapper.CreateNote(folder);
                second.Text = "second";
                second.Type = NoteType.Personal;
                second.Update();
                Assert.True(first.ID > 0 && second.ID > first.ID);
                first.Text = "first, changed";
                first.Update();
                wrapper.DeleteNote(second.ID.ToString());
                // After deleting the second note only the first remains, with its updated text,
                // and ELONote.ParentID must equal the numeric id GetSordID returns for the folder
                // guid.
                Note[] left = wrapper.IndexServer.checkoutNotes(folder, null, NoteC.mbAll, LockC.NO);
                Assert.Equal(new[] { "first, changed" }, left.Select(n => n.desc));
                Assert.Equal(wrapper.GetSordID(folder), new ELONote(left[0], wrapper).ParentID);
                // Deleting an unknown note id and creating a note on an unknown object must both
                // throw rather than be ignored.
                Assert.ThrowsAny<Exception>(() => wrapper.DeleteNotes(new[] { "999" }));
                Assert.ThrowsAny<Exception>(() => wrapper.CreateNote("(no such object)"));
            }
        }

        [Fact]
        public void RemindersAreStoredForTheirReceivers()
        {
            using (var wrapper = TestRepo.Login())
            {
                string folder = wrapper.CreateFolder("1", "Calls", "Folder");
                // This overload takes a date, two user names and a text and returns the new id;
                // the other overload returns an unsaved reminder that WriteReminder stores.
                int id = wrapper.CreateReminder(folder, new DateTime(2030, 1, 2), "Administrator", "Administrator", "Call back");
                var reminder = wrapper.CreateReminder(folder);
                reminder.ShortName = "Check";
                reminder.PromptDate = new DateTime(2030, 3, 4);
                wrapper.WriteReminder(reminder);
                Assert.True(id > 0 && reminder.ID > id);
                int written = reminder.ID;
                // Writing the same reminder again must keep its ID, so a second write updates
                // instead of adding a reminder.
                wrapper.WriteReminder(reminder);
                Assert.Equal(written, reminder.ID);
                // No receiver was set, yet the test expects Administrator, the account this
                // session logs in with.
                Assert.Equal("Administrator", reminder.ReceiverName);
                // An unknown receiver name must make CreateReminder throw.
                Assert.ThrowsAny<Exception>(() => wrapper.CreateReminder(folder, DateTime.Now, "Administrator", "Nobody", "x"));
            }
        }
    }

    /// <summary>
    /// Base for the transport tests: the field initialisers log in to two fresh repositories, the
    /// constructor creates the scratch folder and writes the mask Contract with field NUMBER into
    /// the source only, and Dispose releases both sessions and deletes the folder recursively.
    /// </summary>
    public abstract class TransportBase : IDisposable
    {
        // Two repositories: the source with the mask "Contract" (NUMBER), the target empty.
        protected readonly Wrapper src = TestRepo.Login(), dst = TestRepo.Login();
        protected readonly string m_dir = Path.Combine(Path.GetTempPath(), "transport" + Guid.NewGuid().ToString("N"));

        protected TransportBase()
        {
            Directory.CreateDirectory(m_dir);
            var mask = new ELODocMask { Name = "Contract" };
            mask.Lines.AddLine("NUMBER", "Number");
            src.WriteMask(mask);
        }

        public void Dispose()
        {
            src.Dispose();
            dst.Dispose();
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// The first version is stored with mask Contract and its NUMBER value, and each later text
        /// becomes a new version in order, so the last argument is the current content; returns the
        /// document guid.
        /// </summary>
        protected string Document(string parent, string name, string number, params string[] versions)
        {
            string guid = TestRepo.Store(src, parent, name, versions[0], ".txt", "Contract", "NUMBER", number);
            foreach (string v in versions.Skip(1))
                src.StoreDocumentVersion(guid, TestRepo.TempFile("v.txt", v), "");
            return guid;
        }

        /// <summary>
        /// Counts the document versions held in the target repository.
        /// </summary>
        protected int Versions(string guid) => dst.IndexServer.checkoutDoc(guid, "-1", EditInfoC.mbSordDoc, LockC.NO).document.docs.Length;

        /// <summary>
        /// Passes ExceptionMessage as the assertion message, so a failed transport reports its
        /// cause.
        /// </summary>
        protected static void Ok(ELOTransportObjectResult res)
        {
            Assert.True(res.ResultCode == TransportObjectResultCode.OK, res.ExceptionMessage);
        }

    }

    public class TransportTests : TransportBase
    {
        [Fact]
        public void TransportObjectCopiesDocumentIntoItsPathAndUpdatesItLater()
        {
            string sub = src.CreateFolder(src.CreateFolder("1", "Projects", "Folder"), "2024", "Folder");
            string doc = Document(sub, "Offer", "17", "v1", "v2");
            // TransportGuids keeps the source guid, so the same guid addresses the copy;
            // TransportArcPath rebuilds the source folder path in the target.
            var ctx = new ELOTransportContext(src, dst) { AllVersions = true, TransportMasks = true, TransportArcPath = true, TransportGuids = true };

            var first = src.TransportObject(doc, dst, null, false, "1", ctx);
            Ok(first);
            Assert.True(first.Created);
            // Both stored versions are copied, and the download must return the latest one.
            Assert.Equal(2, first.DocVersionsCreated);
            Assert.Equal(doc, first.TargetObjectID);
            var node = dst.ReadNode(doc);
            Assert.Equal("Contract", node.MaskName);
            Assert.Equal("17", node.Keys.GetValue("NUMBER"));
            Assert.Equal("v2", dst.DownloadDocumentAsString(doc, Encoding.UTF8));
            Assert.Equal("¶Projects¶2024", dst.GetArcPath(doc, "¶", false));
            Assert.Equal(2, Versions(doc));

            src.StoreDocumentVersion(doc, TestRepo.TempFile("v.txt", "v3"), "");
            // The rerun must find the copy: Created is false, only the new version is added, and
            // the folder still has one child.
            var second = src.TransportObject(doc, dst, null, false, "1", ctx);
            Ok(second);
            Assert.False(second.Created);
            Assert.Equal(1, second.DocVersionsCreated);
            Assert.Equal("v3", dst.DownloadDocumentAsString(doc, Encoding.UTF8));
            Assert.Equal(3, Versions(doc));
            Assert.Equal(1, dst.ReadNode(dst.LookupRepositoryPath("¶Projects¶2024", "¶", false, null, null, null)).ChildCount);

            // An unknown source object is reported in the result with code Error and a message
            // rather than thrown.
            var missing = src.TransportObject("(no such object)", dst, null, false, "1", ctx);
            Assert.Equal(TransportObjectResultCode.Error, missing.ResultCode);
            Assert.NotNull(missing.ExceptionMessage);
        }

        [Fact]
        public void TransportObjectMapsMaskAndUnknownOwnerOntoTheTarget()
        {
            var mask = new ELODocMask { Name = "Agreement" };
            mask.Lines.AddLine("NUMBER", "Number");
            dst.WriteMask(mask);
            int carol = TestRepo.NewUser(src, "carol");
            int tina = TestRepo.NewUser(dst, "tina", 1, "pw");
            string doc = Document("1", "Offer", "17", "v1");
            Sord sord = src.IndexServer.checkoutSord(doc, SordC.mbAll, LockC.YES);
            sord.ownerId = carol;
            src.IndexServer.checkinSord(sord, SordC.mbAll, LockC.NO);
            using (var asTina = TestRepo.LoginAs(dst.Config.IndexServerURL, "tina", "pw"))
            {
                // The mask translation is tried once keyed by mask name and once by mask GUID;
                // both must map the copy onto the mask Agreement.
                foreach (string key in new[] { "Contract", src.MaskCache["Contract"].GUID })
                {
                    var ctx = new ELOTransportContext(src, asTina) { TranslateUsers = true };
                    ctx.MaskTranslations[key] = "Agreement";
                    var res = src.TransportObject(doc, asTina, null, false, "1", ctx);
                    Ok(res);
                    Assert.Equal("Agreement", dst.ReadNode(res.TargetObjectID).MaskName);
                    // The source owner exists only in the source repository; with TranslateUsers
                    // the copy is expected to belong to the user the target session logs in as.
                    Assert.Equal(tina, dst.ReadNode(res.TargetObjectID).OwnerId);
                }
            }
        }
    }

    public class TransportFolderTests : TransportBase
    {
        private class Skip : IELOTransportHandler
        {
            /// <summary>
            /// Returns false for the item named Draft, so the transport leaves that document out.
            /// </summary>
            public bool HandleItem(object item) => ((ELORepositoryNode)item).ShortName != "Draft";
        }

        [Fact]
        public void TransportFolderCopiesTreeReportsEachObjectAndMapsUsers()
        {
            int carol = TestRepo.NewUser(src, "carol");
            string projects = src.CreateFolder("1", "Projects", "Folder");
            string offer = Document(projects, "Offer", "17", "offer");
            foreach (string owned in new[] { projects, offer })
            {
                Sord sord = src.IndexServer.checkoutSord(owned, SordC.mbAll, LockC.YES);
                sord.ownerId = carol;
                src.IndexServer.checkinSord(sord, SordC.mbAll, LockC.NO);
            }
            Document(projects, "Draft", "0", "draft");
            string year = src.CreateFolder(projects, "2024", "Folder");
            string plan = Document(year, "Plan", "18", "plan 1", "plan 2");
            string target = dst.CreateFolder("1", "Import", "Folder");
            var ctx = new ELOTransportContext(src, dst) { TransportMasks = true, TranslateUsers = true, TransportUsers = true, TransportHandler = new Skip() };

            // Source folder Projects holds Offer, Draft and subfolder 2024 with Plan; with Draft
            // skipped, three objects are expected as OK and all newly created.
            var res = src.TransportFolder(projects, target, dst, null, ctx);
            Assert.Equal(3, res.OkCount);
            Assert.Equal(0, res.ErrorCount);
            Assert.All(res.ObjectResults, r => Assert.True(r.Created));
            Assert.Equal("plan 2", dst.DownloadDocumentAsString(plan, Encoding.UTF8));
            Assert.Equal("18", dst.ReadNode(plan).Keys.GetValue("NUMBER"));
            Assert.Equal("¶Projects¶2024", dst.GetArcPath(plan, "¶", false));
            // TransportUsers creates the source owner in the target, and TranslateUsers maps it
            // onto the target folder and Offer, while Plan keeps owner id 0.
            int dstCarol = dst.LookupUserName("carol");
            Assert.Equal(dstCarol, dst.ReadNode(target).OwnerId);
            Assert.Equal(dstCarol, dst.ReadNode(offer).OwnerId);
            Assert.Equal(0, dst.ReadNode(plan).OwnerId);
            // The target folder gets Offer and 2024 as its only two children; Draft is absent.
            Assert.Equal(2, dst.ReadNode(target).ChildCount);

            string file = Path.Combine(m_dir, "result.xml");
            // The saved result is the only file in the scratch folder, so FromDirectory yields one
            // result whose object results must match; ToString of a loaded result is expected to
            // give the file name without extension.
            res.Save(file);
            var back = ELOTransportFolderResult.FromDirectory(m_dir).Single();
            Assert.Equal(res.ObjectResults.Select(r => r.SourceObjectID + r.TargetObjectID + r.ResultCode), back.ObjectResults.Select(r => r.SourceObjectID + r.TargetObjectID + r.ResultCode));
            Assert.Equal("result", ELOTransportFolderResult.FromFile(file).ToString());

            // The rerun reports the same three objects as OK but none changed, and adds no child.
            var again = src.TransportFolder(projects, target, dst, null, ctx);
            Assert.Equal(3, again.OkCount);
            Assert.All(again.ObjectResults, r => Assert.False(r.IsChanged));
            Assert.Equal(2, dst.ReadNode(target).ChildCount);
        }

        [Fact]
        public void TransportFolderWithoutContextCreatesItsTargetPath()
        {
            string projects = src.CreateFolder("1", "Projects", "Folder");
            string year = src.CreateFolder(projects, "2024", "Folder");
            // Without a context the target path is created, here written with slashes; the later
            // call uses an existing path written with ¶.
            var res = src.TransportFolder(projects, "ARCPATH:/Import/Projects", dst);
            Assert.Equal(1, res.OkCount);
            Assert.Equal("¶Import¶Projects", dst.GetArcPath(year, "¶", false));
            string other = src.CreateFolder("1", "Other", "Folder");
            src.CreateFolder(other, "Q1", "Folder");
            dst.CreateRepositoryPath("¶Archive¶Old", "¶");
            Assert.Equal(1, src.TransportFolder(other, "ARCPATH:¶Archive¶Old", dst).OkCount);
        }
    }

    public class TransportWorkflowTests
    {
        [Fact]
        public void TransportWorkflowCopiesTemplateSubTemplateAndUsersOnce()
        {
            using (var src = TestRepo.Login())
            using (var dst = TestRepo.Login())
            {
                int bob = TestRepo.NewUser(src, "bob");
                int sub = TestRepo.Template(src, "Archive", new[] { new WFNode { id = 0, name = "Archive", type = 1, userId = 0, userName = "Administrator" } });
                int main = TestRepo.Template(src, "Review", new[] {
                    new WFNode { id = 0, name = "", type = 1, userId = 0, userName = "Administrator" },
                    new WFNode { id = 1, name = "Check", type = 2, userId = bob, userName = "bob" },
                    new WFNode { id = 2, name = "Sub", type = 9, userId = -1, subTemplateId = sub } });

                // Copies the main template; the sub-template it references and the node user are
                // expected to come along.
                int[] first = src.TransportWorkflow(main.ToString(), dst);
                WFDiagram copy = dst.IndexServer.checkoutWorkflowTemplate(first[0].ToString(), null, WFDiagramC.mbAll, LockC.NO);
                Assert.Equal("Review", copy.name);
                // The start node has an empty name in the source and is expected to carry the
                // template name in the copy.
                Assert.Equal("Review", copy.nodes[0].name);
                Assert.Equal(src.IndexServer.checkoutWorkflowTemplate(main.ToString(), null, WFDiagramC.mbAll, LockC.NO).guid, copy.guid);
                int dstBob = dst.LookupUserName("bob");
                Assert.True(dstBob > 0);
                // The user id is remapped to the target user in both the node and the only ACL
                // entry, and the sub-template reference points to the copied Archive template.
                Assert.Equal(dstBob, copy.nodes[1].userId);
                Assert.Equal(dstBob, copy.aclItems.Single().id);
                Assert.Equal("Archive", dst.IndexServer.checkoutWorkflowTemplate(copy.nodes[2].subTemplateId.ToString(), null, WFDiagramC.mbAll, LockC.NO).name);

                // The rerun returns the same template id, leaves it unlocked (lockId -1) and
                // creates no second user, so the target holds two users.
                int[] again = src.TransportWorkflow(main.ToString(), dst);
                Assert.Equal(first[0], again[0]);
                Assert.Equal(-1, dst.IndexServer.checkoutWorkflowTemplate(again[0].ToString(), null, WFDiagramC.mbAll, LockC.NO).lockId);
                Assert.Equal(2, dst.IndexServer.checkoutUsers(null, CheckoutUsersC.ALL_USERS_RAW, LockC.NO).Length);
            }
        }
    }

    public class FormTests
    {
        /// <summary>
        /// Four input fields: a text field, a read-only field with eloverify, a four-row textarea
        /// and a select; elowf:text keys are resolved from properties files.
        /// </summary>
        internal const string Html =
            "<div class='mainheader'><elowf:text>form.title</elowf:text></div><table>" +
            "<tr><td><elowf:text>field.name</elowf:text></td><td><input name='IX_GRP_NAME' type='text' title='Name'/></td></tr>" +
            "<tr><td><elowf:text>field.amount</elowf:text></td><td><input name='IX_MAP_AMOUNT1' eloverify='amount' readonly/></td></tr>" +
            "<tr><td><textarea name='IX_DESC' rows='4' cols='30'></textarea></td><td><select name='IX_GRP_KIND'></select></td></tr></table>";

        /// <summary>
        /// Covers a comment line, spaces around '=', an escaped colon and ':' as separator; the
        /// tests expect "Name: voll" and "Betrag".
        /// </summary>
        internal const string Properties = "# captions\nform.title=Bestellung\nfield.name = Name\\: voll\nfield.amount:Betrag\n";

        [Fact]
        public void WebFormIsReadFromTheFormsFolderWithItsCaptions()
        {
            using (var w = TestRepo.Login())
            {
                EditInfo admin = w.IndexServer.createSord("1", "Folder", EditInfoC.mbSord);
                admin.sord.name = "Administration";
                admin.sord.guid = "(E10E1000-E100-E100-E100-E10E10E10E00)";
                // The forms path is looked up, created if missing, below the Administration folder
                // checked in just before.
                string forms = w.LookupRepositoryPath("¶ELOwf Base¶Forms", "¶", true, null, null, w.IndexServer.checkinSord(admin.sord, SordC.mbAll, LockC.NO).ToString());
                string order = w.CreateFolder(forms, "Order", "Folder");
                w.CreateFolder(forms, "Leave", "Folder");
                TestRepo.Store(w, order, "Main", Html, ".html");
                TestRepo.Store(w, order, "Order_de", Properties, ".properties");
                // The _de file supplies German captions, the file without language suffix English
                // ones.
                TestRepo.Store(w, order, "Order", "form.title=Order\nfield.name=Full name", ".properties");

                FormDefinition form = w.GetWebForm("Order");
                Assert.True(form.IsValid);
                Assert.Equal("Order", form.Name);
                Assert.Equal(order, form.GUID);
                var main = form.Templates.Single();
                Assert.Equal("Main", main.Name);
                Assert.Equal("Bestellung", main.LanguageCaptions["de"]);
                Assert.Equal("Order", main.LanguageCaptions["en"]);
                var name = form.GetFormField("IX_GRP_NAME");
                Assert.Equal("Name: voll", name.LanguageCaptions["de"]);
                Assert.Equal("Full name", name.LanguageCaptions["en"]);
                Assert.Equal(4, form.GetFormFields().Count);
                // Form names come back sorted by name.
                Assert.Equal(new[] { "Leave", "Order" }, w.GetWebFormNames());
                // With 1001 form folders the listing runs in a task with a 30 second limit and
                // must still return every name.
                for (int i = 0; i < 999; i++) w.CreateFolder(forms, "Form" + i, "Folder");
                var names = Task.Run(() => w.GetWebFormNames());
                Assert.True(names.Wait(30000) && names.Result.Length == 1001);
                Assert.False(w.GetWebForm("Missing").IsValid);
                // A missing form gives an invalid definition, or an ArgumentException when the
                // second argument is true.
                Assert.Throws<ArgumentException>(() => w.GetWebForm("Missing", true));

                // A form inside a business solution path: its captions come from the file named
                // Pay.Slip_de, and field captions from text_sol.shop_de in the forms folder that
                // the reference points to.
                string pay = w.LookupRepositoryPath("¶Business Solutions¶shop¶ELOwf Base¶Forms¶Pay", "¶", true, null, null, admin.sord.guid);
                w.CreateReference(pay, forms);
                TestRepo.Store(w, pay, "Main", Html, ".html");
                TestRepo.Store(w, pay, "Pay.Slip_de", Properties, ".properties");
                TestRepo.Store(w, forms, "text_sol.shop_de", "field.amount=Summe", ".properties");
                var slip = w.GetWebForm("Pay");
                Assert.Equal("Bestellung", slip.Templates.Single().LanguageCaptions["de"]);
                Assert.Equal("Summe", slip.GetFormField("IX_MAP_AMOUNT1").LanguageCaptions["de"]);
            }
        }

        [Fact]
        public void TemplateFieldsGetCaptionsAndSortByName()
        {
            var template = FormTemplate.FromHtml(Html);
            var form = new FormDefinition();
            form.Templates.Add(template);
            Assert.Equal("de", FormPropertiesFile.DetectLanguage("order_de.properties"));
            Assert.Equal("en", FormPropertiesFile.DetectLanguage("order.properties"));
            form.ApplyFieldLanguageCaptions("de", FormPropertiesFile.Parse(Properties));
            var fields = form.GetFormFields();
            // Fields are sorted by name, and the lookup below ignores case.
            Assert.Equal(new[] { "IX_DESC", "IX_GRP_KIND", "IX_GRP_NAME", "IX_MAP_AMOUNT1" }, fields.Select(f => f.Name));
            Assert.Equal("Bestellung", template.Caption);
            Assert.Equal("Name: voll", form.GetFormField("ix_grp_name").LanguageCaptions["de"]);
            var amount = form.GetFormField("IX_MAP_AMOUNT1");
            Assert.True(amount.IsReadonly);
            Assert.Equal("Betrag", amount.Caption);
            Assert.Equal(4, form.GetFormField("IX_DESC").Rows);
            Assert.Equal("select", form.GetFormField("IX_GRP_KIND").InputType);
            // Group fields are the IX_GRP_ ones; the filter NA leaves only IX_GRP_NAME.
            Assert.Equal(new[] { "IX_GRP_NAME", "IX_GRP_KIND" }, template.FormFields.GetGroupFields().Select(f => f.Name));
            Assert.Equal(new[] { "IX_GRP_NAME" }, template.FormFields.GetGroupFields("NA").Select(f => f.Name));
            Assert.Equal(new[] { "IX_MAP_AMOUNT1" }, fields.GetMapFields("AMOUNT", true).Select(f => f.Name));
            // Only the amount field counts as decimal; it is also the only field with eloverify.
            Assert.Equal(new[] { "IX_MAP_AMOUNT1" }, fields.GetDecimalFields().Select(f => f.Name));
            Assert.Contains("\"Bestellung\"", form.ToJson());
        }
    }

    public class MobileProfileTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "mobile" + Guid.NewGuid().ToString("N"));

        public void Dispose() { if (Directory.Exists(m_dir)) Directory.Delete(m_dir, true); }

        [Fact]
        public void ProfileOfTheSessionIsSavedUnderItsName()
        {
            using (var wrapper = TestRepo.Login(TestRepo.NewConfig("Mobile")))
            {
                // The config is named Mobile, and the profile must take that as its name, the
                // session user, the given server and no password.
                JObject json = JObject.Parse(wrapper.CreateELOMobileProfile("https://web.example/ix", null, ""));
                Assert.Equal("Administrator", (string)json["user"]);
                Assert.Null((string)json["password"]);
                Assert.Equal("Mobile", (string)json["name"]);
                Assert.Equal("https://web.example/ix", (string)json["server"]);
                var profile = json.ToObject<ELOMobileProfile>();
                profile.SaveToDir(m_dir);
                string file = Path.Combine(m_dir, "Mobile" + ELOMobileProfile.MOBILE_PROFILE_EXTENSION);
                // The saved file is named after the profile and must hold the compact JSON; a
                // leading byte order mark is stripped before comparing.
                Assert.Equal(json.ToString(Newtonsoft.Json.Formatting.None), File.ReadAllText(file).TrimStart('\uFEFF'));
                profile.Name = "";
                // An empty name must make SaveToDir throw.
                Assert.Throws<ArgumentException>(() => profile.SaveToDir(m_dir));
            }
        }
    }
}
