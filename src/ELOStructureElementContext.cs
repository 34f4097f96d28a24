/*
 * Mutable holder that pairs a structure element with the sord it applies to, plus two flags:
 * whether that sord still needs a checkin and whether the element is new. All four start as null
 * or false and change only through their setters.
 */
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOStructureElementContext
    {
        private ELOStructureElement m_element = null;
        public ELOStructureElement Element
        {
            get
            {
                return m_element;
            }
            set
            {
                m_element = value;
            }
        }
        private bool m_needsCheckin = false;
        public bool NeedsCheckin
        {
            get
            {
                return m_needsCheckin;
            }
            set
            {
                m_needsCheckin = value;
            }
        }


        /// <summary>
        /// Held by reference, so changes made through it affect the same Sord object the caller
        /// holds.
        /// </summary>
        private Sord m_targetSord = null;
        public Sord TargetSord
        {
            get
            {
                return m_targetSord;
            }
            set
            {
                m_targetSord = value;
            }
        }

        private bool m_newElement = false;
        public bool IsNewElement
        {
            get
            {
                return m_newElement;
            }
            set
            {
                m_newElement = value;
            }
        }
    }
}
