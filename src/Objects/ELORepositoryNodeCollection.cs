/*
 * Keeps a binding list of repository nodes in which every node inserted or replaced through the
 * list gets its ParentCollection pointed at this list. A node removed through the list has it
 * cleared to null. Null entries are allowed and skipped. ParentID is a free string that starts
 * empty and is never set by the collection itself.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System;
    using System.ComponentModel;
    using EloixClient.IndexServer;

    /// <summary>
    /// Collection of ELOIndexServerBS.ELORepositoryNode.
    /// </summary>
    [Serializable()]
    public class ELORepositoryNodeCollection : BindingList<ELORepositoryNode>
    {
        protected override void InsertItem(int index, ELORepositoryNode item)
        {
            base.InsertItem(index, item);

            if (item != null)
            {
                item.ParentCollection = this;
            }
        }

        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            base.OnAddingNew(e);

            if (e.NewObject != null)
            {
                ELORepositoryNode node = e.NewObject as ELORepositoryNode;
                if (node != null)
                {
                    node.ParentCollection = this;
                }
            }
        }

        protected override void RemoveItem(int index)
        {
            // The node is read before the base removal because afterwards the index would point to
            // a different item or be out of range.
            ELORepositoryNode item = this[index];
            if (item != null)
            {
                item.ParentCollection = null;
            }
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, ELORepositoryNode item)
        {
            base.SetItem(index, item);

            if (item != null)
            {
                item.ParentCollection = this;
            }
        }


        private string m_parentID = string.Empty;

        public string ParentID { get => m_parentID; set => m_parentID = value; }
    }
}
