/*
 * Converts a keyword tree to and from an XML file or stream. The root element is buzzwords, and
 * its group attribute holds the root id. Each keyword becomes a nested entry element whose text
 * attribute carries the keyword text, with prefix characters that encode the add and enabled
 * flags. Export and Import walk the tree recursively through InternalExport and InternalImport.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOKeywordXML
    {

        public static void Export(string fileName, Keyword rootKeyword)
        {
            using (FileStream stm = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                Export(stm, rootKeyword);
            }
        }

        public static void Export(System.IO.Stream stm, Keyword rootKeyword)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.AppendChild(xmldoc.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\""));
            XmlElement xmlRoot = (XmlElement)xmldoc.AppendChild(xmldoc.CreateElement("buzzwords"));
            xmlRoot.SetAttribute("group", rootKeyword.id);
            InternalExport(xmlRoot, rootKeyword);
            xmldoc.Save(stm);
        }

        protected static void InternalExport(XmlElement parentElement, Keyword parentKw)
        {
            if (parentKw.children == null) return;
            foreach (EloixClient.IndexServer.Keyword kw in parentKw.children)
            {
                XmlElement kwElement = (XmlElement)parentElement.AppendChild(parentElement.OwnerDocument.CreateElement("entry"));
                string kwText = kw.text;
                // The "+" for add is applied first, and the "!" for disabled is prepended after
                // it. A disabled keyword "Foo" with add set is therefore written as "!+Foo".
                if (kw.add) kwText = "+" + kwText;
                if (!kw.enabled) kwText = "!" + kwText;
                kwElement.SetAttribute("text", kwText);
                // Recurses only for non-empty child arrays, so leaf keywords get no nested
                // elements.
                if (kw.children != null && kw.children.Length > 0)
                {
                    InternalExport(kwElement, kw);
                }
            }
        }

        public static Keyword Import(string fileName)
        {
            using (FileStream stm = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return Import(stm);
            }
        }

        public static Keyword Import(System.IO.Stream stm)
        {
            XmlDocument xmldoc = new XmlDocument();
            Keyword kwRoot = new Keyword();
            xmldoc.Load(stm);

            // This relative name finds the root only when the document element itself is named
            // buzzwords; otherwise an exception is thrown.
            XmlElement xmlRoot = (XmlElement)xmldoc.SelectSingleNode("buzzwords");
            if (xmlRoot == null) throw new Exception("Root element buzzwords not found");

            string rootGroup = xmlRoot.GetAttribute("group");

            kwRoot.id = rootGroup;
            InternalImport(xmlRoot, kwRoot);
            return kwRoot;
        }

        protected static void InternalImport(XmlElement parentElement, Keyword parentKw)
        {
            List<Keyword> list = new List<Keyword>();
            foreach (XmlNode node in parentElement.SelectNodes("entry"))
            {
                if (node is XmlElement)
                {
                    XmlElement entryElement = (XmlElement)node;
                    string text = entryElement.GetAttribute("text");
                    Keyword kw = new Keyword();
                    // Undoes Export's prefixes from the outside in: a leading "!" clears enabled,
                    // then a "+" sets add; both are removed from the text.
                    if (!text.StartsWith("!"))
                    {
                        kw.enabled = true;
                    }
                    else text = text.Substring(1);
                    if (text.StartsWith("+"))
                    {
                        kw.add = true;
                        text = text.Substring(1);
                    }
                    kw.text = text;

                    list.Add(kw);

                    if (entryElement.HasChildNodes)
                        InternalImport(entryElement, kw);
                }
            }
            // Always replaces children, using an empty array when there are no entry elements.
            parentKw.children = list.ToArray();
        }
    }
}
