/*
 * Keeps the document masks already read through an IELOIXWrapper and answers later lookups from
 * memory. A lookup scans the cached masks by number, GUID or name, and only on a miss asks the
 * wrapper and stores a non-null result. ResolveMaskIds builds on the same lookup to turn a mixed
 * list of references into normalized id, GUID and name triples. The cache never expires entries;
 * only Clear empties it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELODocMaskCache
    {
        private ArrayList m_maskCache = null;
        private IELOIXWrapper m_wrapper = null;

        public ELODocMaskCache(IELOIXWrapper wrapper)
        {
            m_maskCache = new ArrayList();
            m_wrapper = wrapper;
        }

        public void Clear()
        {
            m_maskCache.Clear();
        }

        public int Count
        {
            get
            {
                return m_maskCache.Count;
            }
        }

        public ELODocMask this[string maskNameId]
        {
            get
            {
                return this.QueryMask(maskNameId);
            }
        }

        /// <summary>
        /// Converts the number to text and uses the same path as the string indexer, so this[12]
        /// equals this["12"].
        /// </summary>
        public ELODocMask this[int maskId]
        {
            get
            {
                return this.QueryMask(maskId.ToString());
            }
        }

        /// <summary>
        /// Returns null for null, empty or whitespace input. Misses are not cached, so each
        /// repeated query for an unknown mask reaches the wrapper again.
        /// </summary>
        public ELODocMask QueryMask(string maskNameId)
        {
            if (string.IsNullOrWhiteSpace(maskNameId)) return null;

            var qmask = (ELODocMask)null;

            var wanted = new IdNameGuid(maskNameId, null, null);

            for (int qi = 0; qi < m_maskCache.Count; qi += 1)
            {
                var cached = (ELODocMask)m_maskCache[qi];

                if (cached == null) continue;

                // The key's flags pick the test: number first, then GUID, then the name compared
                // case-insensitively with culture rules. The first cached mask that passes ends
                // the scan.
                if (wanted.HasID && cached.Number == wanted.ID.Value) qmask = cached;
                else if (wanted.HasGUID && cached.GUID == wanted.GUID) qmask = cached;
                else if (wanted.HasName && string.Compare(wanted.Name, cached.Name, true) == 0) qmask = cached;

                if (qmask != null) break;
            }

            if (qmask == null)
            {
                qmask = m_wrapper.ReadMask(maskNameId);
                if (qmask != null) m_maskCache.Add(qmask);
            }

            return qmask;
        }

        /// <summary>
        /// A null list yields an empty array. Every entry is tried before failing, so one exception
        /// names all the unresolved references together.
        /// </summary>
        public IdNameGuid[] ResolveMaskIds(IList<string> idList)
        {
            var qresult = new List<IdNameGuid>();

            var qunresolved = new List<string>();

            if (idList != null)
            {
                foreach (var qmaskref in idList)
                {
                    var qmask = this.QueryMask(qmaskref);

                    if (qmask != null)
                    {
                        var resolved = new IdNameGuid(
                            qmask.Number.ToString(),
                            qmask.GUID,
                            qmask.Name
                            );

                        qresult.Add(resolved);
                    }
                    else
                    {
                        qunresolved.Add(qmaskref);
                    }
                }
            }

            // The message joins the failed references, for example "Cannot resolve mask ids [Foo,
            // 99]". Nothing is returned in that case, even when other entries resolved.
            if (qunresolved.Count > 0) throw new Exception("Cannot resolve mask ids [" + string.Join(", ", qunresolved.ToArray()) + "]");

            return qresult.ToArray();
        }

    }
}
