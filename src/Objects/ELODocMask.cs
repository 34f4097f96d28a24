/*
 * A keywording form (mask) with its lines and aspects.
 */
using System;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELODocMask
    {
        public ELODocMask()
        {
            throw new NotImplementedException();
        }

        public ELODocMask(DocMask innerMask, ELOIXWrapper ixWrapper)
        {
            throw new NotImplementedException();
        }

        public DocMask InnerMask { get; private set; }
        public string GUID { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        public ELODocMaskLineCollection Lines { get; private set; }

        public ELOAspect GetAspect(string aspectName)
        {
            throw new NotImplementedException();
        }

        public ELOAspect[] GetAspects()
        {
            throw new NotImplementedException();
        }
    }
}
