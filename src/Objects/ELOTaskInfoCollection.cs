namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System;
    using System.ComponentModel;
    using ELOIXRef = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper;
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
