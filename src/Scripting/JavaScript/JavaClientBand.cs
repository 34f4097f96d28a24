/*
 * Plain data for a client band: an id, a title, and a position that starts at 1.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting.JavaScript
{
    public class JavaClientBand
    {
        public string Id { get; set; }
        public int Position { get; set; } = 1;
        public string Title { get; set; }
    }
}
