// Stand-in for the index server: the service calls on notes and reminders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EloixClient.IndexServer
{
    public partial interface IXConnIXServicePortIF_2
    {
        Note[] checkoutNotes(string objId, string[] noteIds, NoteZ noteZ, LockZ lockZ);
    }

    public partial class IXServicePort
    {
        /// <summary>Stores new notes and changes stored ones (a note with deleted set is deleted); gives their ids.</summary>
        public int[] checkinNotes(string objId, Note[] notes, NoteZ noteZ, LockZ lockZ)
        {
            // noteZ and lockZ are ignored here, so every member of each note is stored and no note
            // lock is checked.
            lock (server.sync)
            {
                List<int> ids = new List<int>();
                foreach (Note note in notes)
                {
                    Note stored = IXServer.copy(note);
                    stored.objId = noteObject(objId ?? note.objId).id.ToString();
                    if (note.id > 0)
                    {
                        if (!server.notes.TryGetValue(note.id, out Note old))
                            throw new IXException("Note not found: " + note.id);
                        stored.guid = old.guid;
                        stored.ownerId = old.ownerId;
                        stored.createDateIso = old.createDateIso;
                    }
                    else
                    {
                        stored.id = server.nextNoteId++;
                        stored.guid = string.IsNullOrEmpty(note.guid) ? Guid.NewGuid().ToString("B").ToUpper() : note.guid;
                        stored.ownerId = userId;
                    }
                    stored.lockId = -1;
                    stored.TStamp = IXServer.isoNow();
                    server.notes[stored.id] = stored;
                    ids.Add(stored.id);
                }
                return ids.ToArray();
            }
        }

        /// <summary>The notes of the ids given, or else the notes of the object that are not deleted.</summary>
        public Note[] checkoutNotes(string objId, string[] noteIds, NoteZ noteZ, LockZ lockZ)
        {
            // noteZ is ignored here, so each note comes back with all its members.
            lock (server.sync)
            {
                if (noteIds != null && noteIds.Length > 0)
                    return noteIds.Select(i => int.TryParse(i, out int id) && server.notes.TryGetValue(id, out Note n) ? IXServer.copy(n)
                        : throw new IXException("Note not found: " + i)).ToArray();
                string sordId = noteObject(objId).id.ToString();
                return server.notes.Values.Where(n => n.objId == sordId && !n.deleted).OrderBy(n => n.id).Select(IXServer.copy).ToArray();
            }
        }

        /// <summary>Stores a reminder, one per receiver (the receiver ids given, else the reminder's receiver); gives their ids.</summary>
        public int[] checkinReminder(Reminder reminder, int[] receiverIds, bool withRemind, LockZ lockZ)
        {
            lock (server.sync)
            {
                Sord sord = noteObject(reminder.objGuid ?? reminder.objId.ToString());
                int senderId = reminderUser(reminder.senderName, reminder.senderId);
                if (receiverIds == null || receiverIds.Length == 0)
                    receiverIds = new int[] { reminderUser(reminder.receiverName, reminder.receiverId) };
                List<int> ids = new List<int>();
                foreach (int receiverId in receiverIds)
                {
                    if (!server.users.ContainsKey(receiverId))
                        throw new IXException("User not found: " + receiverId);
                    Reminder stored = IXServer.copy(reminder);
                    if (reminder.id > 0 && receiverIds.Length == 1)
                    {
                        if (!server.reminders.ContainsKey(reminder.id))
                            throw new IXException("Reminder not found: " + reminder.id);
                    }
                    else
                        stored.id = server.nextReminderId++;
                    stored.objId = sord.id;
                    stored.objGuid = sord.guid;
                    stored.objType = sord.type;
                    stored.senderId = senderId;
                    stored.senderName = server.users[senderId].name;
                    stored.receiverId = receiverId;
                    stored.receiverName = server.users[receiverId].name;
                    server.reminders[stored.id] = stored;
                    ids.Add(stored.id);
                }
                return ids.ToArray();
            }
        }

        public Note createNote(string objId)
        {
            lock (server.sync)
            {
                Sord sord = noteObject(objId);
                return new Note { objId = sord.id.ToString(), type = 1, ownerId = userId, lockId = -1, createDateIso = IXServer.isoNow(), desc = "" };
            }
        }

        /// <summary>A new, unsaved reminder on an object from the session's user to himself.</summary>
        public Reminder createReminder(string objId)
        {
            lock (server.sync)
            {
                Sord sord = noteObject(objId);
                string me = server.users[userId].name;
                return new Reminder { objId = sord.id, objGuid = sord.guid, objType = sord.type, name = sord.name, senderId = userId, senderName = me, receiverId = userId, receiverName = me, createDateIso = IXServer.isoNow() };
            }
        }

        private Sord noteObject(string objId)
        {
            Sord sord = server.findSord(objId);
            if (sord == null || sord.deleted)
                throw new IXException("Object not found: " + objId);
            return sord;
        }

        /// <summary>The user of a name, else of an id.</summary>
        private int reminderUser(string name, int id)
        {
            if (string.IsNullOrEmpty(name)) return id;
            UserInfo user = server.findUser(name);
            if (user == null) throw new IXException("User not found: " + name);
            return user.id;
        }
    }
}
