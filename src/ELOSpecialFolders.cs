/*
 * Holds two settable, process-wide GUID strings for the administration folder and the script
 * folder, each starting from a fixed default. Because they are static, a change made anywhere is
 * seen by every later reader in the process.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public static class ELOSpecialFolders
    {
        private static string m_administrationFolderID = "(E10E1000-E100-E100-E100-E10E10E10E00)";
        public static string AdministrationFolderID
        {
            get
            {
                return m_administrationFolderID;
            }
            set
            {
                m_administrationFolderID = value;
            }
        }


        private static string m_scriptFolderID = "(E10E1000-E100-E100-E100-E10E10E10E13)";
        public static string ScriptFolderID
        {
            get
            {
                return m_scriptFolderID;
            }
            set
            {
                m_scriptFolderID = value;
            }
        }

    }
}
