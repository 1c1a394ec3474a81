using System;
using System.Collections.Generic;

namespace Velrovik.XmlRpc
{
    /// <summary>
    /// Ordered list of XML-RPC values; indexes are zero-based and out-of-range access throws from
    /// List.
    /// </summary>
    public class xrArray
    {
        protected List<xrValue> _List = new List<xrValue>();

        public int Count => _List.Count;

        public xrValue GetItem(int aIndex) => _List[aIndex];

        public void SetItem(int aIndex, xrValue aItem) { _List[aIndex] = aItem; }

        public void Delete(int aIndex) { _List.RemoveAt(aIndex); }
        /// <summary>
        /// Appends a fresh value and returns it so each typed AddItem only sets its payload.
        /// </summary>
        protected xrValue InternalAddItem() { var result = new xrValue(); _List.Add(result); return result; }

        public void AddItem(xrValue aValue) { _List.Add(aValue); }

        public void AddItem (string aValue) { var v = InternalAddItem(); v.AsString = aValue; }

        public void AddItem (int aValue  ) { var v = InternalAddItem(); v.AsInteger = aValue; }

        public void AddItem (double aValue)  { var v = InternalAddItem(); v.AsFloat = aValue; }

        public void AddItem (bool aValue) { var v = InternalAddItem(); v.AsBoolean = aValue; }

        public void AddItem(DateTime aValue) { var v = InternalAddItem(); v.AsDateTime = aValue; }

        public void AddItem (byte[] aValue ) { var v = InternalAddItem(); v.AsByteArray = aValue; }

        public void AddItem (xrStruct aValue  ) { var v = InternalAddItem(); v.AsStruct = aValue; }

        public void AddItem (xrArray aValue) { var v = InternalAddItem(); v.AsArray = aValue; }

        public void Clear() { _List.Clear(); }

        /// <summary>
        /// Recursively clears nested structs and arrays before emptying this list, so shared child
        /// containers are emptied as well.
        /// </summary>
        public void ClearTree () 
        {
            foreach (var i in _List)
                if (i.IsStruct || i.IsArray)
                    i.ClearTree ();
            _List.Clear();
        }
    }
}
