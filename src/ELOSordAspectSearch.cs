/*
 * Builds and runs an index-server sord search that can combine aspect value conditions, a
 * child-folder scope and an optional restriction to one document mask. The mask is resolved once
 * at construction, and AddFilter uses it to turn an aspect name into an aspect id and to convert
 * values to the type the aspect line declares. AddFilter adds conditions to a FindByIndex, the
 * EndLevel, MainParent and ParentId properties create a FindChildren on first use, and Find puts
 * both into one FindInfo, fetches the first batch, wraps each sord as a repository node and closes
 * the search. Conditions and scope remain after Find, so the same criteria can be run again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOSordAspectSearch
    {
        /// <summary>
        /// Collected index conditions. It is created by the first AddFilter call, or by Find when
        /// the mask filter is on, and is otherwise passed to the server as null.
        /// </summary>
        FindByIndex fbi;
        /// <summary>
        /// Child-folder scope. It stays null until a scope property is set, and Find then leaves
        /// findChildren unset.
        /// </summary>
        FindChildren fc;
        FindByType fbt;

        ELOIXWrapper ixWrapper;
        DocMask docMask;
        /// <summary>
        /// When true, Find limits results to the resolved mask by setting maskId to its name. The
        /// DocMask overload of the constructor leaves this false.
        /// </summary>
        bool includeMaskFilter;

        public ELOSordAspectSearch(ELOIXWrapper ixWrapper, string docMaskName, bool includeMaskFilter = false)
        {
            this.ixWrapper = ixWrapper;
            // Checks the mask out without a lock and with all members, because AddFilter reads its
            // aspect associations.
            docMask = ixWrapper.IndexServer.checkoutDocMask(docMaskName, DocMaskC.mbAll, LockC.NO);
            this.includeMaskFilter = includeMaskFilter;
        }

        /// <summary>
        /// Takes a mask the caller already holds and leaves the mask filter off. AddFilter indexes
        /// its aspectAssocs, so that member must be filled.
        /// </summary>
        public ELOSordAspectSearch(ELOIXWrapper ixWrapper, DocMask docMask)
        {
            this.ixWrapper = ixWrapper;
            this.docMask = docMask;
        }

        protected void EnsureFindChildren()
        {
            if(fc == null)
            {
                fc = new FindChildren();
            }
        }

        /// <summary>
        /// Reading never creates the scope and reports 0 when there is none. Setting a value
        /// creates the scope.
        /// </summary>
        public int EndLevel {
            get
            {
                if (fc != null) return fc.endLevel;
                else return 0;
            }
            set
            {
                EnsureFindChildren();
                fc.endLevel = value;
            }
        }

        public bool MainParent
        {
            get
            {
                if (fc != null) return fc.mainParent;
                else return false;
            }
            set
            {
                EnsureFindChildren();
                fc.mainParent = value;
            }
        }

        public string ParentId
        {
            get
            {
                if (fc != null) return fc.parentId;
                else return null;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    EnsureFindChildren();
                    fc.parentId = value;
                }
                else
                {
                    // A null or empty id discards the whole scope, including any EndLevel or
                    // MainParent set earlier.
                    fc = null;
                }
            }
        }
        
        /// <summary>
        /// Accepts "aspect.line" or "aspect.x.line", and the two-part form gets "*" as its middle
        /// segment. For example, "Invoice.Amount" becomes ["Invoice","*","Amount"]; if the mask
        /// links Invoice to aspect id 7, the key becomes "Invoice¶7¶Amount". A second filter with
        /// the same resulting key replaces the first.
        /// </summary>
        public void AddFilter(string aspectFilter, object val, string @operator = "eq")
        {
            if(fbi == null) fbi = new FindByIndex();
            string[] path = aspectFilter.Split('.');
            if(path.Length == 2)
            {
                path = new string[] { path[0], "*", path[1] };
            }
            // When this lookup gives null, no value conversion or id substitution happens and the
            // segments are joined as given.
            AspectAssoc assoc = docMask.aspectAssocs[path[0]];
            if(assoc != null)
            {
                // The aspect is fetched from the server again on every call.
                Aspect aspect = ixWrapper.IndexServer.checkoutAspect(assoc.aspectId.ToString(), AspectC.mbAll, LockC.NO);
                foreach(KeyValuePair<string, AspectLine> line in aspect.lines)
                {
                    // Compares line keys with the last segment, ignoring case. A string such as
                    // "42" on an Integer line becomes Int32 here and takes the integer branch
                    // below. Text that does not parse makes Convert throw.
                    if(string.Compare(line.Key, path[path.Length -1], true) == 0)
                    {
                        AspectLine aLine = line.Value;
                        if (aLine.type == (int)AspectLineType.Integer)
                        {
                            val = Convert.ToInt32(val);
                        }
                        else if(aLine.type == (int)AspectLineType.Double)
                        {
                            val = Convert.ToDouble(val);
                        }
                    }
                }
                // Only the wildcard is replaced, so an explicit middle segment from a three-part
                // filter is kept.
                if(path[1] == "*")
                {
                    path[1] = assoc.aspectId.ToString();
                }
            }
            // With no association, a two-part filter keeps the literal "*" in its key.
            aspectFilter = string.Join("¶", path);
            FindByAspectValue aspectValue = new FindByAspectValue();
            IndexSearchValue searchValue = new IndexSearchValue();
            IndexSearchOperator indexSearchOperator = IndexSearchOperator.eq;
            // Matching is case-sensitive, and any unlisted, null or empty operator stays eq, so
            // "GT" searches for equality.
            if (!string.IsNullOrEmpty(@operator))
            {
                if (@operator.Equals("gt")) indexSearchOperator = IndexSearchOperator.gt;
                else if (@operator.Equals("lt")) indexSearchOperator = IndexSearchOperator.lt;
                else if (@operator.Equals("like")) indexSearchOperator = IndexSearchOperator.like;
                else if (@operator.Equals("empty")) indexSearchOperator = IndexSearchOperator.empty;
                else if (@operator.Equals("ge")) indexSearchOperator = IndexSearchOperator.ge;
                else if (@operator.Equals("le")) indexSearchOperator = IndexSearchOperator.le;
            }
            // Dates are sent as text of 14 digits, from the year down to the second.
            if(val is string || val is DateTime)
            {
                IndexSearchStringValue stringValue = new IndexSearchStringValue();
                searchValue.stringValue = stringValue;
                stringValue.@operator = indexSearchOperator;
                if (val is DateTime)
                    stringValue.operand = ((DateTime)val).ToString("yyyyMMddHHmmss");
                else
                    stringValue.operand = (string)val;
            }
            else if(val is Int32 || val is Int64)
            {
                // Int64 values are narrowed here, and Convert throws OverflowException outside the
                // Int32 range.
                IndexSearchIntegerValue integerValue = new IndexSearchIntegerValue();
                searchValue.intValue = integerValue;
                integerValue.@operator = indexSearchOperator;
                integerValue.operand = Convert.ToInt32(val);
            }
            else if(val is double)
            {
                IndexSearchDoubleValue doubleValue = new IndexSearchDoubleValue();
                searchValue.doubleValue = doubleValue;
                doubleValue.@operator = indexSearchOperator;
                doubleValue.operand = (double)val;
            }
            else
            {
                // Null, and types such as float, decimal or bool, are rejected.
                if (val == null) throw new ArgumentNullException("Value is null. This is not supported");
                throw new ArgumentException("Unsupported value type " + val.GetType().Name);
            }
            aspectValue.condition = searchValue;
            if (fbi.aspects == null) fbi.aspects = new Dictionary<string, FindByAspectValue>();
            fbi.aspects[aspectFilter] = aspectValue;
        }

        /// <summary>
        /// Returns at most maxFind nodes from the first batch only. No later batches are read, and
        /// an empty array is returned when no sords come back.
        /// </summary>
        public ELORepositoryNode[] Find(int maxFind = 20)
        {
            FindInfo info = new FindInfo();
            // Creates the condition object if needed so that a mask-only search works. The maskId
            // stays set for later calls.
            if(includeMaskFilter) (fbi = fbi ?? new FindByIndex()).maskId = docMask.name;
            info.findByIndex = fbi;
            if (fc != null) info.findChildren = fc;
            // The template's member set controls which sord fields the server returns, and each
            // node receives the same template.
            SordZ sordTemplate = new SordZ(SordC.mbLean.bset | 9007199254740992L);
            FindResult result = ixWrapper.IndexServer.findFirstSords(info, maxFind, sordTemplate);
            List<ELORepositoryNode> nodes = new List<ELORepositoryNode>();
            if(result.sords != null)
            {
                foreach(Sord sord in result.sords)
                {
                    nodes.Add(new ELORepositoryNode(sord, sordTemplate, ixWrapper));
                }
            }
            // Closes the search by the id from the first call. This line is not reached if
            // wrapping a sord throws.
            ixWrapper.IndexServer.findClose(result.searchId);
            return nodes.ToArray();
        }
    }
}
