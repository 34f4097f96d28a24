/*
 * Base for solution helpers. It keeps the IX wrapper used for server calls plus a solution name, a
 * mask name, a child mask name and an optional archive path, all supplied through the subclass's
 * base-constructor call. Every value except the archive path can be changed later through
 * properties.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions
{
    public class BusinessSolHelper
    {
        protected string m_solName = null;
        protected string m_maskName = null;
        protected string m_childMaskName = null;
        /// <summary>
        /// Has no public property, so it is set only by the constructor and read only by
        /// subclasses.
        /// </summary>
        protected string m_arcPath = null;
        protected ELOIXWrapper m_ixWrapper = null;

        public BusinessSolHelper(ELOIXWrapper ixWrapper, string solName, string maskName, string childMaskName, string arcPath = null)
        {
            m_ixWrapper = ixWrapper;

            m_solName = solName;
            m_maskName = maskName;
            m_childMaskName = childMaskName;
            m_arcPath = arcPath;
        }

        public string ChildMaskName { get => m_childMaskName; set => m_childMaskName = value; }
        public string MaskName { get => m_maskName; set => m_maskName = value; }
        public string SolName { get => m_solName; set => m_solName = value; }
        public ELOIXWrapper IXWrapper { get => m_ixWrapper; set => m_ixWrapper = value; }
    }
}
