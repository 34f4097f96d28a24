/*
 * An entry of a keyword list with its children.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOKeyword
    {
        public ELOKeyword(Keyword innerKeyword)
        {
            throw new NotImplementedException();
        }

        public Keyword InnerKeyword { get; private set; }
        public ELOKeywordCollection Children { get; private set; }
        public string ID { get; set; }
        public string Text { get; set; }
        public string DisplayValue { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsModified { get; set; }

        public DataTable FlattenKeywords()
        {
            throw new NotImplementedException();
        }
    }

    public class ELOKeywordCollection : List<ELOKeyword>
    {
    }
}
