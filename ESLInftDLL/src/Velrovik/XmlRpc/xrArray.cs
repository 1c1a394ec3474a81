/*
 * Ordered list of xrValue items, used for XML-RPC arrays and for request and response parameter
 * lists. The typed AddItem overloads each wrap the input in a fresh xrValue. AddItem(xrValue)
 * stores the given object itself, so later changes to that object show in the array. Items are
 * reached by position, and the serializers walk them from 0 to Count-1, which keeps the wire
 * order.
 */
using System;
using System.Collections.Generic;

namespace Velrovik.XmlRpc
{
    public class xrArray
    {
        protected List<xrValue> _List = new List<xrValue>();

        public int Count
        {
            get { return _List.Count; }
        }

        public xrValue GetItem(int aIndex)
        {
            return _List[aIndex];
        }

        /// <summary>
        /// Replaces an existing slot only. aIndex must be below Count, so this cannot append.
        /// </summary>
        public void SetItem(int aIndex, xrValue aItem)
        {
            _List[aIndex] = aItem;
        }

        public void Delete(int aIndex)
        {
            _List.RemoveAt(aIndex);
        }

        /// <summary>
        /// Appends a blank value and returns it, so the typed overloads can set its type and
        /// content in place.
        /// </summary>
        protected xrValue InternalAddItem()
        {
            xrValue lNew = new xrValue();
            _List.Add(lNew);
            return lNew;
        }

        /// <summary>
        /// Stores the reference given, not a copy. The deserializer passes each finished value in
        /// through this overload.
        /// </summary>
        public void AddItem(xrValue aValue)
        {
            _List.Add(aValue);
        }

        public void AddItem(string aValue)
        {
            xrValue lNew = InternalAddItem();
            lNew.AsString = aValue;
        }

        public void AddItem(int aValue)
        {
            xrValue lNew = InternalAddItem();
            lNew.AsInteger = aValue;
        }

        public void AddItem(double aValue)
        {
            xrValue lNew = InternalAddItem();
            lNew.AsFloat = aValue;
        }

        public void AddItem(bool aValue)
        {
            xrValue lNew = InternalAddItem();
            lNew.AsBoolean = aValue;
        }

        public void AddItem(DateTime aValue)
        {
            xrValue lNew = InternalAddItem();
            lNew.AsDateTime = aValue;
        }

        public void AddItem(byte[] aValue)
        {
            xrValue lNew = InternalAddItem();
            lNew.AsByteArray = aValue;
        }

        public void AddItem(xrStruct aValue)
        {
            xrValue lNew = InternalAddItem();
            lNew.AsStruct = aValue;
        }

        public void AddItem(xrArray aValue)
        {
            xrValue lNew = InternalAddItem();
            lNew.AsArray = aValue;
        }

        public void Clear()
        {
            _List.Clear();
        }

        /// <summary>
        /// Unlike Clear, this also empties every nested struct and array before dropping them. Any
        /// other holder of those containers sees them emptied too.
        /// </summary>
        public void ClearTree()
        {
            foreach (xrValue lValue in _List)
                if (lValue.IsStruct || lValue.IsArray)
                    lValue.ClearTree();

            _List.Clear();
        }
    }
}
