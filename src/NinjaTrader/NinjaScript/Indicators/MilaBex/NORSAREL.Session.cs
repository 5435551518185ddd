#region Using declarations
using System;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace NinjaTrader.NinjaScript.Indicators.MilaBex
{
    public partial class NORSAREL : NinjaTrader.Gui.NinjaScript.IndicatorRenderBase
    {
        #region Session-Lebenszyklus
        private void StartNewProfile()
        {
            // Levels of sessions further back than NakedLookbackSessions from the newest closed
            // session are hidden before the new one is added.
            HideLevelsBeyondLookback(sessions.Count - 1);
            // IsFinal: its zones are drawn while it runs, as after its close.
            currentDay = new SessionRecord { Profile = currentSession, IsRunning = true, IsFinal = true, SessionIndex = sessions.Count };
            sessions.Add(currentDay);
            InitRanges(currentSession);
        }

        private void UpdateSessionProfile(SessionData session, DateTime barTime, DateTime localTime, double high, double low, double close)
        {
            double minutes = (barTime - session.SessionBegin).TotalMinutes;
            int period = Math.Max(0, (int)Math.Floor(minutes / PeriodMinutes));
            if (period > session.LastPeriod) session.LastPeriod = period;
            for (int level = GetPriceBucketIndex(low); level <= GetPriceBucketIndex(high); level++)
            {
                List<int> periods;
                if (!session.PeriodsByLevel.TryGetValue(level, out periods))
                {
                    session.PeriodsByLevel[level] = periods = new List<int>();
                    // The minute of the session in which the row was first traded.
                    session.FirstMinuteByLevel[level] = (int)minutes;
                }
                if (!periods.Contains(period)) periods.Add(period);
            }
            // Per period: high, low and last close.
            double value;
            session.HighByPeriod[period] = session.HighByPeriod.TryGetValue(period, out value) ? Math.Max(value, high) : high;
            session.LowByPeriod[period] = session.LowByPeriod.TryGetValue(period, out value) ? Math.Min(value, low) : low;
            session.CloseByPeriod[period] = close;
            session.MaxPrice = Math.Max(session.MaxPrice, high);
            session.MinPrice = Math.Min(session.MinPrice, low);
            session.LastClose = close;
            session.LastBarTime = localTime;
        }

        private void CloseSession()
        {
            SessionRecord record = currentDay;
            if (record == null || currentSession == null) return;
            // The last period closes once, as AdvanceProfileCursor closes the others.
            if (currentSession.ClosedPeriod < currentSession.LastPeriod)
            {
                currentSession.ClosedPeriod = currentSession.LastPeriod;
                ProcessClosedPeriod(currentSession, currentSession.LastPeriod);
            }
            record.IsRunning = false;
            if (currentSession.PeriodsByLevel.Count > 0)
            {
                record.Buckets = BuildProfile(currentSession, false);
                ConfirmZones(record);
                AddProfileZones(record, record.Buckets, true, false, new HashSet<ProfileZone>());
                AddValueAreaLevels(record, "TELLETRO_", "");
                AddSpikeZones(record, currentSession, record.Buckets);
                ComputeRthLevels(record);
                if (ZonesEnabled)
                    foreach (ProfileZone zone in record.Zones)
                        DrawZoneIfVisible(record, zone, currentSession.LastBarTime);
            }
            currentSession = null;
            currentDay = null;
        }

        // Zeitfenster-Modus: eine Session ist das Fenster WindowStart–WindowEnd jedes Tages.
        private void ProcessWindowBar(DateTime barTime, DateTime localTime, double high, double low, double close)
        {
            DateTime start = barTime.Date + WindowStart.TimeOfDay;
            if (start > barTime) start = start.AddDays(-1);
            // An end not after the start runs over midnight.
            DateTime end = start.Date + WindowEnd.TimeOfDay;
            if (end <= start) end = end.AddDays(1);
            bool inside = barTime < end;
            if (currentSession != null && (!inside || currentSession.SessionBegin != start)) CloseSession();
            if (!inside) return;
            if (currentSession == null)
            {
                currentSession = new SessionData { SessionBegin = start, SessionEnd = end, SessionDate = end.Date };
                currentSession.SessionKey = currentSession.SessionDate.ToString("yyyyMMdd");
                StartNewProfile();
            }
            ProcessRunningBar(barTime, localTime, high, low, close);
        }

        private static bool IsPeriodAtLevel(SessionData session, int level, int period)
        {
            List<int> periods;
            return session.PeriodsByLevel.TryGetValue(level, out periods) && periods.Contains(period);
        }
        #endregion

        #region Zonenbildung
        /// <summary>
        /// Runs once a period P has closed: provisional zones of the period before are confirmed
        /// and the zones P forms are added. ResolvedPeriod holds the last period handled.
        /// </summary>
        private void ResolveZones()
        {
            SessionData session = currentSession;
            if (session == null || session.LastPeriod < 1 || session.ResolvedPeriod >= session.LastPeriod - 1) return;
            session.ResolvedPeriod = session.LastPeriod - 1;
            ConfirmZones(currentDay);
            AddProfileZones(currentDay, BuildProfile(session, true), true, ShowProvisionalTails, new HashSet<ProfileZone>());
        }

        // Provisional zones lose their '?'.
        private void ConfirmZones(SessionRecord record)
        {
            foreach (ProfileZone zone in record.Zones.Where(z => z.IsProvisional))
            {
                zone.IsProvisional = false;
                RefreshZoneLabels(zone);
            }
        }

        /// <summary>
        /// On every bar: provisional zones follow the profile during the next period and are
        /// removed when it no longer forms them; traded levels are erased once passed.
        /// </summary>
        private void UpdateZones()
        {
            EraseTradedLevels();
            if (!ShowProvisionalTails || currentSession == null || currentSession.PeriodsByLevel.Count == 0) return;
            HashSet<ProfileZone> seen = new HashSet<ProfileZone>();
            AddProfileZones(currentDay, BuildProfile(currentSession, true), false, true, seen);
            for (int i = currentDay.Zones.Count - 1; i >= 0; i--)
            {
                ProfileZone zone = currentDay.Zones[i];
                if (zone.IsProvisional && !seen.Contains(zone))
                {
                    EraseZone(zone);
                    currentDay.Zones.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Turns a profile into zones. create false only updates the provisional tails and poor
        /// highs/lows and recounts the tails' marks; provisional marks new ones with '?'.
        /// </summary>
        private void AddProfileZones(SessionRecord record, BucketBuffer buckets, bool create, bool provisional, HashSet<ProfileZone> seen)
        {
            SessionData session = record.Profile;
            int first = buckets.FirstBucket;
            if (buckets.HasBuyingTail)
                AddZone(record, ZoneKind.BuyingTail, GetBucketLowPrice(first), GetBucketHighPrice(first + buckets.BuyingTailTopRow), buckets.BuyingTailPeriod, create, provisional, seen);
            if (buckets.HasSellingTail)
                AddZone(record, ZoneKind.SellingTail, GetBucketLowPrice(first + buckets.SellingTailBottomRow), GetBucketHighPrice(buckets.LastBucket), buckets.SellingTailPeriod, create, provisional, seen);
            if (buckets.HasPoorLow)
                AddZone(record, ZoneKind.PoorLow, GetBucketLowPrice(first), GetBucketLowPrice(first), buckets.PoorLowPeriod, create, provisional, seen);
            if (buckets.HasPoorHigh)
                AddZone(record, ZoneKind.PoorHigh, GetBucketHighPrice(buckets.LastBucket), GetBucketHighPrice(buckets.LastBucket), buckets.PoorHighPeriod, create, provisional, seen);
            if (!create)
            {
                RecountTailTouches(record, buckets, false);
                return;
            }

            foreach (int[] range in buckets.SinglePrints)
                AddZone(record, ZoneKind.SinglePrint, GetBucketLowPrice(first + range[0]), GetBucketHighPrice(first + range[1]), range[2], true, false, seen);
            foreach (int[] span in buckets.HiddenTails)
            {
                // {low row, high row, period, side}: side 1 is the low side, a hidden buying tail.
                ZoneKind kind = span[3] == 1 ? ZoneKind.HiddenBuyingTail : ZoneKind.HiddenSellingTail;
                double bottom = GetBucketLowPrice(first + span[0]), top = GetBucketHighPrice(first + span[1]);
                if (NoHiddenFromTails && HasOverlappingTail(record, kind, top, bottom)) continue;
                ProfileZone zone = AddZone(record, kind, bottom, top, span[2], true, false, seen);
                if (zone != null) zone.PeriodKey = span[2] * 2 + span[3];
            }
            RemoveCoveredHiddenTails(record);
            foreach (int[] gap in buckets.Ledges)
            {
                // {first period, length, side, row}: side 1 is a run of equal highs.
                double price = gap[2] == 1 ? GetBucketHighPrice(gap[3]) : GetBucketLowPrice(gap[3]);
                ProfileZone zone = AddZone(record, gap[2] == 1 ? ZoneKind.LedgeTop : ZoneKind.LedgeBottom, price, price, gap[0], true, false, seen);
                if (zone != null) zone.IsStrong = gap[1] >= StrongLedgePeriods;
            }
            // A running session takes only closed periods; a double tail of P also needs P + 1 closed.
            int lastPeriod = record.IsRunning ? session.LastPeriod - 1 : session.LastPeriod;
            AddDoubleTailZones(record, record.IsRunning ? lastPeriod - 1 : lastPeriod, false);
            AddHiddenSinglePrintZones(record, lastPeriod - 1, false);
            AddBergZones(record, buckets, false);
            RecountTailTouches(record, buckets, false);
        }

        /// <summary>
        /// The zone of the same kind and period over the same prices is kept; a provisional one
        /// takes the new prices. Otherwise a new zone is made when create is set.
        /// </summary>
        private ProfileZone AddZone(SessionRecord record, ZoneKind kind, double price1, double price2, int period, bool create, bool provisional, HashSet<ProfileZone> seen)
        {
            SessionData session = record.Profile;
            DateTime start = GetPeriodStart(session, period);
            double low = Math.Min(price1, price2), high = Math.Max(price1, price2);
            double slack = TickSize * 0.5;
            ProfileZone zone = record.Zones.FirstOrDefault(z => z.Kind == kind && z.StartTime == start && z.Bottom <= high + slack && z.Top >= low - slack);
            if (zone == null)
            {
                if (!create) return null;
                zone = CreateZone(record, "TELLETRO_" + session.SessionKey + "_", kind, record.NextZoneIndex++, low, high, start, "", session.SessionDate.ToString("dd.MM."));
                zone.IsProvisional = provisional;
                RefreshZoneLabels(zone);
            }
            else if (zone.IsProvisional && (zone.Bottom != low || zone.Top != high))
            {
                zone.Bottom = low;
                zone.Top = high;
                RefreshZoneLabels(zone);
            }
            seen.Add(zone);
            return zone;
        }
        #endregion

        #region Hilfsklassen
        // Zwischengespeicherte Filter über Zonen.
        private class ZoneFilterCache
        {
            public static readonly ZoneFilterCache Instance = new ZoneFilterCache();
            public static Func<ProfileZone, bool> BergFilter;
            public static Func<ProfileZone, bool> NotFilledFilter;
            public static Func<ProfileZone, bool> OpenBergFilter;
            public static Func<ProfileZone, bool> PendingTailFilter;

            public bool IsBerg(ProfileZone zone) { return zone.Kind == ZoneKind.Berg; }
            public bool IsNotFilled(ProfileZone zone) { return !zone.IsFilled; }
            public bool IsActiveBerg(ProfileZone zone) { return IsBerg(zone) && !zone.IsFilled; }
            public bool IsOpenBerg(ProfileZone zone) { return IsActiveBerg(zone) && !zone.IsDeleted; }
            // An unbroken buying or selling tail can still get its double tail.
            public bool IsPendingTail(ProfileZone zone)
            {
                return (zone.Kind == ZoneKind.BuyingTail || zone.Kind == ZoneKind.SellingTail) && !zone.IsFilled;
            }
        }

        private class DayReferenceContext
        {
            public HashSet<string> Names;
            public Func<string, bool> NameFilter;
            public bool IsNotInNameSet(string name) { return !Names.Contains(name); }
        }

        private class PriceProximityFilter
        {
            public NORSAREL Owner;
            public double Price;
            // Marks within one tick of each other are the same mark.
            public bool IsNearPrice(double counted) { return Math.Abs(counted - Price) <= Owner.TickSize * 1.001; }
        }

        private class DoubleTailCandidate
        {
            public ZoneKind Kind;
            public int PeriodKey;
            public bool MatchesKindAndPeriodKey(ProfileZone zone) { return zone.Kind == Kind && zone.PeriodKey == PeriodKey; }
        }

        private class HiddenRangeFilter
        {
            public int PeriodKey;
            public double Low;
            public double High;
            // A hidden single print of the same period that spans the run already covers it.
            public bool IsHiddenInRange(ProfileZone zone)
            {
                return zone.Kind == ZoneKind.HiddenSinglePrint && zone.PeriodKey == PeriodKey && zone.Bottom <= Low && zone.Top >= High;
            }
        }

        private class BergCandidate
        {
            public double Bottom;
            public double Top;
            // A deleted mountain {Bottom, Top} covering at least half of the smaller of the two.
            public bool IsSufficientOverlap(double[] deleted)
            {
                double overlap = Math.Min(Top, deleted[1]) - Math.Max(Bottom, deleted[0]);
                return overlap >= 0 && overlap >= 0.5 * Math.Min(Top - Bottom, deleted[1] - deleted[0]);
            }
        }

        private class KeyFilter
        {
            public HashSet<string> Names;
            public bool IsNotExcluded(string id) { return !Names.Contains(id); }
        }

        private class ClickContext
        {
            public NORSAREL Owner;
            public double Horizontal;
            public double Vertical;
            public void Execute(object state) { Owner.DeleteZoneAt((float)Horizontal, (float)Vertical); }
        }
        #endregion
    }
}
