/*
 * Settable option bag for storing a document: comment, dates, path id, file name and stream,
 * identifiers, signature file name and version.
 */
using System;
using System.IO;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
	public class ELOStoreDocumentOptions
	{

		public string Comment
		{
			get { return m_comment; }
			set { m_comment = value; }
		}

		/// <summary>
		/// Null means no date was given, and both date properties start as null.
		/// </summary>
		public DateTime? CreateDate
		{
			get { return m_createDate; }
			set { m_createDate = value; }
		}


		public string DocPathID
		{
			get { return m_docPathID; }
			set { m_docPathID = value; }
		}

		public string FileName
		{
			get { return m_fileName; }
			set { m_fileName = value; }
		}

		/// <summary>
		/// The stream is kept by reference; this class neither opens nor disposes it.
		/// </summary>
		public Stream FileStream
		{
			get { return m_fileStream; }
			set { m_fileStream = value; }
		}

		public string DocumentGUID
		{
			get { return m_documentGuid; }
			set { m_documentGuid = value; }
		}

		public int DocumentID
		{
			get { return m_documentID; }
			set { m_documentID = value; }
		}
        
		public string ObjectID
		{
			get { return m_objectID; }
			set { m_objectID = value; }
		}

		

		public string SigFileName
		{
			get { return m_sigFileName; }
			set { m_sigFileName = value; }
		}

		public DateTime? UpdateDate
		{
			get { return m_updateDate; }
			set { m_updateDate = value; }
		}

		public string Version
		{
			get { return m_version; }
			set { m_version = value; }
		}

		/// <summary>
		/// DocPathID starts as null while the other strings start empty, so a test for "not set"
		/// differs between them.
		/// </summary>
		private string m_docPathID = null;
		private string m_comment = "";
		private string m_documentGuid = "";

		/// <summary>
		/// DocumentID starts at 0.
		/// </summary>
		private int m_documentID = 0;
		private string m_fileName = "";
		private Stream m_fileStream = null;
		private string m_objectID = "";
		private string m_sigFileName = "";

		private string m_version = "";
		private DateTime? m_createDate = null;
		private DateTime? m_updateDate = null;

	}




}
