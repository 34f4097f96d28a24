// Stand-in for the index server's client library: the data records that the library reads and writes.
// Written from the library's own callers; public lower-case fields as the callers use them.
using System.Collections.Generic;
using EloixClient.IndexServer;
using EloixClient.IndexServer.esearch;
using EloixClient.IndexServer.esearch.query;
using EloixClient.IndexServer.esearch.query.data;

namespace de.elo.ix.client.config
{
    public partial class ConfigRecord
    {
        public string component;
        public string groupId;
        public string key;
        public string packageName;
        public string value;
        public int level;
    }
}

namespace EloixClient.IndexServer
{
    public partial class AclItem
    {
        public int access;
        public int id;
        public string name;
        public int type;
    }
    public partial class Activity
    {
        public string dueDateIso;
        public string name;
        public string objGuid;
        public string receiverName;
        public string sentAtIso;
        public int prio;
    }
    public partial class ArcPath : IdPath
    {
        public string pathAsString;
    }
    public partial class Aspect
    {
        public bool deleted;
        public string displayName;
        public string guid;
        public string lockName;
        public string name;
        public string packageName;
        public string translationKey;
        public int id;
        public int lockId;
        public Dictionary<string, AspectLine> lines;
    }
    public partial class AspectAssoc
    {
        public int aspectId;
        public Cardinality cardinality;
        public string name;
    }
    public partial class AspectData : Aspect
    {
    }
    public partial class AspectLine
    {
        public int access;
        public int type;
        public IList<int> allowedMaskIdsForKeywordingRelation;
        public string comment;
        public string commentTranslationKey;
        public string defaultValue;
        public string displayName;
        public string dynamicKeywordReference;
        public string externalData;
        public string key;
        public string keywordListId;
        public string nameTranslationKey;
        public string subType;
        public bool excludeFromISearch;
        public bool important;
        public bool postfixAsterix;
        public bool prefixAsterix;
        public bool translate;
    }
    public partial class ConfigFile
    {
        public string dir;
        public FileData fileData;
        public bool isDirectory;
        public string lastModifiedISO;
        public string name;
    }
    public partial class CopyOptions
    {
        public bool keepOriginalPermissions;
        public int newParentId;
        public string targetName;
    }
    public partial class CounterInfo
    {
        /// <summary>
        /// CounterInfo holds only the value in this stub, while the client library's class also
        /// carries the counter's name.
        /// </summary>
        public int value;
    }
    public partial class DocMask
    {
        [System.Xml.Serialization.XmlIgnore] public Dictionary<string, AspectAssoc> aspectAssocs;
        public int id;
        public DocMaskLine[] lines;
        public string name;
        public string guid;
    }
    public partial class DocMaskLine
    {
        public string acl;
        public string comment;
        public string commentTranslationKey;
        public string defaultValue;
        public string externalData;
        public string key;
        public string name;
        public string nameTranslationKey;
        public string serverScriptName;
        public string validateExpression;
        public int editCol;
        public int editRow;
        public int editWidth;
        public int id;
        public int labelCol;
        public int labelRow;
        public int max;
        public int min;
        public int tabIndex;
        public int tabOrder;
        public int type;
        public bool hidden;
        public bool important;
        public bool nextTab;
        public bool onlyBuzzwords;
        public bool postfixAsterix;
        public bool prefixAsterix;
        public bool readOnly;
        public bool required;
    }
    public partial class DocVersion
    {
        public string createDateIso;
        public string updateDateIso;
        public string ext;
        public string guid;
        public string url;
        public string uploadResult;
        public int id;
        public long size;
        public int ownerId;
    }
    public partial class EditInfo
    {
        public Sord sord;
        public Document document;
        public MaskName[] maskNames;
    }
    public partial class FileData
    {
        public byte[] data;
        public string contentType;
    }
    public partial class FindByAspectValue
    {
        public IndexSearchValue condition;
    }
    public partial class FindByFulltext
    {
        public string term;
    }
    public partial class FindByFulltextCtrl
    {
        public string endTStamp;
        public string startTStamp;
    }
    public partial class FindByIndex
    {
        public Dictionary<string, FindByAspectValue> aspects;
        public string confidentiality;
        public string desc;
        public string externalId;
        public string iDateIso;
        public string kind;
        public string maskId;
        public string name;
        public string ownerId;
        public string pathId;
        public string referenceId;
        public string xDateIso;
        public string[] maskIds;
        public bool exactName;
        public ObjKey[] objKeys;
        public int regionId;
    }
    public partial class FindByNotes
    {
        public string term;
        public int type;
    }
    public partial class FindByRegisteredFunction
    {
        public Any args;
        public string functionName;
    }
    public partial class FindByType
    {
        public bool typeDocuments;
        public bool typeStructures;
    }
    public partial class FindChildren
    {
        public int endLevel;
        public bool mainParent;
        public string parentId;
    }
    public partial class FindInfo
    {
        public FindByESearch findByESearch;
        public FindByFulltext findByFulltext;
        public FindByFulltextCtrl findByFulltextCtrl;
        public FindByIndex findByIndex;
        public FindByNotes findByNotes;
        public FindByRegisteredFunction findByRegisteredFunction;
        public FindByType findByType;
        public FindChildren findChildren;
        public FindOptions findOptions;
    }
    public partial class FindOptions
    {
        public string TStamp;
        public string orderBy;
        public bool inclDeleted;
        public SearchModeZ searchMode;
        public SortOrderZ sortOrder;
        public int totalCount;
    }
    public partial class FindResult
    {
        public int estimatedCount;
        public bool moreResults;
        public string searchId;
        public Sord[] sords;
        public WFDiagram[] workflows;
    }
    public partial class FindWorkflowInfo
    {
        public string[] activeUserIds;
        public bool inclDeleted;
        public string name;
        public string objId;
        public string templateId;
        public WFTypeZ type;
    }
    public partial class IdName
    {
        public string guid;
        public int id;
        public string name;
    }
    public partial class IdPath
    {
        public IdName[] path;
    }
    public partial class IndexSearchDoubleValue
    {
        public double operand;
        public IndexSearchOperator @operator;
    }
    public partial class IndexSearchIntegerValue
    {
        public int operand;
        public IndexSearchOperator @operator;
    }
    public partial class IndexSearchStringValue
    {
        public string operand;
        public IndexSearchOperator @operator;
    }
    public partial class IndexSearchValue
    {
        public IndexSearchDoubleValue doubleValue;
        public IndexSearchIntegerValue intValue;
        public IndexSearchStringValue stringValue;
    }
    public partial class IndexServerForArchive
    {
        public string arcName;
    }
    public partial class JobState
    {
        public string jobGuid;
        public bool jobRunning;
    }
    public partial class KeyValue
    {
        public string key;
        public string value;
    }
    public partial class Keyword
    {
        public bool add;
        public bool enabled;
        public Keyword[] children;
        public string id;
        public string text;
    }
    public partial class KeywordsDynamicResult
    {
        public IList<string> header;
        public IList<string> keyNames;
        public IList<IList<string>> table;
        public string title;
    }
    public partial class License
    {
        public string serno;
        public int nbOfServerLicenses;
    }
    public partial class MaskName
    {
        public bool barcodeMask;
        public bool documentMask;
        public bool folderMask;
        public bool region;
        public bool searchMask;
        public int dataOrganisation;
        public int id;
        public string guid;
        public string name;
        public string packageName;
    }
    public partial class NavigationInfo
    {
        public string[] startIDs;
    }
    public partial class Note
    {
        public string objId;
    }
    public partial class ObjKey
    {
        public string[] data;
        public int id;
        public string name;
    }
    public partial class OcrRect
    {
        public int bottom;
        public int left;
        public int right;
        public int top;
    }
    public partial class PackageData
    {
        public string description;
        public string guid;
        public string maintainer;
        public string name;
        public string @namespace;
        public List<PackageLevelData> levels;
    }
    public partial class PackageLevelData
    {
        public string guid;
        public string name;
        public int? level;
    }
    public partial class ProcessCopyElements
    {
        public CopyOptions copyOptions;
    }
    public partial class ProcessInfo
    {
        public ProcessCopyElements procCopyElements;
    }
    public partial class PublicDownload
    {
        public string attachmentCode;
        public string expiration;
        public string fileName;
        public string id;
        public string url;
        public int docId;
        public int objId;
        public int userId;
    }
    public partial class PublicDownloadOptions
    {
        public bool contentDispositionAttachment;
        public bool fileNameFromSordName;
        public string docId;
        public string expiration;
        public string objId;
        public string[] downloadIds;
        public int remaining;
    }
    public partial class Reminder
    {
        public string createDateIso;
        public string desc;
        public string dueDateIso;
        public string name;
        public string objGuid;
        public string promptDateIso;
        public string receiverName;
        public string senderName;
        public bool deleted;
        public bool notifyOnDelete;
        public bool notifyOnView;
        public int id;
        public int objId;
        public int objType;
        public int prio;
        public int receiverId;
        public int senderId;
    }
    public partial class RestoreOptions
    {
        public bool singleObject;
    }
    public partial class ServerInfo
    {
        public string databaseEngine;
        public string instanceName;
        public string version;
        public IndexServerForArchive[] indexServers;
        public License license;
    }
    public partial class Sord
    {
        public string IDateIso;
        public string TStamp;
        public string XDateIso;
        public string acl;
        public string desc;
        public string guid;
        public string lockName;
        public string maskName;
        public string name;
        public string ownerName;
        public string spaceGuid;
        public AclItem[] aclItems;
        [System.Xml.Serialization.XmlIgnore] public IDictionary<string, IList<IDictionary<string, IndexValue>>> aspects;
        public int att;
        public int childCount;
        public int doc;
        public int histCount;
        public int id;
        public int kind;
        public int lockId;
        public int lockIdDoc;
        public int lockIdSord;
        public int mask;
        public int ownerId;
        public int parentId;
        public int type;
        public DocVersion attVersion;
        public string delDateIso;
        public string hiddenText;
        public string packageName;
        public int regionId;
        public bool deleted;
        public SordDetails details;
        public DocVersion docVersion;
        public ObjKey[] objKeys;
        public ArcPath[] refPaths;
        public ReplSetCombination replSet;
    }
    public partial class SordDetails
    {
        public bool documentContainer;
        public bool fulltext;
        public bool linked;
        public int sortOrder;
    }
    public partial class SordHist
    {
        public string histGuid;
        public string objGuid;
        public string timeStampLocal;
        public string timeStampUTC;
        public string userName;
        public string workStation;
        public int userNo;
    }
    public partial class SordType
    {
        public string displayName;
        public string guid;
        public string name;
        public string nameTranslationKey;
        public string packageName;
        public string[] extensions;
        public int id;
        public SordTypeEnum type;
    }
    public partial class Document
    {
        public DocVersion[] docs;
    }
    public partial class ReplSetCombination
    {
        public int[] dw;
    }
    public partial class UserInfo
    {
        public string desc;
        public string guid;
        public string lastLoginIso;
        public int flags;
        public int flags2;
        public int id;
        public int type;
        public int[] groupList;
        public string name;
        public string pwd;
        public string[] userProps;
    }
    public partial class UserProfile
    {
        public KeyValue[] defaultOptions;
        public KeyValue[] groupOptions;
        public KeyValue[] options;
        public KeyValue[] userOptions;
        public string userId;
    }
    public partial class UserTask
    {
        public Activity activity;
        public Reminder reminder;
        public Sord sord;
        public WFCollectNode wfNode;
    }
    public partial class WFCollectNode
    {
        public string activateDateIso;
        public string flowStatus;
        public string formSpec;
        public string nodeName;
        public string objGuid;
        public string timeLimitIso;
        public string userName;
        public int flowId;
        public int objId;
        public int objType;
        public int prio;
        public int nodeId;
        public int userId;
        public bool overTimeLimit;
        public bool active;
        public string flowName;
        public string objName;
    }
    public partial class WFDelegateNodeInfo
    {
        public string backNodeComment;
        public string backNodeName;
        public string delegateNodeComment;
        public string delegateNodeName;
        public string delegateToUserId;
        public string flowId;
        public int backNodeMoveX;
        public int backNodeMoveY;
        public int delegateNodeMoveX;
        public int delegateNodeMoveY;
        public int nodeId;
    }
    // Properties rather than fields: the library writes a workflow export from its properties.
    public partial class WFDiagram
    {
        public string TStampSync { get; set; }
        public int access { get; set; }
        public string activeAcl { get; set; }
        public AclItem[] activeAclItems { get; set; }
        public int callNodeId { get; set; }
        public bool deleted { get; set; }
        public int parentFlowId { get; set; }
        public string processOnServerId { get; set; }
        public string tStamp { get; set; }
        public WFTypeZ type { get; set; }
        public WFTimeLimit[] timeLimitEscalations { get; set; }
        public WFVersion version { get; set; }
        public string acl { get; set; }
        public string completionDateIso { get; set; }
        public string guid { get; set; }
        public string lockName { get; set; }
        public string name { get; set; }
        public string nameTranslationKey { get; set; }
        public string objId { get; set; }
        public string ownerName { get; set; }
        public string startDateIso { get; set; }
        public string templateName { get; set; }
        public string timeLimitIso { get; set; }
        public string timeLimitUserName { get; set; }
        public AclItem[] aclItems { get; set; }
        public int flags { get; set; }
        public int id { get; set; }
        public int lockId { get; set; }
        public int objType { get; set; }
        public int ownerId { get; set; }
        public int prio { get; set; }
        public int templateId { get; set; }
        public int timeLimit { get; set; }
        public int timeLimitUserId { get; set; }
        public bool hidden { get; set; }
        public bool overTimeLimit { get; set; }
        public WFNodeMatrix matrix { get; set; }
        public WFNode[] nodes { get; set; }
    }
    public partial class WFEditNode
    {
        public WFNode node;
        public WFNode[] succNodes;
    }
    // Properties rather than fields: the library copies a node with ELOTools.CopyProps.
    public partial class WFNode
    {
        public string comment { get; set; }
        public string enterDateIso { get; set; }
        public string exitDateIso { get; set; }
        public string name { get; set; }
        public string properties { get; set; }
        public string userName { get; set; }
        public string yesNoCondition { get; set; }
        public int department2 { get; set; }
        public int flags { get; set; }
        public int id { get; set; }
        public int isNext { get; set; }
        public int posX { get; set; }
        public int posY { get; set; }
        public int subTemplateId { get; set; }
        public int tag { get; set; }
        public int type { get; set; }
        public int userId { get; set; }
        public WFTimeLimit[] timeLimitEscalations { get; set; }
    }
    public partial class WFNodeAssoc
    {
        public bool done { get; set; }
        public int nodeFrom { get; set; }
        public int nodeTo { get; set; }
        public int type { get; set; }
    }
    public partial class WFNodeMatrix
    {
        public WFNodeAssoc[] assocs;
    }
    public partial class WFTimeLimit
    {
        public int userId;
        public string userName;
    }
    public partial class WFVersion
    {
        public string version;
    }
}

namespace EloixClient.IndexServer.esearch
{
    public partial class DocumentOptions
    {
        public ESearchOrderE sort;
    }
    public partial class ESearchParams
    {
        public string query;
        public long searchIn;
        public QueryObject queryOperator;
    }
    public partial class FindByESearch
    {
        public ESearchParams searchParams;
        public DocumentOptions searchOptions;
    }
}

namespace EloixClient.IndexServer.esearch.query
{
    public partial class AndOperator : QueryObject
    {
        public List<QueryObject> queryObjectList;
    }
    public partial class QueryFilter : QueryObject
    {
        public SearchFieldE searchField;
        public FieldTypeE fieldType;
        public string docMaskLine;
        public SingleValue value;
    }
    public partial class QueryObject
    {
    }
}

namespace EloixClient.IndexServer.esearch.query.data
{
    public partial class IntSingleValue : SingleValue
    {
        public int value;
    }
    public partial class StringSingleValue : SingleValue
    {
        public string value;
    }
    public partial class SingleValue
    {
    }
}
