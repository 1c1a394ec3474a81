/*
 * Turns XML-RPC value markup into xrValue trees, handling one XmlReader node per Deserialize call;
 * subclasses drive the reader and collect results from the shared fields. Text nodes set _Text.
 * Closing type elements convert _Text into _Value, closing name elements copy it into _Name, and
 * closing value and member elements attach _Value to the current container. Opening an array or
 * struct pushes the current container and member name onto a stack and starts a new container.
 * Closing it wraps that container as _Value and restores the outer pair.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace Velrovik.XmlRpc
{
    public class xrDeserializer : xrTokens
    {
        /// <summary>
        /// Array or struct being filled. It is null at the outermost level, where a finished value
        /// simply stays in _Value for the caller.
        /// </summary>
        private object _Container;
        private Stack<Context> _Stack;
        protected xrValue _Value;
        /// <summary>
        /// Text of the most recent text node. It is not cleared on closing tags, only when a value
        /// element opens.
        /// </summary>
        protected string _Text;
        protected string _Name;
        
        private DateTimeFormatInfo _DateFormat = new DateTimeFormatInfo();

        public xrDeserializer()
        {
            // Makes the "F" standard specifier in ParseExact mean ISO_DATETIME. A new
            // DateTimeFormatInfo is culture-independent, so the current culture does not affect
            // parsing.
            _DateFormat.FullDateTimePattern = ISO_DATETIME;
            _Stack = new Stack<Context>();
        }

        /// <summary>
        /// Saved outer container and its pending member name. Saving the name keeps a nested
        /// struct's own member names from overwriting the name the outer member will use.
        /// </summary>
        private struct Context
        {
            public string Name;
            public object Container;
        }

        protected void Deserialize(XmlReader aReader)
        {
            switch (aReader.NodeType)
            {
                case XmlNodeType.Element:
                    switch (aReader.Name)
                    {
                        // Resetting here makes a value element with no type element end up as a
                        // string of its text, or as a null-flagged empty string when it has none.
                        case VALUE:
                            _Value = null;
                            _Text = null;
                            break;

                        case ARRAY:
                            PushContext();
                            _Container = new xrArray();
                            break;

                        case STRUCT:
                            PushContext();
                            _Container = new xrStruct();
                            break;
                    }

                    break;

                case XmlNodeType.EndElement:

                    short lShortValue;
                    double lDoubleValue;
                    int lIntValue;

                    switch (aReader.Name)
                    {
                        case ARRAY:
                            if (_Container is xrArray)
                            {
                                _Value = new xrValue();
                                _Value.AsArray = (xrArray)_Container;
                                PopContext();
                            }
                            break;

                        case BASE64:
                            _Value = new xrValue();
                            _Value.AsByteArray = Convert.FromBase64String(_Text);
                            break;

                        case BOOLEAN:
                            _Value = new xrValue();
                            // Only the number 1 gives true. "0", other numbers, non-numeric text
                            // such as "true", and a missing text node all give false.
                            if (short.TryParse(_Text, out lShortValue))
                                _Value.AsBoolean = lShortValue == 1;
                            else
                                _Value.AsBoolean = false;
                            break;

                        case DATETIME:
                            _Value = new xrValue();
                            // The text must match the pattern exactly, with a literal T between
                            // date and time and no zone suffix; anything else makes ParseExact
                            // throw.
                            _Value.AsDateTime = DateTime.ParseExact(_Text, "F", _DateFormat);
                            break;

                        case DOUBLE:
                            _Value = new xrValue();
                            // Invariant culture reads a dot as the decimal point whatever the
                            // current culture, e.g. "2.5" reads as 2.5. Unparseable text becomes
                            // 0.
                            if (double.TryParse(_Text, NumberStyles.Float, CultureInfo.InvariantCulture, out lDoubleValue))
                                _Value.AsFloat = lDoubleValue;
                            else
                                _Value.AsFloat = 0;
                            break;

                        case INT:
                        case INT_ALT:
                            _Value = new xrValue();
                            // Parsed with the current culture. Non-numeric text, or a number out
                            // of int range, becomes 0 rather than failing.
                            if (int.TryParse(_Text, out lIntValue))
                                _Value.AsInteger = lIntValue;
                            else
                                _Value.AsInteger = 0;
                            break;

                        case STRING:
                            _Value = new xrValue();
                            // For <string></string> no text node occurs, and _Text was cleared
                            // when the value opened, so the stored string is null.
                            _Value.AsString = _Text;
                            break;

                        case STRUCT:
                            if (_Container is xrStruct)
                            {
                                _Value = new xrValue();
                                _Value.AsStruct = (xrStruct)_Container;
                                PopContext();
                            }
                            break;

                        case NAME:
                            _Name = _Text;
                            break;

                        case VALUE:
                            if (_Value == null)
                            {
                                // XML-RPC reads plain text without a type element as a string.
                                _Value = new xrValue();
                                _Value.AsString = _Text ?? string.Empty;
                                _Value.IsNull = _Text == null;
                            }

                            // Inside an array the value is appended now. Inside a struct it waits
                            // for the member to close, and at the top level it stays in _Value.
                            if (_Container != null && _Container is xrArray)
                                ((xrArray)_Container).AddItem(_Value);
                            break;

                        case MEMBER:
                            // Pairs _Name with the value just closed. A member repeating an
                            // earlier name makes the struct's Add throw.
                            if (_Container != null && _Container is xrStruct)
                                ((xrStruct)_Container).AddItem(_Name, _Value);

                            _Name = null;
                            break;
                    }

                    break;

                case XmlNodeType.Text:
                    _Text = aReader.Value;
                    break;

                case XmlNodeType.Attribute:
                    break;
            }
        }

        private void PushContext()
        {
            Context lContext;

            lContext.Name = _Name;
            lContext.Container = _Container;

            _Stack.Push(lContext);
        }

        private void PopContext()
        {
            Context lCurr = _Stack.Pop();
            _Name = lCurr.Name;
            _Container = lCurr.Container;
        }
    }
}
