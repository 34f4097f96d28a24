/*
 * Plain data for a client tab: an id, a title, a position that starts at 1, and a bindable list of
 * bands that starts empty.
 */
using System.ComponentModel;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting.JavaScript
{
    public class JavaClientTab
    {
        public int Position { get; set; } = 1;
        public string Id { get; set; }
        public string Title { get; set; }
        public BindingList<JavaClientBand> Bands { get; set; } = new BindingList<JavaClientBand>();
    }
}
