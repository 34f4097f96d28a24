// Stand-in for the index server: the service calls on users, groups, keyword lists, the user profile
// and the colour list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EloixClient.IndexServer
{
    public partial interface IXConnIXServicePortIF_2
    {
        UserProfile checkoutUserProfile(UserProfile userProfile, LockZ lockZ);
        ColorData[] checkoutColors(LockZ lockZ);
    }

    public partial class IXServicePort
    {
        public int checkinUser(UserInfo userInfo, CheckinUsersZ checkinUsersZ, LockZ lockZ)
        {
            checkinUsers(new UserInfo[] { userInfo }, checkinUsersZ, lockZ);
            return userInfo.id;
        }

        /// <summary>NEW_USER adds the users (and sets their new ids); WRITE updates them without the
        /// password, WRITE_PASSWORD with it.</summary>
        public void checkinUsers(UserInfo[] userInfos, CheckinUsersZ checkinUsersZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                foreach (UserInfo info in userInfos)
                {
                    UserInfo stored;
                    if (checkinUsersZ == CheckinUsersZ.NEW_USER)
                    {
                        if (string.IsNullOrEmpty(info.name) || server.findUser(info.name) != null)
                            throw new IXException("User name empty or already in use: '" + info.name + "'");
                        info.id = server.users.Keys.Max() + 1;
                        info.guid = info.guid ?? Guid.NewGuid().ToString("B").ToUpper();
                        server.users[info.id] = stored = new UserInfo { id = info.id, guid = info.guid };
                    }
                    else if (!server.users.TryGetValue(info.id, out stored))
                        throw new IXException("User or group not found: " + info.id);
                    stored.name = info.name;
                    stored.type = info.type;
                    stored.flags = info.flags;
                    stored.flags2 = info.flags2;
                    stored.desc = info.desc;
                    stored.groupList = (int[])info.groupList?.Clone() ?? new int[0];
                    stored.userProps = (string[])info.userProps?.Clone();
                    if (checkinUsersZ != CheckinUsersZ.WRITE)
                        stored.pwd = info.pwd;
                }
            }
        }

        /// <summary>The keyword lists with the given ids; unknown ids are left out.</summary>
        public Keyword[] checkoutKeywords(string[] ids, KeywordZ keywordZ, int max, LockZ lockZ)
        {
            // keywordZ and max are ignored here, so each list found is returned whole, whatever
            // depth or count was asked for.
            lock (server.sync)
            {
                List<Keyword> result = new List<Keyword>();
                foreach (string id in ids)
                    if (server.keywordLists.TryGetValue(id, out Keyword root))
                        result.Add(IXServer.copy(root));
                return result.ToArray();
            }
        }

        public UserInfo checkoutUser(string userId, CheckoutUsersZ checkoutUsersZ, LockZ lockZ)
        {
            return checkoutUsers(new string[] { userId }, checkoutUsersZ, lockZ)[0];
        }

        /// <summary>All users and groups, the named ones (an unknown name is an error), the members of
        /// groups or the groups of members, each also recursive.</summary>
        public UserInfo[] checkoutUsers(string[] ids, CheckoutUsersZ checkoutUsersZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                List<int> result = new List<int>();
                if (checkoutUsersZ == CheckoutUsersZ.ALL_USERS_AND_GROUPS || checkoutUsersZ == CheckoutUsersZ.ALL_USERS_RAW)
                    result.AddRange(server.users.Keys.OrderBy(id => id));
                else
                {
                    foreach (string id in ids)
                    {
                        int userId = server.userOrThrow(id).id;
                        switch (checkoutUsersZ)
                        {
                            case CheckoutUsersZ.MEMBERS_OF_GROUP:
                            case CheckoutUsersZ.MEMBERS_OF_GROUP_RECURSIVE:
                                result.AddRange(server.membersOf(userId, checkoutUsersZ == CheckoutUsersZ.MEMBERS_OF_GROUP_RECURSIVE));
                                break;
                            case CheckoutUsersZ.GROUPS_OF_MEMBER:
                            case CheckoutUsersZ.GROUPS_OF_MEMBER_RECURSIVE:
                                result.AddRange(server.groupsOf(userId, checkoutUsersZ == CheckoutUsersZ.GROUPS_OF_MEMBER_RECURSIVE));
                                break;
                            default:
                                result.Add(userId);
                                break;
                        }
                    }
                }
                return result.Select(server.userView).ToArray();
            }
        }

        public UserInfo createUser(string templateId)
        {
            // templateId is ignored here, so the new user always starts empty, where the index
            // server takes the initial values from the template user.
            return new UserInfo { id = -1, type = 1, groupList = new int[0], userProps = new string[IXServer.USER_PROPS] };
        }

        /// <summary>The profile of a user: the options of its groups (also inherited ones), overridden by its own.</summary>
        public UserProfile checkoutUserProfile(UserProfile userProfile, LockZ lockZ)
        {
            lock (server.sync)
            {
                UserInfo user = server.userOrThrow(userProfile.userId);
                Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                List<int> ids = server.groupsOf(user.id, true);
                ids.Reverse();
                ids.Add(user.id);
                foreach (int id in ids)
                    if (server.profileOptions.TryGetValue(id, out Dictionary<string, string> own))
                        foreach (KeyValuePair<string, string> kv in own)
                            options[kv.Key] = kv.Value;
                return new UserProfile
                {
                    userId = user.id.ToString(),
                    options = options.Select(kv => new KeyValue { key = kv.Key, value = kv.Value }).ToArray()
                };
            }
        }

        public ColorData[] checkoutColors(LockZ lockZ)
        {
            lock (server.sync)
            {
                return IXServer.copy(server.colors).ToArray();
            }
        }
    }
}
