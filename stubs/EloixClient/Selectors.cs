// Stand-in for the index server's client library: member selectors ("Z" types) and the constant holders
// that name them. The stand-in server reads whole records, so a selector only tells it which kind of
// write or lock is meant.
namespace EloixClient.IndexServer
{
    public class LockZ
    {
        internal readonly int kind;
        internal LockZ(int kind) { this.kind = kind; }
    }

    public static class LockC
    {
        public static readonly LockZ NO = new LockZ(0);
        public static readonly LockZ YES = new LockZ(1);
        public static readonly LockZ FORCE = new LockZ(2);
    }

    [System.Serializable]
    public class SordZ
    {
        public long bset;
        public SordZ() { }
        public SordZ(long bset) { this.bset = bset; }
        public SordZ(SordZ other) { bset = other.bset; }
    }

    public static class SordC
    {
        public const int LBT_DOCUMENT = 254;
        public static readonly SordZ mbMin = new SordZ(0x3FL);
        public static readonly SordZ mbOnlyId = new SordZ(0x1L);
        public static readonly SordZ mbOnlyGuid = new SordZ(0x2L);
        public static readonly SordZ mbLean = new SordZ(0xFFFFL);
        public static readonly SordZ mbAllIndex = new SordZ(0xFFFFFFL);
        public static readonly SordZ mbAll = new SordZ(-1L & ~MB_ONLY_UNLOCK);
        public static readonly SordZ mbOnlyUnlock = new SordZ(MB_ONLY_UNLOCK);
        internal const long MB_ONLY_UNLOCK = 1L << 62;
    }

    public class EditInfoZ
    {
        public long bset;
        public SordZ sordZ;
        public EditInfoZ(long bset, SordZ sordZ) { this.bset = bset; this.sordZ = sordZ; }
    }

    public static class EditInfoC
    {
        public static readonly EditInfoZ mbSord = new EditInfoZ(1L, SordC.mbAll);
        public static readonly EditInfoZ mbSordDoc = new EditInfoZ(3L, SordC.mbAll);
        public static readonly EditInfoZ mbSordDocAtt = new EditInfoZ(7L, SordC.mbAll);
    }

    public class DocMaskZ
    {
        public long bset;
        public DocMaskZ() { }
        public DocMaskZ(long bset) { this.bset = bset; }
    }

    public static class DocMaskC
    {
        public static readonly DocMaskZ mbAll = new DocMaskZ(-1L);
    }

    public class WFDiagramZ
    {
        public long bset;
        public WFDiagramZ(long bset) { this.bset = bset; }
    }

    public static class WFDiagramC
    {
        public static readonly WFDiagramZ mbAll = new WFDiagramZ(-1L);
        public static readonly WFDiagramZ mbLean = new WFDiagramZ(0xFFL);
        public static readonly WFDiagramZ mbOnlyLock = new WFDiagramZ(0x1L);
    }

    public enum CheckoutUsersZ { ALL_USERS_AND_GROUPS, ALL_USERS_RAW, BY_IDS, BY_IDS_RAW, GROUPS_OF_MEMBER, GROUPS_OF_MEMBER_RECURSIVE, MEMBERS_OF_GROUP, MEMBERS_OF_GROUP_RECURSIVE }

    public static class CheckoutUsersC
    {
        public const CheckoutUsersZ ALL_USERS_AND_GROUPS = CheckoutUsersZ.ALL_USERS_AND_GROUPS;
        public const CheckoutUsersZ ALL_USERS_RAW = CheckoutUsersZ.ALL_USERS_RAW;
        public const CheckoutUsersZ BY_IDS = CheckoutUsersZ.BY_IDS;
        public const CheckoutUsersZ BY_IDS_RAW = CheckoutUsersZ.BY_IDS_RAW;
        public const CheckoutUsersZ GROUPS_OF_MEMBER = CheckoutUsersZ.GROUPS_OF_MEMBER;
        public const CheckoutUsersZ GROUPS_OF_MEMBER_RECURSIVE = CheckoutUsersZ.GROUPS_OF_MEMBER_RECURSIVE;
        public const CheckoutUsersZ MEMBERS_OF_GROUP = CheckoutUsersZ.MEMBERS_OF_GROUP;
        public const CheckoutUsersZ MEMBERS_OF_GROUP_RECURSIVE = CheckoutUsersZ.MEMBERS_OF_GROUP_RECURSIVE;
    }

    public enum CheckinUsersZ { NEW_USER, WRITE, WRITE_PASSWORD }

    public static class CheckinUsersC
    {
        public const CheckinUsersZ NEW_USER = CheckinUsersZ.NEW_USER;
        public const CheckinUsersZ WRITE = CheckinUsersZ.WRITE;
        public const CheckinUsersZ WRITE_PASSWORD = CheckinUsersZ.WRITE_PASSWORD;
    }

    public class NoteZ { }
    public static class NoteC { public static readonly NoteZ mbAll = new NoteZ(); }

    public class KeywordZ { }
    public static class KeywordC { public static readonly KeywordZ mbView = new KeywordZ(); }

    public class AspectZ { }
    public static class AspectC { public static readonly AspectZ mbAll = new AspectZ(); }

    public enum WFTypeZ { ACTIVE, FINISHED, TEMPLATE }

    public static class WFTypeC
    {
        public const WFTypeZ ACTIVE = WFTypeZ.ACTIVE;
        public const WFTypeZ FINISHED = WFTypeZ.FINISHED;
        public const WFTypeZ TEMPLATE = WFTypeZ.TEMPLATE;
    }

    public enum SearchModeZ { AND, OR, ONE_TERM }

    public static class SearchModeC
    {
        public const SearchModeZ AND = SearchModeZ.AND;
        public const SearchModeZ OR = SearchModeZ.OR;
        public const SearchModeZ ONE_TERM = SearchModeZ.ONE_TERM;
    }

    public enum SortOrderZ { MANUAL, ALPHABETIC, ALPHABETIC_INV, EXTERNAL_DATE, EXTERNAL_DATE_INV, INSERT_DATE, INSERT_DATE_INV }

    public static class SortOrderC
    {
        public const SortOrderZ MANUAL = SortOrderZ.MANUAL;
        public const SortOrderZ ALPHABETIC = SortOrderZ.ALPHABETIC;
        public const SortOrderZ ALPHABETIC_INV = SortOrderZ.ALPHABETIC_INV;
        public const SortOrderZ EXTERNAL_DATE = SortOrderZ.EXTERNAL_DATE;
        public const SortOrderZ EXTERNAL_DATE_INV = SortOrderZ.EXTERNAL_DATE_INV;
        public const SortOrderZ INSERT_DATE = SortOrderZ.INSERT_DATE;
        public const SortOrderZ INSERT_DATE_INV = SortOrderZ.INSERT_DATE_INV;
    }

    public class ConfigFileZ
    {
        internal readonly bool withData;
        internal ConfigFileZ(bool withData) { this.withData = withData; }
    }

    public static class ConfigFileC
    {
        public static readonly ConfigFileZ mbAll = new ConfigFileZ(true);
        public static readonly ConfigFileZ mbNoFileData = new ConfigFileZ(false);
    }

    public enum Cardinality { CARDINALITY_SINGLE, CARDINALITY_ONE_TO_MANY }

    public class IndexSearchOperator
    {
        private readonly string m_name;
        private IndexSearchOperator(string name) { m_name = name; }
        public override string ToString() { return m_name; }
        public static readonly IndexSearchOperator empty = new IndexSearchOperator("empty");
        public static readonly IndexSearchOperator eq = new IndexSearchOperator("eq");
        public static readonly IndexSearchOperator ge = new IndexSearchOperator("ge");
        public static readonly IndexSearchOperator gt = new IndexSearchOperator("gt");
        public static readonly IndexSearchOperator le = new IndexSearchOperator("le");
        public static readonly IndexSearchOperator like = new IndexSearchOperator("like");
        public static readonly IndexSearchOperator lt = new IndexSearchOperator("lt");
    }
}

namespace EloixClient.IndexServer.esearch
{
    public enum ESearchOrderE { MODIDATE1 }
}

namespace EloixClient.IndexServer.esearch.query
{
    public enum SearchFieldE { MASCHINE_MASK, TYPE, INDEX_FIELD }
    public enum FieldTypeE { NUMERIC }
}
