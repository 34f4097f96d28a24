/*
 * Exposes an OcrRect through edge properties and derived Width and Height values, all of which
 * read and write the wrapped instance directly.
 */
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOOcrRect
    {

        private OcrRect m_innerRect = new OcrRect();

        public OcrRect InnerRect
        {
            get { return m_innerRect; }
            set { m_innerRect = value; }
        }

        public int Left
        {
            get { return m_innerRect.left; }
            set { m_innerRect.left = value; }
        }

        public int Top
        {
            get { return m_innerRect.top; }
            set { m_innerRect.top = value; }
        }

        public int Right
        {
            get { return m_innerRect.right; }
            set { m_innerRect.right = value; }
        }

        public int Bottom
        {
            get { return m_innerRect.bottom; }
            set { m_innerRect.bottom = value; }
        }

        public int Width
        {
            get { return (m_innerRect.right - m_innerRect.left); }
            // Setting Width keeps Left and moves Right. With left 10 and right 50 the width is 40,
            // and setting the width to 20 makes right 30.
            set { m_innerRect.right = m_innerRect.left + value; }
        }

        public int Height
        {
            get { return (m_innerRect.bottom - m_innerRect.top); }
            // Height works the same way, moving Bottom and keeping Top.
            set { m_innerRect.bottom = m_innerRect.top + value; }
        }
    }
}
