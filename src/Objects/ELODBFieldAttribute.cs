/*
 * Tags properties with a database field name and an optional name field, and collects the tagged
 * public properties of a type into a map from attribute to property.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELODBFieldAttribute : Attribute
    {
        public ELODBFieldAttribute(string fieldName, string nameField = null)
        {
            FieldName = fieldName;
            NameField = nameField;
        }

        public string FieldName { get; set; }
        public string NameField { get; set; }

        /// <summary>
        /// Properties without the attribute are skipped, so a type with no tagged properties yields
        /// an empty map rather than null.
        /// </summary>
        public static Dictionary<ELODBFieldAttribute,PropertyInfo> GetAttributes(Type type)
        {
            var map = new Dictionary<ELODBFieldAttribute,PropertyInfo>();
            foreach (var prop in type.GetProperties())
            {
                var fieldAttr = prop.GetCustomAttribute<ELODBFieldAttribute>();
                if (fieldAttr != null)
                {
                    map[fieldAttr] = prop; // Nome del campo DB | Nome della proprietà C#
                }
            }
            return map;
        }

        public override string ToString()
        {
            return FieldName;
        }
    }
}
