/*
 * Drives the indicator through a harness on one 18:00–17:00 ET session. Each test feeds bars in
 * time order, then reads fields of the private "currentSession" object by name or calls private
 * text builders, to check the Asia, Europe, overnight, Open Range and IB windows, the prior day's
 * references, the phase text and the range text.
 */
using System;
using System.Globalization;
using NinjaTrader.NinjaScript.Indicators.MilaBex;
using Xunit;

namespace NORSAREL.Tests
{
    /// <summary>
    /// UpdateRangeStats/InitRanges on a 24h session (ET 18:00–17:00), and the texts that read them.
    /// Rows of 10 points and prices inside one row: no zone forms that a bar could break.
    /// </summary>
    public sealed class RangeTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test runs under en-US; the expected
        /// texts depend on it, such as "104.5–106" with a point as the decimal separator.
        /// </summary>
        public RangeTests() { CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US"); }

        private static Harness Day(int y, int m, int d)
        {
            // 40 ticks per row make the 10-point rows of the class summary, so all prices used
            // here fall in one row.
            var h = new Harness(Harness.EtHours(new DateTime(y, m, d), 18, 17), ticksPerRow: 40);
            h.I.TimeDisplay = NORSARELTimeFormat.H24;
            return h;
        }

        /// <summary>
        /// Jan(14, 18) is the first minute of the 15 Jan session, which opens at 18:00 the day
        /// before.
        /// </summary>
        private static DateTime Jan(int d, int hour, int min = 0) => Harness.Et(2025, 1, d, hour, min);

        /// <summary>
        /// The field is unboxed straight to T, so T must match its type exactly: reading a double
        /// field as int throws InvalidCastException.
        /// </summary>
        private static T S<T>(Harness h, string field) => (T)Harness.Get(h.Get("currentSession"), field);

        private static void Range(Harness h, string max, string min, double high, double low)
        {
            Assert.Equal(high, S<double>(h, max));
            Assert.Equal(low, S<double>(h, min));
        }

        [Fact]
        public void DaySessionFillsEachRangeFromItsOwnWindow()
        {
            // 15 Jan 2025, standard time everywhere: Asia ends 21:30 ET, Europe is 03:00–04:00 ET.
            var h = Day(2025, 1, 15);
            // Traced: Asia takes the 18:00 and 21:29 bars (106/103). Europe takes 03:00 and 03:59
            // (105.75/104.25). The overnight range takes everything up to 09:29 (108.5/100.5).
            // Bars at a window's end time stay out of it.
            h.Period(Jan(14, 18), 104, 105);        // Asia
            h.Period(Jan(14, 21, 29), 103, 106);    // last Asia minute
            h.Period(Jan(14, 21, 30), 102, 107);
            h.Period(Jan(15, 2, 59), 101.5, 107.5);
            h.Period(Jan(15, 3), 104.25, 105.25);   // Europe
            h.Period(Jan(15, 3, 59), 104.5, 105.75);
            h.Period(Jan(15, 4), 101, 108);
            h.Period(Jan(15, 9, 29), 100.5, 108.5); // last overnight minute
            // The first RTH bar opens at 105, which becomes RthOpenPrice. Its stamp falls in the
            // minute after 09:30, yet RthOpenTime is 09:30.
            h.Bar(Jan(15, 9, 31), 105, 105.5, 104.75, 105.25);
            h.Period(Jan(15, 9, 44), 104.5, 106);   // last Open Range minute, closing at its end
            Assert.True(S<bool>(h, "IsOpenRangeComplete"));
            Assert.False(S<bool>(h, "IsIbComplete"));
            h.Period(Jan(15, 9, 45), 103, 107);
            h.Period(Jan(15, 10, 29), 102.5, 107.25); // last IB minute
            // The IB is 09:30–10:30. Its high is 107.25 from 10:29 and its low is 102.5, so the
            // 10:30 bar (100/109.5) is left out.
            h.Period(Jan(15, 10, 30), 100, 109.5);

            Assert.Equal(105, S<double>(h, "RthOpenPrice"));
            Assert.Equal(Jan(15, 9, 30), S<DateTime>(h, "RthOpenTime"));
            Range(h, "OvernightHigh", "OvernightLow", 108.5, 100.5);
            Range(h, "AsiaHigh", "AsiaLow", 106, 103);
            Range(h, "EuropeHigh", "EuropeLow", 105.75, 104.25);
            Range(h, "OpenRangeHigh", "OpenRangeLow", 106, 104.5);
            Range(h, "IbHigh", "IbLow", 107.25, 102.5);
            foreach (string done in new[] { "IsAsiaComplete", "IsEuropeComplete", "IsOpenRangeComplete", "IsIbComplete" })
                Assert.True(S<bool>(h, done), done);
        }

        // 2025: New York on summer time from 9 March, Germany from 30 March. Europe 09:00–10:00
        // German time and Asia's end 11:30 Tokyo time move by an hour in ET in between.
        [Theory]
        [InlineData(5, 3, 21)]
        [InlineData(12, 4, 22)]
        public void WindowsFollowTheirOwnZonesClock(int day, int europeHour, int asiaEndHour)
        {
            var h = Day(2025, 3, day);
            // The first bar is at the session start, 18:00 on the previous day.
            h.Period(Harness.Et(2025, 3, day - 1, 18), 104, 105);
            h.Period(Harness.Et(2025, 3, day, 3, 30), 101, 108);
            h.Period(Harness.Et(2025, 3, day, 5), 102, 106);

            // Europe opens at 09:00 German time. On 5 March that is 03:00 ET (6 hours'
            // difference); on 12 March it is 04:00 ET (5 hours). Asia's end, 11:30 Tokyo time, is
            // 21:30 or 22:30 ET on the evening before.
            Assert.Equal(Harness.Et(2025, 3, day, europeHour), S<DateTime>(h, "EuropeRangeStart"));
            Assert.Equal(Harness.Et(2025, 3, day, europeHour + 1), S<DateTime>(h, "EuropeRangeEnd"));
            Assert.Equal(Harness.Et(2025, 3, day - 1, asiaEndHour, 30), S<DateTime>(h, "AsiaRangeEnd"));
            Assert.Equal(Harness.Et(2025, 3, day, 9, 30), S<DateTime>(h, "RthOpenTime"));
            // The 03:30 ET bar is in the window only before the gap; a window without prices
            // stays open at its start values.
            bool inside = europeHour == 3;
            Assert.Equal(inside, S<bool>(h, "IsEuropeComplete"));
            // On 12 March the window is 04:00–05:00, so the 05:00 bar falls at its end and leaves
            // it empty.
            Assert.Equal(inside ? 108 : double.MinValue, S<double>(h, "EuropeHigh"));
        }

        [Fact]
        public void DataFromTheRthOpenHaveNoOvernightRange()
        {
            var h = Day(2025, 1, 15);
            // Only an RTH bar is fed, with nothing before 09:30.
            h.Bar(Jan(15, 9, 31), 105, 105.5, 104.75, 105.25);
            Assert.False(S<bool>(h, "HasOvernightRange"));
        }

        [Fact]
        public void NewSessionTakesThePriorDaysReferences()
        {
            // One-point rows: the prior RTH profile (two periods on rows 100 and 101) has VAH 101, VAL 100.
            var h = new Harness(Harness.EtHours(new DateTime(2025, 1, 15), 18, 17));
            // The 13 Jan 18:00 to 14 Jan 17:00 session gives prior high/low 102.75/99 and prior
            // RTH 101.75/100. The 14 Jan 18:00 bar starts the new session, which takes them over.
            h.Period(Jan(13, 18), 99, 102.75);
            h.Period(Jan(14, 9, 30), 100, 101.75);
            h.Period(Jan(14, 10, 30), 100, 101.75);
            h.Period(Jan(14, 18), 100.5, 101);

            Range(h, "PriorHigh", "PriorLow", 102.75, 99);
            Range(h, "PriorRthHigh", "PriorRthLow", 101.75, 100);
            Range(h, "PriorRthVah", "PriorRthVal", 101, 100);
        }

        [Fact]
        public void PhaseFollowsRthOpenIbAndClose()
        {
            var h = Day(2025, 1, 15);
            string Phase() => (string)h.Call("DescribePhase", h.Get("currentSession"));
            // Formats the expected times the same way as the texts under the H24 display.
            string Hm(int hour, int min) => Jan(15, hour, min).ToString("HH:mm");

            h.Period(Jan(15, 9), 104, 105);
            Assert.Equal("Phase: before RTH open (" + Hm(9, 30) + ") – IB/Open components inactive", Phase());
            h.Period(Jan(15, 9, 30), 104, 105);
            Assert.Equal("Phase: RTH, IB running until " + Hm(10, 30), Phase());
            h.Period(Jan(15, 10, 30), 104, 105);
            Assert.Equal("Phase: RTH", Phase());
            h.Period(Jan(15, 16, 15), 104, 105);
            Assert.Equal("Phase: after RTH close (" + Hm(16, 15) + ")", Phase());
        }

        [Theory]
        [InlineData(true, 106.25, ", price above", 1)]
        [InlineData(true, 104.25, ", price below", -1)]
        [InlineData(true, 106, ", price in range", 0)]
        [InlineData(false, 107, " (running)", 0)]
        public void RangeTextPlacesThePrice(bool complete, double price, string tail, int position)
        {
            var h = Day(2025, 1, 15);
            // The eighth argument, the price position, starts at 0 and is read back after the
            // call. A price equal to the high counts as in range. A running range reports position
            // 0 even when the price is above its high.
            var args = new object[] { "Open Range", complete, new DateTime(2025, 1, 15, 9, 30, 0), new DateTime(2025, 1, 15, 9, 45, 0), 106.0, 104.5, price, 0 };
            Assert.Equal("Open Range 09:30–09:45: 104.5–106" + tail, h.Call("FormatRangeText", args));
            Assert.Equal(position, args[7]);
        }
    }
}
