/*
 * Bindable, serializable list of FormTemplate objects that adds no members.
 */
using System;
using System.ComponentModel;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms
{
    [Serializable]
    public class FormTemplateCollection : BindingList<FormTemplate>
    {
    }
}
