/*
 * Keyed collection of xrValue members for XML-RPC structs, backed by a dictionary so each key
 * occurs only once. The typed AddItem overloads create a fresh value, set its content and optional
 * null flag, and return it. AddItem(string, xrValue) stores the given object itself. A missing key
 * makes lookups return null and removals or replacements do nothing, while adding an existing key
 * throws. Serializers walk the members by index through GetKey and then fetch each one by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrovik.XmlRpc
{
    public class xrStruct
    {
        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key and ArgumentNullException on a
        /// null key, so every add path here rejects both.
        /// </summary>
        private Dictionary<string, xrValue> _KeyList = new Dictionary<string,xrValue>();

        private xrValue InternalAddItem(string aKey)
        {
            xrValue lItem = new xrValue();
            _KeyList.Add(aKey, lItem);
            return lItem;
        }

        public bool KeyExists(string aKey)
        {
            return _KeyList.ContainsKey(aKey);
        }

        public int Count
        {
            get { return _KeyList.Count; }
        }

        public string GetKey(int aIndex)
        {
            // Keys has no index, so ElementAt walks the key sequence up to aIndex on each call. An
            // index at or beyond Count throws.
            return _KeyList.Keys.ElementAt(aIndex);
        }

        /// <summary>
        /// Returns null for a missing key rather than throwing, so callers must check before using
        /// the result.
        /// </summary>
        public xrValue GetItem(string aKey)
        {
            xrValue lItem = null;

            if (_KeyList.ContainsKey(aKey))
                lItem = _KeyList[aKey];

            return lItem;
        }

        /// <summary>
        /// Replaces only a key already present. A missing key is ignored, so this never adds a
        /// member.
        /// </summary>
        public void SetItem(string aKey, xrValue aItem)
        {
            if (_KeyList.ContainsKey(aKey))
                _KeyList[aKey] = aItem;
        }

        /// <summary>
        /// Removing a missing key does nothing.
        /// </summary>
        public void Delete(string aKey)
        {
            if (_KeyList.ContainsKey(aKey))
                _KeyList.Remove(aKey);
        }

        public void Clear()
        {
            _KeyList.Clear();
        }

        /// <summary>
        /// Also empties every nested struct and array before dropping them. Anyone else holding
        /// those containers sees them emptied.
        /// </summary>
        public void ClearTree()
        {
            foreach (xrValue lValue in _KeyList.Values)
                if (lValue.IsStruct || lValue.IsArray)
                    lValue.ClearTree();

            _KeyList.Clear();
        }

        /// <summary>
        /// Stores aValue itself. A null value is accepted and stored as an empty, null-flagged
        /// value, so reading the member's type never meets null.
        /// </summary>
        public void AddItem(string aKey, xrValue aValue)
        {
            _KeyList.Add(aKey, aValue ?? new xrValue { IsNull = true });
        }

        /// <summary>
        /// The two-argument overloads pass false, so values added without the flag are never
        /// null-flagged.
        /// </summary>
        public xrValue AddItem(string aKey, string aValue)
        {
            return AddItem(aKey, aValue, false);
        }

        /// <summary>
        /// aIsNull only sets the flag, and the content is stored either way: AddItem("k", "x",
        /// true) keeps "x" with IsNull true.
        /// </summary>
        public xrValue AddItem(string aKey, string aValue, bool aIsNull)
        {
            xrValue lNew = InternalAddItem(aKey);
            lNew.AsString = aValue;
            lNew.IsNull = aIsNull;
            return lNew;
        }

        public xrValue AddItem(string aKey, double aValue)
        {
            return AddItem(aKey, aValue, false);
        }

        public xrValue AddItem(string aKey, double aValue, bool aIsNull)
        {
            xrValue lNew = InternalAddItem(aKey);
            lNew.AsFloat = aValue;
            lNew.IsNull = aIsNull;
            return lNew;
        }

        public xrValue AddItem(string aKey, int aValue)
        {
            return AddItem(aKey, aValue, false);
        }

        public xrValue AddItem(string aKey, int aValue, bool aIsNull)
        {
            xrValue lNew = InternalAddItem(aKey);
            lNew.AsInteger = aValue;
            lNew.IsNull = aIsNull;
            return lNew;
        }

        public xrValue AddItem(string aKey, xrArray aValue)
        {
            return AddItem(aKey, aValue, false);
        }

        /// <summary>
        /// The array is stored by reference, so later changes to it show in this member.
        /// </summary>
        public xrValue AddItem(string aKey, xrArray aValue, bool aIsNull)
        {
            xrValue lNew = InternalAddItem(aKey);
            lNew.AsArray = aValue;
            lNew.IsNull = aIsNull;
            return lNew;
        }

        public xrValue AddItem(string aKey, bool aValue)
        {
            return AddItem(aKey, aValue, false);
        }

        public xrValue AddItem(string aKey, bool aValue, bool aIsNull)
        {
            xrValue lNew = InternalAddItem(aKey);
            lNew.AsBoolean = aValue;
            lNew.IsNull = aIsNull;
            return lNew;
        }

        public xrValue AddItem(string aKey, DateTime aValue)
        {
            return AddItem(aKey, aValue, false);
        }

        public xrValue AddItem(string aKey, DateTime aValue, bool aIsNull)
        {
            xrValue lNew = InternalAddItem(aKey);
            lNew.AsDateTime = aValue;
            lNew.IsNull = aIsNull;
            return lNew;
        }

        public xrValue AddItem(string aKey, xrStruct aValue)
        {
            return AddItem(aKey, aValue, false);
        }

        public xrValue AddItem(string aKey, xrStruct aValue, bool aIsNull)
        {
            xrValue lNew = InternalAddItem(aKey);
            lNew.AsStruct = aValue;
            lNew.IsNull = aIsNull;
            return lNew;
        }

        public xrValue AddItem(string aKey, byte[] aValue)
        {
            return AddItem(aKey, aValue, false);
        }

        public xrValue AddItem(string aKey, byte[] aValue, bool aIsNull)
        {
            xrValue lNew = InternalAddItem(aKey);
            lNew.AsByteArray = aValue;
            lNew.IsNull = aIsNull;
            return lNew;
        }
    }
}
