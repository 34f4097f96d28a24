/*
 * Holds one user or group record as plain fields behind COM-visible properties, with flag bits
 * packed into two integers and extra per-user strings kept in a fixed-size array. IsAdmin,
 * IsInteractive and IsLocked each read and write a single bit of Flags or Flags2. IsGroup,
 * TypeAsNumber and UserType are three views of the same group marker. ToUserInfo copies a subset
 * of these fields into an index server UserInfo.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Xml.Serialization;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [Guid("1C886B39-BE4C-4617-BAB9-F6164BF55153"),
    ComVisible(true)]
    public class ELOUserInfo
    {
        #region members

        /// <summary>
        /// Bit 0 of Flags marks an administrator. The interactive mask has the same value but is
        /// tested against Flags2, so the two settings do not interfere.
        /// </summary>
        private const int USR_ADMIN_FLAG = 1;
        private const int USR_INTERACTIVE_FLAG = 1;
        /// <summary>
        /// Bit 27 of Flags marks a locked account; the other bits of Flags are left alone when this
        /// one is read or changed.
        /// </summary>
        private const int USR_LOCKED_FLAG = 0x08000000;

        private string m_annotation = null;
        private string m_action = "";
        /// <summary>
        /// -1 until an id is assigned; IDString shows it as "-1".
        /// </summary>
        private int m_id = -1;
        private int m_flags = 0;
        private int m_flags2 = 0;
        private bool m_isGroup = false;
        private string m_guid = "";
        private int[] m_keylist = new int[0];
        private string m_userName = "";
        private string m_ntName = "";
        /// <summary>
        /// Null until set; ELOUserInfoList.FilterGroupMembers skips users whose list is null.
        /// </summary>
        private int[] m_groupList = null;
        private string[] m_groupListString = null;
        private string m_email = "";
        private string m_givenName = "";
        private string m_postbox = null;
        /// <summary>
        /// Twenty slots, all null at first; E2 to E5 read and write slots 5 to 8 of this array.
        /// </summary>
        private string[] m_properties = new string[20];
        private string m_surName = "";
        private string m_password = null;
        private string m_newPassword = null;
        private int m_parent = 0;
        private int? m_superiorId = null;
        /// <summary>
        /// Keys match ignoring case under the current culture. A dictionary assigned through
        /// LDAPProperties brings its own comparer instead.
        /// </summary>
        private Dictionary<string, string> m_ldapProperties = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

        public ELOUserInfo()
        {
        }


        #endregion members

        #region properties

        public string Annotation
        {
            get { return m_annotation; }
            set { m_annotation = value; }
        }

        public string Action
        {
            get { return m_action; }
            set { m_action = value; }
        }

        public string Email
        {
            get { return m_email; }
            set { m_email = value; }
        }

        /// <summary>
        /// Reads slot 5 of whatever array Properties currently holds, so assigning an array of
        /// fewer than nine elements makes E2 through E5 throw.
        /// </summary>
        public string E2
        {
            get { return Properties[5]; }
            set { Properties[5] = value; }
        }

        public string E3
        {
            get { return Properties[6]; }
            set { Properties[6] = value; }
        }

        public string E4
        {
            get { return Properties[7]; }
            set { Properties[7] = value; }
        }

        public string E5
        {
            get { return Properties[8]; }
            set { Properties[8] = value; }
        }

        public int Flags
        {
            get { return m_flags; }
            set { m_flags = value; }
        }

        public int Flags2
        {
            get { return m_flags2; }
            set { m_flags2 = value; }
        }

        public string GivenName
        {
            get { return m_givenName; }
            set { m_givenName = value; }
        }

        public int[] GroupList
        {
            get { return m_groupList; }
            set { m_groupList = value; }
        }

        public string[] GroupListString
        {
            get { return m_groupListString; }
            set { m_groupListString = value; }
        }

        public string Guid
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        public int[] KeyList
        {
            get { return m_keylist; }
            set { m_keylist = value; }
        }

        public int ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string IDString
        {
            get { return m_id.ToString(); }
            // Convert.ToInt32 turns null into 0 and throws FormatException on non-numeric text, in
            // which case the id keeps its old value.
            set { m_id = Convert.ToInt32(value); }
        }

        public bool IsGroup
        {
            get { return m_isGroup; }
            set { m_isGroup = value; }
        }

        public bool IsAdmin
        {
            // True only when bit 0 of Flags is set; all other bits are ignored.
            get { return (USR_ADMIN_FLAG & m_flags) == USR_ADMIN_FLAG; }
            set
            {
                if (value == true)
                {
                    m_flags = m_flags | USR_ADMIN_FLAG;
                }
                else
                {
                    // The XOR runs only when the bit is set, so it clears the bit and never
                    // toggles it on. For example, flags 0x08000001 becomes 0x08000000 and the lock
                    // bit stays.
                    if ((m_flags & USR_ADMIN_FLAG) == USR_ADMIN_FLAG) m_flags = m_flags ^ USR_ADMIN_FLAG;
                }
            }
        }

        public bool IsInteractive
        {
            // Uses the same mask as IsAdmin but reads Flags2.
            get { return (USR_INTERACTIVE_FLAG & m_flags2) == USR_INTERACTIVE_FLAG; }
            set
            {
                if (value == true)
                {
                    m_flags2 = m_flags2 | USR_INTERACTIVE_FLAG;
                }
                else
                {
                    if ((m_flags2 & USR_INTERACTIVE_FLAG) == USR_INTERACTIVE_FLAG) m_flags2 = m_flags2 ^ USR_INTERACTIVE_FLAG;
                }
            }
        }

        public bool IsLocked
        {
            // Flags 0x08000001 reads as both locked and admin.
            get { return (USR_LOCKED_FLAG & m_flags) == USR_LOCKED_FLAG; }
            set
            {
                if (value == true)
                {
                    m_flags = m_flags | USR_LOCKED_FLAG;
                }
                else
                {
                    if ((m_flags & USR_LOCKED_FLAG) == USR_LOCKED_FLAG) m_flags = m_flags ^ USR_LOCKED_FLAG;
                }
            }
        }

        public Dictionary<string, string> LDAPProperties
        {
            get { return m_ldapProperties; }
            set { m_ldapProperties = value; }
        }

        public string NewPassword
        {
            get { return m_newPassword; }
            set { m_newPassword = value; }
        }

        public string NTName
        {
            get { return m_ntName; }
            set { m_ntName = value; }
        }

        public int Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        public string Password
        {
            get { return m_password; }
            set { m_password = value; }
        }

        public string Postbox
        {
            get { return m_postbox; }
            set { m_postbox = value; }
        }

        public string[] Properties
        {
            get { return m_properties; }
            set { m_properties = value; }
        }

        public string SurName
        {
            get { return m_surName; }
            set { m_surName = value; }
        }

        public int? SuperiorId
        {
            get { return m_superiorId; }
            set { m_superiorId = value; }
        }

        public int TypeAsNumber
        {
            // Returns 1 for a group and 0 for a user. On set, any value other than 1 makes the
            // record a user.
            get { return (m_isGroup == true ? 1 : 0); }
            set { m_isGroup = (value == 1 ? true : false); }
        }

        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public UserType UserType
        {
            get
            {
                if (IsGroup)
                    return UserType.Group;
                else
                    return UserType.User;
            }
            set
            {
                // Values other than User and Group leave IsGroup as it is.
                if (value == UserType.User)
                    IsGroup = false;
                else if (value == UserType.Group)
                    IsGroup = true;
            }
        }

        #endregion properties

        /// <summary>
        /// Builds a new index server UserInfo carrying only name, id, both flag words, group list
        /// and type. Email, names, properties and passwords are not carried over, and the group
        /// list array reference is shared rather than copied.
        /// </summary>
        public EloixClient.IndexServer.UserInfo ToUserInfo()
        {
            EloixClient.IndexServer.UserInfo newUser = new EloixClient.IndexServer.UserInfo();
            newUser.name = this.UserName;
            newUser.id = this.ID;
            newUser.flags = this.Flags;
            newUser.flags2 = this.Flags2;
            newUser.groupList = this.GroupList;
            // Groups map to type 0 and users to type 1 here, the reverse of the numbering
            // TypeAsNumber uses.
            newUser.type = (this.IsGroup == true ? 0 : 1);
            return newUser;
        }
    }
}
