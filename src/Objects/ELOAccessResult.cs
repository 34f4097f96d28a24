/*
 * The rights one user has on one object.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOAccessResult
    {
        /// <summary>
        /// Takes the five rights in the same order as the properties, then the user they belong to.
        /// </summary>
        public ELOAccessResult(bool readAccess, bool writeAccess, bool listAccess, bool editDocAccess, bool deleteAccess, ELOUserInfo user)
        {
            ReadAccess = readAccess;
            WriteAccess = writeAccess;
            ListAccess = listAccess;
            EditDocAccess = editDocAccess;
            DeleteAccess = deleteAccess;
            User = user;
        }

        public bool ReadAccess { get; set; }
        public bool WriteAccess { get; set; }
        public bool ListAccess { get; set; }
        public bool EditDocAccess { get; set; }
        public bool DeleteAccess { get; set; }
        /// <summary>
        /// Only the constructor sets User; the five rights stay settable afterwards.
        /// </summary>
        public ELOUserInfo User { get; private set; }
    }
}
