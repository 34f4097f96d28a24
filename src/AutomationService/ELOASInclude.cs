/*
 * Wraps one include name in a settable Name property, and ToString returns that name, so a list of
 * includes prints as its names.
 */
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.AutomationService
{
    public class ELOASInclude
    {
         private String m_name;

        
            public String Name
            {
                get
                {
                    return m_name;
                }
                set
                {
                    m_name = value;
                }
            }

            public override string ToString()
            {
                return Name;
            }
    }
}
