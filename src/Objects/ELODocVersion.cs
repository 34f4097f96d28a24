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
            InnerVersion = innerVersion;
        }

        public DocVersion InnerVersion { get; private set; }
        /// <summary>File extension without the dot, e.g. "pdf".</summary>
        public string Extension { get { return InnerVersion.ext; } }
        /// <summary>Download URL of the content.</summary>
        public string URL { get { return InnerVersion.url; } }
        /// <summary>Id of the user who stored the version.</summary>
        public int UserID { get { return InnerVersion.ownerId; } }
    }

    [Serializable]
    public class ELODocVersionCollection : List<ELODocVersion>
    {
    }
}
