// Stand-in for the index server: the service calls on notes and reminders.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        public int[] checkinNotes(string objId, Note[] notes, NoteZ noteZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public int[] checkinReminder(Reminder reminder, int[] receiverIds, bool withRemind, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public Note createNote(string objId)
        {
            throw new NotImplementedException();
        }

        public Reminder createReminder(string objId)
        {
            throw new NotImplementedException();
        }
    }
}
