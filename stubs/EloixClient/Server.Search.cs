// Stand-in for the index server: searches. The open searches (sord and workflow searches share them
// and findClose) and the filters of a sord search: by index
// (name, memo, index values, aspect values, masks, dates, owner), type, children, full text, notes and
// the e-search query with its filters, sorted and cut as the find options say.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using EloixClient.IndexServer.esearch;
using EloixClient.IndexServer.esearch.query;
using EloixClient.IndexServer.esearch.query.data;

namespace EloixClient.IndexServer
{
    public partial class IXServer
    {
        /// <summary>An open search: its hits in order (sord searches keep object ids).</summary>
        internal class OpenSearch
        {
            internal object[] hits;
        }

        /// <summary>Open searches by search id, until findClose.</summary>
        internal readonly Dictionary<string, OpenSearch> searches = new Dictionary<string, OpenSearch>();

        /// <summary>Opens a search over its hits; returns the search id.</summary>
        internal string openSearch(object[] hits)
        {
            string searchId = Guid.NewGuid().ToString("N");
            searches[searchId] = new OpenSearch { hits = hits };
            return searchId;
        }

        /// <summary>Up to max hits (all when max is 0) of an open search from idx on.</summary>
        internal object[] searchPage(string searchId, int idx, int max, out bool moreResults)
        {
            if (searchId == null || !searches.TryGetValue(searchId, out OpenSearch search))
                throw new IXException("Search not found or closed: " + searchId);
            idx = Math.Max(0, Math.Min(idx, search.hits.Length));
            int count = max > 0 ? Math.Min(max, search.hits.Length - idx) : search.hits.Length - idx;
            moreResults = idx + count < search.hits.Length;
            return search.hits.Skip(idx).Take(count).ToArray();
        }

        /// <summary>The ids of the sords that a FindInfo asks for, sorted and cut by its options.</summary>
        internal int[] findSordIds(FindInfo info)
        {
            FindOptions options = info.findOptions ?? new FindOptions();
            // A registered function is never run in this stub: any FindByRegisteredFunction
            // throws, whereas the Indexserver calls the function registered under that name to
            // find the objects.
            if (info.findByRegisteredFunction != null)
                throw new IXException("Registered function not found: " + info.findByRegisteredFunction.functionName);
            IEnumerable<Sord> hits = sords.Values.Where(s => s.id != 1 && (options.inclDeleted || !s.deleted));

            FindChildren fc = info.findChildren;
            if (fc != null)
            {
                HashSet<int> below = childIds(getSord(fc.parentId).id, fc.endLevel <= 0 ? 1 : fc.endLevel, fc.mainParent);
                hits = hits.Where(s => below.Contains(s.id));
            }
            FindByType fbt = info.findByType;
            if (fbt != null)
                hits = hits.Where(s => s.type >= SordC.LBT_DOCUMENT ? fbt.typeDocuments : fbt.typeStructures);
            if (info.findByIndex != null)
                hits = hits.Where(indexFilter(info.findByIndex, options.searchMode));
            // In this stub, full-text terms match only a sord's name, memo, index values and
            // aspect values, and never the text of its document, which the Indexserver's full-text
            // search also covers.
            if (info.findByFulltext != null)
            {
                Func<Sord, bool> query = parseQuery(info.findByFulltext.term, 0);
                hits = hits.Where(query);
            }
            if (info.findByESearch != null && info.findByESearch.searchParams != null)
            {
                ESearchParams p = info.findByESearch.searchParams;
                Func<Sord, bool> query = parseQuery(p.query, p.searchIn);
                hits = hits.Where(query);
                if (p.queryOperator != null)
                    hits = hits.Where(s => queryMatches(p.queryOperator, s));
            }
            FindByNotes fbn = info.findByNotes;
            if (fbn != null)
                hits = hits.Where(s => notes.Values.Any(n => n.objId == s.id.ToString() && !n.deleted
                    && (fbn.type == 0 || n.type == fbn.type) && like(n.desc, "*" + fbn.term + "*")));
            if (info.findByFulltextCtrl != null)
                hits = hits.Where(s => inRange(s.TStamp, info.findByFulltextCtrl.startTStamp + "..." + info.findByFulltextCtrl.endTStamp));
            if (!string.IsNullOrEmpty(options.TStamp))
                hits = hits.Where(s => inRange(s.TStamp, options.TStamp));

            hits = sorted(hits, options.sortOrder);
            if (options.totalCount > 0)
                hits = hits.Take(options.totalCount);
            return hits.Select(s => s.id).ToArray();
        }

        /// <summary>Ids of the sords up to levels below a folder (all levels when negative), through references too unless mainParent.</summary>
        private HashSet<int> childIds(int parentId, int levels, bool mainParent)
        {
            HashSet<int> found = new HashSet<int>();
            List<int> current = new List<int> { parentId };
            for (int level = 0; current.Count > 0 && (levels < 0 || level < levels); level++)
            {
                List<int> next = new List<int>();
                foreach (int id in current)
                    foreach (Sord child in childrenOf(id, true))
                        if ((!mainParent || child.parentId == id) && found.Add(child.id))
                            next.Add(child.id);
                current = next;
            }
            return found;
        }

        private static IEnumerable<Sord> sorted(IEnumerable<Sord> hits, SortOrderZ order)
        {
            switch (order)
            {
                case SortOrderZ.ALPHABETIC: return hits.OrderBy(s => s.name ?? "", StringComparer.OrdinalIgnoreCase).ThenBy(s => s.id);
                case SortOrderZ.ALPHABETIC_INV: return hits.OrderByDescending(s => s.name ?? "", StringComparer.OrdinalIgnoreCase).ThenBy(s => s.id);
                case SortOrderZ.EXTERNAL_DATE: return hits.OrderBy(s => s.XDateIso ?? "", StringComparer.Ordinal).ThenBy(s => s.id);
                case SortOrderZ.EXTERNAL_DATE_INV: return hits.OrderByDescending(s => s.XDateIso ?? "", StringComparer.Ordinal).ThenBy(s => s.id);
                case SortOrderZ.INSERT_DATE: return hits.OrderBy(s => s.IDateIso ?? "", StringComparer.Ordinal).ThenBy(s => s.id);
                case SortOrderZ.INSERT_DATE_INV: return hits.OrderByDescending(s => s.IDateIso ?? "", StringComparer.Ordinal).ThenBy(s => s.id);
                default: return hits.OrderBy(s => s.id);
            }
        }

        /// <summary>
        /// The index criteria. Name, memo and index values are the terms: all must match (AND, ONE_TERM)
        /// or one (OR); masks, dates, owner, kind, region and aspect values always must.
        /// </summary>
        private Func<Sord, bool> indexFilter(FindByIndex fbi, SearchModeZ mode)
        {
            List<Func<Sord, bool>> terms = new List<Func<Sord, bool>>();
            List<Func<Sord, bool>> filters = new List<Func<Sord, bool>>();
            if (!string.IsNullOrEmpty(fbi.name))
                terms.Add(s => fbi.exactName ? string.Equals(s.name, fbi.name, StringComparison.OrdinalIgnoreCase) : like(s.name, "*" + fbi.name + "*"));
            if (!string.IsNullOrEmpty(fbi.desc))
                terms.Add(s => like(s.desc, "*" + fbi.desc + "*"));
            foreach (ObjKey key in fbi.objKeys ?? new ObjKey[0])
            {
                string[] patterns = (key.data ?? new string[0]).Where(d => !string.IsNullOrEmpty(d)).ToArray();
                if (patterns.Length > 0)
                    terms.Add(s => keyValues(s, key.name).Any(v => patterns.Any(p => like(v, p))));
            }
            List<string> maskIds = new List<string>(fbi.maskIds ?? new string[0]);
            if (!string.IsNullOrEmpty(fbi.maskId)) maskIds.Add(fbi.maskId);
            if (maskIds.Count > 0)
            {
                HashSet<int> masksWanted = new HashSet<int>(maskIds.Select(m => getMask(m).id));
                filters.Add(s => masksWanted.Contains(s.mask));
            }
            if (!string.IsNullOrEmpty(fbi.iDateIso)) filters.Add(s => inRange(s.IDateIso, fbi.iDateIso));
            if (!string.IsNullOrEmpty(fbi.xDateIso)) filters.Add(s => inRange(s.XDateIso, fbi.xDateIso));
            if (!string.IsNullOrEmpty(fbi.ownerId)) filters.Add(s => isOwner(s, fbi.ownerId));
            if (!string.IsNullOrEmpty(fbi.kind)) filters.Add(s => s.kind.ToString() == fbi.kind);
            if (fbi.regionId != 0) filters.Add(s => s.regionId == fbi.regionId);
            foreach (KeyValuePair<string, FindByAspectValue> aspect in fbi.aspects ?? new Dictionary<string, FindByAspectValue>())
            {
                string[] path = aspect.Key.Split('¶');
                IndexSearchValue condition = aspect.Value.condition;
                filters.Add(s => aspectValues(s, path[0], path[path.Length - 1]).Any(v => conditionHolds(v, condition)));
            }
            bool any = mode == SearchModeZ.OR;
            return s => filters.All(f => f(s)) && (terms.Count == 0 || (any ? terms.Any(t => t(s)) : terms.All(t => t(s))));
        }

        private static IEnumerable<string> keyValues(Sord s, string keyName)
        {
            return (s.objKeys ?? new ObjKey[0]).Where(k => string.Equals(k.name, keyName, StringComparison.OrdinalIgnoreCase)).SelectMany(k => k.data ?? new string[0]);
        }

        private static IEnumerable<object> aspectValues(Sord s, string aspectName, string field)
        {
            if (s.aspects == null) return new object[0];
            return s.aspects.Where(a => string.Equals(a.Key, aspectName, StringComparison.OrdinalIgnoreCase))
                .SelectMany(a => a.Value).SelectMany(line => line.Where(f => string.Equals(f.Key, field, StringComparison.OrdinalIgnoreCase)))
                .Select(f => f.Value == null ? null : f.Value.GetIndexValue());
        }

        private bool isOwner(Sord s, string owner)
        {
            return s.ownerId.ToString() == owner || string.Equals(s.ownerName, owner, StringComparison.OrdinalIgnoreCase)
                || (users.TryGetValue(s.ownerId, out UserInfo u) && (string.Equals(u.name, owner, StringComparison.OrdinalIgnoreCase) || sameGuid(u.guid, owner)));
        }

        /// <summary>An aspect value against a condition: eq, like (wildcards * and %), gt, ge, lt, le, empty.</summary>
        private static bool conditionHolds(object value, IndexSearchValue condition)
        {
            string text = value is DateTime d ? d.ToString("yyyyMMddHHmmss") : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            string op;
            object operand;
            if (condition.stringValue != null) { op = condition.stringValue.@operator.ToString(); operand = condition.stringValue.operand; }
            else if (condition.intValue != null) { op = condition.intValue.@operator.ToString(); operand = condition.intValue.operand; }
            else if (condition.doubleValue != null) { op = condition.doubleValue.@operator.ToString(); operand = condition.doubleValue.operand; }
            else return false;
            if (op == "empty") return text.Length == 0;
            string other = Convert.ToString(operand, CultureInfo.InvariantCulture) ?? "";
            if (op == "like") return like(text, other.Replace('%', '*'));
            int cmp = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double a) && double.TryParse(other, NumberStyles.Float, CultureInfo.InvariantCulture, out double b)
                ? a.CompareTo(b) : string.Compare(text, other, StringComparison.OrdinalIgnoreCase);
            switch (op)
            {
                case "gt": return cmp > 0;
                case "ge": return cmp >= 0;
                case "lt": return cmp < 0;
                case "le": return cmp <= 0;
                default: return cmp == 0;
            }
        }

        /// <summary>The e-search filters: an AND of filters by mask, type or index field.</summary>
        private bool queryMatches(QueryObject query, Sord s)
        {
            if (query is AndOperator and)
                return (and.queryObjectList ?? new List<QueryObject>()).All(q => queryMatches(q, s));
            QueryFilter filter = query as QueryFilter;
            if (filter == null) return true;
            switch (filter.searchField)
            {
                case SearchFieldE.MASCHINE_MASK: return filter.value is IntSingleValue mask && s.mask == mask.value;
                case SearchFieldE.TYPE: return filter.value is IntSingleValue type && s.type == type.value;
                default: return filter.value is StringSingleValue v && keyValues(s, filter.docMaskLine).Any(k => like(k, v.value));
            }
        }

        /// <summary>
        /// A full-text query: terms side by side must all match, "OR" joins alternatives, parentheses group.
        /// A plain term is found in the text (with * it matches a whole word; * alone matches all); field
        /// terms are mask: / sord.mask:, sord.type:, sord.ownerid:, sord.xdate: (a date or range) and
        /// tLINE.KEY: (an index value, with * wildcards). searchIn 1 searches name and memo, 2 the index
        /// values, 0 both.
        /// </summary>
        private Func<Sord, bool> parseQuery(string query, long searchIn)
        {
            List<string> tokens = Regex.Matches(query ?? "", @"[()]|[^\s()]+").Cast<Match>().Select(m => m.Value).ToList();
            int pos = 0;
            return parseOr(tokens, ref pos, searchIn);
        }

        private Func<Sord, bool> parseOr(List<string> tokens, ref int pos, long searchIn)
        {
            List<Func<Sord, bool>> alternatives = new List<Func<Sord, bool>> { parseAnd(tokens, ref pos, searchIn) };
            while (pos < tokens.Count && tokens[pos] == "OR")
            {
                pos++;
                alternatives.Add(parseAnd(tokens, ref pos, searchIn));
            }
            return s => alternatives.Any(a => a(s));
        }

        private Func<Sord, bool> parseAnd(List<string> tokens, ref int pos, long searchIn)
        {
            List<Func<Sord, bool>> parts = new List<Func<Sord, bool>>();
            while (pos < tokens.Count && tokens[pos] != ")" && tokens[pos] != "OR")
            {
                string token = tokens[pos++];
                if (token == "(")
                {
                    parts.Add(parseOr(tokens, ref pos, searchIn));
                    if (pos < tokens.Count && tokens[pos] == ")") pos++;
                }
                else if (token != "AND")
                    parts.Add(termFilter(token, searchIn));
            }
            return s => parts.All(p => p(s));
        }

        private Func<Sord, bool> termFilter(string term, long searchIn)
        {
            int colon = term.IndexOf(':');
            if (colon < 0)
            {
                if (term == "*") return s => true;
                return s =>
                {
                    string text = fullText(s, searchIn);
                    return term.Contains("*") ? text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Any(w => like(w, term))
                        : text.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;
                };
            }
            string field = term.Substring(0, colon).ToLowerInvariant();
            string value = term.Substring(colon + 1);
            switch (field)
            {
                case "mask":
                case "sord.mask": return s => s.mask.ToString() == value || (masks.TryGetValue(s.mask, out DocMask m) && string.Equals(m.name, value, StringComparison.OrdinalIgnoreCase));
                case "sord.type": return s => s.type.ToString() == value;
                case "sord.ownerid": return s => isOwner(s, value);
                case "sord.xdate": return s => inRange(s.XDateIso, value);
            }
            if (field.StartsWith("tline."))
                return s => keyValues(s, term.Substring(6, colon - 6)).Any(v => like(v, value));
            return s => false;
        }

        private static string fullText(Sord s, long searchIn)
        {
            List<string> parts = new List<string>();
            if (searchIn == 0 || (searchIn & 1) != 0) parts.AddRange(new[] { s.name, s.desc });
            if (searchIn == 0 || (searchIn & 2) != 0)
            {
                parts.AddRange((s.objKeys ?? new ObjKey[0]).SelectMany(k => k.data ?? new string[0]));
                if (s.aspects != null)
                    parts.AddRange(s.aspects.Values.SelectMany(lines => lines).SelectMany(line => line.Values)
                        .Select(v => v == null ? null : Convert.ToString(v.GetIndexValue(), CultureInfo.InvariantCulture)));
            }
            return string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        /// <summary>A whole value against a pattern with * wildcards, ignoring case.</summary>
        internal static bool like(string value, string pattern)
        {
            if (value == null || pattern == null) return false;
            return Regex.IsMatch(value, "^" + Regex.Escape(pattern).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// A date or timestamp against "from...to", "from...", "...to" or a single date; only the digits
        /// count, and a bound given to the day takes in the whole day.
        /// </summary>
        internal static bool inRange(string value, string range)
        {
            string v = digits(value);
            if (v.Length == 0) return false;
            int dots = range.IndexOf("...", StringComparison.Ordinal);
            string from = digits(dots < 0 ? range : range.Substring(0, dots));
            string to = digits(dots < 0 ? range : range.Substring(dots + 3));
            v = v.PadRight(14, '0');
            return (from.Length == 0 || string.CompareOrdinal(v, from.PadRight(14, '0')) >= 0)
                && (to.Length == 0 || string.CompareOrdinal(v, to.PadRight(14, '9')) <= 0);
        }

        private static string digits(string s)
        {
            string d = new string((s ?? "").Where(char.IsDigit).ToArray());
            return d.Length > 14 ? d.Substring(0, 14) : d;
        }
    }
}
