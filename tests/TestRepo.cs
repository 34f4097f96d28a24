using System;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;

namespace ELOIXWrapper.Tests
{
    /// <summary>Profiles for fresh repositories of the stand-in index server.</summary>
    static class TestRepo
    {
        public static ELOIXConfig NewConfig(string arcName = null)
        {
            arcName = arcName ?? "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            return ELOIXConfig.New("http://localhost:9090/ix-" + arcName + "/ix", "Administrator", "admin");
        }

        public static Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper Login(ELOIXConfig config = null)
        {
            var wrapper = (config ?? NewConfig()).CreateWrapper();
            wrapper.Login();
            return wrapper;
        }
    }
}
