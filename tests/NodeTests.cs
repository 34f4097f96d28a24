using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.MaskGenerator;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.IndexServer;
using Xunit;
using Wrapper = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper;

namespace ELOIXWrapper.Tests
{
    public class NodeTests
    {
        static ELORepositoryNode newNode(Wrapper wrapper, string parent, string name, string amount = "12.50")
        {
            ELORepositoryNode node = wrapper.CreateNode(parent, false, "Invoice");
            node.ShortName = name;
            node.Keys.SetValue("AMOUNT", amount);
            wrapper.WriteNode(node);
            return node;
        }

        [Fact]
        public void CreateFoldersPathAndNodeReadBack()
        {
            using (var wrapper = TestRepo.LoginWithInvoiceMask(out _))
            {
                string pathId = wrapper.CreateRepositoryPath("¶Finance¶2024", "¶");
                Assert.Equal(pathId, wrapper.LookupRepositoryPath("Finance|2024", "|"));
                Assert.Equal(pathId, wrapper.CreateRepositoryPath("¶Finance¶2024", "¶"));
                Assert.Equal("", wrapper.LookupRepositoryPath("¶Finance¶2025", "¶"));

                string folderGuid = wrapper.CreateFolder(pathId, "Invoices", "Invoice");
                ELORepositoryNode folder = wrapper.ReadNode(folderGuid);
                Assert.Equal("Invoices", folder.ShortName);
                Assert.Equal("Invoice", folder.MaskName);
                Assert.True(folder.IsFolder);

                ELORepositoryNode node = newNode(wrapper, folderGuid, "Invoice 4711");
                Assert.True(node.ID > 0);
                Assert.False(node.IsDirty);

                ELORepositoryNode read = wrapper.ReadNode(node.ID.ToString());
                Assert.Equal("Invoice 4711", read.ShortName);
                Assert.Equal(node.GUID, read.GUID);
                Assert.Equal(folder.ID, read.ParentID);
                Assert.Equal("12.50", read.Keys.GetValue("AMOUNT"));
                Assert.Equal(new[] { "AMOUNT", "DATE", "INVNO" }, read.Keys.Cast<ELOObjectKey>().Select(k => k.Name));
                read.Keys.Clear();
                Assert.True(read.IsDirty);
                var keys = new ELOObjectKeyCollection(new Sord(), null);
                keys.SetValue("INVNO", "4711");
                keys.Remove(keys["INVNO"]);
                Assert.Empty(keys);
                ELORepositoryNode doc = wrapper.CreateDocument(folderGuid);
                doc.ShortName = "Scan";
                doc.WriteNode();
                Assert.True(wrapper.ReadNode(doc.GUID).IsDocument);
                Assert.Equal("Scan", wrapper.ReadNode(doc.GUID).ShortName);
                Assert.Equal(2, wrapper.ReadNode(folderGuid).ChildCount);
                Assert.Equal("¶Finance¶2024¶Invoices¶Invoice 4711", wrapper.GetArcPath(node.GUID, "¶", true));
                Assert.Equal("Invoice 4711", wrapper.GetShortDescription(node.GUID, false, false));
                wrapper.SetSordType(node.GUID, SordC.LBT_DOCUMENT);
                Assert.Equal(node.ID.ToString(), wrapper.LookupRepositoryPath("¶Finance¶2024¶Invoices¶Invoice 4711", "¶", false, null, null, null, false));
                Assert.Equal("", wrapper.LookupRepositoryPath("¶Finance¶2024¶Invoices¶Invoice 4711", "¶"));
                Assert.True(wrapper.GetSordType(folderGuid) < SordC.LBT_DOCUMENT);
                Assert.ThrowsAny<Exception>(() => wrapper.ReadNode("99999"));
            }
        }

        [Fact]
        public void ChangeNodesThroughWrapperCalls()
        {
            using (var wrapper = TestRepo.LoginWithInvoiceMask(out _))
            {
                string folderA = wrapper.CreateFolder("1", "A", "Default");
                string folderB = wrapper.CreateFolder("1", "B", "Default");
                ELORepositoryNode plain = wrapper.CreateNode(folderA);
                plain.ShortName = "Plain";
                wrapper.WriteNode(plain);

                wrapper.SetKeywordingForm(plain.GUID, "Invoice");
                wrapper.SetKeywordingFormElement(plain.GUID, "invno", "R-1");
                var ex = Assert.ThrowsAny<Exception>(() => wrapper.SetKeywordingFormElement(plain.GUID, new[] { "AMOUNT", "NOSUCH" }, new[] { "3", "x" }));
                Assert.Contains("NOSUCH", ex.Message);
                wrapper.SetSordType(plain.GUID, 5);
                wrapper.SetShortDescription(plain.GUID, "Renamed");
                ELORepositoryNode read = wrapper.ReadNode(plain.GUID);
                Assert.Equal("Invoice", read.MaskName);
                Assert.Equal("R-1", read.Keys.GetValue("INVNO"));
                Assert.Equal("3", read.Keys.GetValue("AMOUNT"));
                Assert.Equal(5, read.Type);
                Assert.Equal("Renamed", read.ShortName);

                ELORepositoryNode source = newNode(wrapper, folderA, "Source", "99.00");
                wrapper.CopyMetaData(source.ID, read.ID, new[] { "AMOUNT", "DATE" });
                Assert.Equal("99.00", wrapper.ReadNode(plain.GUID).Keys.GetValue("AMOUNT"));
                Assert.Equal("R-1", wrapper.ReadNode(plain.GUID).Keys.GetValue("INVNO"));

                wrapper.MoveObject(plain.GUID, folderB);
                wrapper.CreateReference(plain.GUID, folderA);
                wrapper.CreateReference(plain.GUID, folderA);
                read = wrapper.ReadNode(plain.GUID);
                Assert.Equal(wrapper.GetSordID(folderB), read.ParentID);
                Assert.True(read.IsInPath("B") && read.IsInPath("¶A"));
                Assert.False(read.IsInPath("C"));
                Assert.Equal(2, wrapper.ReadNode(folderA).ChildCount);
                Assert.ThrowsAny<Exception>(() => wrapper.MoveObject(folderB, plain.GUID));

                read.IsDeleted = true;
                wrapper.WriteNode(read);
                Assert.True(wrapper.ReadNode(plain.GUID).IsDeleted);
                Assert.Equal(0, wrapper.ReadNode(folderB).ChildCount);
                wrapper.UndeleteSord(plain.GUID);
                Assert.False(wrapper.ReadNode(plain.GUID).IsDeleted);
                Assert.ThrowsAny<Exception>(() => wrapper.UndeleteSord("99999"));

                wrapper.SetReplInfo(plain.GUID, new[] { 1, 33 }, ReplSetMode.Add, false, false);
                wrapper.SetReplInfo(plain.GUID, new[] { 33, 2 }, ReplSetMode.Remove, false, false);
                int[] dw = ((Sord)wrapper.ReadNode(plain.GUID)).replSet.dw;
                Assert.Equal(2, dw[0]);
                Assert.Equal(0, dw[1]);
                wrapper.SetReplInfo(plain.GUID, new[] { 4 }, ReplSetMode.Replace, false, false);
                Assert.Equal(16, ((Sord)wrapper.ReadNode(plain.GUID)).replSet.dw[0]);
                wrapper.SetReplInfo(plain.GUID, new[] { 4 }, ReplSetMode.Add, false, false);
                Assert.False(wrapper.ReadNode(plain.GUID).IsLocked);
            }
        }

        [Fact]
        public void LocksRefuseOtherUsers()
        {
            using (var wrapper = TestRepo.LoginWithInvoiceMask(out ELOIXConfig config))
            {
                TestRepo.NewUser(wrapper, "bob", 1, "pw");

                string folder = wrapper.CreateFolder("1", "Locked", "Default");
                wrapper.LockSord(folder);
                ELORepositoryNode node = wrapper.ReadNode(folder);
                Assert.True(node.IsLocked);
                Assert.Equal(wrapper.ActiveUserId, node.LockID);
                using (var bob = TestRepo.LoginAs(config.IndexServerURL, "bob", "pw"))
                {
                    Assert.ThrowsAny<Exception>(() => bob.LockSord(folder));
                    Assert.Contains("Administrator", Assert.ThrowsAny<Exception>(() => bob.UnlockSord(folder)).Message);
                    Assert.ThrowsAny<Exception>(() => bob.SetShortDescription(folder, "Bob's"));
                    Assert.ThrowsAny<Exception>(() => bob.SetSordType(folder, 5));
                    Assert.ThrowsAny<Exception>(() => bob.WriteNode(bob.ReadNode(folder)));
                    Assert.Equal("Locked", wrapper.ReadNode(folder).ShortName);

                    wrapper.UnlockSord(folder);
                    Assert.False(wrapper.ReadNode(folder).IsLocked);
                    bob.ReadNode(folder, ReadNodeFlags.Lock);
                    Assert.Equal("bob", wrapper.ReadNode(folder).LockName);
                    wrapper.UnlockSord(folder, true);
                    bob.LockSord(folder);
                    bob.SetShortDescription(folder, "Bob's");
                    Assert.Equal("Bob's", wrapper.ReadNode(folder).ShortName);
                    Assert.False(wrapper.ReadNode(folder).IsLocked);
                }
            }
        }

        [Fact]
        public void CountersSetAndNumberObjects()
        {
            using (var wrapper = TestRepo.LoginWithInvoiceMask(out _))
            {
                wrapper.IndexServer.checkinCounters(new[] { new CounterInfo { name = "INVOICES", value = 5 } }, LockC.NO);
                Assert.ThrowsAny<Exception>(() => wrapper.SetCounter("INVOICES", 10, 4));
                Assert.Equal(5, wrapper.GetCounter("INVOICES", false));
                wrapper.SetCounter("INVOICES", 10, 5);
                Assert.Equal(10, wrapper.GetCounter("INVOICES", false));

                ELORepositoryNode node = newNode(wrapper, "1", "Numbered");
                Assert.Equal("R-10", wrapper.SetCounterValueOnObject(node.GUID, "INVNO", "INVOICES", false, "R-{0}"));
                Assert.Equal("R-10", wrapper.ReadNode(node.GUID).Keys.GetValue("INVNO"));
                Assert.Equal(11, wrapper.GetCounter("INVOICES", true));
                Assert.Equal(12, wrapper.GetCounter("INVOICES", false));
                Assert.ThrowsAny<Exception>(() => wrapper.SetCounterValueOnObject(node.GUID, "INVNO", "INVOICES", false, null));
                Assert.ThrowsAny<Exception>(() => wrapper.GetCounter("NOSUCH", false));
            }
        }

        [Fact]
        public void MasksReadWriteCacheAndSapFields()
        {
            using (var wrapper = TestRepo.LoginWithInvoiceMask(out _))
            {
                ELODocMask mask = wrapper.ReadMask("Invoice");
                Assert.Equal(3, mask.Lines.Count);
                Assert.Equal(LineType.Number_F2, mask.Lines["amount"].Type);
                Assert.Equal("Date", mask.Lines["DATE"].Caption);
                Assert.Equal(mask.Number, wrapper.ReadMask(mask.GUID).Number);
                Assert.Equal(mask.Number, wrapper.LookupMaskName("invoice"));
                Assert.Equal("Invoice", wrapper.LookupMaskNumber(mask.Number));
                Assert.Equal(-1, wrapper.LookupMaskName("NoSuchMask"));
                Assert.Same(wrapper.MaskCache["Invoice"], wrapper.MaskCache[mask.Number]);
                Assert.Equal(mask.Number, wrapper.MaskCache.ResolveMaskIds(new[] { "INVOICE" })[0].ID);
                Assert.ThrowsAny<Exception>(() => wrapper.MaskCache.ResolveMaskIds(new[] { "NoSuchMask" }));

                mask.Lines.AddLine("CUSTOMER", "Customer");
                ELODocMaskLine rate = new ELODocMaskLine("Rate", "RATE") { Type = LineType.Number_F6 };
                Assert.True(rate.IsDecimal && rate.IsNumberType);
                wrapper.WriteMask(mask);
                Assert.Equal(4, wrapper.MaskCache["Invoice"].Lines.Count);
                Assert.ThrowsAny<Exception>(() => wrapper.WriteMask(new ELODocMask { Name = "invoice" }));

                ELODocMaskGenerator generator = new ELODocMaskGenerator(wrapper);
                ELODocMask sap = generator.AppendSapDataFields();
                Assert.Equal("SAPDATA", sap.Name);
                Assert.True(sap.Number > mask.Number);
                Assert.Equal(7, wrapper.ReadMask("SAPDATA").Lines.Count);
                Assert.Equal(11, generator.AppendSapDataFields("Invoice").Lines.Count);
                Assert.ThrowsAny<Exception>(() => generator.AppendSapDataFields("Other", false));
            }
        }

        [Fact]
        public void AspectsOnMaskAndNode()
        {
            using (var wrapper = TestRepo.LoginWithInvoiceMask(out ELOIXConfig config))
            {
                ELOPackage package = new ELOPackage { Namespace = "shop", Guid = "(P1)" };
                package.InnerPackage.levels = new List<PackageLevelData> { new PackageLevelData { level = 2, name = "Base", guid = "(L2)" } };
                Assert.Equal("(L2)", package.GetLevelId("2"));
                Assert.Equal("(L2)", package.GetLevelId("Base"));
                Assert.True(package.HasLevelId("(l2)") && !package.HasLevelId("(L3)"));
                Assert.ThrowsAny<Exception>(() => package.GetLevelId("3"));
                ELOAspect order = package.NewAspect("orders");
                ELOAspectLine item = order.NewLine("item");
                order.NewLine("qty", AspectLineType.Integer);
                Assert.Same(item, order.NewLine("Item"));
                Aspect aspect = (Aspect)order;
                order.Id = IXServer.ForUrl(config.IndexServerURL).DefineAspect(aspect);
                Assert.Equal("shop.ORDERS", order.Name);
                Assert.Equal("INSERT INTO asp_1(parentid,ITEM, QTY) VALUES (7, 'O''Neil', 3)", order.GetInsertStatment("7", new Dictionary<string, string> { { "ITEM", "O'Neil" }, { "QTY", "3" } }));
                Assert.Equal("SELECT ITEM, QTY FROM asp_1 WHERE parentid = 'x'", order.GetSelectStatement("x"));

                ELODocMask mask = wrapper.ReadMask("Invoice");
                mask.InnerMask.aspectAssocs["ORDERS"] = new AspectAssoc { aspectId = order.Id, name = "ORDERS", cardinality = Cardinality.CARDINALITY_ONE_TO_MANY };
                wrapper.WriteMask(mask);
                Assert.Equal("shop.ORDERS", wrapper.QueryAspect("Invoice", "orders").Name);
                Assert.Null(wrapper.QueryAspect("Invoice", "NONE"));
                Assert.Single(wrapper.MaskCache["Invoice"].GetAspects());

                ELORepositoryNode node = newNode(wrapper, "1", "Order");
                node.SetMetaData("ORDERS.ITEM", "Pen");
                node.SetMetaData("qty", 3, "orders", 1);
                Assert.ThrowsAny<Exception>(() => node.SetMetaData("ORDERS.PRICE", "1"));
                wrapper.WriteNode(node);

                ELORepositoryNode read = wrapper.ReadNode(node.GUID);
                Assert.Equal(2, read.GetAspectLineCount("orders"));
                Assert.Equal("Pen", read.GetMetaKey("ORDERS.ITEM"));
                Assert.Equal(3L, Convert.ToInt64(read.GetMetaData(IndexValueType.AspectValues, "ORDERS", 1)["ORDERS.QTY"]));
                Dictionary<string, object> all = read.GetMetaData();
                Assert.Equal("Pen", all["ORDERS.ITEM"]);
                Assert.Equal("12.50", all["AMOUNT"]);
                Assert.True(read.TestMetaData(new Hashtable { { "ORDERS.ITEM", "Pen" }, { "AMOUNT", "12.50" } }));
                Assert.False(read.TestMetaData(new Hashtable { { "ORDERS.ITEM", "Ink" }, { "AMOUNT", "12.50" } }));
                Assert.False(read.TestMetaData(new Hashtable { { "AMOUNT", "12.50" } }));
            }
        }

        [Fact]
        public void LocalizedNodeTakesCaptionsFromLanguageFolders()
        {
            using (var wrapper = TestRepo.LoginWithInvoiceMask(out _))
            {
                string products = wrapper.CreateFolder("1", "Products", "Default");
                newNode(wrapper, products, "Price list");
                foreach (string[] caption in new[] { new[] { "de", "Produkte" }, new[] { "en-US", "Products (US)" } })
                {
                    ELORepositoryNode language = wrapper.CreateNode(products);
                    language.ShortName = caption[0];
                    language.Keys.SetValue("CAPTION", caption[1]);
                    wrapper.WriteNode(language);
                }
                var node = (ELORepositoryNodeLocalized)wrapper.ReadNode(products, ReadNodeFlags.Localized);
                Assert.Equal("Produkte", node.GetCaption("DE"));
                Assert.Equal("Products (US)", node.GetCaption("en-US"));
                Assert.Equal("Products", node.GetCaption("fr"));
                Assert.Equal(1, node.ChildCount);
                node.SetCaption("fr", "Produits");
                node.SetCaption("de", "Waren");
                Assert.Equal(new[] { "Waren", "Products (US)", "Produits" }, node.Captions.Select(c => c.Value));
                Assert.Equal("Waren", ((ELORepositoryNodeLocalized)node.Clone()).GetCaption("de"));
            }
        }

        [Fact]
        public void NodeMapDataExpressionsJsonAndClone()
        {
            using (var wrapper = TestRepo.LoginWithInvoiceMask(out _))
            {
                ELORepositoryNode node = newNode(wrapper, "1", "Mapped");
                ELOMapData map = wrapper.GetMapData(node.GUID);
                map.KeyValues = new[] { new ELOKeyValue(new KeyValue { key = "ITEM1", value = "Pen" }), new ELOKeyValue(new KeyValue { key = "ITEM2", value = "" }) };
                wrapper.WriteMap(map);
                node.QueryMapData(new[] { "other" });
                Assert.False(node.HasMapData());
                node.QueryMapData();
                Assert.True(node.HasMapData());
                Assert.False(node.HasMapData("other"));
                ELOKeyValue item = wrapper.GetMapData(node.ID.ToString(), ELOMapName.Objekte).GetKeyValues(false).Single();
                Assert.Equal("ITEM", item.BaseName);
                Assert.Equal(1, item.LineIndex);

                node.Keys.SetValue("DATE", "20240131");
                Assert.Equal(string.Format("Mapped: {0} on {1}", 12.50m, new DateTime(2024, 1, 31)), node.FormatObjectString("{Object.ShortName}: [AMOUNT] on [DATE]"));
                var dic = node.FillExpressionDic();
                Assert.Equal(12.50m, dic["[AMOUNT]"]);
                Assert.Equal(new DateTime(2024, 1, 31), dic["[DATE]"]);

                ELORepositoryNode copy = ELORepositoryNode.FromJson(node.ToJson());
                Assert.Equal(node.GUID, copy.GUID);
                Assert.Equal("20240131", copy.Keys.GetValue("DATE"));

                ELORepositoryNode clone = (ELORepositoryNode)node.Clone();
                clone.Keys.SetValue("AMOUNT", "1.00");
                Assert.Equal("12.50", node.Keys.GetValue("AMOUNT"));
                Assert.Equal(node.ShortName, clone.ShortName);
            }
        }

        [Fact]
        public void LinksMultiValuesAndTools()
        {
            using (var wrapper = TestRepo.LoginWithInvoiceMask(out _))
            {
                ELORepositoryNode node = newNode(wrapper, "1", "Linked");
                Assert.Equal("EP\r\nA" + wrapper.GetArcName() + "\r\nG" + node.GUID + "\r\nI" + node.ID + "\r\nWTOP\r\nT\r\n", wrapper.CreateECDLink(node).Replace(Environment.NewLine, "\r\n"));
                Assert.Equal(wrapper.CreateECDLink(node), ((ELOIXWrapperBase)wrapper).CreateECDLink(node));
                Assert.Equal("¶¶a¶b", wrapper.ConvertToMultiValueString(new[] { "a", "b" }));
                Assert.Equal(new[] { "a", "b" }, wrapper.ConvertToMultiValueArray("¶¶a¶b"));
                Assert.Equal(new[] { "a" }, wrapper.ConvertToMultiValueArray(wrapper.ConvertToMultiValueString(new[] { "a" })));
            }
            DateTime date = new DateTime(2024, 2, 29, 13, 5, 7);
            Assert.Equal(date, ELOTools.ConvertISODate(ELOTools.GetISODate(date)));
            Assert.Equal(new DateTime(2024, 2, 29), ELOTools.ConvertISODateNullable("20240229"));
            Assert.Null(ELOTools.ConvertISODateNullable("2024-02-29"));
            Assert.Equal(date.AddSeconds(-7), ELOTools.ConvertELODate(ELOTools.GetELODate(date)));
            Assert.Equal(1234.5m, ELOTools.ConvertToDecimalSafe("1.234,5"));
            Assert.Equal(1234.5m, ELOTools.ConvertToDecimalSafe("1,234.5"));
            Assert.Equal("AB", ELOTools.CalcKeywordingId(1));
            Assert.Equal("CUSTOMER_NAME", ELOTools.TranslateToEloFieldName("CustomerName"));
            Assert.Equal("CustomerName", ELOTools.TranslateToObjectPropertyName("CUSTOMER_NAME1"));
            Assert.True(ELOTools.IsGUID(ELOTools.NewGuid()) && !ELOTools.IsGUID("12"));
            Assert.True(ELOTools.IsIDOrGUID("12") && ELOTools.IsIDOrGUID(ELOTools.NewGuid()) && !ELOTools.IsIDOrGUID("Invoices"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", ELOTools.MD5(new MemoryStream(Encoding.ASCII.GetBytes("abc"))));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", ELOTools.MD5String("abc"));
            Assert.Equal(0x00332211, ELOTools.ConvertRGBToBGR(0x00112233));
            Assert.Equal(0, ELOTools.SimpleWildcardCompare("Invoice_1", "inv*", true));
        }

        [Fact]
        public void ResultWrappersPathsAndTimestamps()
        {
            using (var wrapper = TestRepo.LoginWithInvoiceMask(out _))
            {
                ServerInfo info = wrapper.IndexServer.getServerInfo();
                info.indexServers = info.indexServers.Concat(info.indexServers).ToArray();
                ELOServerInfo server = new ELOServerInfo { InnerInfo = info };
                Assert.Equal(new[] { wrapper.GetArcName() }, server.GetArchiveNames());
                Assert.True(server.IsMajorGreaterOrEqual(20) && !server.IsMajorGreaterOrEqual(21));
            }
            Assert.True(new ELOSordType(new SordType { extensions = new[] { "pdf", "TIF" } }).HasExtension(".tif"));
            Assert.False(new ELOSordType(new SordType { extensions = new[] { "pdf" } }).HasExtension("doc"));

            var kwl = new ELODynKwlListResult(new KeywordsDynamicResult { title = "Customers", keyNames = new[] { "NO", "" }, header = new[] { "Number" }, table = new List<IList<string>> { new[] { "1", "Smith" } } });
            Assert.Equal("Number", kwl.DataTable.Columns["NO"].Caption);
            Assert.Equal("Smith", kwl.DataTable.Rows[0][1]);
            Assert.Equal("1", kwl.Hashtable[0]["NO"]);
            Assert.Equal("[{\"NO\":\"1\",\"Empty1\":\"Smith\"}]", kwl.ToJson().Replace(" ", "").Replace("\r", "").Replace("\n", ""));

            ELODocPath docPath = new ELODocPath("Basis", "smb://user:secret@srv/arc/basis");
            Assert.Equal(@"\\srv\arc\basis", docPath.Path);
            Assert.Equal("secret", docPath.Password);
            Assert.Equal(@"\\srv\arc\preview", docPath.GetFullPreviewPath());
            Assert.Equal("/abs/fulltext", docPath.GetFullPath("/abs/fulltext"));
            ELODocPath scans = new ELODocPath("Scans", "smb://scan%20user:p%40ss@srv/my%20scans");
            Assert.Equal(new[] { @"\\srv\my scans", "scan user", "p@ss" }, new[] { scans.Path, scans.UserName, scans.Password });
            Assert.Equal(@"C:\arc\my docs", new ELODocPath("Local", "file:///C:/arc/my%20docs").Path);
            Assert.Equal("2024.01.31.10.00.00", new ELOTimestamp("2024.01.31.10.00.00").ToUTCTimestamp());

            IdNameGuid path = new IdNameGuid("ARCPATH[12]:/a/b");
            Assert.Equal(12, path.ID);
            Assert.Equal("/a/b", path.Path);
            Assert.Equal("Name", new IdNameGuid("Name").ToString());
        }
    }
}
