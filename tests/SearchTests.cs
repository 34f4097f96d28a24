/*
 * Tests the search and lookup features of the ELO Index Server wrapper against a live test
 * repository. Each test logs in through TestRepo.Login, builds a small tree of folders and
 * documents (mostly through the store helper), runs one kind of search on it and compares the
 * short names that come back. Most comparisons depend on result order, so the tests also check the
 * sort order. The aspect test additionally reads the server's private table of open searches, to
 * confirm that running searches leaves none behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.DocumentHelpers;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.IndexServer;
using Xunit;
using Wrapper = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper;

namespace ELOIXWrapper.Tests
{
    public class SearchTests
    {
        /// <summary>Stores a node below a parent: a folder (type 1) or a document (type 254).</summary>
        static ELORepositoryNode store(Wrapper w, string parent, string name, int type = 254, string key = null, string value = null)
        {
            // The node is created with mask "0", and nothing is saved until WriteNode below.
            ELORepositoryNode node = w.CreateNode(parent, false, "0");
            node.ShortName = name;
            node.Type = type;
            // A single key line is filled only when a key is given, so folders and plain documents
            // can be stored without index data.
            if (key != null) node.Keys.SetValue(key, value);
            w.WriteNode(node);
            return node;
        }

        static List<string> names(ELORepositoryNodeCollection nodes)
        {
            // Keeps the result order, so an assertion on the returned list also checks how the
            // server sorted it.
            return nodes.Select(n => n.ShortName).ToList();
        }

        [Fact]
        public void FindOptionsFromFileFindPagesSortedThenClose()
        {
            using (var w = TestRepo.Login())
            {
                // Seven documents go into the folder, but only the five open ones whose name
                // contains "Invoice" should match: "Offer" fails the basic term and "Invoice F" is
                // closed. The subfolder fails the documents-only setting, and "Invoice X" fails
                // the parent filter because it lives in the root "1".
                string folder = w.CreateFolder("1", "Invoices", "Default");
                foreach (string name in new[] { "Invoice B", "Invoice D", "Offer", "Invoice A", "Invoice F", "Invoice E", "Invoice C" })
                    store(w, folder, name, 254, "STATE", name == "Invoice F" ? "closed" : "open");
                store(w, folder, "Invoice folder", 1);
                store(w, "1", "Invoice X");

                ELOFindOptions options = ELOFindOptions.New().Basic("Invoice");
                options.ParentID = folder;
                options.IncludeDocuments = true;
                options.IncludeFolders = false;
                options.SortOrder = SortOrder.AlphabeticInverse;
                options.FindStep = 2;
                options.SetKeyCriteria("STATE", "open");
                // The options are saved to a file and read back, and only the loaded copy is
                // searched, so every setting checked below must survive that round trip.
                string file = Path.GetTempFileName();
                options.Save(file);
                ELOFindOptions loaded = ELOFindOptions.FromFile(file);
                File.Delete(file);

                var found = new List<string>();
                ELOFindResult result = w.FindFirstSords(loaded);
                // FindStep 2 limits the first page to two entries, which the result's string-array
                // conversion exposes.
                Assert.Equal(2, ((string[])result).Length);
                // Paging passes found.Count as the start index: 0, then 2, then 4, giving pages of
                // 2, 2 and 1. FindNextSords refills and returns the same result object until
                // MoreResults turns false.
                while (true)
                {
                    found.AddRange(names(result.Nodes));
                    if (!result.MoreResults) break;
                    Assert.Same(result, w.FindNextSords(result, found.Count, loaded.FindStep));
                }
                Assert.Equal(new[] { "Invoice E", "Invoice D", "Invoice C", "Invoice B", "Invoice A" }, found);

                // Once the result is disposed, it cannot be used for further paging.
                result.Dispose();
                Assert.ThrowsAny<Exception>(() => w.FindNextSords(result, 0, 2));
            }
        }

        [Fact]
        public void IndexCriteriaFilterByKeysMasksDatesOwnerAndSearchMode()
        {
            using (var w = TestRepo.Login())
            {
                var contractMask = new ELODocMask { Name = "Contract" };
                w.WriteMask(contractMask);
                string folder = w.CreateFolder("1", "Contracts", "Default");
                ELORepositoryNode c1 = w.CreateNode(folder, false, "Contract");
                c1.ShortName = "Contract 1";
                c1.Type = 254;
                c1.Keys.SetValue("PARTNER", "Miller Ltd");
                c1.InsertDate = new DateTime(2020, 5, 1);
                w.WriteNode(c1);
                ELORepositoryNode c2 = store(w, folder, "Contract 2", 254, "PARTNER", "Smith");
                store(w, folder, "Miller folder", 1, "PARTNER", "Miller Inc");

                // Every query is limited to the contracts folder and sorted alphabetically, and
                // each result is disposed as soon as its names are read.
                Func<ELOFindOptions, List<string>> find = o =>
                {
                    o.ParentID = folder;
                    o.SortOrder = SortOrder.Alphabetic;
                    using (ELOFindResult r = w.FindFirstSords(o)) return names(r.Nodes);
                };
                // The key name is given in lower case and the value in upper case with a wildcard,
                // yet it matches "Miller Ltd" and "Miller Inc". So key and value matching ignore
                // case, and by default both documents and folders are returned.
                var byKey = ELOFindOptions.New();
                byKey.SetKeyCriteria("partner", "MILLER*");
                Assert.Equal(new[] { "Contract 1", "Miller folder" }, find(byKey));
                byKey.IncludeFolders = true;
                byKey.IncludeDocuments = false;
                Assert.Equal(new[] { "Miller folder" }, find(byKey));
                // Only Contract 1 was created with the "Contract" mask, while store uses "0" for
                // the other two.
                Assert.Equal(new[] { "Contract 1" }, find(ELOFindOptions.New().Mask("Contract")));
                Assert.Equal(new[] { "Contract 2", "Miller folder" }, find(ELOFindOptions.New().Masks(new[] { "0" })));
                // With the lower bound left null and the upper bound on Contract 1's insert date,
                // only Contract 1 qualifies; the other nodes carry the date of the test run.
                Assert.Equal(new[] { "Contract 1" }, find(ELOFindOptions.New().InsertDate(null, new DateTime(2020, 5, 1))));
                Assert.Equal(3, find(new ELOFindOptions { OwnerID = "Administrator" }).Count);

                // The name term matches only Contract 2 and the partner list matches only the two
                // Miller nodes. Combined with the default AND mode they match nothing, while Or
                // mode returns the union of all three.
                var either = ELOFindOptions.New().Basic("Contract 2");
                either.SetKeyCriteria("PARTNER", new[] { "Miller Ltd", "Miller Inc" });
                Assert.Empty(find(either));
                either.SearchMode = SearchMode.Or;
                Assert.Equal(new[] { "Contract 1", "Contract 2", "Miller folder" }, find(either));

                // Matches on the key value "Smi*" and returns the numeric IDs as strings.
                Assert.Equal(new[] { c2.ID.ToString() }, (string[])w.FindIdsByIndex(new[] { "PARTNER" }, new[] { "Smi*" }, "0"));
                Assert.ThrowsAny<Exception>(() => find(ELOFindOptions.New().Mask("No such mask")));
            }
        }

        [Fact]
        public void ContainsDocumentPlainAndRecursiveAndTestObjectID()
        {
            using (var w = TestRepo.Login())
            {
                string top = w.CreateFolder("1", "Top", "Default");
                string sub = w.CreateFolder(top, "Sub", "Default");
                string empty = w.CreateFolder(top, "Empty", "Default");
                w.CreateFolder(empty, "Inner", "Default");
                ELORepositoryNode doc = store(w, sub, "Letter");

                // Top holds only folders directly, so the plain call is false. With the second
                // flag true the search descends into Sub and finds Letter.
                Assert.False(w.ContainsDocument(top));
                Assert.True(w.ContainsDocument(top, true));
                Assert.True(w.ContainsDocument(sub));
                // Empty holds only the folder Inner, which has no documents, so even the deep
                // check fails until Note is stored there.
                Assert.False(w.ContainsDocument(empty, true));
                // For these folders, setting the third flag as well gives the same answers as the
                // two-argument calls.
                Assert.True(w.ContainsDocument(top, true, true));
                Assert.False(w.ContainsDocument(empty, true, true));
                store(w, empty, "Note");
                Assert.True(w.ContainsDocument(empty, true));
                // A GUID that exists is accepted, while an ID with no object behind it is
                // rejected.
                Assert.True(w.TestObjectID(doc.GUID));
                Assert.False(w.TestObjectID("999999"));
            }
        }

        [Fact]
        public void ChildNodesAndChildListsOfAFolder()
        {
            using (var w = TestRepo.Login())
            {
                string folder = w.CreateFolder("1", "Files", "Default");
                for (int i = 1; i <= 5; i++) store(w, folder, "Doc " + i);
                store(w, folder, "de", 1);
                store(w, folder, "en", 1);
                string inner = w.CreateFolder(folder, "Inner", "Default");
                store(w, inner, "Deep doc");

                ELORepositoryNode node = w.ReadNode(folder);
                // The limit keeps the first three children in the order they were stored. The
                // unlimited call lists documents and folders together, but not Deep doc, which is
                // one level down.
                Assert.Equal(new[] { "Doc 1", "Doc 2", "Doc 3" }, names(node.GetChildNodes(3)));
                ELORepositoryNodeCollection children = node.GetChildNodes();
                Assert.Equal(new[] { "Doc 1", "Doc 2", "Doc 3", "Doc 4", "Doc 5", "de", "en", "Inner" }, names(children));
                // The collection reports its parent by GUID, not by the numeric folder ID.
                Assert.Equal(node.GUID, children.ParentID);

                // With flags false/true only the three folders are listed. With true/false and the
                // filter "3", only the document whose name contains "3" is listed.
                Assert.Equal(new[] { "de", "en", "Inner" }, names(w.CollectChildList(folder, "", false, true)));
                Assert.Equal(new[] { "Doc 3" }, names(w.CollectChildList(folder, "3", true, false)));
                // All eight direct children are counted, and Deep doc is not.
                Assert.Equal(8, w.CollectFolderSords(folder, 3).Count);
            }
        }

        [Fact]
        public void AspectSearchFiltersByValuesOperatorsAndParent()
        {
            var config = TestRepo.NewConfig();
            using (var w = TestRepo.Login(config))
            {
                // The CONTRACT aspect is defined directly on the server and linked to the
                // "Contract" mask, so contract nodes can carry CONTRACT.AMOUNT and
                // CONTRACT.PARTNER values.
                int aspectId = IXServer.ForUrl(config.IndexServerURL).DefineAspect(new Aspect
                {
                    name = "CONTRACT",
                    lines = new Dictionary<string, AspectLine>
                    {
                        { "AMOUNT", new AspectLine { key = "AMOUNT", type = 3113 } },
                        { "PARTNER", new AspectLine { key = "PARTNER", type = 3000 } },
                    }
                });
                var mask = new ELODocMask { Name = "Contract" };
                mask.InnerMask.aspectAssocs["CONTRACT"] = new AspectAssoc { aspectId = aspectId, name = "CONTRACT" };
                w.WriteMask(mask);
                string a = w.CreateFolder("1", "A", "Default");
                string b = w.CreateFolder("1", "B", "Default");
                // Two contracts go into A and one into B, with amounts 50, 500 and 900, so each
                // filter below selects a different subset.
                foreach (var (parent, name, amount, partner) in new[] { (a, "Small", 50, "Miller"), (a, "Large", 500, "Smith"), (b, "Other", 900, "Miller") })
                {
                    ELORepositoryNode node = w.CreateNode(parent, false, "Contract");
                    node.ShortName = name;
                    node.SetMetaData("CONTRACT.AMOUNT", amount);
                    node.SetMetaData("CONTRACT.PARTNER", partner);
                    w.WriteNode(node);
                }

                // Reads the server's private "searches" dictionary through reflection. Its count
                // before and after all Find calls must match, so each search closes whatever it
                // opens.
                var open = (System.Collections.IDictionary)typeof(IXServer).GetField("searches", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(IXServer.ForUrl(config.IndexServerURL));
                int before = open.Count;
                Func<ELOSordAspectSearch, string[]> find = s => s.Find().Select(n => n.ShortName).OrderBy(n => n).ToArray();
                var search = new ELOSordAspectSearch(w, "Contract");
                // The amount is given as the string "100" and still compares numerically: 500 and
                // 900 are greater, 50 is not.
                search.AddFilter("CONTRACT.AMOUNT", "100", "gt");
                Assert.Equal(new[] { "Large", "Other" }, find(search));
                // Restricting the search to folder A drops Other, which lives in B.
                search.ParentId = a;
                Assert.Equal(new[] { "Large" }, find(search));

                search = new ELOSordAspectSearch(w, "Contract", true);
                // Filters on one search are combined with AND. "mill*" matches both Miller
                // contracts regardless of case, and amount ≤ 900 keeps both. Adding amount = 50
                // then leaves only Small.
                search.AddFilter("CONTRACT.PARTNER", "mill*", "like");
                search.AddFilter("CONTRACT.AMOUNT", 900, "le");
                Assert.Equal(new[] { "Other", "Small" }, find(search));
                search.AddFilter("CONTRACT.AMOUNT", 50, "eq");
                Assert.Equal(new[] { "Small" }, find(search));
                // A search with no filters returns all three contracts.
                Assert.Equal(new[] { "Large", "Other", "Small" }, find(new ELOSordAspectSearch(w, "Contract", true)));
                Assert.Equal(before, open.Count);
            }
        }

        [Fact]
        public void ISearchQueriesAndSearchTermsFindByFieldsAndText()
        {
            using (var w = TestRepo.Login())
            {
                var mask = new ELODocMask { Name = "Invoice" };
                w.WriteMask(mask);
                string folder = w.CreateFolder("1", "Mail", "Default");
                ELORepositoryNode inv = w.CreateNode(folder, false, "Invoice");
                inv.ShortName = "Invoice 42";
                inv.Memo = "paid by transfer";
                inv.Keys.SetValue("NUMBER", "42");
                w.WriteNode(inv);
                store(w, folder, "Note 42", 254, "NUMBER", "43");

                var terms = new ELOSearchTerms { Mask = "Invoice" };
                terms.MetaData["NUMBER"] = "42";
                // Each condition becomes its own parenthesised group: the mask as mask:Invoice,
                // and the key line as tLINE.NUMBER.
                Assert.Equal("(*) ((mask:Invoice) (tLINE.NUMBER:42))", terms.GetSearchQuery());

                var options = new ELOFindOptions { SearchMode = SearchMode.ISearch, SearchTerm = "transfer" };
                // The full-text term "transfer" appears only in Invoice 42's memo.
                using (ELOFindResult r = w.FindFirstSords(options)) Assert.Equal(new[] { "Invoice 42" }, names(r.Nodes));
                options.SearchTerm = "*42";
                // "*42" matches both names, and NUMBER values 42 and 43 both fit "4*", so two
                // nodes are found. Adding the mask-number filter then leaves only the Invoice
                // document.
                options.ESearchFilters[SearchFilterType.IndexField] = "NUMBER|4*";
                using (ELOFindResult r = w.FindFirstSords(options)) Assert.Equal(2, r.Nodes.Count);
                options.ESearchFilters[SearchFilterType.Mask] = mask.Number.ToString();
                using (ELOFindResult r = w.FindFirstSords(options)) Assert.Equal(new[] { "Invoice 42" }, names(r.Nodes));
                // The final query places the term, the index-field filter and the mask filter side
                // by side in one group. The mask is written as sord.mask with its number.
                Assert.Equal("((*42) (tLINE.NUMBER:4*) (sord.mask:" + mask.Number + "))", options.GetFindInfo().findByFulltext.term);
            }
        }

        [Fact]
        public void NotesSearchFindsByNoteTextAndType()
        {
            using (var w = TestRepo.Login())
            {
                ELORepositoryNode a = store(w, "1", "A"), b = store(w, "1", "B");
                // B's "customer complaint" note is deleted right after it is written, so searching
                // for "customer" must find only A's note.
                foreach (var (node, text, type) in new[] { (a, "call the customer", NoteType.Normal), (b, "call back", NoteType.Personal), (b, "customer complaint", NoteType.Normal) })
                {
                    ELONote note = w.CreateNote(node.GUID);
                    note.Text = text;
                    note.Type = type;
                    w.WriteNote(note);
                    if (text == "customer complaint") w.DeleteNote(note.ID.ToString());
                }
                var options = new ELOFindOptions { SearchMode = SearchMode.Notes, SearchTerm = "customer", SortOrder = SortOrder.Alphabetic };
                using (ELOFindResult r = w.FindFirstSords(options)) Assert.Equal(new[] { "A" }, names(r.Nodes));
                options.SearchTerm = "call";
                // "call" appears in notes on both nodes. Restricting the search to personal notes
                // keeps only B's "call back".
                using (ELOFindResult r = w.FindFirstSords(options)) Assert.Equal(new[] { "A", "B" }, names(r.Nodes));
                options.NoteType = NoteType.Personal;
                using (ELOFindResult r = w.FindFirstSords(options)) Assert.Equal(new[] { "B" }, names(r.Nodes));
            }
        }

        [Fact]
        public void RepairExtensionsHelperPagesToTheEndAndRepairsTheSearchedExtension()
        {
            using (var w = TestRepo.Login())
            {
                string folder = w.CreateFolder("1", "Many", "Default");
                string sub = w.CreateFolder(folder, "Sub", "Default");
                // Stores 205 text documents alternately into the folder and its subfolder, so the
                // helper has to go through many entries across both levels.
                string[] docs = Enumerable.Range(0, 205).Select(i => TestRepo.Store(w, i % 2 == 0 ? folder : sub, "Doc " + i, "text")).ToArray();
                // Scan has PDF content but is stored with a ".bin" name. Mail.dat gets only the
                // four header bytes written next, and is stored in Sub under its ".dat" name.
                string pdf = TestRepo.Store(w, sub, "Scan", "%PDF-1.7", ".bin"), mail = TestRepo.TempFile("Mail.dat", "");
                File.WriteAllBytes(mail, new byte[] { 0xD0, 0xCF, 0x11, 0xE0 });
                string msg = w.StoreDocument(mail, "", "Mail", "", DateTime.Now, DateTime.Now, "", new string[0], new string[0], sub, "");
                // The constructor does the repair work. Running it in a task with a 30-second wait
                // makes a paging loop that never ends fail the test instead of hanging it.
                Assert.True(Task.Run(() => new RepairExtensionsHelper(w, folder, ".pdf")).Wait(30000));
                // Downloads into a throwaway stream just to get the extension, which comes back
                // through the ref argument without a dot.
                Func<string, string> ext = id => { string e = null; w.DownloadDocument(id, new MemoryStream(), ref e); return e; };
                // Only the PDF is renamed to "pdf"; the ".dat" file and the text documents keep
                // their extensions.
                Assert.Equal(new[] { "pdf", "dat", "txt" }, new[] { ext(pdf), ext(msg), ext(docs[0]) });
            }
        }

        [Fact]
        public void DocumentHelpersKnowPdfAndMsgFiles()
        {
            string pdf = Path.GetTempFileName(), msg = Path.GetTempFileName(), txt = Path.GetTempFileName();
            // The PDF check is fed text that starts with "%PDF", and the MSG check is fed an
            // eight-byte header; plain text must fail both checks.
            File.WriteAllText(pdf, "%PDF-1.7 ...");
            File.WriteAllBytes(msg, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 });
            File.WriteAllText(txt, "plain text");
            Assert.True(DocumentHelpers.IsPDFFile(pdf));
            Assert.False(DocumentHelpers.IsPDFFile(msg));
            Assert.True(DocumentHelpers.IsMSGFile(msg));
            Assert.False(DocumentHelpers.IsMSGFile(txt));
            foreach (string f in new[] { pdf, msg, txt }) File.Delete(f);
        }
    }
}
