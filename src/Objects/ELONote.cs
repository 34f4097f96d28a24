/*
 * A note on an object; usable where the client's Note is expected.
 */
using System;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELONote : IELONote
    {
        /// <summary>
        /// Used only by Update, which casts it to ELOIXWrapper, so the wrapper passed in must be
        /// that class when Update is called.
        /// </summary>
        private IELOIXWrapper m_ixWrapper;

        public ELONote(Note innerNote, IELOIXWrapper ixWrapper)
        {
            InnerNote = innerNote;
            m_ixWrapper = ixWrapper;
        }

        public Note InnerNote { get; private set; }
        /// <summary>
        /// Each property reads and writes InnerNote directly, with no copy kept here, so a change
        /// shows at once in the Note that the implicit conversion hands out.
        /// </summary>
        public int ID { get => InnerNote.id; set => InnerNote.id = value; }
        /// <summary>
        /// The parent is stored as an object id string; a value that does not parse as an integer,
        /// such as null, reads as 0.
        /// </summary>
        public int ParentID { get => int.TryParse(InnerNote.objId, out int id) ? id : 0; set => InnerNote.objId = value.ToString(); }
        public int Color { get => InnerNote.color; set => InnerNote.color = value; }
        public DateTime Date { get => ELOTools.ConvertISODate(InnerNote.createDateIso); set => InnerNote.createDateIso = ELOTools.GetISODate(value); }
        /// <summary>
        /// A stored string that does not parse reads as Guid.Empty; setting writes the braced ("B")
        /// form in upper case.
        /// </summary>
        public Guid GUID { get => Guid.TryParse(InnerNote.guid, out Guid g) ? g : Guid.Empty; set => InnerNote.guid = value.ToString("B").ToUpper(); }
        public int Height { get => InnerNote.height; set => InnerNote.height = value; }
        public int Lock { get => InnerNote.lockId; set => InnerNote.lockId = value; }
        public int PageIndex { get => InnerNote.pageNo; set => InnerNote.pageNo = value; }
        public int Status { get => InnerNote.status; set => InnerNote.status = value; }
        public string Text { get => InnerNote.desc; set => InnerNote.desc = value; }
        public string TimeStamp { get => InnerNote.TStamp; set => InnerNote.TStamp = value; }
        public NoteType Type { get => (NoteType)InnerNote.type; set => InnerNote.type = (int)value; }
        public int UserID { get => InnerNote.ownerId; set => InnerNote.ownerId = value; }
        public int Width { get => InnerNote.width; set => InnerNote.width = value; }
        public int XPos { get => InnerNote.xPos; set => InnerNote.xPos = value; }
        public int YPos { get => InnerNote.yPos; set => InnerNote.yPos = value; }

        /// <summary>Writes the note to the repository.</summary>
        public void Update()
        {
            ((ELOIXWrapper)m_ixWrapper).WriteNote(this);
        }

        /// <summary>
        /// Returns the wrapped Note itself, not a copy; a null note gives null.
        /// </summary>
        public static implicit operator Note(ELONote note)
        {
            return note == null ? null : note.InnerNote;
        }
    }
}
