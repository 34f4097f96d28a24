// Stand-in for the index server: the state of its background jobs (copying folder trees).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EloixClient.IndexServer
{
    public partial class IXServer
    {
        /// <summary>Background jobs by job GUID.</summary>
        internal readonly Dictionary<string, Task> jobs = new Dictionary<string, Task>();
    }
}
