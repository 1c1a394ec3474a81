/*
 * Checks that ExceptionProtocol.Read walks an exception and its inner exceptions outer first,
 * raising ExceptionMessage once per level with that level's message and its Data entries.
 */
using System;
using System.Collections.Generic;
using Velrovik.Utility.ExceptionBase;
using Xunit;

namespace Velrovik.Tests
{
    public class ExceptionProtocolTests
    {
        [Fact]
        public void Read_ReportsEachLevelWithItsData()
        {
            var inner = new InvalidOperationException("innen");
            inner.Data["Schlüssel"] = "Wert";
            var protocol = new ExceptionProtocol(new Exception("aussen", inner));
            var lines = new List<string>();
            protocol.ExceptionMessage += lines.Add;

            protocol.Read();

            Assert.Equal(2, lines.Count);
            Assert.StartsWith("Exception detail -> aussen", lines[0]);
            Assert.StartsWith("Exception detail -> innen", lines[1]);
            // Data entries are reported per level: the key follows "Key: " and the value goes on a
            // new tab-indented line after "Value: ".
            Assert.Contains("Key: Schlüssel\n\tValue: Wert", lines[1]);

            // without a subscriber nobody is told, and nothing fails
            new ExceptionProtocol(new Exception("aussen", inner)).Read();
        }
    }
}
