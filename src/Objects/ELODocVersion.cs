/*
 * A version or attachment of a document.
 */
using System;
using System.Collections.Generic;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [Serializable]
    public class ELODocVersion
    {
        public ELODocVersion(DocVersion innerVersion)
        {
            throw new NotImplementedException();
        }

        public DocVersion InnerVersion { get; private set; }
        public string DocumentMD5 { get; private set; }
        public string Extension { get; private set; }
        public string URL { get; private set; }
        public int UserID { get; private set; }
    }

    [Serializable]
    public class ELODocVersionCollection : List<ELODocVersion>
    {
    }
}
