/*
 * Tests how session profiles are built, using a Harness that reads and calls the indicator's
 * members by name. The first tests play bars into a session and check the session record, the
 * profile fields and the zones shown as strings. The later tests build a SessionData by hand, with
 * PeriodsByLevel mapping each row to the periods that traded it. That data goes straight to
 * BuildProfile and FindMountains, so the POC, value area, tail and mountain rules are checked
 * without playing any bars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript.Indicators.MilaBex;
using Xunit;

namespace NORSAREL.Tests
{
    public sealed class ProfileTests
    {
        // Periods 100-110 … 107-109 and a bar at 13:00 that closes the 09:00–13:00 session.
        [Fact]
        public void SessionProfileIsBuiltAndClosedWithItsZones()
        {
            var h = ZoneKit.Session(8);
            // The string holds seven periods, each given as low-high; the zone times show they
            // start half an hour apart from 09:00.
            ZoneKit.Play(h, 0, "100-110 104-112 105-111 106-110 106-110 106-109 107-109");
            ZoneKit.End(h, 8, 108);
            // CloseSession runs after the closing bar; it must make the only record final and
            // clear currentSession.
            h.Call("CloseSession");
            object record = Assert.Single(h.Sessions);
            Assert.True((bool)Harness.Get(record, "IsFinal"));
            Assert.False((bool)Harness.Get(record, "IsRunning"));
            Assert.Null(h.Get("currentSession"));
            // The played periods are 0 to 6, so period 7 is the closing bar's period.
            Assert.Equal(7, Harness.Get(Harness.Get(record, "Profile"), "LastPeriod"));
            // Show renders each zone as its kind, bottom-top and start time, which is the form of
            // the expected strings.
            string[] zones = h.Zones().Select(ZoneKit.Show).ToArray();
            Assert.Contains("POC 108-108@09:00", zones);
            Assert.Contains("VAH 110-110@09:00", zones);
            Assert.Contains("VAL 106-106@09:00", zones);
            // Only the first period traded from 100 to 103.75, the prices under the second
            // period's low of 104, so the tail is dated to its 09:00 start.
            Assert.Contains("BuyingTail 100-103.75@09:00", zones);
            // Only the second period reached the high, so the poor high carries its 09:30 start.
            Assert.Contains("PoorHigh 112.75-112.75@09:30", zones);
            Assert.Equal(zones.Length, zones.Distinct().Count());
        }

        // The final profile counts the last period: the ledge of periods 5 and 6 forms at the close.
        [Fact]
        public void ClosedSessionTakesTheZonesOfItsLastPeriod()
        {
            var h = ZoneKit.Session(7);
            ZoneKit.Play(h, 0, "100-110 104-112 105-111 106-110 106-110 106-109 107-109");
            ZoneKit.End(h, 7, 109);
            // The ledge takes the 11:30 start of period 5, the earlier of its two periods.
            Assert.Contains("LedgeTop 109.75-109.75@11:30", h.Zones().Select(ZoneKit.Show));
        }

        // Zeitfenster 22:00–02:00: bars before, between and after the windows belong to no profile.
        [Fact]
        public void TimeWindowMakesOneProfilePerWindowOverMidnight()
        {
            var h = ZoneKit.Session(1, i =>
            {
                i.SessionMode = NORSARELSessionMode.Zeitfenster;
                i.WindowStart = ZoneKit.Day.Date.AddHours(22);
                // WindowEnd has the same date as WindowStart and an earlier clock time, yet the
                // window is expected to run from 22:00 to 02:00 the next day, so only the time of
                // day is used.
                i.WindowEnd = ZoneKit.Day.Date.AddHours(2);
            });
            DateTime d = ZoneKit.Day.Date;
            // A bar before 22:00 opens no session.
            h.Bar(d.AddHours(21).AddMinutes(50), 200, 200, 200, 200);
            Assert.Empty(h.Sessions);
            h.Bar(d.AddHours(22).AddMinutes(1), 102, 104, 100, 102);
            h.Bar(d.AddHours(23).AddMinutes(31), 103, 105, 101, 103);
            // Hour 25:31 is 01:31 the next morning, still inside the first window.
            h.Bar(d.AddHours(25).AddMinutes(31), 102, 103, 100, 102);
            // A bar stamped exactly at 02:00 still joins the first window, as its LastBarTime
            // shows.
            h.Bar(d.AddHours(26), 102, 102, 102, 102);
            // Noon the next day lies between windows and starts no session, as the count of two
            // shows.
            h.Bar(d.AddHours(36), 103, 103, 103, 103);
            // A bar at 22:01 opens the second window, whose SessionBegin is the 22:00 boundary
            // rather than the bar time.
            h.Bar(d.AddHours(46).AddMinutes(1), 102, 102, 101, 102);
            Assert.Equal(2, h.Sessions.Count);
            object first = Harness.Get(h.Sessions[0], "Profile"), second = Harness.Get(h.Sessions[1], "Profile");
            // With half-hour periods counted from 22:00, period 7 starts at 01:30 and holds the
            // 01:31 and 02:00 bars. The maximum of 105 is the 23:31 high and the minimum of 100 is
            // the lowest low.
            Assert.Equal(new object[] { d.AddHours(22), d.AddHours(26), 7, 105.0, 100.0, d.AddHours(26), true },
                new[] { "SessionBegin", "SessionEnd", "LastPeriod", "MaxPrice", "MinPrice", "LastBarTime" }.Select(f => Harness.Get(first, f))
                    .Append(Harness.Get(h.Sessions[0], "IsFinal")));
            Assert.Equal(d.AddHours(46), Harness.Get(second, "SessionBegin"));
            Assert.True((bool)Harness.Get(h.Sessions[1], "IsRunning"));
            // The running session's zones are drawn as they form.
            Assert.True((bool)Harness.Get(h.Sessions[1], "IsFinal"));
        }

        // Profile rules on a profile given row by row (from 100 up) as the periods that traded each row.
        private static object Profile(params int[][] rows)
        {
            // A bare SessionData where row 100 is the first row; rows with no periods get no key
            // in PeriodsByLevel.
            object data = ZoneKit.New("SessionData");
            var byLevel = (Dictionary<int, List<int>>)Harness.Get(data, "PeriodsByLevel");
            for (int r = 0; r < rows.Length; r++)
                if (rows[r].Length > 0) byLevel[100 + r] = rows[r].ToList();
            // LastPeriod becomes the highest period given; an input with no periods at all makes
            // Max throw.
            ZoneKit.Put(data, "LastPeriod", rows.SelectMany(p => p).Max());
            return data;
        }

        /// <summary>Row r traded by periods 0 … counts[r] - 1.</summary>
        private static object Counts(string counts) =>
            Profile(counts.Split(' ').Select(c => Enumerable.Range(0, int.Parse(c, CultureInfo.InvariantCulture)).ToArray()).ToArray());

        /// <summary>
        /// The returned profile holds its rows as PocRow, ValRow and VahRow, counted from 0 at the
        /// lowest row.
        /// </summary>
        private static object Build(Harness h, object data) => h.Call("BuildProfile", data, false);

        private static int Field(object o, string name) => (int)Harness.Get(o, name);

        [Fact]
        public void PocTieGoesToTheRowNearestTheMiddle()
        {
            var h = ZoneKit.Session(1);
            // Rows 0, 2 and 6 tie at 3 periods. Of seven rows the middle one is row 3, and row 2
            // is one row away from it while row 6 is three away.
            Assert.Equal(2, Field(Build(h, Counts("3 1 3 1 1 1 3")), "PocRow"));
        }

        // POC row 3: above 3+0 against below 2+2 takes rows 1-2, then above 3+0 against 1 takes rows 4-5.
        // Equal sums grow both sides at once.
        [Theory]
        [InlineData("1 2 2 5 3 0 1", 1, 5)]
        [InlineData("1 1 3 1 1", 0, 4)]
        public void ValueAreaGrowsTwoRowsAtATimeToTheHeavierSide(string counts, int val, int vah)
        {
            var h = ZoneKit.Session(1);
            // In the second case POC row 2 has 1+1 above and 1+1 below, so both pairs join at once
            // and the area covers rows 0 to 4.
            object b = Build(h, Counts(counts));
            Assert.Equal(new[] { val, vah }, new[] { Field(b, "ValRow"), Field(b, "VahRow") });
        }

        // Rows 100-103 traded only in the last period 2.
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void TailOfTheLastPeriodOnlyIsIgnoredOnRequest(bool ignore, bool tail)
        {
            var h = ZoneKit.Session(1, i => i.IgnoreLastPeriodTails = ignore);
            int[] last = { 2 }, all = { 0, 1, 2 };
            // The four single-period rows count as a last-period tail only because period 2 is
            // also LastPeriod, the highest period listed.
            Assert.Equal(tail, (bool)Harness.Get(Build(h, Profile(last, last, last, last, all, all, all)), "HasBuyingTail"));
        }

        // Raw counts (BergSmoothRows 1); mountains as first-last row.
        [Theory]
        [InlineData("3 5 3 1 1 1 3 5 3", "0-2 6-8")]
        [InlineData("2 3 2 1 1 1 2 3 2", "0-2 6-8")]
        [InlineData("2 3 2 1 1 2 3 2", "0-2")]
        [InlineData("3 5 3 4 3", "0-4")]
        [InlineData("1 4 4 4 1", "1-3")]
        public void MountainsAreSplitOnlyByAValley(string counts, string mountains)
        {
            var h = ZoneKit.Session(1, i => i.BergSmoothRows = 1);
            object data = Counts(counts);
            var found = (List<int[]>)h.Call("FindMountains", data, Build(h, data));
            // In "1 4 4 4 1" the single-period edge rows stay outside the mountain. In "3 5 3 4 3"
            // the dip to 3 is no valley, so one mountain spans all rows.
            Assert.Equal(mountains, string.Join(" ", found.Select(m => m[0] + "-" + m[1])));
        }
    }
}
