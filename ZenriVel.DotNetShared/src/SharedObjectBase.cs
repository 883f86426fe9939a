using System;
using System.Xml;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// Provides internal representation usually necessary for storing information.
    /// 
    /// After storage, it provides a (hopefully immutable) ID (string internal name).
    /// </summary>
    public abstract class SharedObjectBase
    {
        /// <summary>
        /// passing any empty parameter into newid will automatically generate an ID.
        /// 
        /// Giving a non-empty value will store that value in the ID.
        /// </summary>
        /// <param name="newid"></param>
        public SharedObjectBase(string newid)
        {
            // Empty or null newid produces a new GUID string, so two objects made with empty ids
            // never share one.
            id = string.IsNullOrEmpty(newid) ? Guid.NewGuid().ToString() : newid;
        }

        /// <summary>
        /// The short, unique name for this object.  Usually persistent.  Do not change once you've set it.
        /// </summary>
        public string id { get; private set; }

        /// <summary>
        /// What to call this object for UI representations.  Required, not required to be unique.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Empty virtual base method.  Derived classes can implement to push custom collections out to XML.
        /// </summary>
        /// <param name="writer"></param>
        public virtual void WriteXmlCollections(XmlWriter writer) { }

        /// <summary>
        /// Empty virtual base method.  Derived classes can implement to pull custom collections in from XML.
        /// </summary>
        /// <param name="reader"></param>
        public virtual void ReadXmlCollections(XmlReader reader) { }

        /// <summary>
        /// Base virtual method.  Derivced classes can override for any custom initialization needed when this object
        /// is ready for loading.
        /// </summary>
        public virtual void Init() {}
        
        public override string ToString()
        {
            return Name;
        }
    }
}
