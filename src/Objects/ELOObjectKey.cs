/*
 * Wraps index-server object keys, each an ObjKey holding an id, a group name and a string array of
 * values, and the objKeys array of a Sord. ELOObjectKey either owns a fresh ObjKey or shares one
 * taken from a Sord, so setting its properties writes straight into that Sord's entry.
 * ELOObjectKeyCollection hands out new wrapper instances over the same ObjKey objects on every
 * read, looks keys up by case-insensitive name, by id or by array position, and grows or shrinks
 * the array by replacing it. Edits report back to the owning repository node through SetDirty, and
 * the collection's setters also call SetPropertyChanged with the group name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using EloixClient.IndexServer;
using System.Collections;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [Serializable()]
    public class ELOObjectKey
    {
        /// <summary>
        /// Chains with an empty name and null data, so Value returns "" and Values an empty array
        /// until something is set.
        /// </summary>
        public ELOObjectKey() : this("", (string[])null) { }

        /// <summary>
        /// Wraps the single value into a one-element array.
        /// </summary>
        public ELOObjectKey(string groupName, string value) : this(groupName, new string[] { value })
        {}

        /// <summary>
        /// Shared by reference when the key comes from a collection, so changes here are changes to
        /// the Sord's own entry.
        /// </summary>
        EloixClient.IndexServer.ObjKey m_innerKey = null;
        /// <summary>
        /// Null for standalone keys, in which case SetDirty does nothing.
        /// </summary>
        ELORepositoryNode m_repositoryNode = null;
        string m_caption = "";
        /// <summary>
        /// Holds the last object passed to ValueObject; the Value and Values setters clear it so
        /// ValueObject falls back to the first string.
        /// </summary>
        object m_value = null;
        /// <summary>
        /// Used only to format floating and decimal numbers in the ValueObject setter; it takes the
        /// culture current when the key is built.
        /// </summary>
        System.Globalization.CultureInfo m_cinfo = System.Globalization.CultureInfo.CurrentCulture;

        
        /// <summary>
        /// The id starts at -1, so GetByIndex with a non-negative index will not find this key
        /// until Index is set.
        /// </summary>
        public ELOObjectKey(string groupName, string[] value)
        {
            m_innerKey = new EloixClient.IndexServer.ObjKey();
            m_innerKey.id = -1;
            m_innerKey.name = groupName;
            m_innerKey.data = value;
        }

        /// <summary>
        /// Used by the collection to build a view over an existing ObjKey; nothing is copied, and
        /// repNode receives the dirty notifications.
        /// </summary>
        internal ELOObjectKey(EloixClient.IndexServer.ObjKey objKey, ELORepositoryNode repNode)
        {
            m_innerKey = objKey;
            m_repositoryNode = repNode;
        }

        internal void SetDirty()
        {
           if(m_repositoryNode != null) m_repositoryNode.SetDirty();
        }

        /// <summary>
        /// Yields the first value (see ToString), or null for a null key.
        /// </summary>
        public static implicit operator string(ELOObjectKey key)
        {
            if (key == null) return null;
            return key.ToString();
        }

        /// <summary>
        /// Returns the inner ObjKey itself, which Add stores in the Sord; a null key throws
        /// NullReferenceException here.
        /// </summary>
        public static explicit operator EloixClient.IndexServer.ObjKey(ELOObjectKey key)
        {
            return key.m_innerKey;
        }

        /// <summary>
        /// Checks if the object key names are identical (case insensitive)
        /// </summary>
        /// <param name="obj">the object to check against</param>
        /// <returns>true whn equals</returns>
        public override bool Equals(object obj)
        {
            // Only the names are compared, after ToUpper; id and values are ignored, and a null
            // name on either side throws NullReferenceException.
            bool e = false;
            if (obj is ELOObjectKey)
            {
                if (((ELOObjectKey)obj).Name.ToUpper() == m_innerKey.name.ToUpper())
                {
                    e = true;
                }
            }
            return e;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        [XmlAttribute("caption")]
        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; SetDirty(); }
        }

        [XmlIgnore]
        public System.Globalization.CultureInfo CultureInfo
        {
            get { return m_cinfo; }
            set { m_cinfo = value; }
        }

        [XmlIgnore]
        public string[] Data
        {
            get { return m_innerKey.data; }
            set { m_innerKey.data = value; SetDirty(); }
        }

        [XmlIgnore]
        public bool HasData
        {
            get
            {
                // True only when the array exists and has at least one element.
                if(Data != null && Data.Length > 0)
                {
                    return true;
                }
                else 
                {
                    return false;
                
                }
            }
           
        }

        [XmlAttribute("index")]
        public int Index
        {
            get { return m_innerKey.id; }
            set { m_innerKey.id = value; SetDirty(); }
        }

        [XmlAttribute("name")]
        public string Name
        {
            get { return m_innerKey.name; }
            set { m_innerKey.name = value; SetDirty(); }
        }

        /// <summary>
        /// gets/sets the first value string
        /// </summary>
        [XmlAttribute("value")]
        public string Value
        {
            // "" when there is no data; otherwise only element 0.
            get { return m_innerKey.data != null && m_innerKey.data.Length > 0 ? m_innerKey.data[0] : "";}
            set 
            { 
                // Creates a one-element array when there is none, otherwise overwrites only
                // element 0, so data {"a","b"} with Value = "x" becomes {"x","b"}.
                if(m_innerKey.data == null || m_innerKey.data.Length == 0)
                    m_innerKey.data = new string[] {value};
                else
                    m_innerKey.data[0] = value;
                // Clearing the cached object makes ValueObject return the new string rather than
                // an older object.
                m_value = null;
                SetDirty();
            }
        }

        [XmlIgnore]
        public object ValueObject
        {
            get
            {
                // Returns the object as last given when one is cached, otherwise the first string
                // value.
                object result = null;
                if (m_value != null)
                    result = m_value;
                else
                    result = this.Value;
                
                return result;
            }
            set
            {
                if (value != null)
                {
                    System.Array items = null;
                    // A scalar is wrapped in a one-element array so scalars and arrays go through
                    // the same loop.
                    if (!(value is System.Array))
                    {
                        items = System.Array.CreateInstance(typeof(object), 1);
                        items.SetValue(value, 0);
                    }
                    else
                    {
                        items = (System.Array)value;
                    }
                    List<string> strings = new List<string>();
                    for(int i=0; i<items.Length;i++)
                    {
                        object item = items.GetValue(i);
                        // Conversion by type: strings as they are, int, short and long as integer
                        // text, double, decimal and float as decimal text with two places in
                        // m_cinfo (3.14159 gives "3.14" in en-US, "3,14" in de-DE), and DateTime
                        // as a short date in the current culture rather than m_cinfo; any other
                        // item, including null, is skipped, so the result can be shorter than the
                        // input.
                        if(item is string)
                        {
                            strings.Add((string)item);
                        }
                        else if(item is int || item is short || item is long)
                        {
                            strings.Add(Convert.ToInt64(item).ToString());
                        }
                        else if(item is double || item is decimal || item is float)
                        {
                            strings.Add(Convert.ToDecimal(item).ToString("0.00", m_cinfo));
                        }
                        else if(item is DateTime)
                        {
                            strings.Add(Convert.ToDateTime(item).ToShortDateString());
                        }
                    }
                    // The Values setter clears m_value, so m_value must be assigned after this
                    // call to keep the object.
                    Values = strings.ToArray();
                }
                // With a null value the data stay as they were and the cache is cleared, so the
                // getter falls back to the existing first string.
                m_value = value;
            }
        }

        /// <summary>
        /// gets/sets all value strings
        /// </summary>
        [XmlArray("values"), XmlArrayItem("item")]
        public string[] Values
        {
            // Never returns null; a non-null result is the inner array itself, so writing its
            // elements changes the key.
            get { return m_innerKey.data == null ? new string[0] : m_innerKey.data; }
            // Replaces the whole array, null included, and drops the cached ValueObject.
            set { m_innerKey.data = value; m_value = null; }
        }

        /// <summary>
        /// Gets and sets the single string containing multiple values in multi value syntax
        /// !! This property is identical to the Value property of the ELOObject. This is kept for compatibility of existing projects
        /// The multi value syntax is defined in ELOTools.cs defined as symbol constants
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string MultiValueString
        {
            // Null when there is no data; otherwise the array is joined through ELOTools.
            get { if (m_innerKey != null && m_innerKey.data != null) return ELOTools.ConvertToMultiValueString(m_innerKey.data); return null; }
            set { m_innerKey.data = ELOTools.ConvertToMultiValueArray(value); }
        }

        /// <summary>
        /// Returns true if the property contains multiple values in multi value syntax
        /// !! This property is identical to the Value property of the ELOObject. This is kept for compatibility of existing projects
        /// The multi value syntax is defined in ELOTools.cs defined as symbol constants
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool IsMultiValue { get => m_innerKey != null && m_innerKey.data != null && m_innerKey.data.Length>1; }


        /// <summary>
        /// Same as Value, so a key without data prints as "".
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }



    /// <summary>
    /// Works directly on the Sord's objKeys array, so it always sees the current array, and each
    /// read wraps entries in new ELOObjectKey instances.
    /// </summary>
    [Serializable]
    public class ELOObjectKeyCollection : ICollection
    {
        EloixClient.IndexServer.Sord m_innerSord = null;
        ELORepositoryNode m_repositoryNode = null;

        public ELOObjectKeyCollection(EloixClient.IndexServer.Sord innerSord, ELORepositoryNode repNode)
        {
            m_innerSord = innerSord;
            m_repositoryNode = repNode;
        }

        /// <summary>
        /// Arrays have a fixed size, so this builds a copy one element longer and stores the
        /// argument's inner ObjKey last; later edits through the passed wrapper reach the Sord. No
        /// duplicate check is made, so adding an existing name gives two entries, and name lookups
        /// return the first.
        /// </summary>
        public ELOObjectKey Add(ELOObjectKey eloObjKey)
        {
            ObjKey[] objKeys = m_innerSord.objKeys;
            ObjKey[] newKeys = null;
            if (objKeys == null)
            {
                newKeys = new ObjKey[1];
                newKeys[0] = (ObjKey)eloObjKey;
            }
            else
            {
                newKeys = new ObjKey[m_innerSord.objKeys.Length + 1];
                objKeys.CopyTo(newKeys, 0);
                newKeys[newKeys.GetUpperBound(0)] = (ObjKey)eloObjKey;
            }
            m_innerSord.objKeys = newKeys;
            if (m_repositoryNode != null) m_repositoryNode.SetDirty();
            return eloObjKey;
        }

        /// <summary>
        /// Kopiert the collection in ein ARRAY
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="index"></param>
        public void CopyTo(Array dest, int index)
        {
            // Copies the raw ObjKey objects, not wrappers; throws NullReferenceException when the
            // Sord has no key array.
            m_innerSord.objKeys.CopyTo(dest, index);
        }

        /// <summary>
        /// Die Anzahl aller Objekt Keys.
        /// </summary>
        public int Count
        {
            get { return m_innerSord.objKeys == null ? 0 : m_innerSord.objKeys.Length; }
        }

        public void Clear()
        {
            // Leaves an empty array rather than null, so Count gives 0 and enumeration yields
            // nothing.
            m_innerSord.objKeys = new ObjKey[0];
            if (m_repositoryNode != null) m_repositoryNode.SetDirty();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // Runs lazily, reading objKeys when enumeration starts; a null array yields nothing.
            if (m_innerSord.objKeys != null)
            {
                foreach (ObjKey objKey in m_innerSord.objKeys)
                {
                    yield return new ELOObjectKey(objKey, m_repositoryNode);
                }
            }
        }

        /// <summary>
        /// Ermittelt den Wert eines Index-Schlüssel nach der Position in der Sammlung.
        /// </summary>
        /// <param name="index">der Index des Schlüssels</param>
        /// <returns></returns>
        public string GetValue(int index)
        {
            return GetValue(index, string.Empty);
        }

        public string GetValue(int index, string def)
        {
            // Position in the array, not the id; an out-of-range index throws, and def is returned
            // only when the array is null.
            ELOObjectKey objKey = this[index];
            string val = def;
            if (objKey != null)
            {
                val = objKey.Value;
            }
            return val;
        }

        public string GetValue(string groupName)
        {
            return GetValue(groupName, "");
        }

        public string GetValue(string groupName, string def)
        {
            // def is returned only when no key has that name; an existing key without data gives
            // "".
            ELOObjectKey objKey = this[groupName];
            if (objKey == null) return def;
            return objKey.Value;
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return null; }
        }

        public void Remove(ELOObjectKey eloObjKey)
        {
            if (m_innerSord.objKeys != null)
            {
                // Every entry whose name matches case-insensitively is removed, not just the
                // first; for names A, B, a, removing "a" leaves B.
                ArrayList keys = new ArrayList();
                keys.AddRange(m_innerSord.objKeys);
                for (int i = 0; i < keys.Count; i++)
                {
                    ObjKey objKey = (ObjKey)keys[i];
                    if (String.Compare(objKey.name, eloObjKey.Name, true) == 0)
                    {
                        keys.RemoveAt(i);
                        // Steps back so the element that shifted into this slot is checked too.
                        i--;
                    }
                }

                m_innerSord.objKeys = (ObjKey[]) keys.ToArray(typeof(ObjKey));
                // The node is marked dirty even when nothing matched; with a null array nothing
                // happens at all.
                if (m_repositoryNode != null) m_repositoryNode.SetDirty();
            }
        }

        /// <summary>
        /// Setzt den Wert eines Index-Schlüssel nach der Position in der Sammlung.
        /// </summary>
        /// <param name="index">der Index des Schlüssels</param>
        /// <returns></returns>
        public void SetValue(int index, string groupName, string val)
        {
            // Looks up by the key's id, unlike GetValue(int), which goes by array position.
            ELOObjectKey objKey = GetByIndex(index);

            if (objKey == null)
            {
                // A missing key is created with this id and name and appended; Add already marks
                // the node dirty because the new wrapper has no node of its own.
                objKey = new ELOObjectKey();
                objKey.Index = index;
                objKey.Name = groupName;
                Add(objKey);
            }

            objKey.Value = val;

            // Reports groupName as passed, even if the key found by id has a different name.
            if (m_repositoryNode != null) m_repositoryNode.SetPropertyChanged(groupName);
        }

        public void SetValue(string groupName, string val)
        {
            ELOObjectKey objKey = this[groupName];

            if (objKey == null)
            {
                objKey = new ELOObjectKey();
                objKey.Name = groupName;
                Add(objKey);
            }

            objKey.Value = val;

            if (m_repositoryNode != null) m_repositoryNode.SetPropertyChanged(groupName);
        }

        public void SetValue(string groupName, object val)
        {
            ELOObjectKey objKey = this[groupName];

            if (objKey == null)
            {
                objKey = new ELOObjectKey();
                objKey.Name = groupName;
                Add(objKey);
            }

            // Goes through the ValueObject conversion, so numbers and dates become strings and
            // unsupported items are dropped.
            objKey.ValueObject = val;


            if (m_repositoryNode != null) m_repositoryNode.SetPropertyChanged(groupName);
        }

        public void SetValue(string groupName, object[] val)
        {
            string[] strings = new string[val.Length];
            for (int i = 0; i < val.Length; i++)
            {
                // Dates use the fixed dd.MM.yyyy pattern here, unlike ValueObject's short date;
                // other items use Convert.ToString, which turns null into an empty string. A null
                // array throws.
                if (val[i] is DateTime)
                    strings[i] = ((DateTime)val[i]).ToString("dd.MM.yyyy");
                else
                    strings[i] = Convert.ToString(val[i]);
            }

            // Resolves to the string[] overload below.
            SetValue(groupName, strings);
        }

        public void SetValue(string groupName, string[] val)
        {
            ELOObjectKey objKey = this[groupName];

            if (objKey == null)
            {
                objKey = new ELOObjectKey();
                objKey.Name = groupName;
                Add(objKey);
            }

            // Replaces every value of the key at once.
            objKey.Values = val;

            if (m_repositoryNode != null) m_repositoryNode.SetPropertyChanged(groupName);
        }

        public ELOObjectKey this[string name]
        {
            get
            {
                ObjKey objKey = null;
                if (m_innerSord.objKeys != null)
                {
                    foreach (ObjKey key in m_innerSord.objKeys)
                    {
                        // Compares after ToUpper and returns the first match; a null name throws
                        // NullReferenceException.
                        if (string.Compare(name.ToUpper(), key.name.ToUpper()) == 0)
                        {
                            objKey = key;
                            break;
                        }
                    }
                }

                // The new wrapper shares the found ObjKey, so setting through it edits the Sord.
                return objKey == null ? null : new ELOObjectKey(objKey, m_repositoryNode);
            }
        }

        public ELOObjectKey GetByIndex(int index)
        {
            ELOObjectKey result = null;
            ObjKey objKey = null;
            if (m_innerSord.objKeys != null)
            {
                foreach (ObjKey key in m_innerSord.objKeys)
                {
                    // Matches on the id field and returns the first hit, or null when no id
                    // matches.
                    if (key.id == index)
                    {
                        objKey = key;
                        break;
                    }
                }
                if (objKey != null)
                    result = new ELOObjectKey(objKey, m_repositoryNode);
            }
            return result;
        }

        public ELOObjectKey this[int index]
        {
            get
            {
                // Indexes by array position; null only when the array is null, and an out-of-range
                // index throws IndexOutOfRangeException.
                return m_innerSord.objKeys == null ? null : new ELOObjectKey(m_innerSord.objKeys[index], m_repositoryNode);
            }
        }
    }
}
