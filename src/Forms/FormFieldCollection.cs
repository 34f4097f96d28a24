/*
 * Bindable, serializable list of FormField objects with one query for group fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms
{
    [Serializable]
    public class FormFieldCollection : BindingList<FormField>
    {
        /// <summary>
        /// Returns a new array of fields whose Name starts with "IX_GRP_" plus prefix, e.g. "ADDR"
        /// matches "IX_GRP_ADDR1"; a null or empty prefix returns all group fields.
        /// </summary>
        public FormField[] GetGroupFields(string prefix = null)
        {
            IEnumerable<FormField> result = this;

            if (!string.IsNullOrEmpty(prefix))
                result = result.Where(i => i.Name.StartsWith("IX_GRP_" + prefix));
            else
                result = result.Where(i => i.Name.StartsWith("IX_GRP_"));

            return result.ToArray();
        }
    }
}
