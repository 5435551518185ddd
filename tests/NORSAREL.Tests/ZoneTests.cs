/*
 * Tests the NORSAREL indicator's zones by feeding sessions of 30-minute periods from 09:00 and
 * reading its private types, fields and methods by reflection. ZoneKit builds a session with
 * Session, plays one bar per period from compact "low-high:close" strings with Play, and closes
 * the session with End. It can also assemble ProfileZone and SessionRecord objects by hand and
 * append them to the indicator's private sessions list. Shaped-session tests check which zone
 * kinds form, at which prices and when. Rule tests call private methods directly on hand-made
 * zones and compare fields set by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript.Indicators.MilaBex;
using Xunit;
using Ind = NinjaTrader.NinjaScript.Indicators.MilaBex.NORSAREL;

namespace NORSAREL.Tests
{
    /// <summary>Shaped sessions from 09:00 and the indicator's private types, for ZoneTests and ProfileTests.</summary>
    internal static class ZoneKit
    {
        public static readonly DateTime Day = new DateTime(2024, 3, 4, 9, 0, 0);

        /// <summary>A session of the given number of 30-minute periods from 09:00.</summary>
        public static Harness Session(int periods, Action<Ind> setup = null)
        {
            // The session ends 30 minutes per period after 09:00, so Session(4) spans 09:00 to
            // 11:00 and End(h, 4, ...) stamps its closing bar at 11:00.
            var h = new Harness(new TradingHours("D", Day.TimeOfDay, Day.TimeOfDay + TimeSpan.FromMinutes(30 * periods)));
            setup?.Invoke(h.I);
            return h;
        }

        /// <summary>One bar per period from period first: "low-high:close" (close defaults to high).</summary>
        public static void Play(Harness h, int first, string periods)
        {
            foreach (string p in periods.Split(' '))
            {
                // Each token splits on '-' and ':', so "96-104:102" gives [96, 104, 102] and
                // prices cannot be negative. The invariant culture keeps "103.75" parsing the same
                // on any machine. Without a close, NaN is passed on.
                double[] v = p.Split('-', ':').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                // first++ moves each following token to the next period, so "a b c" from period 2
                // lands at 10:00, 10:30 and 11:00.
                h.Period(Day.AddMinutes(30 * first++), v[0], v[1], v.Length > 2 ? v[2] : double.NaN);
            }
        }

        /// <summary>The bar stamped at the end of period count - 1, which closes a session of count periods.</summary>
        public static void End(Harness h, int count, double price) => h.Bar(Day.AddMinutes(30 * count), price, price, price, price);

        /// <summary>
        /// Renders a zone as "Kind Bottom-Top@HH:mm", the form the expected strings in the theories
        /// are written in.
        /// </summary>
        public static string Show(Zone z) => string.Format(CultureInfo.InvariantCulture, "{0} {1}-{2}@{3:HH:mm}", z.Kind, z.Bottom, z.Top, z.StartTime);

        public static object New(string type, params object[] fields)
        {
            // Passing true lets Activator use a non-public parameterless constructor. A misspelt
            // type name makes GetNestedType return null, and CreateInstance then throws.
            object o = Activator.CreateInstance(typeof(Ind).GetNestedType(type, BindingFlags.NonPublic), true);
            // fields alternates name and value, so an odd count runs past the end of the array.
            for (int i = 0; i < fields.Length; i += 2)
                Put(o, (string)fields[i], fields[i + 1]);
            return o;
        }

        public static void Put(object o, string field, object value)
        {
            FieldInfo f = o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // An enum field given as a string is parsed by member name, so tests can write
            // "BuyingTail". Any other value is stored as given. An unknown field name leaves f
            // null and fails here.
            f.SetValue(o, value is string s && f.FieldType.IsEnum ? Enum.Parse(f.FieldType, s) : value);
        }

        /// <summary>A ProfileZone from lower to upper price.</summary>
        public static object Zone(string kind, double lower, double upper, params object[] fields) =>
            New("ProfileZone", new object[] { "Kind", kind, "Bottom", lower, "Top", upper, "Id", kind + lower }.Concat(fields).ToArray());

        /// <summary>A session record holding the zones, added to the indicator's sessions.</summary>
        public static object Record(Harness h, bool running, params object[] zones)
        {
            object record = New("SessionRecord", "IsRunning", running);
            foreach (object z in zones)
                ((IList)Harness.Get(record, "Zones")).Add(z);
            ((IList)h.Get("sessions")).Add(record);
            return record;
        }
    }

    public sealed class ZoneTests
    {
        /// <summary>
        /// These level kinds are left out of the compared output.
        /// </summary>
        private static readonly string[] Levels = { "POC", "VAH", "VAL", "RthPOC", "RthVAH", "RthVAL" };

        // The zones other than levels (RTH levels depend on the machine's time zone).
        private static string Kinds(Harness h) => string.Join(", ", h.Zones()
            .Where(z => !Levels.Contains(z.Kind)).Select(ZoneKit.Show).OrderBy(s => s, StringComparer.Ordinal));

        // Each kind from a shaped session, at its prices and period, then closed at end, where
        // the last period's close breaks no zone (traverse tests off). First: buying and selling tail,
        // single prints, ledge, spike, two mountains split by the single prints. Second: poor high,
        // hidden selling tail, double tail, hidden single print.
        [Theory]
        [InlineData("100-103:102 96-104:102 101-105:103 102-112:111 109-113:111 109-114:112 111-118:113 109-112:110 92-100:95", 110,
            "Berg 109-113.75@10:30, Berg 97-105.75@09:00, BuyingTail 96-99.75@09:30, LedgeBottom 109-109@11:00, SellingTail 115-118.75@12:00, SinglePrint 106-108.75@10:30, SpikeLow 92-95.75@13:00")]
        [InlineData("98-110:104 97-108:103 92-101:100 98-103:101 94-100:99 100-110:106 99-104:101 103-108:105 96-110:100 97-99:98 98-101:100", 100,
            "Berg 97-108.75@09:00, BuyingTail 92-96.75@10:00, DoubleTailLow 94-97.75@11:00, HiddenSellingTail 105-110.75@11:30, HiddenSinglePrint 100-102.75@13:00, PoorHigh 110.75-110.75@09:00, PoorLow 92-92@10:00")]
        public void ShapedSessionYieldsEachKindAtItsPrices(string periods, double end, string zones)
        {
            // The session has exactly as many periods as tokens. The first case has 9, so it runs
            // 09:00 to 13:30, and End stamps the closing bar at 13:30.
            int count = periods.Split(' ').Length;
            var h = ZoneKit.Session(count, i => i.BreakOnTraverse = false);
            ZoneKit.Play(h, 0, periods);
            ZoneKit.End(h, count, end);
            Assert.Equal(zones, Kinds(h));
        }

        // The buying tail of period P = 0, looked at after the bar of Q = 1 and of period 2 (a period
        // counts as closed once the next one has a bar).
        [Theory]
        [InlineData(NORSARELZoneMode.Vorläufig, "100-103.75?", "100-103.75")]
        [InlineData(NORSARELZoneMode.Sofort, "100-103.75", "100-103.75")]
        [InlineData(NORSARELZoneMode.NachFolgeperiode, "", "100-103.75")]
        public void ZoneModeDecidesWhenAndHowTheTailAppears(NORSARELZoneMode mode, string afterQ, string afterNext)
        {
            // Only periods 0 and 1 are played first, so the second assertion follows the first bar
            // of period 2.
            var h = ZoneKit.Session(4, i => i.ZoneMode = mode);
            ZoneKit.Play(h, 0, "100-108:106 104-110:107");
            Assert.Equal(afterQ, Tail(h));
            ZoneKit.Play(h, 2, "105-109:107");
            Assert.Equal(afterNext, Tail(h));
        }

        /// <summary>
        /// Concatenates every buying tail as "bottom-top" with "?" for a provisional one, so an
        /// empty string means there is none.
        /// </summary>
        private static string Tail(Harness h) => string.Concat(h.Zones().Where(z => z.Kind == "BuyingTail")
            .Select(z => string.Format(CultureInfo.InvariantCulture, "{0}-{1}{2}", z.Bottom, z.Top, z.IsProvisional ? "?" : "")));

        // Vorläufig follows the profile while Q runs (shrinks, then removes); Sofort keeps what formed.
        [Theory]
        [InlineData(NORSARELZoneMode.Vorläufig, "100-105.75?", "100-103.75?", "")]
        [InlineData(NORSARELZoneMode.Sofort, "100-105.75", "100-105.75", "100-105.75")]
        public void ProvisionalTailFollowsTheNextPeriod(NORSARELZoneMode mode, string first, string second, string third)
        {
            var h = ZoneKit.Session(4, i => i.ZoneMode = mode);
            ZoneKit.Play(h, 0, "100-109:107 106-110:108");
            Assert.Equal(first, Tail(h));
            // Minute 45 falls in period 1 (09:30–10:00), so this is a second bar of the running
            // period Q. Its low of 104 reaches into the tail's rows. The bar at minute 50 then
            // reaches 102.
            h.Bar(ZoneKit.Day.AddMinutes(45), 107, 108, 104, 107);
            Assert.Equal(second, Tail(h));
            h.Bar(ZoneKit.Day.AddMinutes(50), 107, 107, 102, 106);
            Assert.Equal(third, Tail(h));
        }

        // While Q runs the tail recounts its marks: VAL 104 lies in 100-104.75, not in 100-103.75.
        [Fact]
        public void ProvisionalTailRecountsItsMarksWhileItFollows()
        {
            var h = ZoneKit.Session(4);
            ZoneKit.Play(h, 0, "100-112:106 105-112:108");
            // The label prefix is compared as text: "BT*? " before Q's second bar and "BT? " after
            // it.
            Assert.StartsWith("BT*? ", h.Zones().Single(z => z.Kind == "BuyingTail").Label);
            h.Bar(ZoneKit.Day.AddMinutes(45), 107, 108, 104, 107);
            Assert.StartsWith("BT? ", h.Zones().Single(z => z.Kind == "BuyingTail").Label);
        }

        // A double tail of P3 waits for P4 to close: P4's first bar (108-112) leaves rows 104-107
        // free, the whole of P4 only row 104, fewer than DoubleTailMinRows.
        [Fact]
        public void DoubleTailWaitsForTheNextPeriodToClose()
        {
            var h = ZoneKit.Session(6, i => i.BreakOnTraverse = false);
            ZoneKit.Play(h, 0, "100-110 105-112:110 106-111:108 104-109:108 108-112:110");
            // Minute 135 is 11:15, a second bar inside P4 (11:00–11:30) reaching down to 105. The
            // period-5 bar at 11:30 then closes P4.
            h.Bar(ZoneKit.Day.AddMinutes(135), 109, 109, 105, 108);
            ZoneKit.Play(h, 5, "107-110");
            Assert.DoesNotContain(h.Zones(), z => z.Kind == "DoubleTailLow");
        }

        // The hidden buying tail of period 1 lies inside its buying tail: none while the tail is
        // unbroken; after the break only with NoHiddenFromTails off (the break is set by hand, as
        // MarkZoneTested cannot run here).
        [Theory]
        [InlineData(true, "")]
        [InlineData(false, "HiddenBuyingTail 96-99.75@09:30")]
        public void NoHiddenFromTailsKeepsHiddenTailsOutOfTails(bool on, string afterBreak)
        {
            var h = ZoneKit.Session(6, i => i.NoHiddenFromTails = on);
            ZoneKit.Play(h, 0, "100-103:102 96-104:102 101-105:103 102-106:104");
            Assert.DoesNotContain(h.Zones(), z => z.Kind == "HiddenBuyingTail");
            // IsFilled is written straight onto the raw zone object, so the next period sees a
            // broken tail without any test logic running.
            ZoneKit.Put(h.Zones().Single(z => z.Kind == "BuyingTail").Raw, "IsFilled", true);
            ZoneKit.Play(h, 4, "103-107:105");
            Assert.Equal(afterBreak, string.Join(", ", h.Zones().Where(z => z.Kind == "HiddenBuyingTail").Select(ZoneKit.Show)));
        }

        // The tolerance is in ticks (ES: 2 ticks = 0.5): a tail 1.25 points below does not touch.
        [Fact]
        public void HiddenTailNextToATailIsNotTouched()
        {
            var h = ZoneKit.Session(1);
            object record = ZoneKit.Record(h, false, ZoneKit.Zone("BuyingTail", 96, 99.75));
            object kind = Enum.Parse(typeof(Ind).GetNestedType("ZoneKind", BindingFlags.NonPublic), "HiddenBuyingTail");
            // Both calls pass 104.75 with a lower edge against the tail topping at 99.75. An edge
            // of 101.0 leaves a gap of 1.25 and does not overlap. An edge of 100.25 leaves 0.5,
            // within the two-tick tolerance.
            Assert.False((bool)h.Call("HasOverlappingTail", record, kind, 104.75, 101.0));
            Assert.True((bool)h.Call("HasOverlappingTail", record, kind, 104.75, 100.25));
        }

        /// <summary>Sessions of one period (09:00–09:30) on consecutive days, each 100-104: only POC 102, VAH 104, VAL 100.</summary>
        private static Harness Days(int count, Action<Ind> setup = null)
        {
            var h = ZoneKit.Session(1, setup);
            for (int d = 0; d < count; d++)
            {
                // The first bar of each day, at 09:01, covers 100–104. The bar at 09:30 is the one
                // that closes that day's single-period session.
                h.Bar(ZoneKit.Day.AddDays(d).AddMinutes(1), 102, 104, 100, 102);
                h.Bar(ZoneKit.Day.AddDays(d).AddMinutes(30), 102, 102, 102, 102);
            }
            return h;
        }

        [Fact]
        public void NakedLookbackHidesLevelsOfOlderSessions()
        {
            var h = Days(2, i => i.NakedLookbackSessions = 1);
            // A bar on the third day opens a newer session. With a lookback of one, the levels of
            // the oldest session (index 0) become hidden while those of index 1 stay shown.
            h.Bar(ZoneKit.Day.AddDays(2).AddMinutes(1), 102, 103, 101, 102);
            Func<int, IEnumerable<bool>> hidden = s => h.Zones(s).Select(z => (bool)Harness.Get(z.Raw, "IsHidden"));
            Assert.Equal(new[] { true, true, true }, hidden(0));
            Assert.Equal(new[] { false, false, false }, hidden(1));
        }

        [Fact]
        public void TradedLevelIsNoLongerNaked()
        {
            var h = Days(1);
            // The next day's bar spans 103–105, so it trades VAH 104 but neither POC 102 nor VAL
            // 100.
            h.Bar(ZoneKit.Day.AddDays(1).AddMinutes(1), 104, 105, 103, 104);
            Func<string, bool> naked = k => (bool)Harness.Get(h.Zones(0).Single(z => z.Kind == k).Raw, "IsNaked");
            Assert.False(naked("VAH"));
            Assert.True(naked("POC"));
            Assert.True(naked("VAL"));
            // Bars are counted from 0: the two bars of day one are 0 and 1, so the trade happens
            // on bar 2.
            Assert.Equal(2, Harness.Get(h.Zones(0).Single(z => z.Kind == "VAH").Raw, "TradedBarIndex"));
        }

        // The mark lasts until the period closes back inside, the last one at the session's close.
        [Fact]
        public void MinuteCloseBeyondTailInsideWindowMarksItViolated()
        {
            var h = ZoneKit.Session(3, i => i.BreakOnTraverse = false);
            ZoneKit.Play(h, 0, "100-108:106 104-110:107 105-109:107");
            // Minute 65 is 10:05 in period 2. Its close of 99.75 is below the tail's bottom of 100
            // while that period is still open.
            h.Bar(ZoneKit.Day.AddMinutes(65), 106, 106, 99.5, 99.75);
            Zone tail = h.Zones().Single(z => z.Kind == "BuyingTail");
            Assert.True(tail.IsViolated);
            Assert.False(tail.IsFilled);
            // The closing bar at 10:30 closes at 107, back inside, which clears the violated mark.
            ZoneKit.End(h, 3, 107);
            Assert.False(tail.IsViolated);
        }

        // Zone rules.
        private static bool Breached(Harness h, object zone, double price, bool commit) => (bool)h.Call("IsZoneBreached", zone, price, commit);

        /// <summary>
        /// Every zone spans 100–104. Low-side kinds (tails, poor low, ledge bottom, double tail
        /// low) break on a close below 100, high-side kinds on a close above 104. A close exactly
        /// on the edge, 100 or 104, does not count.
        /// </summary>
        [Theory]
        [InlineData("BuyingTail", 99.75, true)]
        [InlineData("BuyingTail", 100, false)]
        [InlineData("HiddenBuyingTail", 99.75, true)]
        [InlineData("PoorLow", 99.75, true)]
        [InlineData("LedgeBottom", 99.75, true)]
        [InlineData("DoubleTailLow", 99.75, true)]
        [InlineData("SellingTail", 104.25, true)]
        [InlineData("SellingTail", 104, false)]
        [InlineData("HiddenSellingTail", 104.25, true)]
        [InlineData("PoorHigh", 104.25, true)]
        [InlineData("LedgeTop", 104.25, true)]
        [InlineData("DoubleTailHigh", 104.25, true)]
        public void OneSidedZoneBreaksOnACloseBeyondItsSide(string kind, double close, bool breached)
        {
            var h = ZoneKit.Session(1);
            Assert.Equal(breached, Breached(h, ZoneKit.Zone(kind, 100, 104), close, true));
        }

        [Fact]
        public void TwoSidedZoneBreaksOnlyOnTheExitOppositeToTheFirst()
        {
            var h = ZoneKit.Session(1);
            object sp = ZoneKit.Zone("SinglePrint", 100, 104);
            // A close at 99 with commit false breaks nothing and leaves Side at 0. The committed
            // close at 105 then sets Side to 1.
            Assert.False(Breached(h, sp, 99, false));
            Assert.Equal(0, Harness.Get(sp, "Side"));
            Assert.False(Breached(h, sp, 105, true));
            Assert.Equal(1, Harness.Get(sp, "Side"));
            Assert.False(Breached(h, sp, 106, true));
            Assert.False(Breached(h, sp, 102, true));
            // After leaving above, closes at 106 and 102 do not break the zone. Only the committed
            // exit below, at 99, does.
            Assert.True(Breached(h, sp, 99, true));
        }

        [Theory]
        [InlineData("18:00", "09:30", "20:00", true)]
        [InlineData("18:00", "09:30", "08:00", true)]
        [InlineData("18:00", "09:30", "09:30", false)]
        [InlineData("18:00", "09:30", "12:00", false)]
        [InlineData("09:00", "13:00", "09:00", true)]
        [InlineData("09:00", "13:00", "13:00", false)]
        [InlineData("", "", "20:00", true)]
        public void SessionWindowRunsOverMidnightWhenItEndsBeforeItStarts(string start, string end, string time, bool inside)
        {
            var h = ZoneKit.Session(1, i =>
            {
                // An empty start keeps the default session mode; that case expects 20:00 to count
                // as inside.
                if (start == "") return;
                i.SessionMode = NORSARELSessionMode.Zeitfenster;
                // DateTime.Parse of a bare time adds today's date. Only the time of day varies
                // between the cases.
                i.WindowStart = DateTime.Parse(start, CultureInfo.InvariantCulture);
                i.WindowEnd = DateTime.Parse(end, CultureInfo.InvariantCulture);
            });
            // The start is inclusive and the end exclusive: 09:00 is inside 09:00–13:00 while
            // 13:00 is not, and 09:30 is outside 18:00–09:30.
            Assert.Equal(inside, h.Call("IsInSessionWindow", ZoneKit.Day.Date + TimeSpan.Parse(time, CultureInfo.InvariantCulture)));
        }

        // Mountain 100–105: support after a close above, confirmed after BergTestsConfirm (2) tests,
        // a role change after BergAcceptPeriods (3) closes below in a row; a close back restarts the count.
        [Fact]
        public void MountainBecomesSupportIsConfirmedAndChangesRole()
        {
            var h = ZoneKit.Session(1);
            object berg = ZoneKit.Zone("Berg", 100, 105);
            ZoneKit.Record(h, false, berg);
            Func<string, object> f = name => Harness.Get(berg, name);
            Action<double, double, double> bar = (hi, lo, c) => h.Call("UpdateBergAcceptance", ZoneKit.Day, hi, lo, c);
            // Close 107 above the top 105 makes the mountain support (Side 1). The next two bars
            // dip to 104.5, into the zone, and close above; the second of these confirms it.
            bar(108, 106, 107);
            Assert.Equal(1, f("Side"));
            bar(107, 104.5, 106);
            Assert.False((bool)f("IsConfirmed"));
            bar(107, 104.5, 106);
            Assert.True((bool)f("IsConfirmed"));
            bar(101, 98, 99);
            // The close of 102 back inside the zone restarts the count of closes below. After the
            // next two closes below, the side is still 1 and the zone is only marked violated.
            bar(103, 101, 102);
            bar(101, 98, 99);
            bar(101, 98, 99);
            Assert.Equal(1, f("Side"));
            Assert.True((bool)f("IsViolated"));
            // This third close below in a row flips Side to -1. The count then starts at 1 and
            // both confirmed and violated are reset.
            bar(101, 98, 99);
            Assert.Equal(new object[] { -1, 1, false, false }, new[] { f("Side"), f("AcceptanceCount"), f("IsConfirmed"), f("IsViolated") });
        }

        [Fact]
        public void RelevantMountainBeyondAcceptsTheCrossingAtOnce()
        {
            var h = ZoneKit.Session(1);
            object berg = ZoneKit.Zone("Berg", 100, 105, "Side", 1);
            // The relevant Berg at 90–95 lies below. Because of it, one close at 99 flips the
            // upper mountain from Side 1 to -1.
            ZoneKit.Record(h, false, berg, ZoneKit.Zone("Berg", 90, 95, "IsRelevant", true, "StartTime", ZoneKit.Day));
            h.Call("UpdateBergAcceptance", ZoneKit.Day, 101.0, 98.0, 99.0);
            Assert.Equal(-1, Harness.Get(berg, "Side"));
        }

        // Nearest Long/Short zones at price 100.
        [Fact]
        public void NearestZonesAreTheClosestQualifyingBelowAndAbove()
        {
            var h = ZoneKit.Session(1);
            ZoneKit.Record(h, false, ZoneKit.Zone("BuyingTail", 90, 92), ZoneKit.Zone("SinglePrint", 98, 99, "IsLong", true), ZoneKit.Zone("SellingTail", 110, 112));
            ZoneKit.Record(h, true, ZoneKit.Zone("BuyingTail", 95, 97), ZoneKit.Zone("BuyingTail", 97.5, 98.5, "IsFilled", true),
                ZoneKit.Zone("BuyingTail", 98, 99.5, "IsProvisional", true), ZoneKit.Zone("SinglePrint", 99, 99.5),
                ZoneKit.Zone("SinglePrint", 103, 104), ZoneKit.Zone("SellingTail", 101, 102, "IsProvisional", true),
                ZoneKit.Zone("SellingTail", 102, 102.5, "IsFilled", true), ZoneKit.Zone("SellingTail", 105, 107),
                ZoneKit.Zone("BuyingTail", 99.75, 100.5), ZoneKit.Zone("SellingTail", 99.5, 100.25));
            // At 100 the expected ids pass over several zones: the filled and provisional tails,
            // the single print not marked long, the two zones spanning 100 itself, and the nearer
            // long single print at 98–99 in the record that is not running. That leaves the tail
            // at 95 below and the single print at 103 above.
            h.Call("UpdateNearestZones", 100.0);
            Assert.Equal("BuyingTail95", Harness.Get(h.Get("NearestLongZone"), "Id"));
            Assert.Equal("SinglePrint103", Harness.Get(h.Get("NearestShortZone"), "Id"));
        }

        [Fact]
        public void NearestZoneKeepsItsChangeTimeWhileItStaysTheSame()
        {
            var h = ZoneKit.Session(1);
            object running = ZoneKit.Record(h, true, ZoneKit.Zone("BuyingTail", 95, 97), ZoneKit.Zone("SellingTail", 105, 107));
            // CurrentBarTime is set before each call, so a change of nearest zone is stamped with
            // that minute.
            Action<int, double> at = (minute, price) => { h.Set("CurrentBarTime", ZoneKit.Day.AddMinutes(minute)); h.Call("UpdateNearestZones", price); };
            at(1, 100);
            // At 100.5 the nearest zones stay the same, so the change time stays at minute 1.
            at(2, 100.5);
            Assert.Equal(ZoneKit.Day.AddMinutes(1), h.Get("LongZoneChangedTime"));
            ((IList)Harness.Get(running, "Zones")).Add(ZoneKit.Zone("BuyingTail", 98, 99));
            // The tail at 98–99 added to the running record becomes the new nearest long zone, so
            // only the long change time moves to minute 3.
            at(3, 100);
            Assert.Equal(ZoneKit.Day.AddMinutes(3), h.Get("LongZoneChangedTime"));
            Assert.Equal(ZoneKit.Day.AddMinutes(1), h.Get("ShortZoneChangedTime"));
        }
    }
}
