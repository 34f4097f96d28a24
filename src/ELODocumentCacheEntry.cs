/*
 * A cache entry that adds a document id and an object id to the base ELOIXCacheEntry; both are
 * empty strings until set.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
	public class ELODocumentCacheEntry : ELOIXCacheEntry
	{
		private string m_documentID = string.Empty;
		private string m_objectID = string.Empty;

		public ELODocumentCacheEntry() : base()
		{
		}

		public string DocumentID
		{
			get { return m_documentID; }
			set { m_documentID = value; }
		}

		public string ObjectID
		{
			get { return m_objectID; }
			set { m_objectID = value; }
		}
	}
}
