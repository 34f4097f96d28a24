/*
 * Extends a generic list of ELOUserInfo with filters that return new arrays of groups, users or
 * members of one group, plus a lookup by id and projections to id and name arrays. Each method
 * walks the list in order, so results keep list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOUserInfoList : List<ELOUserInfo>
    {
        #region methods

        /// <summary>
        /// The cast throws InvalidCastException unless the argument is an ELOUserInfo array.
        /// Copying starts at index 0, so the array must hold at least Count elements.
        /// </summary>
        public void CopyTo(Array arr)
        {
            base.CopyTo((ELOUserInfo[])arr);
        }

        public ELOUserInfo[] FilterGroups()
        {
            ArrayList filtered = new ArrayList();
            foreach (ELOUserInfo info in this)
            {
                if (info.IsGroup) filtered.Add(info);
            }
            return (ELOUserInfo[])filtered.ToArray(typeof(ELOUserInfo));
        }

        public ELOUserInfo[] FilterGroupMembers(int groupid)
        {
            ArrayList filtered = new ArrayList();
            foreach (ELOUserInfo info in this)
            {
                if (info.GroupList == null) continue;
                // Stops at the first matching group id, so a user listed twice for the same group
                // is returned once.
                for(int i=0; i<info.GroupList.Length; i++)
                {
                    if(info.GroupList[i] == groupid)
                    {
                        filtered.Add(info);
                        break;
                    }
                }
            }
            return (ELOUserInfo[])filtered.ToArray(typeof(ELOUserInfo));
        }

        public ELOUserInfo[] FilterUsers()
        {
            ArrayList filtered = new ArrayList();
            foreach (ELOUserInfo info in this)
            {
                if (!info.IsGroup) filtered.Add(info);
            }
            return (ELOUserInfo[])filtered.ToArray(typeof(ELOUserInfo));
        }

        /// <summary>
        /// Produces the same array as ToUserIdArray.
        /// </summary>
        public int[] GetUserIDList()
        {
            int[] idList = new int[this.Count];
            for (int i = 0; i < this.Count; i++)
                idList[i] = base[i].ID;
            return idList;
        }

        /// <summary>
        /// Linear search that returns the first entry with the given id, or null when none matches.
        /// With duplicate ids, later entries are never found.
        /// </summary>
        public ELOUserInfo GetByID(int id)
        {
            ELOUserInfo result = null;
            foreach (ELOUserInfo userInfo in this)
            {
                if (userInfo.ID == id)
                {
                    result = userInfo;
                    break;
                }
            }
            return result;
        }

        public int[] ToUserIdArray()
        {
            int[] result = new int[this.Count];
            for (int i = 0; i < this.Count; i++)
            {
                result[i] = this[i].ID;
            }
            return result;
        }

        public string[] ToUserNameArray()
        {
            string[] result = new string[this.Count];
            for (int i = 0; i < this.Count; i++)
            {
                result[i] = this[i].UserName;
            }
            return result;
        }

        #endregion methods
    }
}
