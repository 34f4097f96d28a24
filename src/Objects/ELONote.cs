/*
 * A note on an object; usable where the client's Note is expected.
 */
using System;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELONote
    {
        public ELONote(Note innerNote, IELOIXWrapper ixWrapper)
        {
            throw new NotImplementedException();
        }

        public Note InnerNote { get; private set; }
        public int ID { get; set; }
        public int ParentID { get; set; }

        public static implicit operator Note(ELONote note)
        {
            return note == null ? null : note.InnerNote;
        }
    }
}
