/*
 * Node kinds whose values match WorkflowNodeType: Person 2 is PersonNode and Finish 6 is EndNode.
 */
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Shared.Objects
{
    public enum ELONodeType
    {
        Person = 2,
        Finish = 6,
    }
}
