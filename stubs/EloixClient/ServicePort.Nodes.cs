// Stand-in for the index server: the service calls on sords, masks, aspects, counters.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        public EditInfo changeSordMask(Sord sord, string maskId, EditInfoZ editInfoZ)
        {
            throw new NotImplementedException();
        }

        public void checkinCounters(CounterInfo[] counterInfos, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public int checkinDocMask(DocMask docMask, DocMaskZ docMaskZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public int checkinSord(Sord sord, SordZ sordZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public Aspect checkoutAspect(string aspectId, AspectZ aspectZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public CounterInfo[] checkoutCounters(string[] counterNames, bool incrementCounters, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public DocMask checkoutDocMask(string maskId, DocMaskZ docMaskZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public EditInfo checkoutSord(string objId, EditInfoZ editInfoZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public Sord checkoutSord(string objId, SordZ sordZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public DocMask createDocMask(string maskId)
        {
            throw new NotImplementedException();
        }

        public EditInfo createSord(string parentId, string maskId, EditInfoZ editInfoZ)
        {
            throw new NotImplementedException();
        }

        public void refSord(string oldParentId, string newParentId, string objId, int manSortIdx)
        {
            throw new NotImplementedException();
        }

        public void restoreSord(string objId, RestoreOptions restoreOptions)
        {
            throw new NotImplementedException();
        }
    }
}
