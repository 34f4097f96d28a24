/*
 * ELOIXWrapper: users, groups, rights, keyword lists, the user profile and colours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper
    {
        /// <summary>
        /// Cache of keyword lists keyed by group name, compared case-insensitively, so "Status" and
        /// "STATUS" share one entry; GetKeyword fills it and reads it only when asked to.
        /// </summary>
        private Dictionary<string, ELOKeyword> m_keywordCache = new Dictionary<string, ELOKeyword>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The name of a user or group, or null if there is none with that id.</summary>
        public string LookupUserID(int userId)
        {
            // The id goes to GetUserInfos as its decimal string in a one-element array, and only
            // the first entry returned is used.
            ELOUserInfoList users = GetUserInfos(new string[] { userId.ToString() }, true);
            return users.Count > 0 ? users[0].UserName : null;
        }

        /// <summary>The id of a user or group, or -1 if there is none with that name.</summary>
        public int LookupUserName(string userName)
        {
            // The name is passed as given in a one-element array; if several entries come back,
            // only the first one's id is returned.
            ELOUserInfoList users = GetUserInfos(new string[] { userName }, true);
            return users.Count > 0 ? users[0].ID : -1;
        }

        /// <summary>
        /// Builds the wrapper's user object field by field from the server's UserInfo.
        /// </summary>
        private ELOUserInfo castToUserInfo(UserInfo userInfo)
        {
            ELOUserInfo result = new ELOUserInfo();
            result.ID = userInfo.id;
            result.UserName = userInfo.name;
            // A type of 0 marks a group; any other type value counts as a user.
            result.IsGroup = userInfo.type == 0;
            result.Flags = userInfo.flags;
            result.Flags2 = userInfo.flags2;
            result.Guid = userInfo.guid;
            result.Annotation = userInfo.desc;
            // A missing group list becomes an empty array, so callers can loop over GroupList
            // without a null check.
            result.GroupList = userInfo.groupList ?? new int[0];
            if (userInfo.userProps != null)
                Array.Copy(userInfo.userProps, result.Properties, Math.Min(userInfo.userProps.Length, result.Properties.Length));
            return result;
        }

        public override ELOUserProfile ReadUserProfile(string userId)
        {
            // Each server call below runs inside a lock on IndexServer, so calls made through this
            // wrapper reach the server one at a time.
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::ReadUserProfile({0}) entering", userId);
            try
            {
                lock (IndexServer)
                {
                    EloixClient.IndexServer.UserProfile profile = new EloixClient.IndexServer.UserProfile();
                    profile.userId = userId;
                    // The profile is requested by user id alone and checked out with LockC.NO.
                    ELOUserProfile result = new ELOUserProfile(m_eloix.checkoutUserProfile(profile, LockC.NO));
                    // setIxOmitFlag is reached only after the server call succeeded; the catch
                    // path skips it.
                    setIxOmitFlag();
                    return result;
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("ReadUserProfile() error occured", exc);
                checkException(exc);
                // After logging and checkException, the original exception is rethrown with its
                // stack trace kept.
                throw;
            }
        }

        public override ELOKeyword GetKeyword(string groupName, bool useCache)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::GetKeyword({0}, {1}) entering", groupName, useCache);
            ELOKeyword result;
            // With useCache false the server is asked even if an entry exists, and the fresh
            // result then replaces the cached one.
            if (useCache && m_keywordCache.TryGetValue(groupName, out result)) return result;
            try
            {
                lock (IndexServer)
                {
                    Keyword[] keywords = m_eloix.checkoutKeywords(new string[] { groupName }, KeywordC.mbView, -1, LockC.NO);
                    // An empty reply is turned into an exception, which the catch below logs,
                    // passes to checkException and rethrows.
                    if (keywords.Length == 0) throw new Exception(string.Format("Keyword list '{0}' not found", groupName));
                    result = new ELOKeyword(keywords[0]);
                    m_keywordCache[groupName] = result;
                    setIxOmitFlag();
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("GetKeyword() error occured", exc);
                checkException(exc);
                throw;
            }
            return result;
        }

        /// <summary>The entries of the first level of a keyword list, or null if there is no such list.</summary>
        public ELOKeywordCollection GetKeywords(string keywordListId)
        {
            try
            {
                // Goes through the cache, and every exception, whether the list is missing or the
                // server fails, is turned into a null result.
                return GetKeyword(keywordListId, true).Children;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Names of the keywording forms of the chosen kinds, each with its id.</summary>
        public override Hashtable GetKeywordingFormNames(bool documentForms, bool structureForms, bool searchForms)
        {
            // Keys ignore case, so two forms whose names differ only in case end up as one key,
            // the later id winning.
            Hashtable result = new Hashtable(StringComparer.OrdinalIgnoreCase);
            try
            {
                lock (IndexServer)
                {
                    // The form list is taken from the edit info of the entry checked out with id
                    // "1"; only its maskNames are read.
                    EditInfo editInfo = m_eloix.checkoutSord("1", EditInfoC.mbSord, LockC.NO);
                    foreach (MaskName maskName in editInfo.maskNames)
                    {
                        // A form is included if any requested kind matches its flags; with all
                        // three flags false the table stays empty.
                        if ((documentForms && maskName.documentMask) || (structureForms && maskName.folderMask) || (searchForms && maskName.searchMask))
                            result[maskName.name] = maskName.id;
                    }
                    setIxOmitFlag();
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("GetKeywordingFormNames() error occured", exc);
                checkException(exc);
                throw;
            }
            return result;
        }

        public ELOColorList GetColorList()
        {
            ELOColorList result = new ELOColorList();
            try
            {
                lock (IndexServer)
                {
                    // The colours are copied in the order the server returns them, keeping only id
                    // and name.
                    foreach (ColorData color in m_eloix.checkoutColors(LockC.NO))
                        result.Add(new ELOColor { ID = color.id, Name = color.name });
                    setIxOmitFlag();
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("GetColorList() error occured", exc);
                checkException(exc);
                throw;
            }
            return result;
        }

        /// <summary>Finds the first keyword with the text in the tree; path gets the texts from the top level down to it.</summary>
        private Keyword searchForKeyword(Keyword[] keywords, string text, bool ignoreCase, ArrayList path)
        {
            // A null child array ends the recursion for a leaf.
            if (keywords == null) return null;
            foreach (Keyword keyword in keywords)
            {
                path.Add(keyword.text);
                // string.Compare with ignoreCase uses the current culture; the first match in
                // depth-first, parent-before-children order wins.
                if (string.Compare(keyword.text, text, ignoreCase) == 0) return keyword;
                Keyword found = searchForKeyword(keyword.children, text, ignoreCase, path);
                // A hit leaves the full chain in path: searching "D" in A{B, C{D}} pushes and pops
                // B, then ends with path [A, C, D]; with no hit, path is back to its starting
                // contents.
                if (found != null) return found;
                path.RemoveAt(path.Count - 1);
            }
            return null;
        }
    }
}
