// Stand-in for the index server: the notes and reminders that a repository keeps on its objects.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    public partial class Note
    {
        public int id;
        public string guid;
        public string desc;
        public int type;
        public int color;
        public string createDateIso;
        public string TStamp;
        public int ownerId;
        public int lockId;
        public int status;
        public bool deleted;
        public int pageNo;
        public int xPos;
        public int yPos;
        public int width;
        public int height;
    }

    public partial class IXServer
    {
        internal readonly Dictionary<int, Note> notes = new Dictionary<int, Note>();
        internal readonly Dictionary<int, Reminder> reminders = new Dictionary<int, Reminder>();
        internal int nextNoteId = 1;
        internal int nextReminderId = 1;
    }
}
