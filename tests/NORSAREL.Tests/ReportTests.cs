/*
 * Each test plays bars and periods into a Harness set up by Harness.EtHours, then reads the report
 * in one of two ways. It either reads the BiasInfo the indicator keeps or builds a fresh report
 * through BuildReport. Report wraps the result and reads its fields by name. Setup slots are read
 * by index: 2 is the IB, 3 the tails, 4 the VA trend and 5 the spike. NoteBias runs parallel to
 * Notes. Zones that the bars would not form are created by reflection from the nested ProfileZone
 * type and added to a record's Zones list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using NinjaTrader.NinjaScript.Indicators.MilaBex;
using Xunit;

namespace NORSAREL.Tests
{
    /// <summary>
    /// The bias report (RefreshReport/BuildReport) on 15 Jan 2025 after a prior day, and the
    /// labels and times it shows. Rows of 10 points keep each day in one or two rows, so no zone
    /// forms that a bar could break; tails and spikes are added to the records directly.
    /// </summary>
    public sealed class ReportTests
    {
        /// <summary>
        /// Both cultures are set to en-US so the English texts, decimal points and AM/PM match the
        /// expected strings; xUnit creates a new instance for each test, so this runs before every
        /// test.
        /// </summary>
        public ReportTests() { CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US"); }

        private static Harness Day()
        {
            // With 40 ticks to a 10-point row, one tick is 0.25, the step the inside-day test
            // relies on.
            var h = new Harness(Harness.EtHours(new DateTime(2025, 1, 15), 18, 17), ticksPerRow: 40);
            // The 24-hour display keeps report times in the HH:mm form that Hm builds.
            h.I.TimeDisplay = NORSARELTimeFormat.H24;
            return h;
        }

        private static DateTime Et(int d, int hour, int min = 0) => Harness.Et(2025, 1, d, hour, min);
        private static string Hm(int hour, int min = 0) => Et(15, hour, min).ToString("HH:mm");

        /// <summary>Prior day: high 108, low 101 overnight; RTH 102–106 (VAH = VAL = 100, its row).</summary>
        private static void PriorDay(Harness h, double shift = 0)
        {
            // The shift moves every price of the prior day, so the same shape can sit 10 points
            // higher.
            h.Period(Et(13, 18), 101 + shift, 108 + shift);
            h.Bar(Et(14, 9, 31), 104 + shift, 106 + shift, 102 + shift, 105 + shift);
            h.Period(Et(14, 10, 30), 103 + shift, 105 + shift);
        }

        private sealed class Report
        {
            private readonly object r;
            public Report(object report) { r = report; }
            /// <summary>
            /// A missing field or a field of another type fails the test with an exception rather
            /// than giving a wrong value.
            /// </summary>
            private T F<T>(string name) => (T)Harness.Get(r, name);
            public int[] Bias => F<int[]>("SetupBias");
            public string[] Names => F<string[]>("SetupTexts");
            public List<string> Notes => F<List<string>>("Notes");
            public List<int> NoteBias => F<List<int>>("NoteBias");
            public int Lead => F<int>("Bias");
            public int LeadSetup => F<int>("LeadSetup");
            public string LeadText => F<string>("LeadText");
            public string Flip => F<string>("FlipText");
        }

        /// <summary>
        /// Reads the report the indicator keeps after the played bars.
        /// </summary>
        private static Report Info(Harness h) => new Report(h.Get("BiasInfo"));
        /// <summary>
        /// Builds a fresh report from the current session and day, so zones or fields set by hand
        /// after the bars are taken into account.
        /// </summary>
        private static Report Build(Harness h) => new Report(h.Call("BuildReport", h.Get("currentSession"), h.Get("currentDay")));

        /// <summary>
        /// Type.GetField called with a name alone finds only public fields.
        /// </summary>
        private static void Put(object owner, string field, object value) => owner.GetType().GetField(field).SetValue(owner, value);

        private static object NewZone(Harness h, string kind, double low, double high, DateTime start)
        {
            // ProfileZone is nested and non-public, so it is looked up on the indicator's type;
            // CreateInstance needs its parameterless constructor.
            Type type = h.I.GetType().GetNestedType("ProfileZone", BindingFlags.NonPublic);
            object z = Activator.CreateInstance(type);
            // Kind is parsed by member name against the field's own enum type, so the test needs
            // no reference to that enum.
            Put(z, "Kind", Enum.Parse(type.GetField("Kind").FieldType, kind));
            Put(z, "Bottom", low);
            Put(z, "Top", high);
            Put(z, "StartTime", start);
            return z;
        }

        /// <summary>
        /// The non-generic IList lets a zone of the nested type be added.
        /// </summary>
        private static void AddZone(object record, object zone) => ((IList)Harness.Get(record, "Zones")).Add(zone);

        [Fact]
        public void IbBreakoutLeadsWithItsFlipTextAndClearsAnEarlierFake()
        {
            var h = Day();
            h.Bar(Et(15, 9, 31), 104, 105, 103, 104.5);
            h.Period(Et(15, 10), 102, 106, 104);        // IB 102–106
            h.Period(Et(15, 10, 30), 104, 107, 105);    // wick above, close inside
            h.Period(Et(15, 11), 103, 106.5, 106.5);    // close above
            // The fake is the 10:30 period, which wicked above 106 but closed back inside.
            string fake = "IB Fake up (" + Hm(10, 30) + ") – counter-move likely";
            Report r = Info(h);
            // NoteBias runs parallel to Notes, and -1 marks the fake as pointing down.
            Assert.Equal(-1, r.NoteBias[r.Notes.IndexOf(fake)]);
            // The 11:00 period has closed above 106, yet the IB slot still shows no bias, so a
            // close is judged only once the following period has been played.
            Assert.Equal(0, r.Bias[2]);

            h.Period(Et(15, 11, 30), 105, 107, 106);
            r = Info(h);
            // The breakout keeps the 11:00 time of the period that closed above, and it removes
            // the fake note.
            Assert.Equal("LONG – close above IB High 106 (" + Hm(11) + ")", r.Names[2]);
            Assert.DoesNotContain(fake, r.Notes);
            Assert.Equal((1, 2), (r.Lead, r.LeadSetup));
            Assert.Equal("IB breakout: close above IB High 106 (" + Hm(11) + ")", r.LeadText);
            // The flip names the opposite IB edge.
            Assert.Equal("flips on close below IB Low 102", r.Flip);
        }

        // Both edges of today's VA must clear the prior day's (VAH = VAL = 100) in the same direction.
        [Theory]
        [InlineData(111, 1, "LONG – VA today higher than yesterday (today 110–110, yesterday 100–100)")]
        [InlineData(104, 0, "– VA today overlapping/mixed (today 100–110, yesterday 100–100)")]
        public void VaTrendAgainstThePriorDayAndOpenOutsideItsRange(double low, int trend, string text)
        {
            var h = Day();
            PriorDay(h);
            // The open of 113 lies above the prior RTH range of 102–106 and above its VA row, so
            // both open notes appear in each case.
            h.Bar(Et(15, 9, 31), 113, 115, low, 114);
            h.Period(Et(15, 10), low + 1, 114);
            h.Period(Et(15, 10, 30), low + 1, 115.5);
            Report r = Info(h);

            // With a low of 111 every price sits in the 110 row, so both VA edges are above 100.
            // With a low of 104 the 100 row joins, VAL stays level and the trend is mixed.
            Assert.Equal((trend, text), (r.Bias[4], r.Names[4]));
            Assert.Equal((trend, trend == 0 ? 0 : 4), (r.Lead, r.LeadSetup));
            Assert.Contains("Open outside the prior-day RTH range – large move expected (V2-S02)", r.Notes);
            Assert.Contains("Open above the prior-day RTH VA (V7-S06)", r.Notes);
        }

        // A new extreme must lie a tick beyond the prior one.
        [Theory]
        [InlineData(108, true)]
        [InlineData(108.25, false)]
        public void InsideDayWhileNeitherPriorExtremeIsTaken(double high, bool inside)
        {
            var h = Day();
            PriorDay(h);
            h.Bar(Et(15, 9, 31), 104, 105, 103, 104);
            // The prior high is 108. A high of 108 only touches it, while 108.25 is one 0.25 tick
            // beyond and takes it.
            h.Period(Et(15, 10), 102, high);
            Report r = Info(h);

            Assert.Equal(inside, r.Notes.Contains("Inside Day: prior-day high 108 and low 101 open (V4-D02)"));
            // The open of 104 sits inside the prior RTH range, so no open-outside note appears.
            Assert.DoesNotContain(r.Notes, n => n.StartsWith("Open outside"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OppositeTailsGiveBalanceUnlessTheIbBroke(bool ibBreakout)
        {
            var h = Day();
            h.Bar(Et(15, 9, 31), 104, 105, 103, 104);
            h.Period(Et(15, 10), 103.5, 104.5);          // IB 103–105, no open drive
            h.Period(Et(15, 10, 30), 103.25, 104.75);
            // Only the breakout case lifts the 11:00 high to 105.5, above the IB high of 105.
            h.Period(Et(15, 11), 103.5, ibBreakout ? 105.5 : 104.5);
            h.Period(Et(15, 11, 30), 104, 107);
            // The tails are added to the current day's record by hand, so the report must be
            // rebuilt with BuildReport to see them.
            AddZone(h.Get("currentDay"), NewZone(h, "BuyingTail", 103, 103.5, Et(15, 9, 30)));
            AddZone(h.Get("currentDay"), NewZone(h, "SellingTail", 106, 107, Et(15, 11, 30)));
            Report r = Build(h);

            if (ibBreakout)
            {
                // With the IB broken, the selling tail alone gives a short, and the lead comes
                // from the IB slot, slot 2.
                Assert.Equal((-1, "SHORT – ST at mark 106–107"), (r.Bias[3], r.Names[3]));
                Assert.Equal(2, r.LeadSetup);
                return;
            }
            // Tails at opposite ends give balance, the value 2, and this slot leads until the IB
            // breaks.
            Assert.Equal((2, "BALANCE – ST at mark 106–107 and counter-BT 103–103.5"), (r.Bias[3], r.Names[3]));
            Assert.Equal((2, 3), (r.Lead, r.LeadSetup));
            Assert.Equal("flips on IB breakout", r.Flip);
        }

        [Fact]
        public void SpikeOpenAgainstTheVaTrendIsATargetInsteadOfBias()
        {
            var h = Day();
            // Shifted by 10, the prior RTH range is 112–116 and its VA row is 110.
            PriorDay(h, 10);
            h.Bar(Et(15, 9, 31), 112.5, 113, 112.5, 112.75);
            // After the open, today trades 104–108, so today's VA row of 100 lies below 110 and
            // the VA trend is short.
            h.Period(Et(15, 10), 105, 108);
            h.Period(Et(15, 10, 30), 104, 107);
            h.Period(Et(15, 11), 104.5, 107);
            // The spike zone goes on the first session record, which holds the prior day.
            AddZone(h.Sessions[0], NewZone(h, "SpikeLow", 111, 112, Et(14, 10, 30)));
            Report r = Build(h);

            Assert.Equal(-1, r.Bias[4]);
            Assert.Equal(0, r.Bias[5]);
            // The open of 112.5 above the zone would point long, against the short VA trend, so
            // the slot carries 0 and names a target instead.
            Assert.Equal("Target instead of bias – Open above spike zone 111–112, VA trend takes priority", r.Names[5]);
            Assert.Equal(0, r.NoteBias[r.Notes.IndexOf("spike zone 111–112 is target (V3-S04)")]);

            // An open below the spike zone agrees with the VA trend and is a bias.
            Put(h.Get("currentSession"), "RthOpenPrice", 110.5);
            // Only RthOpenPrice has changed, and Build reads it without replaying any bars.
            r = Build(h);
            Assert.Equal((-1, "SHORT – Open below spike zone 111–112"), (r.Bias[5], r.Names[5]));
        }

        [Fact]
        public void TimeIn24And12HourForm()
        {
            var h = Day();
            // Each call sets TimeDisplay before formatting, so both forms share one harness.
            string Time(NORSARELTimeFormat form, int hour)
            {
                h.I.TimeDisplay = form;
                return (string)h.Call("FormatTime", new DateTime(2025, 1, 15, hour, 5, 0));
            }
            Assert.Equal("14:05", Time(NORSARELTimeFormat.H24, 14));
            // Midnight shows as 00 in 24-hour form and as 12 AM in 12-hour form.
            Assert.Equal("00:05", Time(NORSARELTimeFormat.H24, 0));
            Assert.Equal("2:05 PM", Time(NORSARELTimeFormat.H12, 14));
            Assert.Equal("12:05 AM", Time(NORSARELTimeFormat.H12, 0));
        }

        [Fact]
        public void ZoneLabelAddsBirthTimeAndTheDateWhenItIsNotTheTagsDay()
        {
            var h = Day();
            object zone = NewZone(h, "BuyingTail", 103, 104, new DateTime(2025, 1, 14, 10, 30, 0));
            string Label() => (string)h.Call("FormatZoneLabel", zone);
            Put(zone, "Label", "BT 14.01.");
            Put(zone, "DayLabel", "14.01.");

            // The 10:30 comes from StartTime while CreatedAt is unset, and no date is added
            // because the day matches DayLabel.
            Assert.Equal("BT 14.01. 10:30", Label());
            Put(zone, "CreatedAt", new DateTime(2025, 1, 15, 9, 0, 0));   // born when created, the next day
            Assert.Equal("BT 14.01. 15.01. 09:00", Label());
            Put(zone, "IsViolated", true);
            // A violated zone ends with "viol.".
            Assert.Equal("BT 14.01. 15.01. 09:00 viol.", Label());
            Put(zone, "Kind", Enum.Parse(zone.GetType().GetField("Kind").FieldType, "POC"));
            Assert.Equal("BT 14.01. viol.", Label());   // levels show no birth time
        }
    }
}
