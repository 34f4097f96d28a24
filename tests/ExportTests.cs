/*
 * Tests exporting and importing archive content: ELOExporter writes masks, users and workflows
 * with their objects into folders, ELOExportImport writes one workflow as XML and syncs masks from
 * a schema, ELOFileSystemExporter copies folder trees to a directory or a zip with CSV metadata
 * and imports them back, ELOESWSerializer writes and reads sidecar files, nodes turn into
 * DataSets, and ELOPostboxSyncer unpacks packages. Most tests log in with the Invoice mask, whose
 * lines are AMOUNT, DATE and INVNO. Expected file lists are compared with the sorted relative
 * paths from Names, so the path separator and the order of enumeration do not matter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.DataSetExt;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.IndexServer;
using Ionic.Zip;
using Xunit;
using Wrapper = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper;

namespace ELOIXWrapper.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// The length plus one skips the separator after dir, so dir must not end with one; ordinal
        /// sorting matches the OrderBy used on expected lists.
        /// </summary>
        static string[] Names(string dir)
        {
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => f.Substring(dir.Length + 1).Replace('\\', '/')).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Stores a .txt document with mask Invoice and writes invNo into its INVNO field.
        /// </summary>
        static string Store(Wrapper w, string parent, string name, string text, string invNo = "") => TestRepo.Store(w, parent, name, text, ".txt", "Invoice", "INVNO", invNo);

        /// <summary>
        /// "ARCPATH[parent]:" resolves path relative to the folder parent, with "¶" between names,
        /// e.g. "¶2024¶c" finds c inside 2024.
        /// </summary>
        static string Content(Wrapper w, string parent, string path)
        {
            var sord = w.IndexServer.checkoutSord("ARCPATH[" + parent + "]:" + path, SordC.mbAll, LockC.NO);
            var ms = new MemoryStream();
            string ext = null;
            w.DownloadDocument(sord.guid, ms, ref ext);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        /// <summary>A template Start -> Check (user) -> End.</summary>
        static int Template(Wrapper w, string name, int userId) => TestRepo.Template(w, name,
            new[] { new WFNode { id = 0, name = "Start", type = 1, userId = -1 }, new WFNode { id = 1, name = "Check", type = 2, userId = userId }, new WFNode { id = 2, name = "End", type = 6 } }, 0, 1, 1, 2);

        /// <summary>
        /// Deserialises an exported XML file back into the type it was written from.
        /// </summary>
        static T Read<T>(string file)
        {
            using (var s = File.OpenRead(file)) return (T)new XmlSerializer(typeof(T)).Deserialize(s);
        }

        [Fact]
        public void ExporterWritesMasksUsersAndWorkflowsWithTheirObjects()
        {
            using (var w = TestRepo.LoginWithInvoiceMask(out _))
            {
                TestRepo.NewUser(w, "bob");
                string doc = Store(w, w.CreateFolder("1", "Invoices", "Invoice"), "Invoice 1", "alpha");
                w.AddAttachment(doc, "note.txt", new MemoryStream(Encoding.UTF8.GetBytes("beta")));
                Template(w, "Approval", 0);
                int flow = w.StartWorkflow(doc, "Approval", "Approve 1");
                var exporter = new ELOExporter(w) { ExportPath = TestRepo.NewDir() };

                exporter.ExportMasks();
                exporter.ExportUsers(new ELOExportFilterCriteria());
                // The Id format names files by ids, and ExportAssociatedObjects adds the
                // workflow's object with its document and attachment.
                exporter.ExportWorkflows(new ELOWorkflowExportFilterCriteria { ExportNameFormat = ExportNameFormat.Id, ExportAssociatedObjects = true });

                // Reading the document with its versions and attachments gives the ids the
                // exported file names are built from.
                var sord = w.IndexServer.checkoutDoc(doc, null, EditInfoC.mbSordDocAtt, LockC.NO);
                var masks = w.IndexServer.checkoutSord("1", EditInfoC.mbSord, LockC.NO).maskNames;
                int version = sord.document.docs[0].id, att = sord.document.atts[0].id;
                // Each mask gives a file named by its guid; the document version and the
                // attachment each give a file named by id and a content file with "_document.txt"
                // appended.
                var expected = masks.Select(m => "DocMasks/" + m.guid + ".xml")
                    .Concat(new[] { "Common/Users.xml", "Documents/" + version, "Documents/" + version + "_document.txt", "Objects/" + sord.sord.id, "Workflows/" + flow + ".xml", "Attachments/" + att, "Attachments/" + att + "_document.txt" });
                Assert.Equal(expected.OrderBy(n => n, StringComparer.Ordinal), Names(exporter.ExportPath));

                var invoice = Read<DocMask>(Path.Combine(exporter.ExportPath, "DocMasks", masks.Single(m => m.name == "Invoice").guid + ".xml"));
                // The mask lines come out in the order AMOUNT, DATE, INVNO.
                Assert.Equal(new[] { "AMOUNT", "DATE", "INVNO" }, invoice.lines.Select(l => l.key));
                Assert.Equal(new[] { "Administrator", "bob" }, Read<ELOUserInfoHolder>(Path.Combine(exporter.ExportPath, "Common", "Users.xml")).UserInfos.Select(u => u.name));
                Assert.Equal("Approve 1", Read<WFDiagram>(Path.Combine(exporter.ExportPath, "Workflows", flow + ".xml")).name);
                Assert.Equal("Invoice 1", Read<Sord>(Path.Combine(exporter.ExportPath, "Objects", sord.sord.id.ToString())).name);
                Assert.Equal("alpha", File.ReadAllText(Path.Combine(exporter.ExportPath, "Documents", version + "_document.txt")));
                Assert.Equal("beta", File.ReadAllText(Path.Combine(exporter.ExportPath, "Attachments", att + "_document.txt")));

                // A fresh folder and only ExportWorkflows means no mask or user files; the Name
                // format uses the object's name "Invoice 1" and the flow's name "Approve 1"
                // instead of ids.
                exporter.ExportPath = TestRepo.NewDir();
                exporter.ExportWorkflows(new ELOWorkflowExportFilterCriteria { ExportNameFormat = ExportNameFormat.Name, ExportAssociatedObjects = true });
                Assert.Equal(new[] { "Attachments/Invoice 1", "Attachments/Invoice 1_document.txt", "Documents/Invoice 1", "Documents/Invoice 1_document.txt", "Objects/Invoice 1", "Workflows/Approve 1.xml" }, Names(exporter.ExportPath));
            }
        }

        [Fact]
        public void ExportMasksKeepsOnlyMasksMatchingTheFilter()
        {
            using (var w = TestRepo.LoginWithInvoiceMask(out _))
            {
                w.WriteMask(new ELODocMask { Name = "Contract" });
                w.WriteMask(new ELODocMask { Name = "Contact" });
                int contract = w.LookupMaskName("Contract");
                // Every run writes into a new folder; Substring(9, n.Length - 13) strips
                // "DocMasks/" (9 characters) and ".xml" (4 characters), so "DocMasks/12.xml" (15
                // characters) becomes "12".
                Func<ELOExportFilterCriteria, string[]> run = crit =>
                {
                    var exporter = new ELOExporter(w) { ExportPath = TestRepo.NewDir() };
                    crit.ExportNameFormat = ExportNameFormat.Id;
                    exporter.ExportMasks(crit);
                    return Names(exporter.ExportPath).Select(n => n.Substring(9, n.Length - 13)).ToArray();
                };

                // "^Con" matches Contract and Contact, and Names allows Invoice and Contract; only
                // Contract passes both, so the two filters must both hold.
                Assert.Equal(new[] { contract + "" }, run(new ELOExportFilterCriteria { Regex = "^Con", Names = new[] { "Invoice", "Contract" } }));
            }
        }

        [Fact]
        public void ExportWorkflowWritesTemplateNodesWithUserNamesAndAssocs()
        {
            using (var w = TestRepo.LoginWithInvoiceMask(out _))
            {
                // The Check node is given to a newly created user, whose id NewUser returns.
                int id = Template(w, "Approval", TestRepo.NewUser(w, "bob"));
                var export = new ELOExportImport(w);
                var file = Path.Combine(TestRepo.NewDir(), "wf.xml");

                export.ExportWorkflow("Approval", file);

                var wf = XDocument.Load(file).Root.Element("workflows").Element("workflow");
                Assert.Equal("Approval", wf.Element("name").Value);
                Assert.Equal(id.ToString(), wf.Element("id").Value);
                // A template has no object, so no objid element is written.
                Assert.Null(wf.Element("objid"));
                // Node user ids are written as user names: Start's -1 stays "-1", Check gives the
                // new user's name, and End sets no userId, so it keeps 0, which is Administrator.
                Assert.Equal(new[] { "-1", "bob", "Administrator" }, wf.Element("wfnodes").Elements("wfnode").Select(n => n.Element("username").Value));
                Assert.Null(wf.Element("wfnodes").Element("wfnode").Element("userid"));
                // Each association is written as a nodefrom and nodeto pair, matching the edges 0
                // to 1 and 1 to 2 of the template.
                Assert.Equal(new[] { "0>1", "1>2" }, wf.Element("matrix").Element("assocs").Elements("assoc").Select(a => a.Element("nodefrom").Value + ">" + a.Element("nodeto").Value));

                var xml = new XmlDocument();
                var parent = xml.AppendChild(xml.CreateElement("list"));
                // This overload appends a workflow element to the given node instead of writing a
                // file.
                export.ExportWorkflow(id.ToString(), parent);
                Assert.ThrowsAny<Exception>(() => export.ExportWorkflow("Unknown", parent));
                Assert.ThrowsAny<Exception>(() => export.ExportWorkflow("Unknown", file + "2"));
                Assert.False(File.Exists(file + "2"));
                Assert.Equal("Approval", parent.SelectSingleNode("workflow/name").InnerText);
                Assert.Equal(1, parent.ChildNodes.Count);
            }
        }

        [Fact]
        public void SchemaImportCreatesMasksAndAddsOnlyMissingFields()
        {
            using (var w = TestRepo.LoginWithInvoiceMask(out _))
            {
                // The Invoice entry names "invno" in lower case, which must match the existing
                // INVNO line and leave it alone, while VENDOR is new; Contract does not exist yet
                // and takes the line name from its English caption.
                var xml = "<schema><doctypelist>"
                    + "<doctype><name>Invoice</name><keys><key groupname='invno' caption='No.'/><key groupname='VENDOR' caption='Vendor'/></keys></doctype>"
                    + "<doctype><name>Contract</name><keys><key groupname='PARTNER'><captions><caption><Language>en</Language><Value>Partner</Value></caption></captions></key></keys></doctype>"
                    + "</doctypelist></schema>";
                var schema = (ELOSchemaFile)new XmlSerializer(typeof(ELOSchemaFile)).Deserialize(new StringReader(xml));

                // The node is created before the sync, and the test expects its DataSet to show
                // Vendor afterwards, so the columns follow the mask as it is when converting.
                var node = w.CreateNode("1", false, "Invoice");
                Assert.False(node.ConvertToDataSet().Tables[0].Columns.Contains("Vendor"));
                new ELOExportImport(w).SynchronizeSchema(schema);
                Assert.True(node.ConvertToDataSet().Tables[0].Columns.Contains("Vendor"));

                var invoice = w.IndexServer.checkoutDocMask("Invoice", DocMaskC.mbAll, LockC.NO);
                // INVNO keeps its name "Number" rather than taking the caption "No." from the
                // schema, and Vendor is added at the end.
                Assert.Equal(new[] { "AMOUNT:Amount", "DATE:Date", "INVNO:Number", "VENDOR:Vendor" }, invoice.lines.Select(l => l.key + ":" + l.name));
                // The existing INVNO line keeps its id 2, so it was not replaced.
                Assert.Equal(2, invoice.lines[2].id);
                var contract = w.IndexServer.checkoutDocMask("Contract", DocMaskC.mbAll, LockC.NO);
                Assert.Equal("PARTNER:Partner", contract.lines.Single().key + ":" + contract.lines.Single().name);
            }
        }

        [Fact]
        public void FolderTreeExportsToDirectoryAndZipWithMetadataAndImportsBack()
        {
            using (var w = TestRepo.LoginWithInvoiceMask(out _))
            {
                string finance = w.CreateFolder("1", "Finance", "Invoice");
                Store(w, finance, "a", "alpha", "1");
                // The INVNO value 2" contains a double quote, which tests quoting in the CSV.
                Store(w, finance, "b", "beta", "2\"");
                Store(w, w.CreateFolder(finance, "2024", "Invoice"), "c", "gamma", "3");
                var fs = new ELOFileSystemExporter(w);
                var dir = TestRepo.NewDir();

                var options = fs.PrepareExportToFileSystem(finance, dir);
                // IncludeMetadata adds one CSV per mask with the index values of the exported
                // documents.
                options.IncludeMetadata = true;
                string readme = TestRepo.TempFile("readme.txt", "read me");
                options.AdditionalFiles[Path.Combine(dir, "readme.txt")] = readme;
                Assert.False(fs.Export(options).IsError);
                Assert.Equal(new[] { "Finance/2024/c.txt", "Finance/a.txt", "Finance/b.txt", "Metadata_Invoice.csv", "readme.txt" }, Names(dir));
                Assert.Equal("beta", File.ReadAllText(Path.Combine(dir, "Finance", "b.txt")));
                // Fields are separated by semicolons and always quoted, the header holds the line
                // names, and a quote inside a value is doubled: 2" becomes "2""".
                Assert.Equal(new[] { "\"Amount\";\"Date\";\"Number\"", "\"\";\"\";\"1\"", "\"\";\"\";\"2\"\"\"", "\"\";\"\";\"3\"" }, File.ReadAllLines(Path.Combine(dir, "Metadata_Invoice.csv")));
                var found = TestRepo.NewDir();
                options = fs.PrepareExportToFileSystem(finance, found);
                // The search lists the direct children of Finance with a page size of 1, yet all
                // three documents, including c in 2024, are expected, so the export must read past
                // the first page and into the subfolder.
                options.SearchId = w.IndexServer.findFirstSords(new FindInfo { findChildren = new FindChildren { parentId = finance } }, 1, SordC.mbAll).searchId;
                fs.Export(options);
                Assert.Equal(new[] { "Finance/2024/c.txt", "Finance/a.txt", "Finance/b.txt" }, Names(found));

                string zip = Path.Combine(TestRepo.NewDir(), "finance.zip");
                options = fs.PrepareExportToZip(finance, zip);
                options.IncludeMetadata = true;
                options.AdditionalFiles["readme.txt"] = readme;
                Assert.False(fs.Export(options).IsError);
                using (var z = ZipFile.Read(zip))
                {
                    // In the zip the metadata file is called "Invoice.csv", without the
                    // "Metadata_" prefix used in the directory.
                    Assert.Equal(new[] { "Finance/2024/c.txt", "Finance/a.txt", "Finance/b.txt", "Invoice.csv", "readme.txt" }, z.Entries.Select(e => e.FileName).OrderBy(n => n, StringComparer.Ordinal));
                    var csv = new MemoryStream();
                    z["Invoice.csv"].Extract(csv);
                    Assert.Contains("\"\";\"\";\"3\"", Encoding.UTF8.GetString(csv.ToArray()));
                }
                // With two roots, 2024 is also exported as its own top-level folder besides its
                // copy inside Finance.
                options = fs.PrepareExportToZip(new[] { finance, w.LookupRepositoryPath("¶Finance¶2024", "¶") }, zip + "2");
                options.IncludeMetadata = true;
                fs.Export(options);
                using (var z = ZipFile.Read(zip + "2")) Assert.Contains("2024/c.txt", z.EntryFileNames);
                // A zip path in a folder that does not exist must make the export throw.
                Assert.ThrowsAny<Exception>(() => fs.Export(fs.PrepareExportToZip(finance, Path.Combine(dir, "missing", "finance.zip"))));

                string fromDir = w.CreateFolder("1", "FromDir", "Invoice"), fromZip = w.CreateFolder("1", "FromZip", "Invoice");
                // Importing from the Finance directory puts its contents straight into FromDir,
                // while the zip import keeps the top Finance folder, which is why the paths below
                // differ.
                fs.Import(new ELOFileSystemImportOptions { ImportPath = Path.Combine(dir, "Finance"), ParentID = fromDir, ImportFunction = fs.ImportFromFileSystem });
                fs.Import(new ELOFileSystemImportOptions { ImportPath = zip, ParentID = fromZip, ImportFunction = fs.ImportFromZip });
                Assert.Equal("alpha", Content(w, fromDir, "¶a"));
                Assert.Equal("gamma", Content(w, fromDir, "¶2024¶c"));
                Assert.Equal("beta", Content(w, fromZip, "¶Finance¶b"));
                Assert.Equal("gamma", Content(w, fromZip, "¶Finance¶2024¶c"));
                // The original file name goes into the ELO_FNAME field of the imported document.
                Assert.Equal("c.txt", w.ReadNode(w.IndexServer.checkoutSord("ARCPATH[" + fromZip + "]:¶Finance¶2024¶c", SordC.mbAll, LockC.NO).guid).Keys.GetValue("ELO_FNAME"));
                // Importing the same source a second time must not add children, for the directory
                // and for the zip.
                int children = w.CollectChildList(fromDir, "", true, true).Count;
                fs.Import(new ELOFileSystemImportOptions { ImportPath = Path.Combine(dir, "Finance"), ParentID = fromDir, ImportFunction = fs.ImportFromFileSystem });
                Assert.Equal(children, w.CollectChildList(fromDir, "", true, true).Count);
                string zipFinance = w.LookupRepositoryPath("¶FromZip¶Finance", "¶");
                children = w.CollectChildList(zipFinance, "", true, true).Count;
                fs.Import(new ELOFileSystemImportOptions { ImportPath = zip, ParentID = fromZip, ImportFunction = fs.ImportFromZip });
                Assert.Equal(children, w.CollectChildList(zipFinance, "", true, true).Count);

                string plain = Path.Combine(TestRepo.NewDir(), "plain.zip"), fromPlain = w.CreateFolder("1", "FromPlain", "Invoice");
                // A zip with an explicit empty folder entry and a file without metadata must still
                // import both folders and the file.
                using (var z = new ZipFile()) { z.AddDirectoryByName("Empty"); z.AddEntry("Docs/x.txt", Encoding.ASCII.GetBytes("x")); z.Save(plain); }
                fs.Import(new ELOFileSystemImportOptions { ImportPath = plain, ParentID = fromPlain, ImportFunction = fs.ImportFromZip });
                Assert.Equal(new[] { "Docs", "Empty" }, w.CollectChildList(fromPlain, "", true, true).Select(n => n.ShortName).OrderBy(n => n));
                Assert.Equal("x", Content(w, fromPlain, "¶Docs¶x"));
            }
        }

        [Fact]
        public void ExportFiltersByNameAndFunctionAndCountsFailedObjects()
        {
            using (var w = TestRepo.LoginWithInvoiceMask(out _))
            {
                string finance = w.CreateFolder("1", "Finance", "Invoice"), sub = w.CreateFolder(finance, "2024", "Invoice");
                Store(w, finance, "a", "alpha");
                string b = Store(w, finance, "b", "beta");
                TestRepo.Store(w, sub, "c", "gamma", ".txt", "Invoice", "DATE", "1.3.2024");
                Store(w, sub, "d", "delta");
                var mask = w.ReadMask("Invoice");
                // VENDOR is added after the documents were stored, so the CSV has four columns and
                // c has no value for it.
                mask.Lines.AddLine("VENDOR", "Vendor");
                w.WriteMask(mask);
                var fs = new ELOFileSystemExporter(w);
                var dir = TestRepo.NewDir();
                var options = fs.PrepareExportToFileSystem(finance, dir);
                options.IncludeMetadata = true;
                // With ExcludeFilter set, names matching "^a" are left out; FilterFunction then
                // throws for b, excludes d and lets c and the folders through.
                options.NameFilter = new Regex("^a");
                options.ExcludeFilter = true;
                options.FilterFunction = node =>
                {
                    if (node.ShortName == "b") throw new InvalidOperationException("no b");
                    return node.ShortName == "d" ? FilterMode.Exclude : FilterMode.Include;
                };

                var result = fs.Export(options);

                Assert.Equal(new[] { "Finance/2024/c.txt", "Metadata_Invoice.csv" }, Names(dir));
                Assert.Equal("\"\";\"\";\"\";\"\"", File.ReadAllLines(Path.Combine(dir, "Metadata_Invoice.csv"))[1]);
                // The exception thrown for b does not stop the export; it is recorded under b's
                // GUID and marks the result as an error.
                Assert.True(result.IsError);
                Assert.Equal(new[] { w.ReadNode(b).GUID }, result.ErrorObjects.Keys);
                Assert.Equal("no b", result.ErrorObjects.Values.Single().Message);
            }
        }

        [Fact]
        public void EswAndEs8SidecarsGiveBackShortNameMaskAndIndexValues()
        {
            using (var w = TestRepo.LoginWithInvoiceMask(out _))
            {
                var dir = TestRepo.NewDir();
                var doc = Path.Combine(dir, "invoice.pdf");
                // Both sidecar formats are written and read: ".esw" replaces the document's
                // extension, the other is appended to the full file name.
                foreach (var ext in new[] { ELOESWSerializer.EXT_WINCLIENT, ELOESWSerializer.EXT_JAVACLIENT })
                {
                    var node = new ELORepositoryNode { ShortName = "Invoice 4711", MaskID = w.LookupMaskName("Invoice"), ExternalDate = new DateTime(2024, 3, 1, 10, 20, 30) };
                    // The first argument is the field position, which Load must restore, as
                    // GetByIndex(0) shows.
                    node.Keys.SetValue(0, "INVNO", "4711");
                    node.Keys.SetValue(1, "AMOUNT", "12.50");
                    var serializer = new ELOESWSerializer(w, ext);

                    serializer.Save(doc, node);

                    var sidecar = Path.Combine(dir, ext == ".esw" ? "invoice.esw" : "invoice.pdf.es8");
                    // Load finds the sidecar from the document path, LoadDirect reads it from its
                    // own path; both record that path in ESWFileName.
                    foreach (var back in new[] { serializer.Load(doc), serializer.LoadDirect(sidecar) })
                    {
                        Assert.Equal("Invoice 4711", back.ShortName);
                        Assert.Equal(node.MaskID, back.MaskID);
                        Assert.Equal(node.ExternalDate, back.ExternalDate);
                        Assert.Equal("INVNO", back.Keys.GetByIndex(0).Name);
                        Assert.Equal("4711", back.Keys.GetByIndex(0).Value);
                        Assert.Equal("12.50", back.Keys.GetValue("AMOUNT"));
                        Assert.Equal(sidecar, back.ESWFileName);
                    }
                }
                // A document without a sidecar gives null.
                Assert.Null(new ELOESWSerializer(w).Load(Path.Combine(dir, "other.pdf")));
            }
        }

        [Fact]
        public void NodeConvertsToDataSetsAndWritesXmlWithSchema()
        {
            using (var w = TestRepo.LoginWithInvoiceMask(out var config))
            {
                var order = new ELOPackage { Namespace = "shop", Guid = "(P1)" }.NewAspect("orders");
                order.NewLine("item");
                order.NewLine("qty", AspectLineType.Integer);
                order.NewLine("unit_price");
                var aspect = (Aspect)order;
                // The aspect is registered on the IXServer found for the profile's URL, and its
                // returned id is kept so the mask can refer to it.
                order.Id = IXServer.ForUrl(config.IndexServerURL).DefineAspect(aspect);
                var mask = w.ReadMask("Invoice");
                // A one-to-many association lets the node hold several order rows.
                mask.InnerMask.aspectAssocs["ORDERS"] = new AspectAssoc { aspectId = order.Id, name = "ORDERS", cardinality = Cardinality.CARDINALITY_ONE_TO_MANY };
                w.WriteMask(mask);
                var node = w.CreateNode("1", false, "Invoice");
                node.ShortName = "Invoice 4711";
                node.Keys.SetValue("INVNO", "4711");
                // "ORDERS.ITEM" names the field with its aspect and fills row 0; the other calls
                // give field, aspect and row, leaving Ink without a quantity.
                node.SetMetaData("ORDERS.ITEM", "Pen");
                node.SetMetaData("qty", 3, "orders", 0);
                node.SetMetaData("item", "Ink", "orders", 1);
                node.SetMetaData("unit_price", "1.50", "orders", 1);
                w.WriteNode(node);
                var map = w.GetMapData(node.GUID);
                // Map keys with the same prefix and a trailing number belong to one row: POS_NAME1
                // and POS_QTY1 form row 1.
                map.KeyValues = new[] { Kv("POS_NAME1", "Pen"), Kv("POS_QTY1", "3"), Kv("POS_NAME2", "Ink"), Kv("POS_QTY2", "5") };
                w.WriteMap(map);
                node = w.ReadNode(node.GUID);

                // Each prefix becomes a table; the prefix and row number are stripped from the
                // keys, giving the columns Name and Qty, and "NONE_" has no matching keys, so its
                // table stays empty.
                var ds = node.ConvertToDataSet(new Dictionary<string, string> { { "POS_", "Positions" }, { "NONE_", "None" } });
                Assert.Equal(0, ds.Tables["None"].Rows.Count);
                Assert.Equal("4711", ds.Tables["Invoice"].Rows[0]["Invno"]);
                var positions = ds.Tables["Positions"];
                Assert.Equal(new[] { "Pen:3", "Ink:5" }, positions.Rows.Cast<DataRow>().Select(r => r["Name"] + ":" + r["Qty"]));
                Assert.Equal(typeof(decimal), positions.Columns["Qty"].DataType);
                var form = new FormDefinition();
                form.Templates.Add(new FormTemplate());
                form.Templates[0].FormFields.Add(new FormField { Name = "IX_MAP_POS_NAME1" });
                // The test expects the Positions rows to be built the same way when a form
                // definition that names only IX_MAP_POS_NAME1 is passed.
                positions = node.ConvertToDataSet(new Dictionary<string, string> { { "POS_", "Positions" } }, true, form).Tables["Positions"];
                Assert.Equal(new[] { "Pen", "Ink" }, positions.Rows.Cast<DataRow>().Select(r => r["Name"]));

                // The second generation builds one table per aspect, with columns named aspect and
                // field; Qty, defined as Integer, becomes an int column, and Ink's missing
                // quantity prints as empty.
                var gen2 = node.ConvertToDataSetGen2();
                var orders = gen2.Tables["Orders"];
                Assert.Equal(typeof(int), orders.Columns["Orders.Qty"].DataType);
                Assert.Equal(new[] { "Pen:3", "Ink:" }, orders.Rows.Cast<DataRow>().Select(r => r["Orders.Item"] + ":" + r["Orders.Qty"]));
                // With false the original upper-case names are kept and values stay strings, such
                // as "1.50".
                Assert.Equal("1.50", node.ConvertToDataSetGen2(false).Tables["ORDERS"].Rows[1]["ORDERS.UNIT_PRICE"]);

                // The flat form has one row, with columns named prefix, objKeys or mapKeys, and
                // key.
                var flat = node.ConvertToFlatDataSet("inv").Tables[0].Rows[0];
                Assert.Equal("4711", flat["inv.objKeys.INVNO"]);
                Assert.Equal("Ink", flat["inv.mapKeys.POS_NAME2"]);

                var file = Path.Combine(TestRepo.NewDir(), "invoice.xml");
                ds.WriteToFile(file);
                var back = new DataSet();
                // WriteToFile also writes invoice.Schema.xml next to the data; reading the schema
                // first keeps Qty a decimal, so the value equals 5m.
                back.ReadXmlSchema(Path.Combine(Path.GetDirectoryName(file), "invoice.Schema.xml"));
                back.ReadXml(file);
                Assert.Equal(5m, back.Tables["Positions"].Rows[1]["Qty"]);
            }
        }

        /// <summary>
        /// Wraps an index server KeyValue as the wrapper's key-value type.
        /// </summary>
        static ELOKeyValue Kv(string key, string value)
        {
            return new ELOKeyValue(new KeyValue { key = key, value = value });
        }

        [Fact]
        public void PostboxUnpacksPackagesBesideExistingFilesAndTurnsEs8IntoEsw()
        {
            var dir = TestRepo.NewDir();
            // report.txt exists before unpacking, so the report files from the package must be
            // renamed; memo.doc.es8 is a loose sidecar to convert.
            File.WriteAllText(Path.Combine(dir, "report.txt"), "there before");
            File.WriteAllText(Path.Combine(dir, "memo.doc.es8"), "[GENERAL]\nSHORTDESC=Memo\n", Encoding.UTF8);
            using (var zip = new ZipFile())
            {
                zip.AddEntry("report.pdf", "PDF");
                zip.AddEntry("sub/report.pdf.es8", "[GENERAL]\nSHORTDESC=Bericht \u00e4\nVERSION=9\n[KEY1]\nKEYKEY=INVNO\nKEYTEXT=4711\n", Encoding.UTF8);
                zip.AddEntry("report.index", "x");
                zip.Save(Path.Combine(dir, "package.elozip"));
            }
            var connection = new Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration.ELOIXConnCoreFactory(TestRepo.NewConfig()).GetConnection();
            var syncer = new ELOPostboxSyncer(connection, dir);
            // The test expects three files converted from this folder.
            Assert.Equal(3, syncer.ConvertFilesToWinClient());
            syncer.DownloadFiles();
            var dir2 = TestRepo.NewDir();
            foreach (var name in new[] { "a.elozip", "b.elozip" })
                using (var zip = new ZipFile()) { zip.AddEntry("x.txt", name); zip.Save(Path.Combine(dir2, name)); }
            // Both packages hold x.txt, so the second one unpacked gets the suffix _2.
            Assert.Equal(2, new ELOPostboxSyncer(connection, dir2).ConvertFilesToWinClient());
            Assert.Equal(new[] { "x.txt", "x_2.txt" }, Names(dir2));

            // A clash of base names with report.txt moves report.pdf and its sidecar to report_2;
            // the sidecar from sub/ lands next to its document, memo.doc.es8 becomes memo.esw, and
            // neither the package nor report.index is left.
            Assert.Equal(new[] { "memo.esw", "report.txt", "report_2.esw", "report_2.pdf" }, Names(dir));
            Assert.Equal("PDF", File.ReadAllText(Path.Combine(dir, "report_2.pdf")));
            var esw = File.ReadAllBytes(Path.Combine(dir, "report_2.esw"));
            // The .esw file must start with the UTF-16 little-endian byte order mark, which is why
            // it is decoded with Encoding.Unicode.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, esw.Take(2).ToArray());
            var text = Encoding.Unicode.GetString(esw);
            // Values are written in quotes, VERSION 9 becomes "4", and empty Acl and KEYNAME
            // entries are added.
            Assert.Contains("SHORTDESC=\"Bericht \u00e4\"", text);
            Assert.Contains("VERSION=\"4\"", text);
            Assert.Contains("[KEY1]", text);
            Assert.Contains("Acl=\"\"", text);
            Assert.Contains("KEYNAME=\"\"", text);
        }
    }
}
