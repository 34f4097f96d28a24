/*
 * Turns a set of repository search criteria into Index Server FindInfo requests, and wraps search
 * results and task-search settings. ELOFindOptions gathers criteria through properties, fluent
 * helpers, a constructor that copies them from a repository node, or JSON. GetFindInfo returns a
 * caller-supplied FindInfo unchanged if one is set. Otherwise it builds an ESearch request in one
 * of two formats, a registered-function call, or an index search from the individual fields.
 * ELOFindResult holds the returned nodes and tasks over an inner FindResult, and when disposed
 * asks its IXWrapper to close the search. ELOFindTaskOptions pairs a FindTasksInfo with a step
 * size.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System.Runtime.InteropServices;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Newtonsoft.Json;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{


    /// <summary>
    /// Mutable set of search criteria; nothing is validated when set, so conflicting settings only
    /// show up as exceptions from GetFindInfo. Date ranges use DateTime.MinValue and MaxValue as
    /// open bounds, and other criteria are skipped when null, empty or unset.
    /// </summary>
    public class ELOFindOptions
    {


        private int m_findStep = 1000;
        /// <summary>
        /// MinValue and MaxValue mean an open lower and upper bound; compileDateString leaves out
        /// any side still at its sentinel.
        /// </summary>
        private DateTime m_externalDate1 = DateTime.MinValue;
        private DateTime m_externalDate2 = DateTime.MaxValue;
        private string m_memo = string.Empty;
        private string m_shortName = string.Empty;
        private string m_orderBy = string.Empty;
        private SortOrder m_sortOrder = SortOrder.Manual;
        private NameValueCollection m_keyCriteria = new NameValueCollection();
        /// <summary>
        /// Same open-bound convention as the external dates, feeding the insert date range.
        /// </summary>
        private DateTime m_insertDate1 = DateTime.MinValue;
        private DateTime m_insertDate2 = DateTime.MaxValue;
        private string m_parentID = string.Empty;
        private SearchMode m_searchMode = SearchMode.Default;
        /// <summary>
        /// Null means no owner filter; GetFindInfo skips it when null or empty.
        /// </summary>
        private string m_userId = null;
        /// <summary>
        /// Nullable flags tell "not specified" apart from false; GetFindInfo turns a null
        /// IncludeDeleted into false and reads IncludeFolders and IncludeDocuments as a pair.
        /// </summary>
        private bool? m_includeDeleted = null;
        private bool? m_includeDocVersion = null;
        private bool? m_mainParent = null;
        /// <summary>
        /// Backing store for both MaskID and MaskIDList; MaskID is a view of the first entry, so
        /// setting one replaces the other.
        /// </summary>
        private string[] m_maskIDs = new string[0];
        /// <summary>
        /// When set, GetFindInfo returns this object as it is and ignores every other option.
        /// </summary>
        private FindInfo m_innerFindInfo = null;
        private NoteType? m_noteType = null;
        private string m_searchTerm = null;
        private bool? m_includeDocuments = null;
        private bool? m_includeFolders = null;
        private bool? m_includeRefPaths = null;
        private string[] m_preloadFields = null;
        private string m_registeredFunctionName = null;
        private object m_registeredFunctionParameters = null;
        private int? m_maxItems = null;
        private int? m_endLevel = null;
        /// <summary>
        /// Backing list for TypeID and TypeIDList; TypeID reads and replaces it only through the
        /// first element.
        /// </summary>
        private List<int> m_typeIdList = new List<int>();
        private DateTime? m_startTimeStamp = null;
        private DateTime? m_endTimeStamp = null;
        /// <summary>
        /// Chooses how StartTimestamp and EndTimestamp are sent: as a FindByFulltextCtrl request
        /// when true, or as a TStamp range string on the find options when false.
        /// </summary>
        private bool m_useFulltextControl = false;
        private bool m_exactShortName = false;
        private string m_referenceId = string.Empty;
        private string m_externalId = string.Empty;
        private string m_confidentiality = string.Empty;
        private int? m_pathId = null;
        private int? m_regionId = null;
        private int? m_kindId = null;

        /// <summary>
        /// Only GetESearchFindInfo11 reads this, casting it to long for searchParams.searchIn.
        /// </summary>
        public ESearchSearchIn ESearchIn { get; set; } = ESearchSearchIn.Fulltext;

        public ELOFindOptions()
        {
        }

        /// <summary>
        /// Builds criteria describing the given node: its mask, owner name, short name, memo, dates
        /// and filled-in key values become search criteria. Only non-empty values are copied, so
        /// the other fields keep their defaults.
        /// </summary>
        public ELOFindOptions(Objects.ELORepositoryNode repNode) : base()
        {
            this.MaskID = Convert.ToString(repNode.MaskID);
            if (!string.IsNullOrEmpty(repNode.OwnerName))
            {
                this.OwnerID = repNode.OwnerName;
            }

            if (!string.IsNullOrEmpty(repNode.ShortName))
            {
                this.ShortName = repNode.ShortName;
            }

            if (!string.IsNullOrEmpty(repNode.Memo))
            {
                this.Memo = repNode.Memo;
            }

            // A default DateTime has year 1, so this test treats an unset insert date as no
            // criterion; a set date becomes only the lower bound, leaving InsertDate2 open.
            if (repNode.InsertDate.Year > 1)
            {
                this.InsertDate1 = repNode.InsertDate;
            }

            // Same rule for the external date: only the start of the range is set.
            if (repNode.ExternalDate.Year > 1)
            {
                this.ExternalDate1 = repNode.ExternalDate;
            }

            // my none generated original Sord
            Sord iSord = (Sord)repNode;
            // Keys are copied only when the node's underlying Sord carries objKeys; each key with
            // a non-empty Value is added with all of its Values, replacing earlier criteria of the
            // same name.
            if (iSord.objKeys != null)
            {
                for (var i = 0; i <= repNode.Keys.Count - 1; i++)
                {
                    var key = repNode.Keys[i];
                    if (!string.IsNullOrEmpty((string)key.Value))
                    {
                        this.SetKeyCriteria(key.Name, key.Values);
                    }
                }
            }
        }

        /// <summary>
        /// Renders a range as start...end in yyyyMMddHHmmss form. A start at MinValue gives
        /// "...end", an end at MaxValue gives "start...", and both sentinels give an empty string,
        /// which GetFindInfo treats as no date filter. Example: day A to day B with no times yields
        /// "A000000...B235959".
        /// </summary>
        private string compileDateString(DateTime dat1, DateTime dat2)
        {
            string iso2Date = string.Empty;
            // An end at exactly midnight is moved to 23:59:59 of the same day so the whole end day
            // is included; MaxValue ends at 23:59:59.9999999 and is left alone.
            if (dat2.Hour == 0 && dat2.Minute == 0 && dat2.Second == 0)
                dat2 = new DateTime(dat2.Year, dat2.Month, dat2.Day, 23, 59, 59);

            if (dat1 > DateTime.MinValue && dat2 < DateTime.MaxValue)
                iso2Date = dat1.ToString("yyyyMMddHHmmss") + "..." + dat2.ToString("yyyyMMddHHmmss");
            else if (dat1 > DateTime.MinValue)
                iso2Date = dat1.ToString("yyyyMMddHHmmss") + "...";
            else if (dat2 < DateTime.MaxValue)
                iso2Date = "..." + dat2.ToString("yyyyMMddHHmmss");

            return iso2Date;
        }

        /// <summary>
        /// Converts find options to ELO find info.
        /// </summary>
        /// <returns></returns>
        public EloixClient.IndexServer.FindInfo GetFindInfo(bool useISearch11 = false)
        {
            // A preset InnerFindInfo overrides everything, including the search mode.
            if (m_innerFindInfo != null)
                return m_innerFindInfo;
            else if (this.m_searchMode == SearchMode.ISearch)
            {
                // ISearch mode bypasses all the index criteria below; only the search term,
                // ESearchFilters and, for version 11, ESearchIn shape the request.
                if (useISearch11)
                    return GetESearchFindInfo11();
                else
                    return GetESearchFindInfo();
            }
            else
            {
                FindInfo info = new FindInfo();
                FindOptions options = new FindOptions();
                // A registered-function search fills only findByRegisteredFunction; findOptions
                // and every index, date, owner or parent criterion are left out of the returned
                // info.
                if (m_searchMode == SearchMode.RegisteredFunction)
                {
                    // logic for RegisteredFunction-search
                    FindByRegisteredFunction fbrf = new FindByRegisteredFunction();
                    // A null or zero-length name throws before anything is attached to info.
                    if (m_registeredFunctionName == null || m_registeredFunctionName.Length == 0) throw new ArgumentException("Registered Function Name is empty");
                    fbrf.functionName = m_registeredFunctionName;
                    // Parameters are optional; when null, args is left unset.
                    if (m_registeredFunctionParameters != null)
                        fbrf.args = AnyToObject.fromObject(m_registeredFunctionParameters);
                    info.findByRegisteredFunction = fbrf;

                }
                else
                {
                    // fbt stays null unless exactly one of documents or folders is requested, in
                    // which case a FindByType restriction is built.
                    FindByIndex fbi = new FindByIndex();
                    FindByType fbt = null;
                    // MaxItems caps the total count only on this index path; GetESearchFindInfo
                    // uses a fixed 100 instead.
                    if (m_maxItems != null)
                    {
                        options.totalCount = (int)m_maxItems;
                    }

                    // HasFlag lets Notes be combined with other modes; a notes search is added
                    // only when a search term is present, optionally narrowed to a NoteType, and
                    // it sits alongside the index criteria below.
                    if (this.m_searchMode.HasFlag(Wrappers.ELOIndexServerBS.SearchMode.Notes))
                    {
                        if (!string.IsNullOrEmpty(m_searchTerm))
                        {
                            var fbn = new FindByNotes();
                            fbn.term = m_searchTerm;
                            if (m_noteType != null)
                                fbn.type = (int)m_noteType;
                            info.findByNotes = fbn;
                        }
                    }

                    // Once either flag is set, a null counts as false. Example: IncludeDocuments
                    // true with IncludeFolders null gives a FindByType with typeDocuments true and
                    // typeStructures false. Both null skips this block, and both false, or one
                    // false and one null, throws.
                    if (m_includeFolders != null || m_includeDocuments != null)
                    {
                        bool iSearchFolders = (m_includeFolders != null ? (bool)m_includeFolders : false);
                        bool iSearchDocs = (m_includeDocuments != null ? (bool)m_includeDocuments : false);
                        if (!(iSearchDocs) & !(iSearchFolders))
                        {
                            throw new Exception("Cannot exclude documents and folders from search");
                        }

                        // Both true needs no type restriction, so fbt stays null.
                        if (iSearchDocs == true & iSearchFolders == true)
                        {
                            // standard
                        }
                        else
                        {
                            fbt = new FindByType();
                            fbt.typeDocuments = iSearchDocs;
                            fbt.typeStructures = iSearchFolders;
                        }
                    }

                    // Each stored criterion becomes one ObjKey, in the collection's key order,
                    // with its stored string passed through ELOTools.ConvertToMultiValueArray;
                    // with no criteria the array is empty rather than null.
                    EloixClient.IndexServer.ObjKey[] iObjKeys = new EloixClient.IndexServer.ObjKey[this.KeyCriteria.Count];
                    if (KeyCriteria.Count > 0)
                    {
                        int i = 0;
                        foreach (string keyName in KeyCriteria.Keys)
                        {
                            iObjKeys[i] = new EloixClient.IndexServer.ObjKey();
                            iObjKeys[i].name = keyName;
                            iObjKeys[i].data = ELOTools.ConvertToMultiValueArray(KeyCriteria[keyName]);
                            i++;
                        }
                    }

                    // Each date string is compiled twice, once for the test and once for the
                    // value; an empty string means both bounds are open and no date filter is
                    // sent.
                    if (!string.IsNullOrEmpty(GetInsertDateString()))
                        fbi.iDateIso = GetInsertDateString();
                    if (!string.IsNullOrEmpty(GetExternalDateString()))
                        fbi.xDateIso = GetExternalDateString();

                    // A null IncludeDeleted means deleted entries are not included.
                    options.inclDeleted = m_includeDeleted != null ? (bool)m_includeDeleted : false;

                    // The switch matches the whole value, so only exactly Or or And sets
                    // options.searchMode; any other mode, including Notes combined with And,
                    // leaves it at the FindOptions default.
                    switch (this.SearchMode)
                    {
                        case SearchMode.Or:
                            {
                                options.searchMode = SearchModeC.OR;
                                break;
                            }

                        case SearchMode.And:
                            {
                                options.searchMode = SearchModeC.AND;
                                break;
                            }
                    }

                    info.findOptions = options;
                    info.findOptions.orderBy = this.OrderBy;

                    // Each of the seven SortOrder values maps to its SortOrderC counterpart; the
                    // default Manual gives MANUAL.
                    switch (this.SortOrder)
                    {
                        case SortOrder.Manual:
                            {
                                info.findOptions.sortOrder = SortOrderC.MANUAL;
                                break;
                            }

                        case SortOrder.Alphabetic:
                            {
                                info.findOptions.sortOrder = SortOrderC.ALPHABETIC;
                                break;
                            }

                        case SortOrder.ExternalDate:
                            {
                                info.findOptions.sortOrder = SortOrderC.EXTERNAL_DATE;
                                break;
                            }

                        case SortOrder.InsertDate:
                            {
                                info.findOptions.sortOrder = SortOrderC.INSERT_DATE;
                                break;
                            }

                        case SortOrder.ExternalDateInverse:
                            {
                                info.findOptions.sortOrder = SortOrderC.EXTERNAL_DATE_INV;
                                break;
                            }

                        case SortOrder.InsertDateInverse:
                            {
                                info.findOptions.sortOrder = SortOrderC.INSERT_DATE_INV;
                                break;
                            }

                        case SortOrder.AlphabeticInverse:
                            {
                                info.findOptions.sortOrder = SortOrderC.ALPHABETIC_INV;
                                break;
                            }
                    }

                    // MaskID is the first entry of MaskIDList, so with a list set both maskId
                    // (first mask) and maskIds (all masks) are filled.
                    if (!string.IsNullOrWhiteSpace(this.MaskID))
                        fbi.maskId = this.MaskID;
                    if (this.MaskIDList != null && MaskIDList.Length > 0)
                        fbi.maskIds = this.MaskIDList;
                    // ExactShortName only matters when a short name is given.
                    if (!string.IsNullOrEmpty(this.ShortName))
                    {
                        fbi.name = this.ShortName;
                        fbi.exactName = this.ExactShortName;
                    }
                    if (!string.IsNullOrEmpty(this.Memo))
                        fbi.desc = this.Memo;
                    // Whitespace-only values count as unset here, whereas ShortName and Memo above
                    // only skip null or empty.
                    if (!string.IsNullOrWhiteSpace(this.ReferenceId))
                        fbi.referenceId = this.ReferenceId;
                    if (!string.IsNullOrWhiteSpace(this.ExternalId))
                        fbi.externalId = this.ExternalId;
                    if (!string.IsNullOrWhiteSpace(this.Confidentiality))
                        fbi.confidentiality = this.Confidentiality;
                    // PathId and KindId are sent as decimal strings, RegionId as an int.
                    if (this.PathId != null)
                        fbi.pathId = this.PathId.Value.ToString();
                    if (this.RegionId != null)
                        fbi.regionId = this.RegionId.Value;
                    if (this.KindId != null)
                        fbi.kind = this.KindId.Value.ToString();

                    fbi.objKeys = iObjKeys;

                    if (fbi != null)
                        info.findByIndex = fbi;
                    info.findByType = fbt;
                    if (!string.IsNullOrEmpty(this.OwnerID))
                    {
                        fbi.ownerId = this.OwnerID;
                    }

                    // A parent restricts results to its children; MainParent and EndLevel are set
                    // only when given, otherwise the FindChildren defaults apply.
                    if (!string.IsNullOrEmpty(m_parentID))
                    {
                        FindChildren children = new FindChildren();
                        children.parentId = m_parentID;
                        if (m_mainParent != null)
                            children.mainParent = (bool)m_mainParent;
                        if (m_endLevel != null)
                        {
                            children.endLevel = (int)m_endLevel;
                        }

                        info.findChildren = children;
                    }

                    // Either bound alone is enough to turn on timestamp filtering.
                    if (StartTimestamp != null || EndTimestamp != null)
                    {
                        // With UseFulltextControl set, any key criterion or a non-empty short name
                        // throws ArgumentException, checked on the fields directly; otherwise the
                        // bounds become a separate FindByFulltextCtrl request.
                        if (m_useFulltextControl)
                        {
                            if (m_keyCriteria.Count > 0)
                            {
                                throw new ArgumentException("Cannot use timestamp search when key criteria is set");
                            }

                            if (!string.IsNullOrEmpty(m_shortName))
                            {
                                throw new ArgumentException("Cannot use timestamp search when short name is set");
                            }

                            FindByFulltextCtrl fbfc = new FindByFulltextCtrl();
                            if (StartTimestamp != null)
                                fbfc.startTStamp = new ELOTimestamp((DateTime)StartTimestamp).ToUTCTimestamp();
                            if (EndTimestamp != null)
                                fbfc.endTStamp = new ELOTimestamp((DateTime)EndTimestamp).ToUTCTimestamp();
                            info.findByFulltextCtrl = fbfc;
                        }
                        else
                        {
                            // Builds a range string from UTC timestamps. Example: start S only
                            // gives "S...", end E only gives "...E", both give "S...E"; the "..."
                            // prefix is added only when no start was written.
                            if (StartTimestamp != null)
                                options.TStamp = new ELOTimestamp((DateTime)StartTimestamp).ToUTCTimestamp() + "...";
                            if (EndTimestamp != null)
                            {
                                if (string.IsNullOrEmpty(options.TStamp))
                                    options.TStamp = "...";
                                options.TStamp += new ELOTimestamp((DateTime)EndTimestamp).ToUTCTimestamp();
                            }
                        }
                    }
                }

                // Reached for both registered-function and index searches.
                return info;
            }
        }




        /// <summary>
        /// Sets one key criteria.
        /// </summary>
        /// <param name="keyName">Name of key.</param>
        /// <param name="keyValue">Value of key.</param>
        public void SetKeyCriteria(string keyName, string keyValue)
        {
            // Wraps a single value into a one-element array; a null keyValue becomes an array
            // holding null.
            SetKeyCriteria(keyName, new string[] { keyValue });
        }

        /// <summary>
        /// Sets multiple key criteria.
        /// </summary>
        /// <param name="keyName">Name of key.</param>
        /// <param name="keyValues">Values to search.</param>
        public void SetKeyCriteria(string keyName, string[] keyValues)
        {
            // The indexer replaces any earlier value for this key, and NameValueCollection matches
            // key names case-insensitively by default, so repeated calls keep only the last
            // values.
            this.m_keyCriteria[keyName] = ELOTools.ConvertToMultiValueString(keyValues);
        }

        /// <summary>
        /// Both getters expose the compiled ranges that GetFindInfo sends as xDateIso and iDateIso.
        /// </summary>
        public string GetExternalDateString()
        {
            return this.compileDateString(m_externalDate1, m_externalDate2);
        }

        public string GetInsertDateString()
        {
            return this.compileDateString(m_insertDate1, m_insertDate2);
        }

        public int? EndLevel
        {
            get
            {
                return m_endLevel;
            }
            set
            {
                m_endLevel = value;
            }
        }

        public DateTime? EndTimestamp
        {
            get
            {
                return m_endTimeStamp;
            }
            set
            {
                m_endTimeStamp = value;
            }
        }

        public int FindStep
        {
            get
            {
                return m_findStep;
            }
            set
            {
                m_findStep = value;
            }
        }

        /// <summary>
        /// ExternalDate in CC system (External Date 1)
        /// </summary>
        public DateTime ExternalDate1
        {
            get
            {
                return m_externalDate1;
            }
            set
            {
                m_externalDate1 = value;
            }
        }

        /// <summary>
        /// ExternalDate in CC system (External Date 2)
        /// </summary>
        public DateTime ExternalDate2
        {
            get
            {
                return m_externalDate2;
            }
            set
            {
                m_externalDate2 = value;
            }
        }

        public FindInfo InnerFindInfo
        {
            get
            {
                return m_innerFindInfo;
            }
            set
            {
                m_innerFindInfo = value;
            }
        }

        public bool? IncludeDeleted
        {
            get
            {
                return m_includeDeleted;
            }
            set
            {
                m_includeDeleted = value;
            }
        }

        public bool? IncludeDocuments
        {
            get
            {
                return m_includeDocuments;
            }
            set
            {
                m_includeDocuments = value;
            }
        }

        public bool? IncludeFolders
        {
            get
            {
                return m_includeFolders;
            }
            set
            {
                m_includeFolders = value;
            }
        }

        public bool? IncludeDocVersion
        {
            get
            {
                return m_includeDocVersion;
            }
            set
            {
                m_includeDocVersion = value;
            }
        }

        public bool? IncludeRefPaths
        {
            get
            {
                return m_includeRefPaths;
            }
            set
            {
                m_includeRefPaths = value;
            }
        }

        public DateTime InsertDate1
        {
            get
            {
                return m_insertDate1;
            }
            set
            {
                m_insertDate1 = value;
            }
        }

        public DateTime InsertDate2
        {
            get
            {
                return m_insertDate2;
            }
            set
            {
                m_insertDate2 = value;
            }
        }

        public bool? MainParent
        {
            get
            {
                return m_mainParent;
            }
            set
            {
                m_mainParent = value;
            }
        }

        /// <summary>
        /// Max amount of search results (total count)
        /// </summary>
        public int? MaxItems
        {
            get
            {
                return m_maxItems;
            }
            set
            {
                m_maxItems = value;
            }
        }

        public NoteType? NoteType
        {
            get
            {
                return m_noteType;
            }
            set
            {
                m_noteType = value;
            }
        }

        public string OrderBy
        {
            get
            {
                return m_orderBy;
            }
            set
            {
                m_orderBy = value;
            }
        }

        /// <summary>
        /// Mask name or number to determine type of ISords
        /// </summary>
        public string MaskID
        {
            // Returns an empty string, never null, when no masks are set or MaskIDList was set to
            // null.
            get
            {
                if (m_maskIDs == null || m_maskIDs.Length == 0)
                    return "";
                else
                    return m_maskIDs[0];
            }
            // Null or empty clears all masks; any other value replaces the whole list with this
            // one mask.
            set
            {
                if(string.IsNullOrEmpty(value))
                    m_maskIDs = new string[0];
                else
                    m_maskIDs = new string[] { value };
            }
        }

        /// <summary>
        /// Returns all mask ids from both mask keys and search filters.
        /// </summary>
        /// <returns>A fresh array of mask ids.</returns>
        public string[] GetAllMaskIds()
        {
            // Collects the MaskIDList entries first, then the Mask filter from ESearchFilters;
            // Distinct drops duplicates, so a mask set in both places appears once. A null
            // ESearchFilters makes the loop throw.
            var masks = new List<string>();
            if (m_maskIDs != null && m_maskIDs.Length > 0)
                masks.AddRange(m_maskIDs);

            foreach (var sf in m_searchFilters)
            {
                if (sf.Key == SearchFilterType.Mask)
                {
                    masks.Add(sf.Value);
                }
            }

            return masks.Distinct().ToArray();
        }

        /// <summary>
        /// Exposes the backing array itself, so changing its elements changes MaskID too; null is
        /// allowed and read as no masks.
        /// </summary>
        public string[] MaskIDList
        {
            get
            {
                return m_maskIDs;
            }
            set
            {
                m_maskIDs = value;
            }
        }

        /// <summary>
        /// Search Memo
        /// </summary>
        public string Memo
        {
            get
            {
                return m_memo;
            }
            set
            {
                m_memo = value;
            }
        }

        /// <summary>
        /// Field search (KeyName, KeyValue)
        /// </summary>
        [JsonIgnore]
        public NameValueCollection KeyCriteria
        {
            // Get-only and excluded from JSON; callers add criteria through SetKeyCriteria or
            // directly on the collection, and serialization goes through KeyCriteriaJson.
            get
            {
                return m_keyCriteria;
            }
        }

        // KeyCriteria in JSON: key name to value.
        [JsonProperty("KeyCriteria", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private Dictionary<string, string> KeyCriteriaJson
        {
            // Takes a snapshot as a new dictionary; changes to it do not reach m_keyCriteria.
            get
            {
                return m_keyCriteria.AllKeys.ToDictionary(k => k, k => m_keyCriteria[k]);
            }
            // Merges into the existing collection without clearing it.
            // ObjectCreationHandling.Replace makes Json.NET build a new dictionary and call this
            // setter, instead of filling the copy the getter returns, which would be thrown away.
            set
            {
                foreach (var kv in value)
                    m_keyCriteria[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// get all child nodes but no results nodes.
        /// </summary>
        public string ParentID
        {
            get
            {
                return m_parentID;
            }
            set
            {
                m_parentID = value;
            }
        }

        /// <summary>
        /// Order by this preloadfields (ELO Keys)
        /// </summary>
        public string[] PreloadFields
        {
            get
            {
                return m_preloadFields;
            }
            set
            {
                m_preloadFields = value;
            }
        }

        public string RegisteredFunctionName
        {
            get
            {
                return m_registeredFunctionName;
            }
            set
            {
                m_registeredFunctionName = value;
            }
        }

        public object RegisteredFunctionParameters
        {
            get
            {
                return m_registeredFunctionParameters;
            }
            set
            {
                m_registeredFunctionParameters = value;
            }
        }

        public SearchMode SearchMode
        {
            get
            {
                return m_searchMode;
            }
            set
            {
                m_searchMode = value;
            }
        }

        public string SearchTerm
        {
            get
            {
                return m_searchTerm;
            }
            set
            {
                m_searchTerm = value;
            }
        }

        public string ShortName
        {
            get
            {
                return m_shortName;
            }
            set
            {
                m_shortName = value;
            }
        }

        public bool ExactShortName
        {
            get
            {
                return m_exactShortName;
            }
            set
            {
                m_exactShortName = value;
            }
        }

        public string ReferenceId
        {
            get
            {
                return m_referenceId;
            }
            set
            {
                m_referenceId = value;
            }
        }

        public string ExternalId
        {
            get
            {
                return m_externalId;
            }
            set
            {
                m_externalId = value;
            }
        }

        public string Confidentiality
        {
            get
            {
                return m_confidentiality;
            }
            set
            {
                m_confidentiality = value;
            }
        }

        public int? PathId
        {
            get
            {
                return m_pathId;
            }
            set
            {
                m_pathId = value;
            }
        }

        public int? RegionId
        {
            get
            {
                return m_regionId;
            }
            set
            {
                m_regionId = value;
            }
        }

        public int? KindId
        {
            get
            {
                return m_kindId;
            }
            set
            {
                m_kindId = value;
            }
        }

        /// <summary>
        /// Sort order of the search result.
        /// </summary>
        public SortOrder SortOrder
        {
            get
            {
                return m_sortOrder;
            }
            set
            {
                m_sortOrder = value;
            }
        }

        /// <summary>
        /// ELO TStamp
        /// </summary>
        public DateTime? StartTimestamp
        {
            get
            {
                return m_startTimeStamp;
            }
            set
            {
                m_startTimeStamp = value;
            }
        }

        public int? TypeID
        {
            get
            {
                // Returns the first type id, or null when the list is empty.
                return m_typeIdList.Count > 0 ? m_typeIdList[0] : (int?)null;
            }
            set
            {
                // Setting replaces the whole list: null leaves it empty, a value leaves exactly
                // one entry.
                m_typeIdList.Clear();
                if (value != null)
                    m_typeIdList.Add((int)value);
            }
        }

        public List<int> TypeIDList
        {
            get
            {
                return m_typeIdList;
            }
            set
            {
                // Replaces the list object itself; a null list would make TypeID throw.
                m_typeIdList = value;
            }
        }

        /// <summary>
        /// OwnerName or OwnerID. See ELOIXWrapper.ELOGetUserInfo: Return data as userID or als userName. userName is mor unsecure, because userName is not unique in ELO.
        /// </summary>
        public string OwnerID
        {
            get
            {
                return m_userId;
            }
            set
            {
                m_userId = value;
            }
        }

        public bool UseFulltextControl
        {
            get
            {
                return m_useFulltextControl;
            }
            set
            {
                m_useFulltextControl = value;
            }
        }



        /// <summary>
        /// Starting point for fluent chaining; Mask, Masks, InsertDate, ExternalDate and Basic each
        /// change this instance and return it.
        /// </summary>
        public static ELOFindOptions New()
        {
            return new ELOFindOptions();
        }

        public ELOFindOptions Mask(string maskIdOrName)
        {
            this.MaskID = maskIdOrName;
            return this;
        }

        public ELOFindOptions Masks(string[] masks)
        {
            this.MaskIDList = masks;
            return this;
        }

        /// <summary>
        /// A null bound becomes the matching open sentinel, so InsertDate() with no arguments
        /// clears the range.
        /// </summary>
        public ELOFindOptions InsertDate(DateTime? startDate = null, DateTime? endDate = null)
        {
            InsertDate1 = startDate != null ? (DateTime)startDate : DateTime.MinValue;
            InsertDate2 = endDate != null ? (DateTime)endDate : DateTime.MaxValue;
            return this;
        }

        /// <summary>
        /// Same rule as InsertDate, applied to the external date range.
        /// </summary>
        public ELOFindOptions ExternalDate(DateTime? startDate = null, DateTime? endDate = null)
        {
            ExternalDate1 = startDate != null ? (DateTime)startDate : DateTime.MinValue;
            ExternalDate2 = endDate != null ? (DateTime)endDate : DateTime.MaxValue;
            return this;
        }

        /// <summary>
        /// Only non-empty arguments overwrite, so passing null keeps an existing short name or
        /// memo.
        /// </summary>
        public ELOFindOptions Basic(string shortName = null, string memoText = null)
        {
            if (!string.IsNullOrEmpty(memoText))
                Memo = memoText;
            if (!string.IsNullOrEmpty(shortName))
                ShortName = shortName;
            return this;
        }

        /// <summary>
        /// Parse json string to ELOFind Options.
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ELOFindOptions FromJson(string json)
        {
            // Uses Json.NET default settings; key criteria are restored through KeyCriteriaJson.
            // The JSON text "null" makes this return null.
            return JsonConvert.DeserializeObject<ELOFindOptions>(json);
        }

        /// <summary>
        /// Parse json file to ELOFind Options.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static ELOFindOptions FromFile(string fileName)
        {
            // Reads the whole file at once as UTF-8.
            var json = File.ReadAllText(fileName, System.Text.Encoding.UTF8);
            return FromJson(json);
        }

        /// <summary>
        /// Convert find options to json string.
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            // Serializes the public properties plus the private KeyCriteriaJson, so InnerFindInfo
            // and ESearchFilters are written as well.
            return JsonConvert.SerializeObject(this);
        }
        
        /// <summary>
        /// Saves the structure to disk in json format.
        /// </summary>
        /// <param name="fileName">Filename or full path.</param>
        public void Save(string fileName)
        {
            // FileMode.Create truncates an existing file; Encoding.UTF8 makes the StreamWriter
            // write a byte order mark, which FromFile reads back transparently.
            using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                using(var writer = new StreamWriter(fileStream, System.Text.Encoding.UTF8))
                {
                    writer.Write(this.ToJson());
                }
            }
        }

        /// <summary>
        /// Holds at most one value per filter type, since the type is the dictionary key;
        /// IndexField values are "field|value" pairs that the ESearch builders split.
        /// </summary>
        private Dictionary<SearchFilterType, string> m_searchFilters = new Dictionary<SearchFilterType, string>();

        /// <summary>
        /// Preloaded ESearch Filters.
        /// </summary>
        public Dictionary<SearchFilterType, string> ESearchFilters
        {
            get { return m_searchFilters; }
            set { m_searchFilters = value; }
        }

        /// <summary>
        /// Shorthand for types other than IndexField; with IndexField it yields just "tLINE.".
        /// </summary>
        public static string GetESearchFieldName(SearchFilterType sft)
        {
            return GetESearchFieldName(sft, null);
        }

        /// <summary>
        /// Maps a filter type to the field name used in GetESearchFindInfo's query string; unmapped
        /// types give an empty name. For IndexField the key name is appended, so keyName NAME gives
        /// "tLINE.NAME".
        /// </summary>
        public static string GetESearchFieldName(SearchFilterType sft, string keyName)
        {
            string fieldName = string.Empty;
            switch(sft)
            {
                case SearchFilterType.CreatedBy:
                    fieldName = "sord.ownerid";
                    break;
                case SearchFilterType.Date:
                    // external date
                    fieldName = "sord.xdate";
                    break;
                case SearchFilterType.ObjectType:
                    fieldName = "sord.type";
                    break;
                case SearchFilterType.Mask:
                    fieldName = "sord.mask";
                    break;
                case SearchFilterType.IndexField:
                    fieldName = "tLINE." + keyName;
                    break;
            }

            return fieldName;
        }

        /// <summary>
        /// Returns ESearch structure find info.
        /// </summary>
        public EloixClient.IndexServer.FindInfo GetESearchFindInfo()
        {
            // find all filters
            var fbf = new FindByFulltext();
            // Only the search term and ESearchFilters shape this request.
            var info = new FindInfo();

            // no searchterm
            if (string.IsNullOrEmpty(m_searchTerm))
            {
                // An empty search term becomes "*".
                fbf.term = "*";
            }
            else
            {
                fbf.term = m_searchTerm;
            }

            info.findByFulltext = fbf;
            // Fixed total of 100 hits sorted by inverse external date; MaxItems, SortOrder and
            // every index criterion are not applied on this path.
            info.findOptions = new FindOptions() { totalCount = 100, sortOrder = SortOrderC.EXTERNAL_DATE_INV };

            // process filters
            Dictionary<string, List<string>> searchFilters = new Dictionary<string, List<string>>();
            foreach (var sf in m_searchFilters)
            {
                string indexField = null;

                var searchValue = sf.Value;
                
                if(sf.Key == SearchFilterType.IndexField)
                {
                    // Splits at the first '|' only, so the value may itself contain '|'; a value
                    // with no '|' leaves one part, and parts[1] throws IndexOutOfRangeException.
                    var parts = searchValue.Split(new char[] { '|' }, 2);
                    indexField = parts[0];
                    searchValue = parts[1];
                }

                var fieldName = GetESearchFieldName(sf.Key, indexField);
                var filter = fieldName + ":" + searchValue;
                // Filters are grouped by field name so that values for the same field can be
                // OR-ed.
                if (searchFilters.ContainsKey(fieldName))
                {
                    searchFilters[fieldName].Add(filter);
                }
                else
                {
                    searchFilters.Add(fieldName, new List<string>(new string[] { filter }));
                }
            }

            if (searchFilters.Count > 0)
            {
                List<string> parameters = new List<string>();
                foreach (var kvp in searchFilters)
                {
                    parameters.Add(string.Format("({0})", string.Join(" OR ", kvp.Value.ToArray())));
                }

                // Each group becomes a parenthesized OR list, and the groups are joined by spaces
                // after the term. Example: term "x", Mask "5" and IndexField "NAME|y" give "((x)
                // (sord.mask:5) (tLINE.NAME:y))".
                fbf.term = "((" + fbf.term + ") " + string.Join(" ", parameters.ToArray()) + ")";
            }

            return info;
        }

        /// <summary>
        /// ISearch 11 
        /// </summary>
        /// <returns></returns>
        public FindInfo GetESearchFindInfo11()
        {
            // Builds the FindByESearch request: a query term, a search area, a fixed sort, and
            // typed filters combined with AND.
            FindInfo info = new FindInfo();

            var fbe = new EloixClient.IndexServer.esearch.FindByESearch();
            var opt = new EloixClient.IndexServer.esearch.DocumentOptions();
            fbe.searchParams = new EloixClient.IndexServer.esearch.ESearchParams();

            if (string.IsNullOrEmpty(this.m_searchTerm))
            {
                fbe.searchParams.query = "*";
            }
            else
            {
                fbe.searchParams.query = this.m_searchTerm;
            }

            fbe.searchParams.searchIn = (long)this.ESearchIn;

            // document options
            fbe.searchOptions = opt;
            // The sort is fixed; SortOrder is not consulted.
            opt.sort = EloixClient.IndexServer.esearch.ESearchOrderE.MODIDATE1;

            info.findByESearch = fbe;

            // query filters
            var filters = new List<EloixClient.IndexServer.esearch.query.QueryObject>();

            // process filters
            foreach (var sf in m_searchFilters)
            {
                // Mask and ObjectType values must be numeric strings; Convert.ToInt32 throws
                // FormatException for a mask given by name. CreatedBy and Date filters are not
                // translated here.
                if (sf.Key == SearchFilterType.Mask)
                {
                    filters.Add(new EloixClient.IndexServer.esearch.query.QueryFilter() {
                        searchField = EloixClient.IndexServer.esearch.query.SearchFieldE.MASCHINE_MASK,
                        fieldType = EloixClient.IndexServer.esearch.query.FieldTypeE.NUMERIC,
                        value = new EloixClient.IndexServer.esearch.query.data.IntSingleValue()
                        {
                            value = Convert.ToInt32(sf.Value)
                        }
                    });
                } 
                else if (sf.Key == SearchFilterType.ObjectType)
                {
                    filters.Add(new EloixClient.IndexServer.esearch.query.QueryFilter()
                    {
                        searchField = EloixClient.IndexServer.esearch.query.SearchFieldE.TYPE,
                        fieldType = EloixClient.IndexServer.esearch.query.FieldTypeE.NUMERIC,
                        value = new EloixClient.IndexServer.esearch.query.data.IntSingleValue()
                        {
                            value = Convert.ToInt32(sf.Value)
                        }
                    });
                }
                else if (sf.Key == SearchFilterType.IndexField)
                {
                    // Unlike the older builder, this splits on every '|': "NAME|a|b" gives
                    // docMaskLine "NAME" and value "a", and a value without '|' throws.
                    filters.Add(new EloixClient.IndexServer.esearch.query.QueryFilter()
                    {
                        searchField = EloixClient.IndexServer.esearch.query.SearchFieldE.INDEX_FIELD,
                        docMaskLine = sf.Value.Split('|')[0],
                        value = new EloixClient.IndexServer.esearch.query.data.StringSingleValue()
                        {
                            value = sf.Value.Split('|')[1]
                        }
                    });
                }
            }

            // When no filters apply, no operator is set and only the query remains.
            if (filters.Count > 0)
            {
                fbe.searchParams.queryOperator = new EloixClient.IndexServer.esearch.query.AndOperator()
                {
                    queryObjectList = filters
                };
            }

            return info;

        }
    }

    /// <summary>
    /// Holds the nodes and tasks of one search together with the inner FindResult, whose
    /// estimatedCount, moreResults and searchId are passed through directly by properties.
    /// </summary>
    [ComVisible(true)]
    public class ELOFindResult: IDisposable
    {
        /// <summary>
        /// The parameterless form supplies an empty FindResult, so the pass-through properties work
        /// on a fresh instance.
        /// </summary>
        public ELOFindResult() : this(new FindResult())
        {

        }

        private FindResult m_innerResult = null;
        private ELORepositoryNodeCollection m_nodes = new ELORepositoryNodeCollection();
        private ELOTaskInfoCollection m_tasks = new ELOTaskInfoCollection();
        private ELOFindOptions m_findOptions = null;
        private IELOIXWrapper m_ixWrapper = null;

        /// <summary>
        /// A null innerResult is stored as is; EstimatedCount, MoreResults and SearchID then throw
        /// NullReferenceException.
        /// </summary>
        public ELOFindResult(FindResult innerResult)
        {
            m_innerResult = innerResult;
        }

        /// <summary>
        /// Converts to the GUIDs of Nodes in collection order; an empty result gives an empty
        /// array.
        /// </summary>
        public static implicit operator string[](ELOFindResult result)
        {
            string[] guids = new string[result.Nodes.Count];
            for (int i = 0; i < result.Nodes.Count; i++)
            {
                guids[i] = result.Nodes[i].GUID;
            }

            return guids;
        }

        /// <summary>
        /// Inner Find Result.
        /// </summary>
        internal FindResult InnerResult
        {
            get
            {
                return m_innerResult;
            }
            set
            {
                m_innerResult = value;
            }
        }

        /// <summary>
        /// The find options that are used when this object was created.
        /// </summary>
        public ELOFindOptions FindOptions
        {
            get
            {
                return m_findOptions;
            }
            set
            {
                m_findOptions = value;
            }
        }

        /// <summary>
        /// Only full text index: approximate number of find results
        /// </summary>
        public int EstimatedCount
        {
            get
            {
                return m_innerResult.estimatedCount;
            }
            set
            {
                m_innerResult.estimatedCount = value;
            }
        }

        /// <summary>
        /// Only full text index: true = more find results exist in index (search again with FINDRESULTFLAG_CONT), else = false
        /// </summary>
        public bool MoreResults
        {
            get
            {
                return m_innerResult.moreResults;
            }
            set
            {
                m_innerResult.moreResults = value;
            }
        }

        /// <summary>
        /// SORD object of the found node
        /// </summary>
        public ELORepositoryNodeCollection Nodes
        {
            get
            {
                return m_nodes;
            }
            set
            {
                m_nodes = value;
            }
        }

        /// <summary>
        /// Search-ID (maybe needed when request next find results with FINDRESULTFLAG_CONT)
        /// </summary>
        public string SearchID
        {
            get
            {
                return m_innerResult.searchId;
            }
            set
            {
                m_innerResult.searchId = value;
            }
        }


        /// <summary>
        /// Find Results Wrapper. Is set when searching using IXWrapper.
        /// </summary>
        public IELOIXWrapper IXWrapper
        {
            get { return m_ixWrapper; }
            set { m_ixWrapper = value; }
        }

        public ELOTaskInfoCollection Tasks
        {
            get { return m_tasks; }
            set { m_tasks = value; }
        }

        /// <summary>
        /// Closes the search through IXWrapper only when one is set; the field is not cleared, so a
        /// second Dispose calls FindClose again.
        /// </summary>
        public void Dispose()
        {
            if (m_ixWrapper != null)
            {
                m_ixWrapper.FindClose(this);
            }
        }
    }

    /// <summary>
    /// Wraps a FindTasksInfo for task searches and adds a FindStep, default 1000, kept apart from
    /// the inner options.
    /// </summary>
    [ComVisible(true)]
    public class ELOFindTaskOptions
    {
        /// <summary>
        /// Starts with an empty FindTasksInfo, so InnerOptions is not null unless a caller sets it
        /// so.
        /// </summary>
        public ELOFindTaskOptions(): this(new FindTasksInfo())
        {

        }

        private FindTasksInfo m_innerOptions = null;

        public ELOFindTaskOptions(FindTasksInfo fti)
        {
            m_innerOptions = fti;
        }

        /// <summary>
        /// Inner findTasksInfo.
        /// </summary>
        public FindTasksInfo InnerOptions
        {
            get
            {
                return m_innerOptions;
            }
            set
            {
                m_innerOptions = value;
            }
        }

        private int m_findStep = 1000;

        public int FindStep
        {
            get
            {
                return m_findStep;
            }
            set
            {
                m_findStep = value;
            }
        }
    }
}
