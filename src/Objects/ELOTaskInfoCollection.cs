/*
 * Holds task info objects in a BindingList, so adding or removing tasks raises list-change
 * notifications for bound views.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System;
    using System.ComponentModel;
    using EloixClient.IndexServer;

    /// <summary>
    /// Collection of ELOIndexServerBS.ELOTaskInfo objects.
    /// </summary>
    [Serializable()]
    public class ELOTaskInfoCollection : BindingList<ELOTaskInfo>
    {
        public ELOTaskInfoCollection()
        {
        }
    }
}
