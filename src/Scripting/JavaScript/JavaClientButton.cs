/*
 * Plain data for a client button. ToString returns the Id, so lists show the identifier.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting.JavaScript
{
    public class JavaClientButton
    {
        public string Title { get; set;  }
        public string Id { get; set; }

        public override string ToString()
        {
            return this.Id;
        }

    }
}
