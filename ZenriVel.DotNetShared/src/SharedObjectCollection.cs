/*
 * Keeps items derived from SharedObjectBase keyed by their id, with names that Add and Rename keep
 * unique without regard to case, and stores them as XML through reflection. WriteXmlObject writes
 * one element named after T, holding an id attribute, one attribute for each public read/write
 * property not marked XmlIgnore, and then the item's own nested collections. ReadXmlAttributes
 * reverses this by converting each attribute string to its property's type. CopyName sends an item
 * through that same write and read in memory to build a copy under a new name. The
 * ISharedObjectCollection interface lets callers load, save, clear and initialize collections of
 * any item type without knowing T. InitCollection calls Init on every item, as CopyName does for
 * its single copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace ZenriVel.DotNetShared
{
    public interface ISharedObjectCollection
    {
        void WriteXml(XmlWriter writer);
        void ReadXmlObject(XmlReader reader);
        void ClearCollection();
        void InitCollection();
        String XmlTag { get; }
    }

    public class SharedObjectCollection<T> : ISharedObjectCollection where T : SharedObjectBase, new()
    {
        /// <summary>
        /// Keyed by id, not by name, so every lookup by name is a linear scan over the values.
        /// </summary>
        private readonly Dictionary<string, T> dic = new Dictionary<string, T>();

        /// <summary>
        /// Checks the name first, then adds under the item's id and returns that id. A duplicate
        /// name throws, compared in the current culture without regard to case. A duplicate id
        /// throws ArgumentException from Dictionary.Add.
        /// </summary>
        public string Add(T newItem)
        {
            if (String.IsNullOrEmpty(newItem.Name))
            {
                throw new Exception("Add failed. Cannot add an item with no name");
            }
            if (FindByName(newItem.Name) != null)
            {
                throw new Exception("Add failed. There is a already an item with name: " + newItem.Name);
            }
            dic.Add(newItem.id, newItem);
            return newItem.id;
        }
        public int Count { get { return dic.Count; } }

        /// <summary>
        /// Names come back in the dictionary's enumeration order, which does not follow any sort
        /// order.
        /// </summary>
        public List<string> NameList()
        {
            List<string> nameList = new List<string>();
            foreach (var kvp in dic)
            {
                nameList.Add(kvp.Value.Name);
            }
            return nameList;
        }

        public List<string> IdList()
        {
            return dic.Keys.ToList();
        }

        public List<T> ObjecList()
        {
            return dic.Values.ToList();
        }

        /// <summary>
        /// Matches in the current culture without regard to case, so "Lamp" finds an item named
        /// "LAMP". itemName must not be null once the collection holds an item, because Equals is
        /// called on it.
        /// </summary>
        public T FindByName(String itemName)
        {
            foreach (KeyValuePair<string, T> kvp in dic)
            {
                if (itemName.Equals(kvp.Value.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return kvp.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// The suffix starts at 2, because count is incremented before its first use. For example,
        /// if "Arch" and "Arch(2)" exist, the loop tests "Arch(2)" and then returns "Arch(3)".
        /// </summary>
        public String CreateUniqueName(String baseName)
        {
            T testName = FindByName(baseName);
            if (testName == null)
            {
                return baseName;
            }

            int count = 1;
            String result = String.Empty;
            while (testName != null)
            {
                count++;
                result = baseName + "(" + count + ")";
                testName = FindByName(result);
            }
            return result;
        }
        
        public T FindById(String id)
        {
            T foundItem;
            // The empty check comes first because TryGetValue throws on a null key; a null or
            // empty id simply yields null.
            if (!String.IsNullOrEmpty(id) && dic.TryGetValue(id, out foundItem))
            {
                return foundItem;
            }
            return null;
        }

        /// <summary>
        /// Looks up by id first and falls back to the name only when no item has that id.
        /// </summary>
        public T FindByIdOrName(String id, String itemName)
        {
            T outItem = FindById(id);
            if (outItem == null)
            {
                outItem = FindByName(itemName);
            }
            return outItem;
        }

        public void RemoveName(String itemName)
        {
            T removeItem = FindByName(itemName);
            if (removeItem == null)
            {
                throw new Exception("Delete failed. Can not find an item with name: " + itemName);
            }
            // The item is removed by its id, the dictionary key, after it has been found by name.
            dic.Remove(removeItem.id);
        }

        /// <summary>
        /// The element name is the runtime name of T. WriteXmlObject writes it and CopyName
        /// searches for it, so the two always agree.
        /// </summary>
        public String XmlTag { get { return typeof(T).Name; } }

        /// <summary>
        /// Serializes the item into a string and then reads back the first element with XmlTag into
        /// a fresh instance made by the parameterless constructor. The fresh instance does not get
        /// the id constructor that ReturnNewXmlObject uses. Add throws if newName is empty or
        /// already taken, and in that case the copy is not initialized.
        /// </summary>
        public T CopyName(String itemName, String newName)
        {
            T copyItem = FindByName(itemName);
            if (copyItem == null)
            {
                throw new Exception("Copy failed. Cannot find: " + itemName);
            }

            String itemXml;
            using (StringWriter so = new StringWriter())
            {
                using (XmlWriter xtw = XmlWriter.Create(so))
                {
                    xtw.WriteStartDocument();
                    WriteXmlObject(xtw, copyItem);
                    xtw.WriteEndDocument();
                }
                itemXml = so.ToString();
            }

            T result = null;
            using (StringReader si = new StringReader(itemXml))
            {
                using (XmlReader xsil = XmlReader.Create(si))
                {
                    while (xsil.Read())
                    {
                        // IsStartElement skips the XML declaration. The break stops reading after
                        // the outer element, so any nested elements with the same tag are not read
                        // as separate copies.
                        if (xsil.IsStartElement(XmlTag))
                        {
                            result = new T();
                            ReadXmlAttributes(xsil, result);
                            // Name is set before Add so that Add's emptiness and uniqueness checks
                            // apply to the new name, not the copied one.
                            result.Name = newName;
                            Add(result);
                            result.Init();
                            break;
                        }
                    }
                }
            }
            return result;
        }

        public void Rename(String itemName, String newName)
        {
            // The checks run in this order: blank new name, new name already taken, then source
            // missing. Because matching ignores case, renaming "Lamp" to "LAMP" fails, since the
            // item finds itself. The dictionary key is the id, so renaming needs no re-keying.
            if (String.IsNullOrEmpty(newName))
            {
                throw new Exception("Rename failed. New name cannot be blank.");
            }
            
            if (FindByName(newName) != null)
            {
                throw new Exception("Rename failed. There is a already an item with name: " + newName);
            }

            T renameItem = FindByName(itemName);
            if (renameItem == null)
            {
                throw new Exception("Rename failed. Cannot find item with name: " + itemName);
            }
            renameItem.Name = newName;
        }

        public void ClearCollection()
        {
            dic.Clear();
        }

        /// <summary>
        /// Visits every public read/write property and reads the attribute of the same name. It
        /// does not check XmlIgnore, but WriteXmlObject writes no attribute for those properties,
        /// so they keep their defaults. Convert parses with the current culture, the same culture
        /// that ToString uses when writing.
        /// </summary>
        private void ReadXmlAttributes(XmlReader reader, T newItem)
        {
            // read properties
            foreach (PropertyInfo item in newItem.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (item.CanRead && item.CanWrite)
                {
                    String attString = reader.GetAttribute(item.Name);
                    // A missing or empty attribute leaves the property at its constructed value.
                    // WriteXmlObject writes null values as empty strings, so a null comes back as
                    // the default.
                    if (!String.IsNullOrEmpty(attString))
                    {
                        if (item.PropertyType.IsEnum)
                        {
                            item.SetValue(newItem, Enum.Parse(item.PropertyType, attString), null);
                        }
                        else if (item.PropertyType == typeof(byte))
                        {
                            item.SetValue(newItem, Convert.ToByte(attString), null);
                        }
                        else if (item.PropertyType == typeof(int))
                        {
                            item.SetValue(newItem, Convert.ToInt32(attString), null);
                        }
                        else if (item.PropertyType == typeof(decimal))
                        {
                            item.SetValue(newItem, Convert.ToDecimal(attString), null);
                        }
                        else if (item.PropertyType == typeof(double))
                        {
                            item.SetValue(newItem, Convert.ToDouble(attString), null);
                        }
                        else if (item.PropertyType == typeof(float))
                        {
                            item.SetValue(newItem, Convert.ToSingle(attString), null);
                        }
                        else if (item.PropertyType == typeof(bool))
                        {
                            item.SetValue(newItem, Convert.ToBoolean(attString), null);
                        }
                        else if (item.PropertyType == typeof(DateTime))
                        {
                            item.SetValue(newItem, Convert.ToDateTime(attString), null);
                        }
                        else if (item.PropertyType == typeof(Color))
                        {
                            // Colors are hex ARGB. "FFFF0000" parses in base 16 to -65536, which
                            // is opaque red in Color.FromArgb.
                            item.SetValue(newItem, Color.FromArgb(Convert.ToInt32(attString, 16)), null);
                        }
                        else
                        {
                            // Any other type gets the raw string, which only fits properties of
                            // type string.
                            item.SetValue(newItem, attString, null);
                        }
                    }
                }
            }

            // read collections
            newItem.ReadXmlCollections(reader);
        }

        /// <summary>
        /// MoveToContent skips any declaration or whitespace, so the reader must end up on the
        /// item's element. T needs a constructor that takes the id as its one argument. The item
        /// goes straight into the dictionary and skips Add's name checks. A repeated id throws
        /// ArgumentException, and a missing id attribute gives a null key, which throws
        /// ArgumentNullException.
        /// </summary>
        public T ReturnNewXmlObject(XmlReader reader)
        {
            reader.MoveToContent();

            String newId = reader.GetAttribute("id");

            T newItem = (T)Activator.CreateInstance(typeof(T), new object[] {newId});

            ReadXmlAttributes(reader, newItem);

            dic.Add(newId, newItem);
            return newItem;
        }

        public void ReadXmlObject(XmlReader reader)
        {
            // Discards the returned item so that the interface's void signature is met.
            ReturnNewXmlObject(reader);
        }

        /// <summary>
        /// Writes the id first, then the properties in reflection order, then the nested
        /// collections inside the same element before closing it.
        /// </summary>
        public void WriteXmlObject(XmlWriter writer, T item)
        {
            writer.WriteStartElement(XmlTag);
            writer.WriteAttributeString("id", item.id);
            foreach (PropertyInfo info in item.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (info.CanRead && info.CanWrite)
                {
                    object[] attributes = info.GetCustomAttributes(false);
                    if (!attributes.Any(a => a is XmlIgnoreAttribute))
                    {
                        object value = info.GetValue(item, null);
                        if (value == null)
                        {
                            // An empty string is written for null, which the reader treats as
                            // "leave the default".
                            writer.WriteAttributeString(info.Name, String.Empty);
                        }
                        else if (info.PropertyType == typeof(Color))
                        {
                            // Format "X" does not pad. Opaque red gives "FFFF0000", but
                            // Color.Transparent gives "FFFFFF" and fully transparent black gives
                            // "0"; base-16 parsing reads both back correctly.
                            writer.WriteAttributeString(info.Name, ((Color)value).ToArgb().ToString("X"));
                        }
                        else
                        {
                            writer.WriteAttributeString(info.Name, value.ToString());
                        }
                    }
                }
            }
            item.WriteXmlCollections(writer);
            writer.WriteEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes the item elements one after another with no wrapper element, so the caller
            // must already have opened an enclosing element.
            foreach (var kvp in dic)
            {
                WriteXmlObject(writer, kvp.Value);
            }
        }

        public void InitCollection()
        {
            foreach (var kvp in dic)
            {
                kvp.Value.Init();
            }
        }
    }
}
