// Stand-in for the index server: the service calls on server jobs and registered functions.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        public JobState processTrees(NavigationInfo navInfo, ProcessInfo procInfo)
        {
            throw new NotImplementedException();
        }

        public JobState queryJobState(string jobGuid, bool waitForJob, bool fullInfo, bool detailedInfo)
        {
            throw new NotImplementedException();
        }

        public string executeRegisteredFunctionString(string functionName, string args)
        {
            throw new NotImplementedException();
        }
    }
}
