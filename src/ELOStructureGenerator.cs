/*
 * Builds a tree of folders on an ELO Index Server from a tree of structure-element definitions. It
 * finds, creates or copies one folder per value and records each folder in the Results tree.
 * Element values can be literals or expressions evaluated against a shared ExpressionDictionary,
 * and one value can name a whole chain of nested folders separated by the element delimiter.
 * internalGenerate walks the definitions recursively, checking each folder in only when something
 * changed, and calls the before/after-checkin handlers around that step. Document and Reference
 * elements create nothing; they only record object IDs that GetParentId and GetReferences expose
 * after Generate returns.
 */
using EloixClient.IndexServer;
using Belveza.Parsers.Expressions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// The instance is stateful: references, parentId and Results are written by every recursion
    /// level and read after Generate returns, so one instance serves one generation at a time.
    /// </summary>
    public class ELOStructureGenerator
    {
        /// <summary>
        /// One logger shared by all instances, named after this class.
        /// </summary>
        static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Called before a folder is checked in; the handler may edit TargetSord and set
        /// NeedsCheckin to force or suppress the checkin.
        /// </summary>
        public delegate void BeforeCheckinHandler(ELOStructureElementContext ctx);
        /// <summary>
        /// Called after the checkin step with the same flags; setting NeedsCheckin here has no
        /// effect.
        /// </summary>
        public delegate void AfterCheckinHandler(ELOStructureElementContext ctx);

        /// <summary>
        /// Maximum number of hits requested per child lookup; candidates beyond this count are
        /// never compared.
        /// </summary>
        private const int IX_FIND_LIST_SIZE = 1000;

        private ELOIXWrapper ixWrapper = null;
        private string maskId = null;
        private string parentId = null;

        /// <summary>
        /// Keys are the base object IDs under which Reference elements appeared; the value is
        /// always StructureElementType.Reference, and a repeated ID just overwrites its entry.
        /// </summary>
        private Dictionary<string, StructureElementType> references = new Dictionary<string, StructureElementType>();
        /// <summary>
        /// Separator that splits one value into nested folder names, e.g. "A¶B" creates or finds A
        /// and then B inside A.
        /// </summary>
        private string elementDelimiter = "¶";
        private BeforeCheckinHandler m_handler = null;
        private AfterCheckinHandler m_afterCheckinHandler = null;
        /// <summary>
        /// Fetched once in the constructor and used to translate between color IDs (sord.kind) and
        /// color names.
        /// </summary>
        private ELOColorList m_colorList = null;
        /// <summary>
        /// Receives every found or created folder, nested like the server structure; Generate
        /// appends to it and never clears it.
        /// </summary>
        private ELOStructureElementCollection m_results = new ELOStructureElementCollection();
        /// <summary>
        /// When true, no server lookup, creation, ACL change or checkin happens (see
        /// internalGenerate).
        /// </summary>
        private bool m_simulate = false;

        public ELOStructureGenerator(ELOIXWrapper ixWrapper, string elementDelimiter = null, BeforeCheckinHandler handler = null, AfterCheckinHandler afterCheckinHandler = null)
        {
            // Throws ArgumentException rather than ArgumentNullException when no wrapper is given.
            if (ixWrapper == null)
                throw new ArgumentException("ELOStructureGenerator --> Invalid ixWrapper instance. ixWrapper is null");

            this.ixWrapper = ixWrapper;
            // Default mask for newly created folders; an element's own MaskId overrides it.
            this.maskId = ixWrapper.Config.StructureMaskID;
            // Passing null keeps the default "¶" separator.
            if (elementDelimiter != null)
            {
                this.elementDelimiter = elementDelimiter;
            }
            m_handler = handler;
            m_afterCheckinHandler = afterCheckinHandler;

            // The color list is read once here, so colors added on the server later are not seen
            // by this instance.
            m_colorList = this.ixWrapper.GetColorList();
        }

        /// <summary>
        /// Processes one level of definitions under baseObjectID, adding result nodes to
        /// parentResElementColl and recursing into each element's Children. Within one value, each
        /// part found or created becomes the parent of the next part, and the last part becomes the
        /// parent of the children. parentACL, parentAclItems and initialObjectID are passed down
        /// the recursion unchanged.
        /// </summary>
        private void internalGenerate(ELOStructureElementCollection elements, ExpressionDictionary dic, string baseObjectID, string parentACL, AclItem[] parentAclItems, string initialObjectID, int levelIndex, ELOStructureElementCollection parentResElementColl) 
        {
            // The dictionary is mutated in place below, so a caller-supplied one ends up holding
            // values from the last processed folder.
            if(dic == null)
                dic = new ExpressionDictionary();

            IXConnIXServicePortIF_2 srv = this.ixWrapper.IndexServer;
            ExpressionParser parser = new ExpressionParser();
            // Counts the elements whose condition passed; it is only used in the ThrowError
            // message.
            int i = 0;
            bool isNewElement = false;
            foreach (ELOStructureElement el in elements)
            {
                // A Document element records the folder it sits in as parentId, so the last
                // Document seen in traversal order wins. It creates nothing and its children are
                // not visited.
                if (el.Type == StructureElementType.Document)
                {
                    parentId = baseObjectID;
                }
                // A Reference element only records its containing folder ID; like Document, it
                // skips all folder processing and recursion.
                if (el.Type == StructureElementType.Reference)
                {
                    references[baseObjectID] = el.Type;
                }

                if (el.Type != StructureElementType.Reference && el.Type != StructureElementType.Document)
                {
                    bool condition = true;
                    // A fresh write mask per element, so a mask widened for ACLs stays widened for
                    // every later part and value of the same element.
                    SordZ retrieveSordZ = new SordZ();
                    SordZ writeSordZ = new SordZ();

                    retrieveSordZ.bset = 1058L;

                    // Checkins start from the lean member set; the ACL branch ORs in more bits.
                    writeSordZ = EloixClient.IndexServer.SordC.mbLean;


                    // A condition is evaluated once per element, before any of its values, using
                    // whatever the dictionary holds at this point. That may include the
                    // ParentFolder keys left by an earlier sibling or by its descendants.
                    if (el.Condition != null && el.Condition.Length > 0 && dic != null)
                        condition = Convert.ToBoolean(parser.Eval(el.Condition, dic));

                    if (condition == false)
                    {
                        continue;
                    }

                    string[] values = new string[0];
                    bool[] emptyValues = new bool[0];

                    try
                    {
                        object rawValue;
                        // The value may evaluate to an array, which turns one definition into
                        // several sibling folder chains.
                        if (el.IsValueExpression)
                        {
                            rawValue = parser.Eval(el.Value, dic);
                        }
                        else
                        {
                            rawValue = el.Value;
                        }
                        
                        // Example: an expression returning {"A", null, "B¶C"} gives values "A",
                        // "", "B¶C" with emptyValues false, true, false; Convert.ToString turns
                        // null into an empty string.
                        if (rawValue != null && rawValue.GetType().IsArray)
                        {
                            Array oArray = (Array)rawValue;
                            values = new string[oArray.Length]; emptyValues = new bool[oArray.Length];
                            for (int ix = 0; ix < oArray.Length; ix++)
                            {
                                object oArraySingleValue = oArray.GetValue(ix);
                                values[ix] = Convert.ToString(oArraySingleValue); emptyValues[ix] = oArraySingleValue == null;
                            }
                        }
                        else
                        {
                            // A scalar becomes a one-element array; a null raw value yields ""
                            // flagged as empty.
                            values = new string[] { Convert.ToString(rawValue) }; emptyValues = new bool[] { rawValue == null };
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only evaluation and conversion errors are wrapped here; server errors
                        // below propagate unwrapped.
                        throw new Exception("Error parsing structure element value '" + el.Value + "'", ex);
                    }
                    // Each value is processed independently: its own split, its own result chain
                    // and its own recursion into children.
                    for (int ii = 0; ii < values.Length; ii++)
                    {
                        ELOStructureElement element = null;
                        string value = values[ii];
                        string nextBaseObjectID = string.Empty;
                        // IgnoreIfNull skips only values that were null before conversion. An
                        // empty or blank string is not skipped here and falls through to the part
                        // loop.
                        if (el.EmptyFolderBehavior == EmptyFolderBehavior.IgnoreIfNull && emptyValues[ii])
                        {
                            if (log.IsInfoEnabled) log.Info("Ignoring null value level at definition level #" + levelIndex + " (" + el.Value + ") = " + value);
                            continue;
                        }
                        // StringSplitOptions.None keeps empty parts, so "A¶¶B" yields an empty
                        // middle part that EmptyFolderBehavior then handles.
                        string[] vparts = value.Split(new string[] { elementDelimiter }, StringSplitOptions.None);
                        string acl = null;
                        AclItem[] aclItems = null;
                        // resColl moves one level deeper per part, so the parts of one value nest
                        // in Results as they do on the server.
                        ELOStructureElementCollection resColl = parentResElementColl;
                        for (int x = 0; x < vparts.Length; x++)
                        {
                            string value_part = vparts[x];
                            // The first part searches under baseObjectID, and each later part
                            // under the folder produced by the part before it.
                            string actualBaseObjectId = nextBaseObjectID.Length == 0 ? baseObjectID : nextBaseObjectID;

                            // Blank parts under Ignore or SkipLevel leave the parent unchanged.
                            // Under ThrowError they stop the generation. Any other behavior goes
                            // on to look up or create a folder with that blank name.
                            if (string.IsNullOrEmpty(value_part) || value_part.Trim().Length == 0)
                            {
                                if (el.EmptyFolderBehavior == EmptyFolderBehavior.Ignore)
                                    continue;
                                if (el.EmptyFolderBehavior == EmptyFolderBehavior.SkipLevel)
                                {
                                    // Example: for "A¶ ¶B" under SkipLevel, B is placed directly
                                    // inside A.
                                    nextBaseObjectID = actualBaseObjectId;
                                    continue;
                                }
                                // Si esta activado el error para shortNames vacio lanza el error
                                if (el.EmptyFolderBehavior == EmptyFolderBehavior.ThrowError)
                                {
                                    throw new Exception("Folder " + el.Value + " has an empty short name value (Element index #" + i + ")");
                                }
                            }


                            Sord sord = null;
                            bool isChanged = false;
                            isNewElement = false;

                            // Exposed to expressions as {Generator.IsLastSubPart}, true only for
                            // the final delimiter-separated part.
                            bool isLastPart = (x + 1) == vparts.Length;
                            if (m_simulate)
                            {
                                // Simulated folders are always reported as new; every one gets the
                                // same fixed id and a random uppercase GUID in parentheses.
                                sord = new Sord();
                                sord.name = value_part;
                                sord.id = 9999;
                                sord.guid = "(" + Guid.NewGuid().ToString().ToUpper() + ")";
                                isNewElement = true;
                            }
                            else
                            {
                                FindInfo find = new FindInfo();
                                FindOptions findOps = new FindOptions();
                                FindResult results = null;
                                find.findChildren = new FindChildren();
                                find.findByIndex = new FindByIndex();
                                find.findOptions = findOps;
                                find.findByIndex.name = value_part;
                                find.findChildren.parentId = actualBaseObjectId;


                                // Without PartialName the server search is restricted to one-term
                                // mode, and the client-side comparison below demands a
                                // case-insensitive full-name match.
                                if (!el.PartialName)
                                {
                                    findOps.searchMode = EloixClient.IndexServer.SearchModeC.ONE_TERM;
                                }

                                // AlwaysNew skips the lookup, so a new folder is created even if
                                // one with the same name exists.
                                if (!el.AlwaysNew) 
                                {
                                    results = srv.findFirstSords(find, IX_FIND_LIST_SIZE, retrieveSordZ);

                                    // The first candidate in server order that matches and is not
                                    // a document (type below LBT_DOCUMENT) is reused, along with
                                    // its ACL.
                                    foreach (Sord candidate in results.sords)
                                    {
                                        bool match = false;
                                        string sName = candidate.name;

                                        if (el.PartialName)
                                        {
                                            if (sName.ToLower().Contains(value_part.ToLower()))
                                            {
                                                match = true;
                                            }
                                        }
                                        else
                                        {
                                            if (string.Compare(candidate.name, value_part, true) == 0)
                                            {
                                                match = true;
                                            }
                                        }

                                        if (match && candidate.type < SordC.LBT_DOCUMENT)
                                        {
                                            sord = candidate;
                                            acl = candidate.acl;
                                            aclItems = candidate.aclItems;
                                            break;
                                        }
                                    }
                                    // The search is closed only after a lookup ran; on the
                                    // AlwaysNew path no search was opened.
                                    srv.findClose(results.searchId);
                                }

                                // A partial-name element never creates a folder; if nothing
                                // matched (including under AlwaysNew) generation stops with an
                                // exception.
                                if (sord == null && el.PartialName)
                                {
                                    throw new Exception("Cannot find partial element with caption " + value_part);
                                }
                                if (sord == null && el.MustExist)
                                {
                                    throw new Exception("Cannot find element with caption " + value_part + ", MustExist := true");
                                }
                                if (sord == null)
                                {
                                    // Mask precedence: the element's MaskId if non-empty, else the
                                    // configured structure mask.
                                    string maskToUse = maskId;
                                    if (el.MaskId != null && el.MaskId.Length > 0)
                                        maskToUse = el.MaskId;
                                    // With a TemplateId the new folder is a copy of that template
                                    // tree, renamed to the part and placed under the current
                                    // parent, keeping the template's permissions.
                                    if (!string.IsNullOrEmpty(el.TemplateId))
                                    {
                                        ProcessCopyElements pce = new ProcessCopyElements();
                                        ProcessInfo pi = new ProcessInfo();
                                        pi.procCopyElements = pce;
                                        CopyOptions co = new CopyOptions();
                                        co.targetName = value_part;
                                        // The copy target needs the numeric object ID, so the
                                        // current parent reference is resolved through GetSordID
                                        // first.
                                        co.newParentId = ixWrapper.GetSordID(actualBaseObjectId);
                                        co.keepOriginalPermissions = true;
                                        pce.copyOptions = co;

                                        NavigationInfo ni = new NavigationInfo();
                                        ni.startIDs = new string[] { el.TemplateId };
                                        JobState jsCopy = srv.processTrees(ni, pi);
                                        // Polls the copy job every 10 ms until the server reports
                                        // it has stopped running.
                                        while (true)
                                        {
                                            jsCopy = srv.queryJobState(jsCopy.jobGuid, true, true, true);

                                            if (!jsCopy.jobRunning)
                                                break;

                                            System.Threading.Thread.Sleep(10);
                                        }
                                        // The copy is located again by exact name under the same
                                        // parent, and the first hit is taken as the new folder.
                                        findOps.searchMode = EloixClient.IndexServer.SearchModeC.ONE_TERM;
                                        find.findByIndex.name = value_part;
                                        results = srv.findFirstSords(find, IX_FIND_LIST_SIZE, retrieveSordZ);
                                        srv.findClose(results.searchId);
                                        if (results.sords.Length != 0)
                                        {
                                            sord = results.sords[0];
                                        }
                                        else
                                        {
                                            throw new Exception("Cannot find sord " + value_part + " created from template");
                                        }
                                    }
                                    else
                                    {
                                        // createSord only prepares an object under the parent with
                                        // the chosen mask; it gets its real id when checkinSord
                                        // runs below.
                                        sord = srv.createSord(actualBaseObjectId, maskToUse, EloixClient.IndexServer.EditInfoC.mbSord).sord;
                                        sord.name = value_part;
                                    }
                                    // Created and copied folders are always checked in so the sort
                                    // order and container details below are stored.
                                    isChanged = true;
                                    isNewElement = true;

                                    SordDetails details = new SordDetails();
                                    // Translates SortOrder into the server's numeric sort code.
                                    // Alphabetic is also the default when SortMode matches none of
                                    // the listed values.
                                    int sortMode = 1001;
                                    if (el.SortMode == SortOrder.Alphabetic) sortMode = 1001;
                                    if (el.SortMode == SortOrder.AlphabeticInverse) sortMode = 1006;
                                    if (el.SortMode == SortOrder.Manual) sortMode = 1000;
                                    if (el.SortMode == SortOrder.InsertDate) sortMode = 1003;
                                    if (el.SortMode == SortOrder.InsertDateInverse) sortMode = 1005;
                                    if (el.SortMode == SortOrder.ExternalDate) sortMode = 1002;
                                    if (el.SortMode == SortOrder.ExternalDateInverse) sortMode = 1004;

                                    details.sortOrder = sortMode;
                                    // documentContainer is only set when true, so false leaves the
                                    // details default.
                                    if (el.DocumentContainer) details.documentContainer = el.DocumentContainer;
                                    sord.details = details;

                                    // acl and aclItems track the last part processed, and are
                                    // passed down the recursion as parentACL and parentAclItems.
                                    acl = sord.acl;
                                    aclItems = sord.aclItems;
                                }
                            }

                            // Result nodes store the folder name as a literal value
                            // (IsValueExpression false) and the folder GUID as ObjectId.
                            element = new ELOStructureElement();
                            element.IsValueExpression = false;
                            element.Value = sord.name;
                            element.ObjectId = sord.guid;

                            resColl.Add(element);
                            // The next part, or the children's results, are nested under this
                            // node.
                            resColl = element.Children;

                            string elementColorName = string.Empty;
                            
                            // Without a matching color-list entry the color name stays empty.
                            if(this.m_colorList != null)
                            {
                                ELOColor col = this.m_colorList.GetByID(sord.kind);
                                if(col != null)
                                    elementColorName = col.Name;
                            }

                            // These entries describe the current folder and are read by ColorId,
                            // ACL conditions and the child definitions' expressions. They are
                            // never restored after recursion.
                            dic["{Generator.IsLastSubPart}"] = isLastPart;
                            dic["{Generator.IsNewElement}"] = isNewElement;
                            dic["{ParentFolder.ChildCount}"] = sord.childCount;
                            dic["{ParentFolder.Desc}"] = sord.desc;
                            dic["{ParentFolder.Kind}"] = sord.kind;
                            // ColorId and Kind hold the same number, sord.kind.
                            dic["{ParentFolder.ColorId}"] = sord.kind;
                            dic["{ParentFolder.ColorName}"] = elementColorName;
                            dic["{ParentFolder.Type}"] = sord.type;
                            dic["{ParentFolder.Name}"] = sord.name;
                            dic["{ParentFolder.HiddenText}"] = sord.hiddenText;

                            // ColorId may be an expression or a literal, and either may give a
                            // numeric ID or a color name. An unknown name or an empty result keeps
                            // the current kind. Example: "3" sets kind 3, while a name sets the ID
                            // of the list entry with that name.
                            if(!string.IsNullOrEmpty(el.ColorId))
                            {
                                int specifiedColorId = sord.kind;
                                string specifiedColorText = null;
                                if (ExpressionParser.IsExpression(el.ColorId))
                                {
                                    specifiedColorText = Convert.ToString(parser.Eval(el.ColorId, dic));
                                }
                                else
                                {
                                    specifiedColorText = el.ColorId;
                                }

                                if(!string.IsNullOrEmpty(specifiedColorText))
                                {
                                    int tmpColorId = 0;
                                    if (!int.TryParse(specifiedColorText, out tmpColorId))
                                    {
                                        ELOColor col = this.m_colorList.GetByName(specifiedColorText);
                                        if(col != null)
                                            specifiedColorId = col.ID;
                                    }
                                    else
                                    {
                                        specifiedColorId = tmpColorId;
                                    }
                                }
                                
                                // Only an actual change marks the folder for checkin and refreshes
                                // the color entries in the dictionary.
                                if(sord.kind != specifiedColorId)
                                {
                                    sord.kind = specifiedColorId;
                                    isChanged = true;
                                    dic["{ParentFolder.Kind}"] = sord.kind;
                                    dic["{ParentFolder.ColorId}"] = sord.kind;

                                    ELOColor col = this.m_colorList.GetByID(sord.kind);
                                    if(col != null)
                                        dic["{ParentFolder.ColorName}"] = elementColorName = col.Name;
                                }
                            }

                            // The result node receives the color's name, not its ID, and an empty
                            // string when the list has no match.
                            element.ColorId = elementColorName;

                            // ACL items replace the folder's whole aclItems array rather than
                            // merging with existing entries; simulation skips this block.
                            if (el.ACLItems.Count > 0 && m_simulate == false)
                            {
                                if (log.IsDebugEnabled)
                                {
                                    log.Debug("Processing ACL items for structure element ...");
                                }
                                List<AclItem> ail = new List<AclItem>();
                                foreach (ELOStructureElementAclItem item in el.ACLItems)
                                {
                                    string userOrGroup = item.UserOrGroupId;
                                    string conditionItem = item.Condition;
                                    string rights = item.Rights;

                                    if (rights == null || rights.Length == 0)
                                    {
                                        if (log.IsWarnEnabled) log.Warn("Ignoring invalid (empty) rights for user/group " + userOrGroup);
                                        continue;
                                    }

                                    bool skipItem = false;
                                    // ACL conditions see this folder's ParentFolder entries, so
                                    // rights can depend on the folder's name, color or type.
                                    if (conditionItem != null && conditionItem.Length > 0)
                                    {
                                        skipItem = !Convert.ToBoolean(parser.Eval(conditionItem, dic));
                                    }

                                    if (skipItem)
                                    {
                                        continue;
                                    }

                                    // The user or group may be given as an expression; an empty
                                    // result is an error.
                                    if (ExpressionParser.IsExpression(userOrGroup))
                                    {
                                        userOrGroup = Convert.ToString(parser.Eval(userOrGroup, dic));
                                    }
                                    if (userOrGroup == null || userOrGroup.Length == 0)
                                    {
                                        throw new Exception("Expression " + item.UserOrGroupId + " --> empty user");
                                    }
                                    UserInfo[] usrs = null;
                                    try
                                    {
                                        usrs = ixWrapper.IndexServer.checkoutUsers(new string[] { userOrGroup }, CheckoutUsersC.BY_IDS_RAW, LockC.NO);
                                    }
                                    catch (Exception)
                                    {
                                        // If the checkout fails for any reason and ItemType is
                                        // "user" or "group" (case-insensitive), that account is
                                        // created and checked in; any other ItemType rethrows as
                                        // "does not exist".
                                        bool isUser = false;
                                        bool isUserOrGroup = string.Compare(item.ItemType, "user", true) == 0 || string.Compare(item.ItemType, "group", true) == 0;
                                        isUser = string.Compare(item.ItemType, "user", true) == 0;
                                        if (isUserOrGroup)
                                        {
                                            if (log.IsInfoEnabled) log.Info("Creating user/group " + userOrGroup);

                                            UserInfo newUser = ixWrapper.IndexServer.createUser(null);
                                            newUser.name = userOrGroup;
                                            // A user is created with type 1, a group with type 0.
                                            newUser.type = isUser ? 1 : 0;

                                            newUser.pwd = "<default-user-password>";
                                            ixWrapper.IndexServer.checkinUsers(new UserInfo[] { newUser }, CheckinUsersC.NEW_USER, LockC.NO);

                                            usrs = new UserInfo[1] { newUser };
                                        }
                                        else
                                        {
                                            throw new Exception("User/group " + item.UserOrGroupId + " does not exist");
                                        }
                                    }

                                    // Each keyword found in rights (case-sensitive substring) sets
                                    // its bit. For example, "READ WRITE LIST" gives 1|2|16 = 19.
                                    int rightsInt = 0;
                                    if (rights.Contains("READ"))
                                    {
                                        rightsInt |= 1;
                                    }
                                    if (rights.Contains("WRITE"))
                                    {
                                        rightsInt |= 2;
                                    }
                                    if (rights.Contains("EDIT"))
                                    {
                                        rightsInt |= 8;
                                    }
                                    if (rights.Contains("DELETE"))
                                    {
                                        rightsInt |= 4;
                                    }
                                    if (rights.Contains("LIST"))
                                    {
                                        rightsInt |= 16;
                                    }
                                    if (rights.Contains("PERMISSION"))
                                    {
                                        rightsInt |= 32;
                                    }

                                    AclItem ai = new AclItem();
                                    if (log.IsInfoEnabled) log.Info("Setting ACL item for user/group " + usrs[0].name + " --> " + rights);
                                    ai.name = userOrGroup;
                                    ai.access = rightsInt;
                                    ai.name = usrs[0].name;
                                    ai.id = usrs[0].id;
                                    // The item type is 0 when the account's type is 0 and 1
                                    // otherwise.
                                    ai.type = usrs[0].type == 0 ? 0 : 1;
                                    ail.Add(ai);
                                }
                                if (log.IsInfoEnabled) log.Info("Applying ACL items to object " + sord.guid + "...");
                                // If every item was skipped, this sets an empty ACL list and still
                                // marks the folder changed.
                                sord.aclItems = ail.ToArray();
                                // Adds a further bit to the write mask, so the checkin below
                                // writes the replaced aclItems as well.
                                writeSordZ = new SordZ(writeSordZ.bset | 1125899906842624L);
                                isChanged = true;
                            }

                            // The before handler sees the pending change flag and its NeedsCheckin
                            // value decides whether the checkin happens.
                            if (m_handler != null)
                            {
                                ELOStructureElementContext ctx = new ELOStructureElementContext();
                                ctx.Element = el;
                                ctx.TargetSord = sord;
                                ctx.NeedsCheckin = isChanged;
                                ctx.IsNewElement = isNewElement;
                                m_handler(ctx);
                                isChanged = ctx.NeedsCheckin;
                            }

                            // checkinSord returns the stored object's id, which becomes the parent
                            // for the next part or for the children. Simulation never checks in.
                            if (isChanged && !m_simulate)
                            {
                                nextBaseObjectID = srv.checkinSord(sord, writeSordZ, LockC.NO).ToString();
                            }
                            else
                            {
                                // An unchanged or simulated folder keeps its existing id as the
                                // next parent, which in simulation is the fixed fake id.
                                nextBaseObjectID = sord.id.ToString();
                            }

                            // Runs whether or not a checkin happened, including in simulation;
                            // NeedsCheckin reports the flag as it was before the before-handler
                            // ran.
                            if (m_afterCheckinHandler != null)
                            {
                                ELOStructureElementContext ctx = new ELOStructureElementContext();
                                ctx.Element = el;
                                ctx.TargetSord = sord;
                                ctx.NeedsCheckin = isChanged;
                                ctx.IsNewElement = isNewElement;
                                m_afterCheckinHandler(ctx);
                            }
                        }
                        

                        // Children go under the last folder of this value, or under baseObjectID
                        // when every part was skipped. Their results go under that folder's result
                        // node, or the parent collection when no node was made.
                        if (el.Children.Count > 0) internalGenerate(el.Children, dic, string.IsNullOrEmpty(nextBaseObjectID) ? baseObjectID : nextBaseObjectID, acl, aclItems, initialObjectID, levelIndex + 1, element != null ? element.Children : parentResElementColl);
                    }
                    // Not reached when the condition was false, because of the continue above.
                    i++;
                }
            }
        }

        /// <summary>
        /// Uses an empty expression dictionary and the default root object ID.
        /// </summary>
        public void Generate(ELOStructureElementCollection elements) {
            Generate(elements, null);
        }

        public void Generate(ELOStructureElementCollection elements, ExpressionDictionary dic) {
            // Starts from object ID "1" when no base is given.
            Generate(elements, dic, "1");
        }

        public void Generate(ELOStructureElementCollection elements, ExpressionDictionary dic, string baseObjectID)
        {
            // references and parentId are reset per run, but Results keeps accumulating unless the
            // caller replaces it.
            references.Clear();
            parentId = null;
            // The recursion starts at level 0, writing into the Results collection.
            internalGenerate(elements, dic, baseObjectID, null, null, baseObjectID, 0, this.m_results);
        }

        public Dictionary<string, StructureElementType> GetReferences() 
        {
            // Returns the live dictionary, which the next Generate clears.
            return references;
        }

        public string GetParentId(bool takeFirstReference = false) 
        {
            // With takeFirstReference, a run that met no Document element falls back to the first
            // Reference folder key as enumerated.
            if (takeFirstReference && string.IsNullOrEmpty(parentId) && references.Count > 0)
                return references.Keys.ToArray()[0];

            return parentId;
        }

        public void SetParentId(string parentId) 
        {
            // Overrides the value recorded by Document elements until the next Generate resets it
            // to null.
            this.parentId = parentId;
        }

        /// <summary>
        /// Same handler as the constructor's handler argument; it may be replaced between runs.
        /// </summary>
        public BeforeCheckinHandler BeforeCheckin { 
            get { return m_handler; } 
            set { m_handler = value; } 
        }

        /// <summary>
        /// Same handler as the constructor's afterCheckinHandler argument.
        /// </summary>
        public AfterCheckinHandler AfterCheckin { 
            get { return m_afterCheckinHandler; } 
            set { m_afterCheckinHandler = value; } 
        }

        /// <summary>
        /// Gets or sets the ordered list of created/updated elements in the generation process
        /// </summary>
        public ELOStructureElementCollection Results
        {
            get { return m_results; }
            // Assigning a new collection makes later Generate calls append there instead.
            set { m_results = value; }
        }

        /// <summary>
        /// In simulation, handlers still run and colors are still resolved from the cached list,
        /// but nothing is read from or written to the server.
        /// </summary>
        public bool Simulate
        {
            get 
            { 
                return m_simulate; 
            }
            set 
            { 
                m_simulate = value; 
            }
        }
    }
}
