/*
 * Shared state for copying repository content from a source connection to a destination
 * connection. It holds user and mask translation maps, a metadata table, a path cache with its
 * enable flag, a lock object and option flags. TranslateUser resolves a source user to a
 * destination user id, caches each answer, and depending on the flags either copies a missing user
 * or falls back to the active destination user.
 */
using EloixClient.IndexServer;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Transport
{
    public class ELOTransportContext
    {
        /// <summary>
        /// Maps a source user id to a destination user id. A cached -1 records a failed lookup by
        /// name.
        /// </summary>
        private Dictionary<int, int> m_dicUserTranslations = new Dictionary<int, int>();

        /// <summary>
        /// Mask names compare without case under the current culture.
        /// </summary>
        private Dictionary<string, string> m_dicMaskTranslations = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

        private ELOIXWrapper m_ixWrapperSrc = null;
        private ELOIXWrapper m_ixWrapperDst = null;   


        private bool m_enablePathCache = false;

        private Hashtable m_htMetadata = new Hashtable();
        /// <summary>
        /// Keys compare without case. Nothing in this class reads the cache or EnablePathCache, so
        /// both are for callers.
        /// </summary>
        private Dictionary<string, string> m_dicPathCache = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// Provided for callers to lock on. TranslateUser itself updates UserTranslations without
        /// locking.
        /// </summary>
        private object m_syncObject = new object();

        public Dictionary<int, int> UserTranslations
        {
            get 
            {
                return m_dicUserTranslations; 
            }
            set 
            { 
                m_dicUserTranslations = value;
            }
        }

        public Dictionary<string,string> MaskTranslations
        {
            get
            {
                return m_dicMaskTranslations;
            }
            set
            {
                m_dicMaskTranslations = value;
            }
        }


        public ELOTransportContext(ELOIXWrapper ixWrapperSrc, ELOIXWrapper ixWrapperDst)
        {
            this.m_ixWrapperSrc = ixWrapperSrc;
            this.m_ixWrapperDst = ixWrapperDst;
        }


        public bool EnablePathCache
        {
            get
            {
                return m_enablePathCache;
            }
            set
            {
                m_enablePathCache = value;
            }
        }


        public Hashtable Metadata
        {
            get
            {
                return m_htMetadata;
            }
            set
            {
                m_htMetadata = value;
            }
        }


        public Dictionary<string, string> PathCache
        {
            get
            {
                return m_dicPathCache;
            }
            set
            {
                m_dicPathCache = value;
            }
        }

        public object SyncObject
        {
            get 
            { 
                return m_syncObject; 
            }
            set 
            { 
                m_syncObject = value; 
            }
        }

        [System.ComponentModel.Browsable(false)]
        public ELOIXWrapper DstConnection
        {
            get
            {
                return this.m_ixWrapperDst;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public ELOIXWrapper SrcConnection
        {
            get
            {
                return this.m_ixWrapperSrc;
            }
        }

        public bool AllVersions
        {
            get;set;
        }

        public bool RestoreDeleted
        {
            get;set;
        }


        public bool TransportMasks
        {
            get;set;
        }


        public bool TransportUsers
        {
            get;set;
        }

        public string TransportUserPrefix
        {
            get;set;
        }

        public bool TranslateUsers
        {
            get;set;
        }


        public bool TransportArcPath
        {
            get;set;
        }

        public bool TransportRefPaths
        {
            get;set;
        }

        public bool TransportGuids
        {
            get;set;
        }


        public IELOTransportHandler TransportHandler
        {
            get;set;
        }

        public bool ReverseNameLookup
        {
            get; set;
        }

        /// <summary>
        /// The destination lookup by name runs once per source id, and its result, even -1, is
        /// cached. With ReverseNameLookup and a name containing a space, a failed lookup is retried
        /// with the words reversed, so "A B C" becomes "C B A". A -1 result then either copies the
        /// user or falls back to the destination's active user id.
        /// </summary>
        public int TranslateUser(string srcUserName, int srcUserId)
        {
            int mapId = -1;

            if (!UserTranslations.ContainsKey(srcUserId))
            {
                int dstId = m_ixWrapperDst.LookupUserName(srcUserName);
                if (dstId == -1 && ReverseNameLookup && srcUserName.Contains(" "))
                {
                    //backwards: try reversed name
                    string[] vals = srcUserName.Split(' ');
                    Array.Reverse(vals);
                    string newName = String.Join(" ", vals);
                    dstId = m_ixWrapperDst.LookupUserName(newName);
                }


                UserTranslations.Add(srcUserId, dstId);
                mapId = dstId;
            }
            else
            {
                mapId = UserTranslations[srcUserId];
            }

            if (mapId == -1)
            {
                if (this.TransportUsers)
                {
                    // The copied user's id replaces the cached -1, so later calls for this source
                    // id skip the copy.
                    EloixClient.IndexServer.UserInfo emcUserInfo = this.m_ixWrapperSrc.transportELOUser(srcUserName, srcUserId, this.m_ixWrapperDst, this.TransportUserPrefix, null);
                    UserTranslations[srcUserId] = emcUserInfo.id;
                    mapId = emcUserInfo.id;
                }
                else
                {
                        // The fallback is not cached. A later call with the same id sees -1 again
                        // and repeats this decision, including a copy if TransportUsers has been
                        // turned on since.
                        mapId = m_ixWrapperDst.ActiveUserId;
              }                
            }

            return mapId;
        }


    }
}
