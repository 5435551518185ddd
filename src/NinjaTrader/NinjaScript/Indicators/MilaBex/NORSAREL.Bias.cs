/*
 * Finds separate high-count regions ("mountains") in a session's bucket profile. It marks unfilled
 * single-print zones as breakouts from the nearest zone on their side, and removes hidden tails
 * that overlap an active tail of the matching kind. It also builds a BiasReport for the current
 * session. FindMountains smooths BucketCounts, picks plateau peaks, and keeps only those peaks
 * that a valley or a run of single-count rows separates from stronger ones; each kept peak is then
 * widened down to a core threshold. UpdateZoneBreakouts reads zone bounds and per-period highs and
 * lows and writes IsBreakout, BreakoutPercent and the source bounds back onto the zones.
 * RefreshReport rebuilds BiasInfo only when the session, its LastPeriod or the presence of an RTH
 * open changes; BuildReport evaluates setups 1 to 5, takes the first nonzero one as the lead and
 * adds notes about the prior day.
 */
#region Using declarations
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Localization;
using NinjaTrader.Cbi;
using NinjaTrader.Gui;
using NinjaTrader.Gui.NinjaScript;
#endregion

namespace NinjaTrader.NinjaScript.Indicators.MilaBex
{
    public partial class NORSAREL : IndicatorRenderBase
    {
        #region Berge

        /// <summary>Berge (Verteilungskerne) im geglätteten Profil suchen.</summary>
        private List<int[]> FindMountains(SessionData f, BucketBuffer s)
        {
            // Each entry is {eLo, eHi, highest raw count, 1 if PocRow lies inside else 0,
            // lowest period, highest period}. Profiles with fewer than three rows return an empty
            // list.
            int n = s.BucketCounts.Length;
            List<int[]> result = new List<int[]>();
            if (n < 3)
                return result;

            // Half-width of the moving average: BergSmoothRows 5 gives 2, so a window of 5 rows.
            // Integer division makes even sizes round down (4 gives 1), and values of 2 or less
            // give 0, which leaves the counts unsmoothed.
            int half = Math.Max(0, (BergSmoothRows - 1) / 2);
            double[] smoothed = new double[n];
            for (int i = 0; i < n; i++)
            {
                double sum = 0;
                int cnt = 0;
                // Rows outside the profile are skipped and the divisor counts only the rows used.
                // With half 2, row 0 averages rows 0 to 2 (cnt 3). Row i itself is always inside,
                // so cnt is at least 1.
                for (int j = i - half; j <= i + half; j++)
                    if (j >= 0 && j < n) { sum += s.BucketCounts[j]; cnt++; }
                smoothed[i] = cnt > 0 ? sum / cnt : 0;
            }

            // A peak is a run of equal smoothed values (within 1e-9) whose neighbours on both
            // sides are strictly lower, or that touches a profile edge. Its index is the run's
            // middle: 1,3,3,3,2 gives the run 1..3 and peak 2.
            List<int> peaks = new List<int>();
            int p = 0;
            while (p < n)
            {
                int end = p;
                while (end + 1 < n && Math.Abs(smoothed[end + 1] - smoothed[p]) < 1e-9)
                    end++;
                bool left = p == 0 || smoothed[p - 1] < smoothed[p];
                bool right = end == n - 1 || smoothed[end + 1] < smoothed[p];
                // Zero-valued plateaus are never peaks, so empty stretches of the profile produce
                // no mountain.
                if (left && right && smoothed[p] > 0)
                    peaks.Add((p + end) / 2);
                p = end + 1;
            }

            List<int> cores = new List<int>();
            // Stronger peaks are accepted first. A weaker peak becomes a core only if a valley
            // separates it from the nearest accepted core on each side, so a shoulder without a
            // clear dip is absorbed into its stronger neighbour.
            foreach (int pk in peaks.OrderByDescending(x => smoothed[x]))
            {
                // The sentinels -1 and int.MaxValue mean there is no accepted core on that side,
                // so that side's valley test is skipped.
                int nbrLower = cores.Where(c => c < pk).DefaultIfEmpty(-1).Max();
                int nbrUpper = cores.Where(c => c > pk).DefaultIfEmpty(int.MaxValue).Min();
                bool allowed = true;
                if (nbrLower >= 0 && !IsValleyBetween(s, smoothed, nbrLower, pk))
                    allowed = false;
                if (allowed && nbrUpper != int.MaxValue && !IsValleyBetween(s, smoothed, pk, nbrUpper))
                    allowed = false;
                if (allowed)
                    cores.Add(pk);
            }
            // Cores are sorted by row so that idx-1 and idx+1 below are the adjacent mountains.
            cores.Sort();

            for (int idx = 0; idx < cores.Count; idx++)
            {
                int coreIdx = cores[idx];
                // Each mountain may only extend up to the valley midpoint toward its neighbour,
                // with the midpoint row excluded on both sides, so adjacent mountains never share
                // rows. The first core may reach row 0 and the last may reach n-1.
                int limitLo = idx == 0 ? 0 : FindPlateauMid(smoothed, cores[idx - 1], coreIdx) + 1;
                int limitHi = idx == cores.Count - 1 ? n - 1 : FindPlateauMid(smoothed, coreIdx, cores[idx + 1]) - 1;
                // Core threshold as a share of the peak: a peak of 10 with BergCorePercent 70
                // gives 7. The range then grows outward row by row while the smoothed value stays
                // at or above 7 and within the limits.
                double core = smoothed[coreIdx] * BergCorePercent / 100.0;
                int eLo = coreIdx;
                while (eLo - 1 >= limitLo && smoothed[eLo - 1] >= core) eLo--;
                int eHi = coreIdx;
                while (eHi + 1 <= limitHi && smoothed[eHi + 1] >= core) eHi++;
                // A range holding fewer distinct periods than BergMinPeriods is dropped and does
                // not appear in the result.
                if (CountPeriodsInRange(f, s, eLo, eHi) < BergMinPeriods)
                    continue;
                // mLo and mHi stay at int.MaxValue and int.MinValue when no row in the range has
                // entries in PeriodsByLevel.
                int max = 0, mLo = int.MaxValue, mHi = int.MinValue;
                for (int i = eLo; i <= eHi; i++)
                {
                    if (s.BucketCounts[i] > max) max = s.BucketCounts[i];
                    List<int> pl;
                    if (f.PeriodsByLevel.TryGetValue(s.FirstBucket + i, out pl))
                        foreach (int v in pl) { if (v < mLo) mLo = v; if (v > mHi) mHi = v; }
                }
                result.Add(new[] { eLo, eHi, max, s.PocRow < eLo || s.PocRow > eHi ? 0 : 1, mLo, mHi });
            }
            return result;
        }

        /// <summary>
        /// Decides whether rows a and b (a &lt; b) are separated. It returns false when no row lies
        /// between them. Otherwise either test passes: the smoothed minimum between them falls to
        /// BergValleyPercent of the lower peak, or a run of raw counts equal to 1 reaches
        /// MinSinglePrintRows.
        /// </summary>
        private bool IsValleyBetween(BucketBuffer s, double[] smooth, int a, int b)
        {
            double valley = double.MaxValue;
            for (int k = a + 1; k < b; k++)
                valley = Math.Min(valley, smooth[k]);
            if (valley == double.MaxValue)
                return false;
            // Peaks 10 and 6 with BergValleyPercent 50 need a smoothed valley of 3 or less.
            if (valley <= Math.Min(smooth[a], smooth[b]) * BergValleyPercent / 100.0)
                return true;
            int streak = 0;
            for (int k = a + 1; k < b; k++)
            {
                // This test reads raw BucketCounts rather than smoothed values, and any count
                // other than 1 resets the run.
                streak = s.BucketCounts[k] == 1 ? streak + 1 : 0;
                if (streak >= MinSinglePrintRows)
                    return true;
            }
            return false;
        }

        /// <summary>Index des niedrigsten Smoothed-Werts zwischen zwei Bergen (Mitte des Talplateaus).</summary>
        private static int FindPlateauMid(double[] smooth, int a, int b)
        {
            int low = a + 1;
            for (int k = a + 1; k < b; k++)
                if (smooth[k] < smooth[low] - 1e-9)
                    low = k;
            int last = low;
            while (last + 1 < b && Math.Abs(smooth[last + 1] - smooth[low]) < 1e-9)
                last++;
            return (low + last) / 2;
        }

        /// <summary>Anzahl verschiedener Perioden in einer Reihen-Spanne des Profils.</summary>
        private static int CountPeriodsInRange(SessionData f, BucketBuffer s, int eLo, int eHi)
        {
            HashSet<int> seen = new HashSet<int>();
            for (int i = eLo; i <= eHi; i++)
            {
                List<int> pl;
                if (f.PeriodsByLevel.TryGetValue(s.FirstBucket + i, out pl))
                    foreach (int v in pl) seen.Add(v);
            }
            return seen.Count;
        }
        #endregion

        #region Breakout

        /// <summary>
        /// Only unfilled single-print zones taken from record.Zones are evaluated, while sources
        /// are chosen from the zones argument. Each zone's breakout fields are cleared and then
        /// recomputed, so a zone that no longer qualifies loses its flag.
        /// </summary>
        private void UpdateZoneBreakouts(SessionRecord record, List<ProfileZone> zones, bool notify)
        {
            SessionData profile = record.Profile;
            List<ProfileZone> singles = record.Zones.Where(z => z.Kind == ZoneKind.SinglePrint && !z.IsFilled).ToList();

            foreach (ProfileZone zone in singles)
            {
                bool wasPending = zone.IsBreakout;
                double oldPrice = zone.BreakoutPercent;
                zone.IsBreakout = false;
                zone.BreakoutPercent = 0;

                // The source is the nearest other zone on the breakout side. For long zones that
                // is the highest Top at or below zone.Bottom; otherwise it is the lowest Bottom at
                // or above zone.Top.
                ProfileZone source = zone.IsLong
                    ? zones.Where(x => x != zone && x.Top <= zone.Bottom).OrderByDescending(x => x.Top).FirstOrDefault()
                    : zones.Where(x => x != zone && x.Bottom >= zone.Top).OrderBy(x => x.Bottom).FirstOrDefault();

                // The breakout is measured only when no other single-print of the same direction
                // lies in the gap between this zone and its source. Otherwise the zone stays
                // cleared.
                if (source != null && !singles.Any(x => x != zone && x.IsLong == zone.IsLong
                        && (zone.IsLong ? x.Top <= zone.Bottom && x.Bottom >= source.Top : x.Bottom >= zone.Top && x.Top <= source.Bottom)))
                {
                    // Minutes from SessionBegin are converted to a period index. For example, 90
                    // minutes with 30-minute periods gives 3.
                    int shift = (int)Math.Round((zone.StartTime - profile.SessionBegin).TotalMinutes / PeriodMinutes);
                    double shiftPrice;
                    double span = source.Top - source.Bottom;
                    // Long zones measure the high of the zone's period and other zones its low.
                    // Nothing is set when that period has no entry or the source has no height.
                    if ((zone.IsLong ? profile.HighByPeriod.TryGetValue(shift, out shiftPrice) : profile.LowByPeriod.TryGetValue(shift, out shiftPrice)) && span > 0)
                    {
                        // For long zones this is how far the period high got above the source Top;
                        // otherwise it is how far the period low got below the source Bottom.
                        double dist = zone.IsLong ? shiftPrice - source.Top : source.Bottom - shiftPrice;
                        // The result is the distance past the source edge as a percentage of span
                        // (Top minus Bottom, which must be positive), floored at 0. For example,
                        // dist 2 over span 8 gives 25.
                        zone.BreakoutPercent = Math.Max(0, dist / span * 100.0);
                        zone.IsBreakout = zone.BreakoutPercent >= BreakoutMinPercent;
                        zone.SourceBottom = source.Bottom;
                        zone.SourceTop = source.Top;
                    }
                }

                // Labels are refreshed only when the breakout flag flipped or the percentage moved
                // by more than 0.5 points. Redrawing also needs notify and a final record.
                if (wasPending != zone.IsBreakout || Math.Abs(oldPrice - zone.BreakoutPercent) > 0.5)
                {
                    RefreshZoneLabels(zone);
                    if (notify && record.IsFinal)
                        DrawZoneIfVisible(record, zone, profile.LastBarTime);
                }
            }

            // Second pass: a non-breakout single that overlaps a breakout single of the same
            // direction takes over its percentage and source bounds. The filter runs lazily, so a
            // zone promoted earlier in this loop can itself serve as the match for a later one.
            foreach (ProfileZone target in singles.Where(z => !z.IsBreakout))
            {
                ProfileZone match = singles.FirstOrDefault(x => x.IsBreakout && x.IsLong == target.IsLong
                    && x.Top >= target.Bottom && x.Bottom <= target.Top);
                if (match == null)
                    continue;
                target.IsBreakout = true;
                target.BreakoutPercent = match.BreakoutPercent;
                target.SourceBottom = match.SourceBottom;
                target.SourceTop = match.SourceTop;
                RefreshZoneLabels(target);
                if (notify && record.IsFinal)
                    DrawZoneIfVisible(record, target, profile.LastBarTime);
            }
        }
        #endregion

        #region Tails

        /// <summary>
        /// A buying or selling tail counts as active while unfilled, or when it is deleted, or
        /// whenever NoHiddenFromTails is set.
        /// </summary>
        private bool IsActiveTail(ProfileZone r)
        {
            return (r.Kind == ZoneKind.BuyingTail || r.Kind == ZoneKind.SellingTail) && (!r.IsFilled || r.IsDeleted || NoHiddenFromTails);
        }

        private bool HasOverlappingTail(SessionRecord record, ZoneKind kind, double top, double bottom)
        {
            // HiddenBuyingTail maps to BuyingTail; every other kind maps to SellingTail.
            ZoneKind tailKind = kind == ZoneKind.HiddenBuyingTail ? ZoneKind.BuyingTail : ZoneKind.SellingTail;
            // Overlap is widened by GetTolerance() ticks on both sides. For a 100–101 range with 2
            // ticks of 0.25, a tail matches when its Top is at least 99.5 and its Bottom is at
            // most 101.5. Filled tails also count here.
            return record.Zones.Any(r => r.Kind == tailKind
                && r.Top >= bottom - GetTolerance() * TickSize && r.Bottom <= top + GetTolerance() * TickSize);
        }

        private void RemoveCoveredHiddenTails(SessionRecord record)
        {
            // Active tails are collected once, before any removal; hidden tails are never part of
            // this list.
            List<ProfileZone> tails = record.Zones.Where(IsActiveTail).ToList();
            if (tails.Count == 0)
                return;
            // Iterating backward keeps the indices of unvisited zones valid after RemoveAt.
            for (int i = record.Zones.Count - 1; i >= 0; i--)
            {
                ProfileZone zone = record.Zones[i];
                if (zone.IsFilled)
                    continue;
                if (zone.Kind != ZoneKind.HiddenBuyingTail && zone.Kind != ZoneKind.HiddenSellingTail)
                    continue;
                ZoneKind tailKind = zone.Kind == ZoneKind.HiddenBuyingTail ? ZoneKind.BuyingTail : ZoneKind.SellingTail;
                if (tails.Any(t => t.Kind == tailKind && t.Top >= zone.Bottom - GetTolerance() * TickSize && t.Bottom <= zone.Top + GetTolerance() * TickSize))
                {
                    // The zone's drawing is erased before the zone leaves the list.
                    EraseZone(zone);
                    record.Zones.RemoveAt(i);
                }
            }
        }
        #endregion

        #region Bias-Report

        private SessionRecord GetDayByIndex(int page)
        {
            // Page 0 is the newest session that is not IsRunning and has Buckets. The method returns
            // null when too few sessions qualify.
            int remaining = 0;
            for (int i = sessions.Count - 1; i >= 0; i--)
            {
                if (sessions[i].IsRunning || sessions[i].Buckets == null)
                    continue;
                // page counts only qualifying sessions, so page 1 returns the second-newest
                // finished session that has buckets.
                if (remaining == page)
                    return sessions[i];
                remaining++;
            }
            return null;
        }

        /// <summary>
        /// Returns the Bottom of the session's zone of the given kind. It returns NaN when there is
        /// no session or no such zone, and callers test for that with IsNaN.
        /// </summary>
        private double GetZonePrice(SessionRecord mp, ZoneKind kind)
        {
            ProfileZone r = mp == null ? null : FindZoneOfKind(mp, kind);
            return r == null ? double.NaN : r.Bottom;
        }

        /// <summary>
        /// Bias codes used across SetupBias: 1 long, -1 short, 2 balance; any other value reads as
        /// neutral.
        /// </summary>
        private static string GetBiasName(int d)
        {
            return d == 1 ? "LONG" : d == -1 ? "SHORT" : d == 2 ? "BALANCE" : "NEUTRAL";
        }

        private void RefreshReport()
        {
            if (currentSession == null)
                return;
            bool hasOpen = !double.IsNaN(currentSession.RthOpenPrice);
            // The cached report is reused while the same session object, the same LastPeriod and
            // the same open state hold.
            if (object.ReferenceEquals(reportSession, currentSession) && reportPeriod == currentSession.LastPeriod && reportHadOpen == hasOpen)
                return;
            reportSession = currentSession;
            reportPeriod = currentSession.LastPeriod;
            reportHadOpen = hasOpen;
            BiasInfo = BuildReport(currentSession, currentDay);
        }

        /// <summary>
        /// session supplies the per-period prices, and day supplies the zones for the trend,
        /// structure and IB-fake checks. Setups fill slots 1 to 5 of SetupBias and SetupTexts.
        /// </summary>
        private BiasReport BuildReport(SessionData session, SessionRecord day)
        {
            BiasReport report = new BiasReport();
            for (int i = 0; i < 6; i++)
                report.SetupTexts[i] = "–";
            // Evaluation runs up to LastPeriod - 1; the last period itself is never read.
            int lastPeriod = session.LastPeriod - 1;
            // The prior day is the newest finished session with buckets, and it is used for VA
            // trend, spike and range notes. When it is null those sections report that more days
            // must be loaded.
            SessionRecord prior = GetDayByIndex(0);
            // Half a tick: with TickSize 0.25, a close must clear a level by more than 0.125 to
            // count.
            double tol = TickSize * 0.5;
            string flipTrend = "";
            string flipIb = "";
            string flipStructure = "";

            // Trend Day: jüngste bestätigte Single-Print-Zone, die noch nicht gebrochen ist.
            ProfileZone trendZone = null;
            // Zones are tried newest first, and the first one no later close has broken wins.
            // Long zones break below SourceBottom; others break above SourceTop.
            foreach (ProfileZone zone in day.Zones.Where(z => z.IsBreakout).OrderByDescending(z => z.StartTime))
            {
                // Closes are checked from the period after the zone's start period up to
                // lastPeriod.
                int start = (int)Math.Round((zone.StartTime - session.SessionBegin).TotalMinutes / PeriodMinutes);
                bool broken = false;
                for (int k = start + 1; k <= lastPeriod && !broken; k++)
                {
                    double close;
                    if (session.CloseByPeriod.TryGetValue(k, out close))
                        broken = zone.IsLong ? close < zone.SourceBottom - tol : close > zone.SourceTop + tol;
                }
                if (!broken)
                {
                    trendZone = zone;
                    break;
                }
            }
            if (trendZone != null)
            {
                // A long zone gives 1 with label SPL; any other gives -1 with SPS.
                report.SetupBias[1] = trendZone.IsLong ? 1 : -1;
                report.SetupTexts[1] = string.Format("{0} – {1} {2}–{3} ({4})", GetBiasName(report.SetupBias[1]), trendZone.IsLong ? "SPL" : "SPS",
                    FormatPrice(trendZone.Bottom), FormatPrice(trendZone.Top), FormatTime(trendZone.StartTime));
                flipTrend = string.Format(UiText.Localize("Kontextwechsel bei Schluss {0} {1}", "Context change on close {0} {1}"),
                    trendZone.IsLong ? UiText.Localize("unter", "below") : UiText.Localize("über", "above"),
                    FormatPrice(trendZone.IsLong ? trendZone.SourceBottom : trendZone.SourceTop));
            }

            // IB-Ausbruch
            string ibFake = null;
            if (session.IsIbComplete)
            {
                // Periods are scanned from the first period after the IB: with RthOpenPeriod 2 and
                // IbPeriods 2 the scan starts at 4. Later periods overwrite earlier results, so
                // the latest close outside the IB decides. A close outside also clears ibFake,
                // while a wick-only probe beyond the IB sets it.
                for (int k = session.RthOpenPeriod + IbPeriods; k <= lastPeriod; k++)
                {
                    double close, high, low;
                    if (!session.CloseByPeriod.TryGetValue(k, out close) || !session.HighByPeriod.TryGetValue(k, out high) || !session.LowByPeriod.TryGetValue(k, out low))
                        continue;
                    if (close > session.IbHigh + tol)
                    {
                        report.SetupBias[2] = 1;
                        ibFake = null;
                        report.SetupTexts[2] = UiText.Localize("LONG – Schluss über IB High ", "LONG – close above IB High ") + FormatPrice(session.IbHigh)
                            + " (" + FormatTime(GetPeriodStart(session, k)) + ")";
                    }
                    else if (close < session.IbLow - tol)
                    {
                        report.SetupBias[2] = -1;
                        ibFake = null;
                        report.SetupTexts[2] = UiText.Localize("SHORT – Schluss unter IB Low ", "SHORT – close below IB Low ") + FormatPrice(session.IbLow)
                            + " (" + FormatTime(GetPeriodStart(session, k)) + ")";
                    }
                    else if (high > session.IbHigh + tol)
                    {
                        ibFake = UiText.Localize("IB Fake oben (", "IB Fake up (") + FormatTime(GetPeriodStart(session, k))
                            + UiText.Localize(") – Gegenrichtung wahrscheinlich", ") – counter-move likely");
                    }
                    else if (low < session.IbLow - tol)
                    {
                        ibFake = UiText.Localize("IB Fake unten (", "IB Fake down (") + FormatTime(GetPeriodStart(session, k))
                            + UiText.Localize(") – Gegenrichtung wahrscheinlich", ") – counter-move likely");
                    }
                }
                // The flip level is the opposite IB edge from the breakout.
                if (report.SetupBias[2] != 0)
                    flipIb = UiText.Localize("kippt bei Schluss ", "flips on close ") + (report.SetupBias[2] == 1
                        ? UiText.Localize("unter IB Low ", "below IB Low ") + FormatPrice(session.IbLow)
                        : UiText.Localize("über IB High ", "above IB High ") + FormatPrice(session.IbHigh));
            }
            else
                report.SetupTexts[2] = DescribeIbStatus(session);

            // Struktur: Open Drive oder Tail an Marke
            int structureBias = 0;
            DateTime structureTime = DateTime.MinValue;
            string structureText = "";
            int openIndex = session.RthOpenPeriod;
            double firstHigh, secondHigh, firstLow, secondLow;
            // Open drive compares the first two RTH periods: "up" when the second high exceeds the
            // first by more than tol, "down" when the second low is below the first by more than
            // tol. Both or neither gives no drive.
            if (session.HasRth && !double.IsNaN(session.RthOpenPrice) && lastPeriod >= openIndex + 1
                && session.HighByPeriod.TryGetValue(openIndex, out firstHigh) && session.HighByPeriod.TryGetValue(openIndex + 1, out secondHigh)
                && session.LowByPeriod.TryGetValue(openIndex, out firstLow) && session.LowByPeriod.TryGetValue(openIndex + 1, out secondLow))
            {
                bool up = secondHigh > firstHigh + tol;
                bool down = secondLow < firstLow - tol;
                if (up != down)
                {
                    structureBias = up ? 1 : -1;
                    structureTime = GetPeriodStart(session, openIndex + 1);
                    structureText = "Open Drive " + (up ? UiText.Localize("aufwärts", "up") : UiText.Localize("abwärts", "down"));
                }
            }
            // An unfilled tail that starts no earlier than the current structure time replaces it,
            // so the latest tail wins over an open drive. When there is no drive, structureTime is
            // MinValue and any tail qualifies.
            foreach (ProfileZone tail in day.Zones.Where(z => (z.Kind == ZoneKind.BuyingTail || z.Kind == ZoneKind.SellingTail) && !z.IsFilled))
            {
                if (tail.StartTime < structureTime)
                    continue;
                structureBias = tail.Kind == ZoneKind.BuyingTail ? 1 : -1;
                structureTime = tail.StartTime;
                structureText = BuildZoneLabel(tail) + UiText.Localize(" an Marke ", " at mark ") + FormatPrice(tail.Bottom) + "–" + FormatPrice(tail.Top);
                flipStructure = UiText.Localize("kippt bei Bruch ", "flips on break ") + (structureBias == 1
                    ? UiText.Localize("unter ", "below ") + FormatPrice(tail.Bottom)
                    : UiText.Localize("über ", "above ") + FormatPrice(tail.Top));
            }
            if (structureBias != 0)
            {
                ZoneKind counterKind = structureBias == 1 ? ZoneKind.SellingTail : ZoneKind.BuyingTail;
                ProfileZone counter = day.Zones.FirstOrDefault(z => z.Kind == counterKind && !z.IsFilled);
                // An unfilled opposite-kind tail turns the structure into BALANCE (code 2), but
                // only while no IB breakout has been set.
                if (counter != null && report.SetupBias[2] == 0)
                {
                    report.SetupBias[3] = 2;
                    report.SetupTexts[3] = "BALANCE – " + structureText + UiText.Localize(" und Gegen-", " and counter-") + BuildZoneLabel(counter)
                        + " " + FormatPrice(counter.Bottom) + "–" + FormatPrice(counter.Top);
                    flipStructure = UiText.Localize("kippt bei IB-Ausbruch", "flips on IB breakout");
                }
                else
                {
                    report.SetupBias[3] = structureBias;
                    report.SetupTexts[3] = GetBiasName(structureBias) + " – " + structureText;
                }
            }
            else if (!session.HasRth || double.IsNaN(session.RthOpenPrice) || lastPeriod < openIndex + 1)
            {
                report.SetupTexts[3] = UiText.Localize("– kein Tail an Marke; Open Drive ", "– no Tail at mark; Open Drive ") + (session.HasRth
                    ? UiText.Localize("ab ", "from ") + UiText.Localize("RTH-Open ", "RTH open ") + FormatTime(session.RthOpenTime) + UiText.Localize(" + 2 Perioden", " + 2 periods")
                    : UiText.Localize("inaktiv (keine RTH-Session)", "inactive (no RTH session)"));
            }

            // VA-Trend gegenüber dem Vortag
            double priorVah = GetZonePrice(prior, ZoneKind.VAH);
            double priorVal = GetZonePrice(prior, ZoneKind.VAL);
            if (prior == null)
                report.SetupTexts[4] = UiText.Localize("– Vortag nicht geladen (mehr Tage laden)", "– prior day not loaded (load more days)");
            else if (!session.IsIbComplete && (!VaTrendEarly || lastPeriod < IbPeriods - 1))
                report.SetupTexts[4] = UiText.Localize("– wird ab Schluss der IB bewertet", "– evaluated from IB close");
            else if (!double.IsNaN(priorVah) && !double.IsNaN(priorVal))
            {
                // Today's VAH and VAL come from a freshly built profile, each taken as the low
                // price of its bucket. Both must move the same way by more than tol to give a
                // bias.
                BucketBuffer buffer = BuildProfile(session, true);
                double vah = GetBucketLowPrice(buffer.FirstBucket + buffer.VahRow);
                double val = GetBucketLowPrice(buffer.FirstBucket + buffer.ValRow);
                if (vah > priorVah + tol && val > priorVal + tol)
                    report.SetupBias[4] = 1;
                else if (vah < priorVah - tol && val < priorVal - tol)
                    report.SetupBias[4] = -1;
                report.SetupTexts[4] = (report.SetupBias[4] == 0
                        ? UiText.Localize("– VA heute überlappend/gemischt", "– VA today overlapping/mixed")
                        : GetBiasName(report.SetupBias[4]) + UiText.Localize(" – VA heute ", " – VA today ")
                            + (report.SetupBias[4] == 1 ? UiText.Localize("höher", "higher") : UiText.Localize("tiefer", "lower"))
                            + UiText.Localize(" als gestern", " than yesterday"))
                    + UiText.Localize(" (heute ", " (today ") + FormatPrice(val) + "–" + FormatPrice(vah)
                    + UiText.Localize(", gestern ", ", yesterday ") + FormatPrice(priorVal) + "–" + FormatPrice(priorVah) + ")"
                    + (session.IsIbComplete ? "" : UiText.Localize(" – vorläufig, vor der RTH-IB", " – provisional, before the RTH IB"));
            }

            // Spike-Open
            if (prior == null)
                report.SetupTexts[5] = UiText.Localize("– Vortag nicht geladen (mehr Tage laden)", "– prior day not loaded (load more days)");
            else if (double.IsNaN(session.RthOpenPrice))
                report.SetupTexts[5] = DescribeSessionStatus(session);
            // This block runs after the status texts above and overwrites them when both the prior
            // day and the RTH open exist.
            if (prior != null && !double.IsNaN(session.RthOpenPrice))
            {
                List<ProfileZone> spikes = prior.Zones.Where(z => z.IsSpike && !z.IsFilled).ToList();
                if (spikes.Count == 0)
                    report.SetupTexts[5] = UiText.Localize("– kein Spike in der letzten Periode des Vortags", "– no spike in the last period of the prior day");
                if (spikes.Count > 0)
                {
                    // All unfilled spike zones of the prior day merge into one range, from the
                    // lowest Bottom to the highest Top.
                    double spikeLow = spikes.Min(z => z.Bottom);
                    double spikeHigh = spikes.Max(z => z.Top);
                    int spikeBias = 0;
                    string spikeText = "";
                    if (session.RthOpenPrice > spikeHigh + tol)
                    {
                        spikeBias = 1;
                        spikeText = UiText.Localize("Open über Spike-Zone", "Open above spike zone");
                    }
                    else if (session.RthOpenPrice < spikeLow - tol)
                    {
                        spikeBias = -1;
                        spikeText = UiText.Localize("Open unter Spike-Zone", "Open below spike zone");
                    }
                    else
                    {
                        // When the open lies inside the spike range, the first close outside it
                        // from the RTH open period onward decides, and the scan stops there.
                        for (int k = session.RthOpenPeriod; k <= lastPeriod && spikeBias == 0; k++)
                        {
                            double close;
                            if (!session.CloseByPeriod.TryGetValue(k, out close))
                                continue;
                            if (close > spikeHigh + tol)
                            {
                                spikeBias = 1;
                                spikeText = UiText.Localize("Schluss über Spike-Zone (", "Close above spike zone (") + FormatTime(GetPeriodStart(session, k)) + ")";
                            }
                            else if (close < spikeLow - tol)
                            {
                                spikeBias = -1;
                                spikeText = UiText.Localize("Schluss unter Spike-Zone (", "Close below spike zone (") + FormatTime(GetPeriodStart(session, k)) + ")";
                            }
                        }
                        if (spikeBias == 0)
                            spikeText = UiText.Localize("Open in der Spike-Zone, warte auf Schluss außerhalb", "Open in the spike zone, waiting for close outside");
                    }
                    string spikeRange = " " + FormatPrice(spikeLow) + "–" + FormatPrice(spikeHigh);
                    // A spike bias that opposes the VA trend becomes a target note instead, and
                    // SetupBias[5] is left unset.
                    if (spikeBias != 0 && report.SetupBias[4] == -spikeBias)
                    {
                        report.SetupTexts[5] = UiText.Localize("Ziel statt Bias – ", "Target instead of bias – ") + spikeText + spikeRange
                            + UiText.Localize(", VA-Trend hat Vorrang", ", VA trend takes priority");
                        report.AddNote(UiText.Localize("Spike-Zone", "spike zone") + spikeRange + UiText.Localize(" ist Ziel (V3-S04)", " is target (V3-S04)"), 0);
                    }
                    else
                    {
                        report.SetupBias[5] = spikeBias;
                        report.SetupTexts[5] = (spikeBias == 0 ? "– " : GetBiasName(spikeBias) + " – ") + spikeText + spikeRange;
                    }
                }
            }

            // Führendes Setup
            for (int i = 1; i <= 5; i++)
            {
                if (report.SetupBias[i] == 0)
                    continue;
                report.Bias = report.SetupBias[i];
                report.LeadSetup = i;
                // LeadText keeps the text after the first en dash. When IndexOf finds none, it
                // returns -1 and Substring(0) keeps the whole text.
                report.LeadText = GetSetupName(i) + ": " + report.SetupTexts[i].Substring(report.SetupTexts[i].IndexOf('–') + 1).Trim();
                report.FlipText = i == 1 ? flipTrend : i == 2 ? flipIb : i == 3 ? flipStructure : "";
                break;
            }

            if (prior != null)
            {
                if (!double.IsNaN(session.RthOpenPrice))
                {
                    // Prior-day range and VA come from the session's RTH fields when PriorRthHigh
                    // is set; otherwise they come from the prior profile.
                    bool hasRth = !double.IsNaN(session.PriorRthHigh);
                    double rangeHigh = hasRth ? session.PriorRthHigh : prior.Profile.MaxPrice;
                    double rangeLow = hasRth ? session.PriorRthLow : prior.Profile.MinPrice;
                    double vaHigh = hasRth ? session.PriorRthVah : priorVah;
                    double vaLow = hasRth ? session.PriorRthVal : priorVal;
                    string label = hasRth ? UiText.Localize("Vortages-RTH-", "prior-day RTH ") : UiText.Localize("Vortages-", "prior-day ");
                    if (session.RthOpenPrice > rangeHigh || session.RthOpenPrice < rangeLow)
                        report.AddNote(UiText.Localize("Open außerhalb der ", "Open outside the ") + label
                            + UiText.Localize("Range – große Bewegung erwartet (V2-S02)", "range – large move expected (V2-S02)"), 0);
                    if (!double.IsNaN(vaHigh) && session.RthOpenPrice > vaHigh)
                        report.AddNote(UiText.Localize("Open über der ", "Open above the ") + label + "VA (V7-S06)", 1);
                    else if (!double.IsNaN(vaLow) && session.RthOpenPrice < vaLow)
                        report.AddNote(UiText.Localize("Open unter der ", "Open below the ") + label + "VA (V7-S06)", -1);
                }
                // A new extreme needs a full tick beyond the prior one, less tol. With a prior
                // high of 100 and a tick of 0.25, the session max must reach 99.875 + 0.25 =
                // 100.125. Neither a new high nor a new low marks an inside day.
                bool newHigh = session.MaxPrice >= prior.Profile.MaxPrice + TickSize - tol;
                bool newLow = session.MinPrice <= prior.Profile.MinPrice - TickSize + tol;
                if (!newHigh && !newLow)
                    report.AddNote(UiText.Localize("Inside Day: Vortageshoch ", "Inside Day: prior-day high ") + FormatPrice(prior.Profile.MaxPrice)
                        + UiText.Localize(" und -tief ", " and low ") + FormatPrice(prior.Profile.MinPrice)
                        + UiText.Localize(" offen (V4-D02)", " open (V4-D02)"), 0);
            }
            if (ibFake != null)
                report.AddNote(ibFake, ibFake.StartsWith(UiText.Localize("IB Fake oben", "IB Fake up")) ? -1 : 1);
            return report;
        }

        /// <summary>
        /// Any value outside 1 to 4 returns the spike-open name.
        /// </summary>
        private static string GetSetupName(int setup)
        {
            switch (setup)
            {
                case 1:
                    return "Trend Day";
                case 2:
                    return UiText.Localize("IB-Ausbruch", "IB breakout");
                case 3:
                    return UiText.Localize("Struktur", "Structure");
                case 4:
                    return UiText.Localize("VA-Trend", "VA trend");
                default:
                    return UiText.Localize("Spike-Open", "Spike open");
            }
        }
        #endregion
    }
}
