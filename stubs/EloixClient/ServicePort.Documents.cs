// Stand-in for the index server: the service calls on documents, versions and configuration files.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        public void checkinConfigFiles(ConfigFile[] configFiles, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public Document checkinDocBegin(Document document)
        {
            throw new NotImplementedException();
        }

        public Document checkinDocEnd(Sord sord, SordZ sordZ, Document document, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public ConfigFile[] checkoutConfigFiles(string[] names, ConfigFileZ configFileZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public EditInfo checkoutDoc(string objId, string docId, EditInfoZ editInfoZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public EditInfo createDoc(string parentId, string maskId, string docTemplate, EditInfoZ editInfoZ)
        {
            throw new NotImplementedException();
        }
    }
}
