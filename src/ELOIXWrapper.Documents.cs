/*
 * ELOIXWrapper: documents, versions, attachments, downloads and configuration files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EloixClient.IndexServer;
using Belveza.Parsers.Expressions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Transport;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper
    {
        public override string StoreDocument(ELOStoreDocumentParameters parameters)
        {
            throw new NotImplementedException();
        }

        public override string StoreDocumentVersion(ELOStoreDocumentOptions options, ELOTransferStatus transferStatus)
        {
            throw new NotImplementedException();
        }

        public override void AddAttachment(string targetId, string fileName, Stream inputStream, string comment, string version)
        {
            throw new NotImplementedException();
        }

        public override string GetFulltextContent(string guid, string docId, ref EditInfo einfo)
        {
            throw new NotImplementedException();
        }

        public void DownloadDocument(string objectId, Stream stream, ref string extension)
        {
            throw new NotImplementedException();
        }

        public void DownloadDocument(string objectId, Stream stream, ref string extension, ELOTransferStatus transferStatus)
        {
            throw new NotImplementedException();
        }

        public void DownloadDocument(string objectId, ref string fileName)
        {
            throw new NotImplementedException();
        }

        public string DownloadDocumentAsString(string objectId, Encoding encoding)
        {
            throw new NotImplementedException();
        }

        public void DownloadFile(string url, Stream stream)
        {
            throw new NotImplementedException();
        }

        public override int DownloadConfigFiles(ConfigFileType fileType, string dirName, string filter)
        {
            throw new NotImplementedException();
        }

        private static string castConfigFileType(ConfigFileType fileType)
        {
            throw new NotImplementedException();
        }

        private static byte[] readAllBytes(Stream stream)
        {
            throw new NotImplementedException();
        }
    }
}
