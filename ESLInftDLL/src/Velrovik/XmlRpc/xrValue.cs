/*
 * Tagged holder for one XML-RPC value, where _DataType records which typed field is current. Each
 * As setter clears the previous content, sets the tag and stores the new content. Each As getter
 * returns the content only when the tag matches and throws EClientProgrammer otherwise, so callers
 * should test the Is properties or DataType first. IsNull is a separate flag that no setter
 * changes. Structs and arrays are held by reference, which makes a value the root of a tree that
 * ClearTree empties recursively.
 */
using System;

namespace Velrovik.XmlRpc
{
    public class xrValue
    {
        /// <summary>
        /// Changed only by the As setters and by Clear.
        /// </summary>
        protected xrDataType _DataType;

        /// <summary>
        /// Independent of the type tag. Setting content or calling Clear leaves it unchanged, so a
        /// null-flagged value keeps the flag after it gets new content.
        /// </summary>
        private bool _IsNull;

        #region Datovy obsah

        private string _String;
        private int _Integer;
        private double _Float;
        private bool _Boolean;
        private DateTime _DateTime;
        private byte[] _ByteArray;
        private xrStruct _Struct;
        private xrArray _Array;

        #endregion

        /// <summary>
        /// Resets the tag and drops the reference-type fields. The value-type fields keep their old
        /// contents, but the getters check the tag first, so those contents cannot be read.
        /// </summary>
        public void Clear()
        {
            _DataType = xrDataType.dtNone;
            _String = null;
            _ByteArray = null;
            _Struct = null;
            _Array = null;
        }

        public bool IsNull
        {
            get { return _IsNull; }
            set { _IsNull = value; }
        }

        public xrDataType DataType
        {
            get { return _DataType; }
        }

        /// <summary>
        /// Empties nested containers before clearing this value, so the whole tree below is
        /// emptied, including containers shared with other values.
        /// </summary>
        public void ClearTree()
        {
            if (IsStruct)
                AsStruct.ClearTree();

            if (IsArray)
                AsArray.ClearTree();

            Clear();
        }

        #region As...

        /// <summary>
        /// Shares the string slot and tag with AsString and behaves the same way.
        /// </summary>
        public virtual string AsRawString
        {
            get 
            {
                if (_DataType == xrDataType.dtString)
                    return _String;
                else
                    throw new EClientProgrammer("Item is not a string type");
            }
            set 
            {
                Clear();
                _DataType = xrDataType.dtString;
                _String = value;
            }
        }

        /// <summary>
        /// Setting null still tags the value as a string, so IsString is true and the getter
        /// returns null.
        /// </summary>
        public virtual string AsString
        {
            get
            {
                if (_DataType == xrDataType.dtString)
                    return _String;
                else
                    throw new EClientProgrammer("Item is not a string type");
            }
            set
            {
                Clear();
                _DataType = xrDataType.dtString;
                _String = value;
            }
        }

        /// <summary>
        /// The getter throws on any other tag, including other numeric ones; nothing is converted.
        /// For example, AsInteger on a value set through AsFloat throws.
        /// </summary>
        public virtual int AsInteger
        {
            get
            {
                if (_DataType == xrDataType.dtInteger)
                    return _Integer;
                else
                    throw new EClientProgrammer("Item is not a integer type");
            }
            set
            {
                Clear();
                _DataType = xrDataType.dtInteger;
                _Integer = value;
            }
        }

        public virtual double AsFloat
        {
            get
            {
                if (_DataType == xrDataType.dtFloat)
                    return _Float;
                else
                    throw new EClientProgrammer("Item is not a double type");
            }
            set
            {
                Clear();
                _DataType = xrDataType.dtFloat;
                _Float = value;
            }
        }

        public virtual bool AsBoolean
        {
            get
            {
                if (_DataType == xrDataType.dtBoolean)
                    return _Boolean;
                else
                    throw new EClientProgrammer("Item is not a boolean type");
            }
            set
            {
                Clear();
                _DataType = xrDataType.dtBoolean;
                _Boolean = value;
            }
        }

        /// <summary>
        /// Stored as given. Kind and time zone are not normalized here, and the serializer writes
        /// no zone.
        /// </summary>
        public virtual DateTime AsDateTime
        {
            get
            {
                if (_DataType == xrDataType.dtDateTime)
                    return _DateTime;
                else
                    throw new EClientProgrammer("Item is not a date type");
            }
            set
            {
                Clear();
                _DataType = xrDataType.dtDateTime;
                _DateTime = value;
            }
        }

        /// <summary>
        /// Holds the array it is given, not a copy.
        /// </summary>
        public virtual byte[] AsByteArray
        {
            get
            {
                if (_DataType == xrDataType.dtBase64)
                    return _ByteArray;
                else
                    throw new EClientProgrammer("Item is not a base64 type");
            }
            set
            {
                Clear();
                _DataType = xrDataType.dtBase64;
                _ByteArray = value;
            }
        }

        /// <summary>
        /// The struct is stored by reference. xrResponse.GetFaultValue wraps its fault struct this
        /// way, without copying it.
        /// </summary>
        public virtual xrStruct AsStruct
        {
            get
            {
                if (_DataType == xrDataType.dtStruct)
                    return _Struct;
                else
                    throw new EClientProgrammer("Item is not a struct type");
            }
            set
            {
                Clear();
                _DataType = xrDataType.dtStruct;
                _Struct = value;
            }
        }

        /// <summary>
        /// Stored by reference, like AsStruct.
        /// </summary>
        public virtual xrArray AsArray
        {
            get
            {
                if (_DataType == xrDataType.dtArray)
                    return _Array;
                else
                    throw new EClientProgrammer("Item is not an array type");
            }
            set
            {
                Clear();
                _DataType = xrDataType.dtArray;
                _Array = value;
            }
        }

        #endregion

        #region Is..

        public bool IsArray
        {
            get { return _DataType == xrDataType.dtArray; }
        }

        public bool IsStruct
        {
            get { return _DataType == xrDataType.dtStruct; }
        }

        public bool IsBase64
        {
            get { return _DataType == xrDataType.dtBase64; }
        }

        public bool IsBoolean
        {
            get { return _DataType == xrDataType.dtBoolean; }
        }

        /// <summary>
        /// Tests for dtDateTime, the tag that AsDateTime sets.
        /// </summary>
        public bool IsDate
        {
            get { return _DataType == xrDataType.dtDateTime; }
        }

        public bool IsFloat
        {
            get { return _DataType == xrDataType.dtFloat; }
        }

        /// <summary>
        /// True only when the tag is dtError. None of the setters here produce that tag.
        /// </summary>
        public bool IsError
        {
            get { return _DataType == xrDataType.dtError; }
        }

        public bool IsInteger
        {
            get { return _DataType == xrDataType.dtInteger; }
        }

        public bool IsString
        {
            get { return _DataType == xrDataType.dtString; }
        }

        #endregion
    }
}
