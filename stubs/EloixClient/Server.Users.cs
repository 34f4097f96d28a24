// Stand-in for the index server: the state behind users and groups, keyword lists, user profiles and
// the colour list, and the settings an administrator makes on the server (keyword lists, profile options).
// A user's groupList holds the groups it is a direct member of; a group has type 0, a user type 1.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EloixClient.IndexServer
{
    public partial class ColorData
    {
        public int id;
        public string name;
    }

    public partial class IXServer
    {
        internal const int TYPE_GROUP = 0;
        internal const int USER_PROPS = 20;

        internal readonly Dictionary<string, Keyword> keywordLists = new Dictionary<string, Keyword>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<int, Dictionary<string, string>> profileOptions = new Dictionary<int, Dictionary<string, string>>();
        internal readonly List<ColorData> colors = new List<ColorData>
        {
            new ColorData { id = 0, name = "Black" },
            new ColorData { id = 1, name = "Red" },
            new ColorData { id = 2, name = "Green" },
            new ColorData { id = 3, name = "Blue" },
            new ColorData { id = 4, name = "Yellow" },
        };

        /// <summary>Stores a keyword list under its root id; entries without an id get one from their position.</summary>
        public void SetKeywordList(Keyword root)
        {
            lock (sync)
            {
                root = copy(root);
                assignKeywordIds(root.id + "§.", root.children);
                keywordLists[root.id] = root;
            }
        }

        /// <summary>Sets an option in the profile of a user or group; members of a group inherit its options.</summary>
        public void SetProfileOption(string userOrGroup, string key, string value)
        {
            lock (sync)
            {
                int id = userOrThrow(userOrGroup).id;
                if (!profileOptions.TryGetValue(id, out Dictionary<string, string> options))
                    profileOptions[id] = options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                options[key] = value;
            }
        }

        private static void assignKeywordIds(string prefix, Keyword[] children)
        {
            if (children == null) return;
            for (int i = 0; i < children.Length; i++)
            {
                if (string.IsNullOrEmpty(children[i].id))
                    children[i].id = prefix + (char)('A' + i / 26) + (char)('A' + i % 26);
                assignKeywordIds(children[i].id, children[i].children);
            }
        }

        internal UserInfo userOrThrow(string nameOrId)
        {
            UserInfo user = nameOrId == null ? null : findUser(nameOrId);
            if (user == null)
                throw new IXException("User or group not found: '" + nameOrId + "'");
            return user;
        }

        /// <summary>A user as the server hands it out: a copy without the password.</summary>
        internal UserInfo userView(int id)
        {
            UserInfo user = copy(users[id]);
            user.pwd = null;
            user.groupList = user.groupList ?? new int[0];
            if (user.userProps == null || user.userProps.Length < USER_PROPS)
                Array.Resize(ref user.userProps, USER_PROPS);
            return user;
        }

        /// <summary>The groups a user or group is in; with recursive also the groups those are in.</summary>
        internal List<int> groupsOf(int id, bool recursive)
        {
            List<int> result = new List<int>();
            Queue<int> todo = new Queue<int>();
            todo.Enqueue(id);
            while (todo.Count > 0)
            {
                foreach (int g in users[todo.Dequeue()].groupList ?? new int[0])
                {
                    if (result.Contains(g) || !users.ContainsKey(g)) continue;
                    result.Add(g);
                    if (recursive) todo.Enqueue(g);
                }
            }
            return result;
        }

        /// <summary>The members of a group; with recursive also the members of the groups among them.</summary>
        internal List<int> membersOf(int groupId, bool recursive)
        {
            List<int> result = new List<int>();
            Queue<int> todo = new Queue<int>();
            todo.Enqueue(groupId);
            while (todo.Count > 0)
            {
                int g = todo.Dequeue();
                foreach (UserInfo u in users.Values.OrderBy(u => u.id))
                {
                    if (u.groupList == null || !u.groupList.Contains(g) || result.Contains(u.id)) continue;
                    result.Add(u.id);
                    if (recursive && u.type == TYPE_GROUP) todo.Enqueue(u.id);
                }
            }
            return result;
        }
    }
}
