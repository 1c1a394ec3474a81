/*
 * Round-trips XML-RPC requests, responses and faults through the xr serializers and deserializers,
 * and reads hand-written responses that use the i4 type or a value without a type element.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Velrovik.XmlRpc;
using Xunit;

namespace Velrovik.Tests
{
    public class XmlRpcTests
    {
        /// <summary>
        /// One struct with an array of int and string, bytes including 0 and 255, a date with time,
        /// both booleans and a double, so each value type is written and read back.
        /// </summary>
        private static xrStruct Sample()
        {
            var inner = new xrArray();
            inner.AddItem(7);
            inner.AddItem("sieben");
            var sample = new xrStruct();
            sample.AddItem("Liste", inner);
            sample.AddItem("Daten", new byte[] { 0, 1, 254, 255 });
            sample.AddItem("Datum", new DateTime(2026, 12, 14, 6, 30, 15));
            sample.AddItem("Ja", true);
            sample.AddItem("Nein", false);
            sample.AddItem("Zahl", 2.5);
            return sample;
        }

        private static void AssertSample(xrValue value)
        {
            xrStruct sample = value.AsStruct;
            // Six members: a lost or extra member on the way back fails the count.
            Assert.Equal(6, sample.Count);
            Assert.Equal(7, sample.GetItem("Liste").AsArray.GetItem(0).AsInteger);
            Assert.Equal("sieben", sample.GetItem("Liste").AsArray.GetItem(1).AsString);
            Assert.Equal(new byte[] { 0, 1, 254, 255 }, sample.GetItem("Daten").AsByteArray);
            Assert.Equal(new DateTime(2026, 12, 14, 6, 30, 15), sample.GetItem("Datum").AsDateTime);
            Assert.True(sample.GetItem("Ja").AsBoolean);
            Assert.False(sample.GetItem("Nein").AsBoolean);
            Assert.Equal(2.5, sample.GetItem("Zahl").AsFloat);
        }

        [Fact]
        public void Request_ComesBackEqual()
        {
            var request = new xrRequest { MethodName = "Licensing.RegisterClient" };
            request.Parameter.AddItem(Sample());
            request.Parameter.AddItem("zweiter");
            var withNull = new xrStruct();
            // A member whose value is null must come back with IsNull set.
            withNull.AddItem("Leer", (xrValue)null);
            request.Parameter.AddItem(withNull);

            // written under a culture whose time separator is not ':'
            var stream = new MemoryStream();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under this culture a culture-dependent time would contain dots; the reader gets
                // the same date only if the writer uses a fixed format.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE") { DateTimeFormat = { TimeSeparator = "." } };
                new xrRequestSerializer().Serialize(request, stream, Encoding.UTF8);
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            // Reading goes through a new stream over the written bytes, since the writing stream
            // stands at its end.
            xrRequest back = new xrRequestDeserializer().Deserialize(new MemoryStream(stream.ToArray()), Encoding.UTF8);

            Assert.Equal("Licensing.RegisterClient", back.MethodName);
            // Parameters keep their order: the struct, the string, then the struct with the null
            // member.
            Assert.Equal(3, back.Parameter.Count);
            AssertSample(back.Parameter.GetItem(0));
            Assert.Equal("zweiter", back.Parameter.GetItem(1).AsString);
            Assert.True(back.Parameter.GetItem(2).AsStruct.GetItem("Leer").IsNull);
        }

        [Fact]
        public void Response_AndFault_ComeBackEqual()
        {
            var response = new xrResponse();
            response.Parameter.AddItem(Sample());
            AssertSample(RoundTrip(response).Parameter.GetItem(0));

            var fault = new xrResponse();
            // A fault carries a code and a message instead of parameters; IsError, ErrorCode and
            // ErrorMsg read them back.
            fault.SetError(700, "Auftrag noch nicht fertig.");
            xrResponse back = RoundTrip(fault);
            Assert.True(back.IsError);
            Assert.Equal(700, back.ErrorCode);
            Assert.Equal("Auftrag noch nicht fertig.", back.ErrorMsg);

            // XML-RPC's other name for int, as a server may write its fault code
            back = new xrResponseDeserializer().Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(
                "<methodResponse><fault><value><struct><member><name>faultCode</name><value><i4>700</i4></value></member>"
                + "<member><name>faultString</name><value><string>nicht fertig</string></value></member></struct></value></fault></methodResponse>")), Encoding.UTF8);
            Assert.Equal(700, back.ErrorCode);

            // a value without a type element is a string
            back = new xrResponseDeserializer().Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(
                "<methodResponse><params><param><value>Klartext</value></param></params></methodResponse>")), Encoding.UTF8);
            // In XML-RPC a value holding only text is a string.
            Assert.Equal("Klartext", back.Parameter.GetItem(0).AsString);
        }

        /// <summary>
        /// Serializes to memory and deserializes from a fresh stream, so each response test checks
        /// writer and reader together.
        /// </summary>
        private static xrResponse RoundTrip(xrResponse response)
        {
            var stream = new MemoryStream();
            new xrResponseSerializer().Serialize(response, stream, Encoding.UTF8);
            return new xrResponseDeserializer().Deserialize(new MemoryStream(stream.ToArray()), Encoding.UTF8);
        }
    }
}
