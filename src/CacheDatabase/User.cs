
/*
 * Declares an empty User class that holds no data and has only a parameterless constructor.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.CacheDatabase
{
    public class User
    {
        public User()
        {
        }
    }
}
