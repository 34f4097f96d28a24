/*
 * Empty class, internal by default, so only this assembly can use it.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Flows
{
    class ELOFlowTemplateMetadata
    {
    }
}
