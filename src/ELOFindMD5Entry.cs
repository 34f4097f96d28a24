/*
 * Holds a sord ID and document ID pair, returned as a two-element array.
 */
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
	public class ELOFindMD5Entry
	{
		public Int32 SordId { get; set; }
		public Int32 DocId { get; set; }

		public Int32[] ToIntArray()
		{
			return new Int32[] { SordId, DocId };
		}
	}
}
