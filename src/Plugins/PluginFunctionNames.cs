/*
 * Names of server-side functions called by plugins, each with the shared prefix RF_SWXTools_OSGI_.
 * Because they are const, every value is copied into callers at compile time, so a changed name
 * reaches other assemblies only after they are rebuilt.
 */
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    public static class PluginFunctionNames
    {
        public const string FUNC_CLONE_TICKET = "RF_SWXTools_OSGI_cloneTicket";
        public const string FUNC_GET_PLUGIN_JAR_NAMES = "RF_SWXTools_OSGI_getPluginJARNames";
        public const string FUNC_LOCK_USER = "RF_SWXTools_OSGI_lockUser";
        public const string FUNC_GET_WORKFLOWS = "RF_SWXTools_OSGI_getWorkflows";
        /// <summary>
        /// Holds the same function name as FUNC_GET_WORKFLOWS with an _Any suffix added.
        /// </summary>
        public const string FUNC_GET_WORKFLOWS_ANY = "RF_SWXTools_OSGI_getWorkflows_Any";
        public const string FUNC_IS_DEV_STAGE = "RF_SWXTools_OSGI_isDevelopmentStage";
        public const string FUNC_IS_PROD_STAGE = "RF_SWXTools_OSGI_isProductionStage";
        public const string FUNC_GET_STAGE_NAME = "RF_SWXTools_OSGI_getStageName";
        public const string FUNC_GET_FUNCTION_NAMES = "RF_SWXTools_OSGI_getFunctionNames";
        /// <summary>
        /// The constant's name says version, while the server name it holds ends in
        /// getPluginBuildVersion.
        /// </summary>
        public const string FUNC_GET_PLUGIN_VERSION = "RF_SWXTools_OSGI_getPluginBuildVersion";
        /// <summary>
        /// The three file cache names form a group: read one entry, update one entry, and read
        /// several entries.
        /// </summary>
        public const string FUNC_GET_FILE_CACHE_ENTRY = "RF_SWXTools_OSGI_getFileCacheEntry";
        public const string FUNC_UPDATE_FILE_CACHE_ENTRY = "RF_SWXTools_OSGI_updateFileCacheEntry";
        public const string FUNC_GET_FILE_CACHE_ENTRIES = "RF_SWXTools_OSGI_getFileCacheEntries";
        public const string FUNC_GET_USER_FUNCTIONAL_ROLES = "RF_SWXTools_OSGI_getUserFunctionalRoles";
        public const string FUNC_HAS_FUNCTIONAL_ROLE = "RF_SWXTools_OSGI_hasFunctionalRole";
    }
}
