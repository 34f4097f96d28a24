namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System.ComponentModel;
    using System.Text;
    using EloixClient.IndexServer;

    /// <summary>
    /// A collection for ELOIndexServerBS.ELOStructureElement.
    /// </summary>
    public class ELOStructureElementCollection : BindingList<ELOStructureElement>
    {
        public ELOStructureElementCollection()
        {
        }


        /// <summary>
        /// Adds a subitem to the collection.
        /// </summary>
        /// <param name="val">Value of the subitem</param>
        /// <returns>Subitem itself</returns>
        public ELOStructureElement Add(string val)
        {
            ELOStructureElement item = new()
            {
                Value = val
            };

            base.Add(item);
            return item;
        }


        /// <summary>
        /// Creates a tree representation of elements.
        /// </summary>
        /// <param name="sb">Optional StringBuilder.</param>
        /// <param name="levelIndex">Optional indicator for the current level.</param>
        /// <returns></returns>
        public string ToTree(StringBuilder sb = null, int levelIndex = 1)
        {
            if(sb == null) 
                sb = new StringBuilder();

            string lvl = new string('-', levelIndex * 2) + " ";
            foreach (ELOStructureElement item in this)
            {
                string data = item.Value + " [Color := "  + item.ColorId + "]";
                sb.AppendLine(lvl + data);
                if( item.Children.Count > 0 )
                {
                    item.Children.ToTree(sb, levelIndex + 1);
                }
            }

            return sb.ToString();
        }
    }
}
