/*
 * A keywording form (mask) with its lines and aspects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELODocMask
    {
        private ELOIXWrapper m_ixWrapper = null;
        /// <summary>
        /// Aspects already checked out, keyed by the name asked for and compared without case;
        /// GetAspect fills it and nothing clears it.
        /// </summary>
        private Dictionary<string, ELOAspect> m_aspects = new Dictionary<string, ELOAspect>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A new mask that is not in the repository yet.</summary>
        public ELODocMask()
            : this(new DocMask { id = -1, lines = new DocMaskLine[0], aspectAssocs = new Dictionary<string, AspectAssoc>() }, null)
        {
        }

        /// <summary>
        /// Copies id, name and GUID from the client mask and converts each line with a converter
        /// built on the same wrapper; a mask with null lines gets an empty collection.
        /// </summary>
        public ELODocMask(DocMask innerMask, ELOIXWrapper ixWrapper)
        {
            InnerMask = innerMask;
            m_ixWrapper = ixWrapper;
            GUID = innerMask.guid;
            Name = innerMask.name;
            Number = innerMask.id;
            Lines = new ELODocMaskLineCollection();
            ELODocMaskLineConverter converter = new ELODocMaskLineConverter(ixWrapper);
            if (innerMask.lines != null)
            {
                foreach (DocMaskLine line in innerMask.lines)
                    Lines.Add(converter.ConvertFromELOMaskLine(line));
            }
        }

        public DocMask InnerMask { get; private set; }
        public string GUID { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        public ELODocMaskLineCollection Lines { get; private set; }

        /// <summary>The aspect associated with the mask under this name, read once from the repository; null if there is none.</summary>
        public ELOAspect GetAspect(string aspectName)
        {
            ELOAspect aspect;
            if (m_aspects.TryGetValue(aspectName, out aspect)) return aspect;
            // Without a wrapper, as for a mask made by the parameterless constructor, nothing can
            // be checked out, so the answer is null; a null answer is never cached, so each call
            // looks again.
            if (InnerMask.aspectAssocs == null || m_ixWrapper == null) return null;
            // The key is matched without case, like the cache; FirstOrDefault on a dictionary
            // gives a default pair when no key matches, and its Value is null.
            AspectAssoc assoc = InnerMask.aspectAssocs.FirstOrDefault(a => string.Compare(a.Key, aspectName, true) == 0).Value;
            if (assoc == null) return null;
            // Calls made for different masks on one session are serialized by locking the shared
            // index-server interface object.
            lock (m_ixWrapper.IndexServer)
            {
                aspect = new ELOAspect(m_ixWrapper.IndexServer.checkoutAspect(assoc.aspectId.ToString(), AspectC.mbAll, LockC.NO), m_ixWrapper);
            }
            aspect.Assoc = assoc;
            m_aspects[aspectName] = aspect;
            return aspect;
        }

        /// <summary>All aspects associated with the mask.</summary>
        public ELOAspect[] GetAspects()
        {
            if (InnerMask.aspectAssocs == null) return new ELOAspect[0];
            // Each key goes through GetAspect, which caches what it finds; keys whose lookup gives
            // null are dropped.
            return InnerMask.aspectAssocs.Keys.Select(GetAspect).Where(a => a != null).ToArray();
        }

        /// <summary>The inner mask with the wrapper's name, GUID and lines, as it is checked in.</summary>
        internal DocMask ToDocMask()
        {
            InnerMask.id = Number;
            InnerMask.name = Name;
            InnerMask.guid = GUID;
            // New lines, those with Index below zero, are numbered after the highest Index: with
            // indexes 0, 3 and -1 the new line gets 4; if every line is new, Max is -1 and they
            // get 0, 1 and so on.
            int nextId = Lines.Count == 0 ? 0 : Lines.Max(l => l.Index) + 1;
            InnerMask.lines = Lines.Select(l =>
            {
                // A line read from the repository reuses its client object, so fields not written
                // below keep their values; a new line starts from an empty DocMaskLine.
                DocMaskLine line = l.InnerMaskLine ?? new DocMaskLine();
                // The id is written back to the wrapper line as well, so a second call gives that
                // line the same id again.
                if (l.Index < 0) l.Index = nextId++;
                line.id = l.Index;
                line.key = l.Name;
                line.name = l.Caption;
                line.type = (int)l.Type;
                line.comment = l.Comment;
                line.readOnly = l.ReadOnly;
                line.hidden = !l.Visible;
                line.required = l.Required;
                line.important = l.Important;
                line.onlyBuzzwords = l.OnlyBuzzwords;
                return line;
            }).ToArray();
            return InnerMask;
        }
    }
}
