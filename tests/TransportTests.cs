using System;
using System.IO;
using System.Linq;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms;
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
                var first = wrapper.CreateNote("1");
                first.Text = "first";
                wrapper.WriteNote(first);
                var second = wrapper.CreateNote("1");
                second.Text = "second";
                second.Type = NoteType.Personal;
                second.Update();
                Assert.True(first.ID > 0 && second.ID > first.ID);
                first.Text = "first, changed";
                first.Update();
                wrapper.DeleteNote(second.ID.ToString());
                Note[] left = wrapper.IndexServer.checkoutNotes("1", null, NoteC.mbAll, LockC.NO);
                Assert.Equal(new[] { "first, changed" }, left.Select(n => n.desc));
                Assert.Equal(1, new Objects(left[0], wrapper).ParentID);
                Assert.ThrowsAny<Exception>(() => wrapper.DeleteNotes(new[] { "999" }));
                Assert.ThrowsAny<Exception>(() => wrapper.CreateNote("(no such object)"));
            }
        }

        private class Objects : Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects.ELONote
        {
            public Objects(Note note, IELOIXWrapper wrapper) : base(note, wrapper) { }
        }

        [Fact]
        public void RemindersAreStoredForTheirReceivers()
        {
            using (var wrapper = TestRepo.Login())
            {
                int id = wrapper.CreateReminder("1", new DateTime(2030, 1, 2), "Administrator", "Administrator", "Call back");
                var reminder = wrapper.CreateReminder("1");
                reminder.ShortName = "Check";
                reminder.PromptDate = new DateTime(2030, 3, 4);
                wrapper.WriteReminder(reminder);
                Assert.True(id > 0 && reminder.ID > id);
                int written = reminder.ID;
                wrapper.WriteReminder(reminder);
                Assert.Equal(written, reminder.ID);
                Assert.Equal("Administrator", reminder.ReceiverName);
                Assert.ThrowsAny<Exception>(() => wrapper.CreateReminder("1", DateTime.Now, "Administrator", "Nobody", "x"));
            }
        }
    }

    public class FormTests
    {
        internal const string Html =
            "<div class='mainheader'><elowf:text>form.title</elowf:text></div><table>" +
            "<tr><td><elowf:text>field.name</elowf:text></td><td><input name='IX_GRP_NAME' type='text' title='Name'/></td></tr>" +
            "<tr><td><elowf:text>field.amount</elowf:text></td><td><input name='IX_MAP_AMOUNT1' eloverify='amount' readonly/></td></tr>" +
            "<tr><td><textarea name='IX_DESC' rows='4' cols='30'></textarea></td><td><select name='IX_GRP_KIND'></select></td></tr></table>";

        internal const string Properties = "# captions\nform.title=Bestellung\nfield.name = Name\\: voll\nfield.amount:Betrag\n";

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
            Assert.Equal(new[] { "IX_DESC", "IX_GRP_KIND", "IX_GRP_NAME", "IX_MAP_AMOUNT1" }, fields.Select(f => f.Name));
            Assert.Equal("Bestellung", template.Caption);
            Assert.Equal("Name: voll", form.GetFormField("ix_grp_name").LanguageCaptions["de"]);
            var amount = form.GetFormField("IX_MAP_AMOUNT1");
            Assert.True(amount.IsReadonly);
            Assert.Equal("Betrag", amount.Caption);
            Assert.Equal(4, form.GetFormField("IX_DESC").Rows);
            Assert.Equal("select", form.GetFormField("IX_GRP_KIND").InputType);
            Assert.Equal(new[] { "IX_GRP_NAME", "IX_GRP_KIND" }, template.FormFields.GetGroupFields().Select(f => f.Name));
            Assert.Equal(new[] { "IX_GRP_NAME" }, template.FormFields.GetGroupFields("NA").Select(f => f.Name));
            Assert.Equal(new[] { "IX_MAP_AMOUNT1" }, fields.GetMapFields("AMOUNT", true).Select(f => f.Name));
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
                JObject json = JObject.Parse(wrapper.CreateELOMobileProfile("https://web.example/ix", null, ""));
                Assert.Equal("Administrator", (string)json["user"]);
                Assert.Null((string)json["password"]);
                Assert.Equal("Mobile", (string)json["name"]);
                Assert.Equal("https://web.example/ix", (string)json["server"]);
                var profile = json.ToObject<ELOMobileProfile>();
                profile.SaveToDir(m_dir);
                string file = Path.Combine(m_dir, "Mobile" + ELOMobileProfile.MOBILE_PROFILE_EXTENSION);
                Assert.Equal(json.ToString(Newtonsoft.Json.Formatting.None), File.ReadAllText(file).TrimStart('\uFEFF'));
                profile.Name = "";
                Assert.Throws<ArgumentException>(() => profile.SaveToDir(m_dir));
            }
        }
    }
}
