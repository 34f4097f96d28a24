/*
 * Maps a keyword list onto workflow users: which list, how its levels are matched, and its alias.
 */
using System;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOWorkflowBuzzlistMapping
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Match { get; set; }
        public bool IgnoreCase { get; set; }
        public bool ReverseLevels { get; set; }
        public bool IsInitialized { get; set; }
        public string[] Levels { get; set; }
    }

    public class ELOWorkflowBuzzlistMappingCollection : List<ELOWorkflowBuzzlistMapping>
    {
        public new ELOWorkflowBuzzlistMapping Add(ELOWorkflowBuzzlistMapping mapping)
        {
            base.Add(mapping);
            return mapping;
        }

        /// <summary>The mapping with the given ID, null if there is none.</summary>
        public new ELOWorkflowBuzzlistMapping this[int id]
        {
            get { return Find(m => m.ID == id); }
        }
    }
}
