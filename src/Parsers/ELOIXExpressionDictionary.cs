/*
 * Gives expression code typed access to a repository node, which is stored under the key
 * "ELOIX::RepNode" in the underlying dictionary. The getter casts, so any other object stored
 * under that key causes an invalid cast.
 */
using EloixClient.IndexServer;
using Belveza.Parsers.Expressions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Parsers
{
    public class ELOIXExpressionDictionary : ExpressionDictionary
    {
        
        public ELORepositoryNode RepNode
        {
            get
            {
                return (ELORepositoryNode)this["ELOIX::RepNode"];
            }
            set
            {
                this["ELOIX::RepNode"] = value;
            }
        }

        
    }
}
