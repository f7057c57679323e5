/*
 * Checks how Parameter and Monitor store values set from replies: signed parameters sign-extend
 * from their byte size, bit monitors keep one bit, each real change raises ChangedValue with the
 * old and new values, and a monitor's cell text comes from its view type, format and UnitCalc.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace StepGo.Tests
{
    // Values as the drivers' replies set them, and the monitor grid's text.
    public class DriverDataTests
    {
        [Fact]
        public void SignedValuesAreCutToTheirSize()
        {
            var p1 = new Parameter(new ParameterAttribute(1) { SignedType = SignedType.Signed, Size = 1 });
            p1.Value = 0xff;
            var p2 = new Parameter(new ParameterAttribute(2) { SignedType = SignedType.Signed, Size = 2 });
            p2.Value = 0xfffe;
            var u = new Parameter(new ParameterAttribute(3) { Size = 1 });
            u.Value = 0xff;
            // 0xff in one signed byte reads back as -1 and 0xfffe in two as -2, while the unsigned
            // one keeps 255.
            Assert.Equal(-1, p1.Value);
            Assert.Equal(-2, p2.Value);
            Assert.Equal(0xff, u.Value);
        }

        [Fact]
        public void BitMonitorKeepsOnlyItsBit()
        {
            // Here UnitCalc names the bit: 0x08 has bit 3 set, 0x07 does not.
            var m = new Monitor(new MonitorAttribute(1) { ViewType = MonitorViewType.Bit, UnitCalc = 3 });
            m.Value = 0x08;
            Assert.Equal(1, m.Value);
            m.Value = 0x07;
            Assert.Equal(0, m.Value);
        }

        [Fact]
        public void ChangedValueCarriesOldAndNewOnlyOnAChange()
        {
            var p = new Parameter(new ParameterAttribute(1) { Default = 5 });
            var seen = new List<DriverData.ChangedEventArgs>();
            p.ChangedValue += seen.Add;
            p.Value = 9;
            // Setting the same value again raises no event; Old is 5 because the value starts at
            // Default.
            p.Value = 9;
            Assert.Single(seen);
            Assert.Same(p, seen[0].DriverData);
            Assert.Equal(5, seen[0].Old);
            Assert.Equal(9, seen[0].Real);
        }

        [Fact]
        public void UnknownIdStandInReadsWithoutAnAttribute()
        {
            Assert.Equal("0  0", new NullDriverData().ToString());
        }

        private static string Text(MonitorViewType type, string format, double unitCalc, int value)
        {
            var m = new Monitor(new MonitorAttribute(1) { ViewType = type, TextFormat = format, UnitCalc = unitCalc });
            m.Value = value;
            return m.CellData.Text;
        }

        [Fact]
        public void MonitorTextPerViewType()
        {
            string nl = Environment.NewLine;
            // 5 × 0.5 = 2.5 shows as 2 in Real but as 2.5, in the current culture's format, in
            // RealFloat.
            Assert.Equal("2 rpm", Text(MonitorViewType.Real, "{0} rpm", 0.5, 5));
            Assert.Equal(string.Format("{0} A", 2.5), Text(MonitorViewType.RealFloat, "{0} A", 0.5, 5));
            // Value 4 has bit 2 set, so the second name of off,on is shown.
            Assert.Equal("on", Text(MonitorViewType.Bit, "off,on", 2, 4));
            // 5 sets bits 0 and 2, so BitPatern lists ready and alarm, each followed by a comma
            // and a new line.
            Assert.Equal("ready," + nl + "alarm," + nl, Text(MonitorViewType.BitPatern, "ready,busy,alarm", 1, 5));
        }
    }
}
