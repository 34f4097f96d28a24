/*
 * A schema file: the document types and base folders of a repository model, read and written as XML.
 */
using System;
using System.Xml.Serialization;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    [XmlRoot("schema"), Serializable]
    public class ELOSchemaFile
    {
        [XmlArray("doctypelist"), XmlArrayItem("doctype")]
        public ELODocTypeCollection DocTypes { get; set; } = new ELODocTypeCollection();

        [XmlArray("basefolders"), XmlArrayItem("basefolder")]
        public ELOBaseFolderCollection BaseFolders { get; set; } = new ELOBaseFolderCollection();
    }
}
