using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrovik.XmlRpc
{
    /// <summary>
    /// Keyed XML-RPC struct; keys are unique and case-sensitive, with the Dictionary default
    /// comparer.
    /// </summary>
    public class xrStruct
    {
        private Dictionary<string, xrValue> _KeyList = new Dictionary<string, xrValue>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key, so every AddItem overload
        /// rejects keys that are already present.
        /// </summary>
        private xrValue InternalAddItem(string aKey) { var result = new xrValue(); _KeyList.Add(aKey, result); return result; }

        public bool KeyExists(string aKey) { return _KeyList.ContainsKey(aKey); }

        public int Count => _KeyList.Count;

        /// <summary>
        /// Index order follows Dictionary enumeration, which is not guaranteed to be insertion
        /// order after deletes.
        /// </summary>
        public string GetKey (int aIndex) => _KeyList.Keys.ElementAt(aIndex);

        /// <summary>
        /// An unknown key returns null rather than throwing.
        /// </summary>
        public xrValue GetItem(string aKey) { xrValue result = null; if (_KeyList.ContainsKey(aKey)) result = _KeyList[aKey]; return result; }

        /// <summary>
        /// SetItem only replaces existing keys; an unknown key is silently ignored, not added.
        /// </summary>
        public void SetItem(string aKey, xrValue aItem) { if (_KeyList.ContainsKey(aKey)) _KeyList[aKey] = aItem; }

        public void Delete(string aKey) { if (_KeyList.ContainsKey(aKey)) _KeyList.Remove(aKey); }

        public void Clear() { _KeyList.Clear(); }

        public void ClearTree()
        {
            foreach (var i in _KeyList.Values)
                if (i.IsStruct || i.IsArray )
                    i.ClearTree();
            _KeyList.Clear();
        }

        public void AddItem(string aKey, xrValue aValue) { _KeyList.Add(aKey, aValue); }

        public xrValue AddItem(string aKey, string aValue) => AddItem(aKey, aValue, false);

        /// <summary>
        /// IsNull is set after the value, so a true flag marks the entry null while keeping the
        /// assigned value.
        /// </summary>
        public xrValue AddItem(string aKey, string aValue, bool aIsNull) 
        {   
            var v = InternalAddItem(aKey); 
            v.AsString = aValue; 
            v.IsNull    = aIsNull;
            return v; 
         }

        public xrValue AddItem(string aKey, double aValue) => AddItem(aKey, aValue, false);

        public xrValue AddItem(string aKey, double aValue , bool aIsNull)  
        { 
            var v = InternalAddItem(aKey); 
            v.AsFloat = aValue;
            v.IsNull = aIsNull;
            return v;
        }

        public xrValue AddItem(string aKey, int aValue) => AddItem(aKey, aValue, false);

        public xrValue  AddItem(string aKey, int aValue, bool aIsNull) 
        { 
            var v = InternalAddItem(aKey); 
            v.AsInteger = aValue;
            v.IsNull = aIsNull;
            return v;
        }
        public xrValue AddItem(string aKey, xrArray aValue) => AddItem(aKey, aValue, false);

        public xrValue AddItem(string aKey, xrArray aValue, bool aIsNull) 
        {
            var v = InternalAddItem(aKey); 
            v.AsArray = aValue;
            v.IsNull = aIsNull;
            return v;
        }
        public xrValue AddItem(string aKey, bool aValue) => AddItem(aKey, aValue, false);


        public xrValue AddItem(string aKey, bool aValue, bool aIsNull) 
        {
            var v = InternalAddItem(aKey); 
            v.AsBoolean = aValue;
            v.IsNull = aIsNull;
            return v;
        }

        public xrValue AddItem(string aKey, DateTime aValue ) => AddItem(aKey, aValue, false);

        public xrValue AddItem(string aKey, DateTime aValue, bool aIsNull) 
        {
            var v = InternalAddItem(aKey);
            v.AsDateTime = aValue;
            v.IsNull = aIsNull;
            return v;
        }

        public xrValue AddItem(string aKey, xrStruct aValue) => AddItem (aKey, aValue, false);

        public xrValue AddItem(string aKey, xrStruct aValue, bool aIsNull) 
        {
            var v = InternalAddItem(aKey); 
            v.AsStruct = aValue;
            v.IsNull = aIsNull;
            return v;
        }
        public xrValue AddItem(string aKey, byte[] aValue) => AddItem(aKey, aValue, false);

        public xrValue AddItem(string aKey, byte[] aValue, bool aIsNull) 
        {
            var v = InternalAddItem(aKey); 
            v.AsByteArray = aValue;
            v.IsNull = aIsNull;
            return v;
        }
    }
}
