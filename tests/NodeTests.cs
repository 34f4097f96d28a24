using System;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Xunit;

namespace ELOIXWrapper.Tests
{
    public class NodeTests
    {
        static Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper login()
        {
            ELOIXConfig config = TestRepo.NewConfig();
            config.StructureMaskID = "0";
            return TestRepo.Login(config);
        }

        [Fact]
        public void CreateFolderAndNodeReadBack()
        {
            using (var wrapper = login())
            {
                string folderGuid = wrapper.CreateFolder("1", "Invoices", "Freie Eingabe");
                ELORepositoryNode folder = wrapper.ReadNode(folderGuid);
                Assert.Equal("Invoices", folder.ShortName);
                Assert.Equal(1, folder.ParentID);
                Assert.Equal(0, folder.MaskID);
                Assert.True(folder.IsFolder);

                ELORepositoryNode node = wrapper.CreateNode(folderGuid);
                node.ShortName = "Invoice 4711";
                node.Keys.SetValue("AMOUNT", "12.50");
                wrapper.WriteNode(node);
                Assert.True(node.ID > 0);
                Assert.False(node.IsDirty);

                ELORepositoryNode read = wrapper.ReadNode(node.ID.ToString());
                Assert.Equal("Invoice 4711", read.ShortName);
                Assert.Equal(node.GUID, read.GUID);
                Assert.Equal(folder.ID, read.ParentID);
                Assert.Equal("12.50", read.Keys.GetValue("AMOUNT"));
                Assert.Equal(1, wrapper.ReadNode(folderGuid).ChildCount);
                Assert.Equal(folder.ID, wrapper.GetSordID("ARCPATH:¶Invoices"));
            }
        }
    }
}
