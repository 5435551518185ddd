/*
 * Builds, labels, tests and draws the price zones kept in each session's Zones list, and paints
 * the corner text and trial banner overlays. CreateZone adds a zone to a session, and each zone's
 * Id is the tag of its draw object, with Id + "_L" tagging its label. Once a period closes,
 * AdvanceProfileCursor hands it to ProcessClosedPeriod, which tests zones for traversal and for a
 * close beyond them, and ProcessZoneTouches tests each bar. A zone that breaks goes through
 * MarkZoneTested, which sets IsFilled, redraws it and can raise an alert. Drawing goes through
 * IsZoneVisible, so zones extended to the right edge are collected into extendedZones instead of
 * becoming draw objects. The trial banner picks its stacking slot from a per-chart table kept in
 * AppDomain data.
 */
#region Using declarations
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.DrawingTools;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using DashStyleHelper = NinjaTrader.Gui.DashStyleHelper;
#endregion

namespace NinjaTrader.NinjaScript.Indicators.MilaBex
{
    public partial class NORSAREL : NinjaTrader.Gui.NinjaScript.IndicatorRenderBase
    {
        /// <summary>
        /// Builds a zone and appends it to session.Zones, returning it so callers can set further
        /// flags. The Id is prefix, then the enum name of kind, then "_" and index, so prefix "X_",
        /// kind POC and index 2 give "X_POC_2". Because the Id is also the draw tag, two zones with
        /// the same Id would share one drawing.
        /// </summary>
        private ProfileZone CreateZone(SessionRecord session, string prefix, ZoneKind kind, int index, double price1, double price2, DateTime time, string label, string dayLabel)
        {
            ProfileZone zone = new ProfileZone();
            zone.Id             = prefix + kind + "_" + index;
            zone.Kind           = kind;
            // Bottom always holds the smaller of the two prices and Top the larger. The breach and
            // hit tests below rely on that order.
            zone.Bottom         = Math.Min(price1, price2);
            zone.Top            = Math.Max(price1, price2);
            zone.StartTime      = time;
            // IsLong has to be set before the label is built, because BuildZoneLabel reads it.
            if (kind == ZoneKind.SinglePrint && session.Profile != null)
                zone.IsLong = IsSinglePrintLong(session.Profile, GetPriceBucketIndex(zone.Bottom), GetPriceBucketIndex(zone.Top), (zone.Bottom + zone.Top) / 2.0);
            zone.DayLabel       = dayLabel;
            // CreatedAt is the last bar time of the running session. TestZonesInRange and
            // TestZonesAtPrice skip a zone until a period ending after this time is tested, so a
            // zone is never broken by the period it was built from.
            zone.CreatedAt      = currentSession != null ? currentSession.LastBarTime : DateTime.MinValue;
            // The caller's label text, then the kind text, then the day label, so with label ""
            // the text reads like "SPL Mo" for a long single print.
            zone.Label          = String.Format("{0}{1} {2}", label, BuildZoneLabel(zone), dayLabel);
            zone.PlainLabel     = zone.Label;
            session.Zones.Add(zone);
            return zone;
        }

        /// <summary>
        /// Compares the minute first traded at the first populated bucket scanned up from lowBucket
        /// with the first one scanned down from highBucket.
        /// </summary>
        private bool IsSinglePrintLong(SessionData profile, int lowBucket, int highBucket, double midPrice)
        {
            // TryGetValue sets first to 0 on a miss, which would end the loop through first < 0.
            // The update clause therefore resets it to -1 before the next bucket. A hit breaks out
            // before that reset runs, so the minute found is kept, even a minute of 0. If nothing
            // is found the loop ends with -1.
            int first = -1, last = -1;
            for (int i = lowBucket; i <= highBucket && first < 0; first = -1, i++) if (profile.FirstMinuteByLevel.TryGetValue(i, out first)) break;
            // The same scan runs downward from highBucket, with last reset to -1 on each miss.
            for (int i = highBucket; i >= lowBucket && last < 0; last = -1, i--) if (profile.FirstMinuteByLevel.TryGetValue(i, out last)) break;
            // If no bucket was found, or both scans hit the same minute, the fallback below
            // decides.
            if (first >= 0 && last >= 0 && first != last) return last > first;
            // In the fallback, a last close at or above the middle of the zone counts as long. For
            // a zone from 100 to 102, a close at 101 gives long and a close at 100.5 gives short.
            return profile.LastClose >= midPrice;
        }

        /// <summary>
        /// Builds the kind text without the day label. SinglePrint, HiddenSinglePrint and Berg have
        /// their own formats, and every other kind uses its short code from GetKindCode.
        /// </summary>
        private string BuildZoneLabel(ProfileZone zone)
        {
            if (zone.Kind == ZoneKind.SinglePrint)
                return (zone.IsLong ? "SPL" : "SPS") + (zone.IsBreakout ? String.Format(" 2W {0:0}%", zone.BreakoutPercent) : "");
            if (zone.Kind == ZoneKind.HiddenSinglePrint)
                return zone.IsLong ? "vSPL" : "vSPS";
            if (zone.Kind == ZoneKind.Berg)
            {
                // PeakCount as a share of PocCount, so PeakCount 3 and PocCount 4 give 75%. A
                // PocCount of zero shows 100% and avoids dividing by zero.
                int percent = zone.PocCount > 0 ? (int)Math.Round(100.0 * zone.PeakCount / zone.PocCount) : 100;
                // Side gives the side letter: positive is support, negative is resistance,
                // zero is neither yet.
                return String.Format(global::Localization.UiText.Localize("BERG {0} {1}{2}{3}{4}", "MTN {0} {1}{2}{3}{4}"), zone.Side > 0 ? "S" : zone.Side < 0 ? global::Localization.UiText.Localize("W", "R") : "B",
                    zone.ContainsPoc ? "POC" : percent.ToString(CultureInfo.InvariantCulture) + "%",
                    !zone.IsRelevant ? global::Localization.UiText.Localize(" klein", " small") : "",
                    zone.IsCovered ? global::Localization.UiText.Localize(" überdeckt", " covered") : "",
                    zone.IsConfirmed ? global::Localization.UiText.Localize(" best.", " conf.") : "");
            }
            // Tail kinds gain one star once marked and two once MarkCount reaches
            // ClusterMinLevels. With ClusterMinLevels 3, a buying tail with MarkCount 2 shows
            // "BT*" and with 3 shows "BT**".
            String kindLabel = GetKindCode(zone.Kind);
            if (zone.IsTailKind && zone.MarkCount > 0)
                kindLabel += zone.MarkCount >= ClusterMinLevels ? "**" : "*";
            return kindLabel;
        }

        /// <summary>
        /// Rebuilds both label texts after a zone's flags change. Levels return at once and keep
        /// the label set when they were created.
        /// </summary>
        private void RefreshZoneLabels(ProfileZone zone)
        {
            if (zone.IsLevel) return;
            zone.PlainLabel = BuildZoneLabel(zone) + " " + zone.DayLabel;
            // A provisional zone shows "?" after its kind code in Label, while PlainLabel keeps
            // the plain text.
            zone.Label = zone.IsProvisional ? BuildZoneLabel(zone) + "? " + zone.DayLabel : zone.PlainLabel;
        }

        /// <summary>
        /// Runs once per bar against the zones of all sessions. It marks level trades, and either
        /// flags or tests closes beyond other zones, depending on BreakMode and the session window.
        /// </summary>
        private void ProcessZoneTouches(DateTime time, double barHigh, double barLow, double closePrice)
        {
            // IsInSessionWindow excludes the window end itself. Checking one minute earlier lets a
            // bar stamped exactly at WindowEnd still count as inside.
            bool inWindow = BreakMode == NORSARELBreakMode.Periodenschluss && IsInSessionWindow(time.AddMinutes(-1));
            for (int i = 0; i < sessions.Count; i++)
            {
                SessionRecord session = sessions[i];
                for (int j = 0; j < session.Zones.Count; j++)
                {
                    ProfileZone z = session.Zones[j];
                    // Tested zones are settled, so they are skipped by every later test.
                    if (z.IsFilled) continue;
                    if (z.IsLevel)
                    {
                        // A level is traded once a bar's range contains it. TradedBarIndex keeps the
                        // bar index, and IsZoneVisible uses it to hide traded levels after that bar.
                        if (z.IsNaked && barLow <= z.Bottom && barHigh >= z.Bottom)
                        {
                            z.IsNaked = false;
                            z.TradedAt = time;
                            z.TradedBarIndex = CachedBarIndex;
                            if (ZonesEnabled && session.IsFinal)
                                DrawZoneIfVisible(session, z, time);
                        }
                        continue;
                    }
                    // Spikes and Bergs are never tested here. Bergs are handled by
                    // UpdateBergAcceptance at period close.
                    if (z.IsSpike || z.Kind == ZoneKind.Berg) continue;
                    // Inside the window a close beyond the zone only marks it violated. commit is
                    // false, so no side is recorded for two-sided zones.
                    if (inWindow)
                    {
                        // The violated mark is only provisional. TestZonesAtPrice clears it at the
                        // next period close and decides then whether the zone is tested.
                        if (!z.IsViolated && IsZoneBreached(z, closePrice, false))
                            z.IsViolated = true;
                    }
                    else if (IsZoneBreached(z, closePrice, true))
                        MarkZoneTested(session, z, time);
                }
            }
        }

        /// <summary>
        /// With commit set, the first exit of a two-sided zone records it in Side.
        /// </summary>
        private bool IsZoneBreached(ProfileZone zone, double price, bool commit)
        {
            // Lower-side and upper-side kinds break on one edge only. Every other kind, such as
            // single prints, goes to the two-sided rule in default.
            switch (zone.Kind)
            {
            case ZoneKind.BuyingTail: case ZoneKind.HiddenBuyingTail:
            case ZoneKind.PoorLow:
            case ZoneKind.LedgeBottom:
            case ZoneKind.DoubleTailLow:
                // Lower-side kinds break when price closes below the zone's lower edge (Bottom).
                return price < zone.Bottom;
            case ZoneKind.SellingTail: case ZoneKind.HiddenSellingTail:
            case ZoneKind.PoorHigh:
            case ZoneKind.LedgeTop:
            case ZoneKind.DoubleTailHigh:
                // Upper-side kinds break when price closes above the upper edge (Top).
                return price > zone.Top;
            default:
                // Default case, traced with commit set. While Side is 0, a close above Top sets
                // Side to 1 and returns false. A later close below Bottom gives side -1, which
                // differs from 1, so the zone breaks. A later close above Top again returns false.
                // A close inside the zone always returns false.
                int side = price > zone.Top ? 1 : price < zone.Bottom ? -1 : 0;
                if (side == 0) return false;
                if (zone.Side == 0) { if (commit) zone.Side = side; return false; }
                return side != zone.Side;
            }
        }

        /// <summary>
        /// Sets IsFilled, which drops the zone from all later tests, and stores the test time that
        /// GetZoneEndTime uses as the drawn end.
        /// </summary>
        private void MarkZoneTested(SessionRecord session, ProfileZone zone, DateTime time)
        {
            zone.IsFilled   = true;
            zone.TestedAt = time;
            zone.IsViolated = false;
            if (ZonesEnabled && session.IsFinal)
                DrawZoneIfVisible(session, zone, time);
            // Alerts go out only in realtime and only for drawn sessions. Each zone has its own
            // alert id, so NinjaTrader's 10-second re-arm suppresses repeats per zone rather than
            // for all zones together.
            if (State == State.Realtime && AlertOnTest && session.IsFinal && IsKindEnabled(zone.Kind) && !zone.IsDeleted)
                Alert("ASPTPS_Alert_" + zone.Id, Priority.Low,
                    String.Format("NORSAREL {0}: {1} {2} ({3})", Instrument.MasterInstrument.Name, zone.Label, "durchbrochen", zone.IsLine ? FormatPrice(zone.Bottom) : FormatPrice(zone.Bottom) + " - " + FormatPrice(zone.Top)),
                    NinjaTrader.Core.Globals.InstallDir + @"\sounds\Alert2.wav", 10, Brushes.Black, GetZoneBrush(zone));
        }

        /// <summary>
        /// Gives true for every time when the whole session is used. Otherwise it tests a half-open
        /// time-of-day window that may wrap past midnight.
        /// </summary>
        private bool IsInSessionWindow(DateTime t)
        {
            if (SessionMode == NORSARELSessionMode.GanzeSession)
                return true;
            TimeSpan ws = WindowStart.TimeOfDay, we = WindowEnd.TimeOfDay, tt = t.TimeOfDay;
            // With WindowStart 22:00 and WindowEnd 06:00, the wrap branch runs: 23:00 and 05:59
            // are inside, and 06:00 and 12:00 are outside. Equal start and end also take the wrap
            // branch, and every time is then inside.
            return (we > ws) ? (tt >= ws && tt < we) : (tt >= ws || tt < we);
        }

        private void AdvanceProfileCursor()
        {
            if (currentSession == null) return;
            // Handles the period before LastPeriod, only once per index, since ClosedPeriod remembers
            // the last one handled.
            int ci = currentSession.LastPeriod - 1;
            if (ci < 0 || currentSession.ClosedPeriod >= ci) return;
            currentSession.ClosedPeriod = ci;
            // Handing over the index rather than the session time keeps period lookups in the
            // SessionData dictionaries.
            ProcessClosedPeriod(currentSession, ci);
        }

        /// <summary>
        /// Does nothing unless close, high and low are all recorded for period ci.
        /// </summary>
        private void ProcessClosedPeriod(SessionData session, int ci)
        {
            double barClose, barHigh, barLow;
            if (!session.CloseByPeriod.TryGetValue(ci, out barClose) || !session.HighByPeriod.TryGetValue(ci, out barHigh) || !session.LowByPeriod.TryGetValue(ci, out barLow))
                return;
            // The test time is the start of the next period, capped at the last bar. With
            // SessionBegin 09:30, PeriodMinutes 30 and ci 2, it is 11:00.
            DateTime time = GetPeriodStart(session, ci + 1);
            if (time > session.LastBarTime) time = session.LastBarTime;
            // The traverse test runs before the close test. Zones it marks as filled are then
            // skipped by TestZonesAtPrice, so one period never tests a zone twice.
            if (BreakOnTraverse)
                TestZonesInRange(time, GetPeriodStart(session, ci), barHigh, barLow);
            if (BreakMode == NORSARELBreakMode.Periodenschluss)
                TestZonesAtPrice(time, barClose);
            // Berg acceptance and overlap marking run after the zone tests, on the same period
            // values.
            UpdateBergAcceptance(time, barHigh, barLow, barClose);
            MarkOverlappedBergs();
        }

        /// <summary>
        /// Marks a zone as tested when the period's range covers it. Zones that began inside this
        /// period, or were created at or after its test time, are skipped.
        /// </summary>
        private void TestZonesInRange(DateTime time, DateTime barStart, double barHigh, double barLow)
        {
            // Half a tick of slack, so with TickSize 0.25 the tolerance is 0.125.
            double tolerance = TickSize * 0.5;
            foreach (SessionRecord session in sessions)
            for (int j = 0; j < session.Zones.Count; j++)
            {
                ProfileZone z = session.Zones[j];
                if (z.IsFilled || z.IsLevel || z.IsSpike || z.IsProvisional || z.Kind == ZoneKind.Berg) continue;
                if (z.StartTime >= barStart || z.CreatedAt >= time) continue;
                // A line must be crossed by more than the tolerance on both sides. For a line at
                // 100 with TickSize 0.25, a low of 99.75 and a high of 100.25 hit it, but a low of
                // 99.9 does not. An area only needs the range to reach both edges within the
                // tolerance.
                bool hit = z.IsLine
                    ? (barLow < z.Bottom - tolerance && barHigh > z.Top + tolerance)
                    : (barLow <= z.Bottom + tolerance && barHigh >= z.Top - tolerance);
                if (hit) MarkZoneTested(session, z, time);
            }
        }

        /// <summary>
        /// Tests each untested zone against one period close through IsZoneBreached with commit
        /// set. Unlike TestZonesInRange, provisional zones are tested here too.
        /// </summary>
        private void TestZonesAtPrice(DateTime time, double price)
        {
            foreach (SessionRecord session in sessions)
            for (int j = 0; j < session.Zones.Count; j++)
            {
                ProfileZone z = session.Zones[j];
                if (z.IsFilled || z.IsLevel || z.IsSpike || z.Kind == ZoneKind.Berg) continue;
                bool beforeWindow = z.CreatedAt >= time;
                // Clears violated marks on every untested zone, including ones too new to test yet.
                z.IsViolated = false;
                if (!beforeWindow && IsZoneBreached(z, price, true))
                    MarkZoneTested(session, z, time);
            }
        }

        /// <summary>
        /// Redraws every zone of drawn sessions, the running one included, at time.
        /// </summary>
        private void DrawAllZones(DateTime time)
        {
            for (int ci = 0; ci < sessions.Count; ci++)
            {
                SessionRecord session = sessions[ci];
                if (!session.IsFinal) continue;
                foreach (ProfileZone z in session.Zones)
                    DrawZoneIfVisible(session, z, time);
            }
        }

        /// <summary>
        /// A zone that is hidden, or that extends to the right edge, has its drawing and label
        /// removed. Right-edge zones are gathered by CollectExtendedZones instead.
        /// </summary>
        private void DrawZoneIfVisible(SessionRecord session, ProfileZone zone, DateTime time)
        {
            if (!IsZoneVisible(zone) || IsExtendedToRightEdge(zone))
            {
                EraseZone(zone);
                return;
            }
            DrawZone(zone, GetZoneEndTime(session, zone, time), false);
        }

        /// <summary>
        /// Only untested zones reach the right edge, and only with ExtendZones on and the
        /// BisRechterRand mode selected.
        /// </summary>
        private bool IsExtendedToRightEdge(ProfileZone zone) =>
            ExtendZones && ExtendMode == NORSARELExtendMode.BisRechterRand && !zone.IsFilled;

        /// <summary>
        /// Snapshots every visible right-edge zone of the drawn sessions into plain items holding
        /// position, brush, caption and line style.
        /// </summary>
        private void CollectExtendedZones()
        {
            // The new list replaces extendedZones in one assignment, so it is never seen half filled.
            List<ExtendedZoneData> extended = new List<ExtendedZoneData>();
            for (int ci = 0; ci < sessions.Count; ci++)
            {
                SessionRecord session = sessions[ci];
                if (!session.IsFinal) continue;
                foreach (ProfileZone z in session.Zones)
                {
                    if (!IsZoneVisible(z) || !IsExtendedToRightEdge(z)) continue;
                    ExtendedZoneData item = new ExtendedZoneData();
                    item.Time  = z.StartTime;
                    item.Bottom  = z.Bottom;
                    item.Top  = z.Top;
                    item.IsLine   = z.IsLine;
                    item.Fill = GetZoneBrush(z);
                    item.Caption    = FormatZoneLabel(z);
                    item.IsProvisional = z.IsProvisional;
                    item.IsViolated   = z.IsViolated;
                    // With && binding tighter than ||, an item is dashed when it is a traded level
                    // or a violated line.
                    item.IsDashed  = z.IsLevel && !z.IsNaked || z.IsLine && z.IsViolated;
                    item.LineWidth  = GetZoneLineWidth(z);
                    extended.Add(item);
                }
            }
            extendedZones = extended;
        }

        /// <summary>
        /// Draws each open, enabled and visible zone of the drawn sessions out to time. It does
        /// nothing in right-edge mode, where CollectExtendedZones covers those zones.
        /// </summary>
        private void ExtendOpenZones(DateTime time)
        {
            if (!ExtendZones || ExtendMode == NORSARELExtendMode.BisRechterRand) return;
            foreach (SessionRecord session in sessions)
            {
                if (!session.IsFinal) continue;
                foreach (ProfileZone z in session.Zones)
                {
                    if (z.IsFilled || !IsKindEnabled(z.Kind)) continue;
                    if (IsZoneVisible(z)) DrawZone(z, time, false);
                }
            }
        }

        private void UpdateDevelopingZones(DateTime time)
        {
            // Rebuilds the developing profile from scratch on each call. Its zones are drawn with
            // the developing style, and their ids go into developingZoneIds.
            HashSet<string> alive = new HashSet<string>();
            if (ShowDeveloping && currentSession != null && currentSession.PeriodsByLevel.Count > 0)
            {
                SessionRecord developing = new SessionRecord();
                developing.Profile = currentSession;
                // The developing session shares currentSession as its profile, and its zones live
                // only for this call.
                developing.Buckets = BuildProfile(currentSession, true);
                AddValueAreaLevels(developing, "ASPTPS_DEV_", "d");
                foreach (ProfileZone z in developing.Zones)
                    if (IsKindEnabled(z.Kind))
                    {
                        DrawZone(z, time, true);
                        alive.Add(z.Id);
                        developingZoneIds.Add(z.Id);
                    }
            }
            RemoveStaleDrawings(alive);
        }

        /// <summary>
        /// The filter is given the ids drawn this call. Each id it passes is removed as a rectangle
        /// or line, together with its label and its place in developingZoneIds.
        /// </summary>
        private void RemoveStaleDrawings(HashSet<string> alive)
        {
            KeyFilter filter = new KeyFilter();
            filter.Names = alive;
            // ToList copies the matches first, because developingZoneIds is changed inside the loop.
            foreach (string id in developingZoneIds.Where(filter.IsNotExcluded).ToList())
            {
                RemoveDrawObject(id);
                RemoveDrawObject(id + "_L");
                developingZoneIds.Remove(id);
            }
        }

        private int GetZoneLineWidth(ProfileZone zone)
        {
            // Strong zones are drawn two pixels wider than LineWidth.
            return zone.IsStrong ? LineWidth + 2 : LineWidth;
        }

        /// <summary>
        /// Draws one zone as a line at Bottom or a rectangle from Bottom to Top, from StartTime to
        /// time. It reuses zone.Id as the tag, so redrawing replaces the earlier object.
        /// </summary>
        private void DrawZone(ProfileZone zone, DateTime time, bool isDeveloping)
        {
            Brush b = GetZoneBrush(zone);
            // The end is never earlier than the start, so a time before StartTime gives a
            // zero-length drawing.
            DateTime t1 = time < zone.StartTime ? zone.StartTime : time;
            if (zone.IsLine)
            {
                DashStyleHelper ds;
                // Developing and provisional lines are dash-dot. Open lines are dashed. Tested,
                // violated and traded-level lines are solid.
                if (!isDeveloping && !zone.IsProvisional)
                    ds = !zone.IsFilled && !zone.IsViolated && (!zone.IsLevel || zone.IsNaked) ? DashStyleHelper.Dash : DashStyleHelper.Solid;
                else
                    ds = DashStyleHelper.DashDot;
                // Traded levels are drawn 1 pixel wide, except in the developing profile.
                int w = zone.IsLevel && !zone.IsNaked && !isDeveloping ? 1 : GetZoneLineWidth(zone);
                Draw.Line(this, zone.Id, false, zone.StartTime, zone.Bottom, t1, zone.Bottom, b, ds, w);
            }
            else
            {
                // Dimmed areas use half of AreaOpacity, but at least 1. AreaOpacity 40 gives 20,
                // and AreaOpacity 1 stays 1.
                int op = isDeveloping || zone.IsFilled || zone.IsProvisional || zone.IsViolated ? Math.Max(1, AreaOpacity / 2) : AreaOpacity;
                Draw.Rectangle(this, zone.Id, false, zone.StartTime, zone.Bottom, t1, zone.Top, b, b, op);
            }
            // The label sits at the end time on Top and is right-aligned. Turning labels off
            // removes any label drawn before.
            if (ShowLabels)
                Draw.Text(this, zone.Id + "_L", false, FormatZoneLabel(zone), t1, zone.Top, 10, b, labelFont, System.Windows.TextAlignment.Right, Brushes.Transparent, Brushes.Transparent, 0);
            else
                RemoveDrawObject(zone.Id + "_L");
        }

        private void EraseZoneSet(SessionRecord session)
        {
            foreach (ProfileZone z in session.Zones)
                EraseZone(z);
        }

        private void EraseZone(ProfileZone zone)
        {
            RemoveDrawObject(zone.Id);
            RemoveDrawObject(zone.Id + "_L");
        }

        /// <summary>
        /// Without extension, a zone ends at the session's last bar. With extension, an open zone
        /// runs to time, and a tested zone stops at TestedAt.
        /// </summary>
        private DateTime GetZoneEndTime(SessionRecord session, ProfileZone zone, DateTime time)
        {
            if (!ExtendZones)
                return session.Profile.LastBarTime;
            if (!zone.IsFilled)
                return time;
            return zone.TestedAt;
        }

        /// <summary>
        /// Checks are applied in order: deleted, Berg size and cover settings, kind switch, then
        /// level state. Only after all of these does the extension setting matter.
        /// </summary>
        private bool IsZoneVisible(ProfileZone zone)
        {
            if (zone.IsDeleted)
                return false;
            if (zone.Kind == ZoneKind.Berg && ((!zone.IsRelevant && !ShowSmallBerge) || (zone.IsCovered && !ShowCoveredBerge)))
                return false;
            if (!IsKindEnabled(zone.Kind))
                return false;
            // A traded level shows only with ShowTradedLevels and only up to the bar index stored
            // in TradedBarIndex.
            if (zone.IsLevel && (zone.IsHidden || (!zone.IsNaked && !ShowTradedLevels) || (!zone.IsNaked && CachedBarIndex > zone.TradedBarIndex)))
                return false;
            // Without extension, tested zones stay visible. With extension, they show only when
            // KeepTestedZones is set.
            if (!ExtendZones)
                return true;
            return !zone.IsFilled || KeepTestedZones;
        }

        /// <summary>
        /// Any kind not listed, PoorLow included, falls to default and is never shown.
        /// </summary>
        private bool IsKindEnabled(ZoneKind kind)
        {
            switch (kind)
            {
                case ZoneKind.POC:                  return ShowPoc;
                case ZoneKind.VAH: case ZoneKind.VAL:           return ShowValueArea;
                case ZoneKind.BuyingTail:         return ShowTails;
                case ZoneKind.SellingTail:        return ShowTails;
                case ZoneKind.HiddenBuyingTail:  return ShowHiddenTails;
                case ZoneKind.HiddenSellingTail: return ShowHiddenTails;
                case ZoneKind.SinglePrint:         return ShowSinglePrints;
                case ZoneKind.PoorHigh: case ZoneKind.PoorLow: return ShowPoorHighLow;
                case ZoneKind.LedgeTop: case ZoneKind.LedgeBottom: return ShowLedges;
                case ZoneKind.SpikeHigh: case ZoneKind.SpikeLow: return ShowSpikes;
                case ZoneKind.DoubleTailHigh: case ZoneKind.DoubleTailLow: return ShowDoubleTails;
                case ZoneKind.HiddenSinglePrint:    return ShowHiddenSP;
                case ZoneKind.Berg:                 return ShowBerge;
                case ZoneKind.RthPOC: case ZoneKind.RthVAH: case ZoneKind.RthVAL: return ShowRthLevels;
                default: return false;
            }
        }

        /// <summary>
        /// An untested Berg that is small or covered uses BergSmallBrush. Otherwise a Berg is
        /// colored by its Side, and single prints by their direction.
        /// </summary>
        private Brush GetZoneBrush(ProfileZone zone)
        {
            if (zone.Kind == ZoneKind.Berg)
            {
                if (!zone.IsFilled && (!zone.IsRelevant || zone.IsCovered))
                    return BergSmallBrush;
                return zone.Side > 0 ? BergSupportBrush : zone.Side < 0 ? BergResistBrush : BergBrush;
            }
            if (zone.Kind == ZoneKind.SinglePrint || zone.Kind == ZoneKind.HiddenSinglePrint)
                return zone.IsLong ? SinglePrintLongBrush : SinglePrintShortBrush;
            return GetKindBrush(zone.Kind);
        }

        /// <summary>
        /// Kinds not listed, such as PoorHigh and PoorLow, fall to PoorHighLowBrush.
        /// </summary>
        private Brush GetKindBrush(ZoneKind kind)
        {
            switch (kind)
            {
                case ZoneKind.POC: return PocBrush;
                case ZoneKind.VAH: case ZoneKind.VAL: return ValueAreaBrush;
                case ZoneKind.BuyingTail: return BuyingTailBrush;
                case ZoneKind.SellingTail: return SellingTailBrush;
                case ZoneKind.HiddenBuyingTail: return HiddenBuyingTailBrush;
                case ZoneKind.HiddenSellingTail: return HiddenSellingTailBrush;

                case ZoneKind.SinglePrint: return SinglePrintLongBrush;
                case ZoneKind.LedgeTop: case ZoneKind.LedgeBottom: return LedgeBrush;
                case ZoneKind.SpikeHigh: case ZoneKind.SpikeLow: return SpikeBrush;
                case ZoneKind.DoubleTailLow: return BuyingTailBrush;
                case ZoneKind.DoubleTailHigh: return SellingTailBrush;
                case ZoneKind.Berg: return BergBrush;
                case ZoneKind.RthPOC: case ZoneKind.RthVAH: case ZoneKind.RthVAL: return RthLevelBrush;
                default: return PoorHighLowBrush;
            }
        }

        /// <summary>
        /// Short codes used in labels. Any kind not listed, PoorLow among them, gets "PL".
        /// </summary>
        private static string GetKindCode(ZoneKind kind)
        {
            switch (kind)
            {
                case ZoneKind.POC: return "POC";
                case ZoneKind.VAH: return "VAH";
                case ZoneKind.VAL: return "VAL";
                case ZoneKind.BuyingTail: return "BT";
                case ZoneKind.SellingTail: return "ST";
                case ZoneKind.HiddenBuyingTail: return "HBT";
                case ZoneKind.HiddenSellingTail: return "HST";
                case ZoneKind.SinglePrint: return "SP";
                case ZoneKind.PoorHigh: return "PH";
                case ZoneKind.LedgeTop: case ZoneKind.LedgeBottom: return "LDG";
                case ZoneKind.SpikeHigh: return "SPK↑";
                case ZoneKind.SpikeLow: return "SPK↓";
                case ZoneKind.DoubleTailHigh: return "ST2";
                case ZoneKind.DoubleTailLow: return "BT2";
                case ZoneKind.HiddenSinglePrint: return "vSP";
                case ZoneKind.Berg: return global::Localization.UiText.Localize("BERG", "MTN");
                case ZoneKind.RthPOC: return "rPOC";
                case ZoneKind.RthVAH: return "rVAH";
                case ZoneKind.RthVAL: return "rVAL";
                default: return "PL";
            }
        }

        /// <summary>
        /// Returns the first zone of that kind in list order, or null when none exists.
        /// </summary>
        private static ProfileZone FindZoneOfKind(SessionRecord session, ZoneKind kind)
        {
            foreach (ProfileZone z in session.Zones)
                if (z.Kind == kind) return z;
            return null;
        }

        /// <summary>
        /// A positive TicksPerRow always wins. Zero or a negative value selects a per-instrument
        /// default, and 4 is used for any other instrument.
        /// </summary>
        private int GetTicksPerRow()
        {
            if (TicksPerRow > 0) return TicksPerRow;
            string s = Instrument.MasterInstrument.Name;
            if (s == "NQ" || s == "MNQ") return 20;
            if (s == "ES" || s == "MES") return 4;
            if (s == "RTY" || s == "M2K") return 5;
            return 4;
        }

        /// <summary>
        /// With a rowHeight of 1.0, price 4500.75 falls in bucket 4500. The 1e-6 keeps a price on a
        /// boundary from flooring into the bucket below through rounding.
        /// </summary>
        private int GetPriceBucketIndex(double price) { return (int)Math.Floor(price / rowHeight + 1e-6); }
        /// <summary>
        /// The bucket's lowest price, so with rowHeight 1.0 bucket 4500 starts at 4500.
        /// </summary>
        private double GetBucketLowPrice(int bucket) { return Instrument.MasterInstrument.RoundToTickSize(bucket * rowHeight); }
        /// <summary>
        /// The bucket's highest price is one tick below the next bucket. With rowHeight 1.0 and
        /// TickSize 0.25, bucket 4500 ends at 4500.75.
        /// </summary>
        private double GetBucketHighPrice(int bucket) { return Instrument.MasterInstrument.RoundToTickSize((bucket + 1) * rowHeight - TickSize); }
        /// <summary>
        /// Bar 0 sits at SessionBegin, and with PeriodMinutes 30, bar 3 is 90 minutes later.
        /// </summary>
        private DateTime GetPeriodStart(SessionData session, int bar) { return session.SessionBegin.AddMinutes(bar * PeriodMinutes); }

        /// <summary>
        /// Invariant culture keeps the decimal point independent of the user's regional settings.
        /// </summary>
        private string FormatPrice(double price) { return Instrument.MasterInstrument.RoundToTickSize(price).ToString(CultureInfo.InvariantCulture); }

        /// <summary>
        /// Queues RefreshChart on the chart's dispatcher without waiting for it. With no chart
        /// control it does nothing.
        /// </summary>
        private void InvalidateChartAsync()
        {
            ChartControl cc = ChartControl;
            if (cc == null)
                return;
            cc.Dispatcher.InvokeAsync(RefreshChart);
        }

        #region Trial-Hinweis

        /// <summary>
        /// Without a trial date, or once it has passed, the banner's slot is released and nothing
        /// is drawn. Otherwise the remaining days are shown in a bottom corner.
        /// </summary>
        private void DrawTrialBanner()
        {
            DateTime? trialUntil = global::Localization.LicenseFileReader.TrialUntilUtc;
            if (!trialUntil.HasValue || (trialUntil.Value - DateTime.UtcNow).TotalDays <= 0)
            {
                UnregisterTrialSlot();
                return;
            }
            if (RenderTarget == null || ChartPanel == null) return;
            // Remaining days round up, so 2.3 days show as 3. Anything up to one day counts as the
            // last day and gets the darker red plate.
            int rd = (int)Math.Ceiling((trialUntil.Value - DateTime.UtcNow).TotalDays);
            string tt = rd <= 1 ? global::Localization.UiText.Localize("letzter Tag", "last day") : global::Localization.UiText.Localize("noch " + rd + " Tage", rd + " days left");
            string txt = global::Localization.UiText.Localize("NORSAREL Testversion · ", "NORSAREL trial · ") + tt + " · vendor.example";
            bool last = rd <= 1;
            if (trialBannerFormat == null)
                trialBannerFormat = new TextFormat(NinjaTrader.Core.Globals.DirectWriteFactory, "Arial", FontWeight.Normal, FontStyle.Normal, 11f);
            bool below = PanelPosition == NORSARELPanelPos.UntenRechts;
            const float margin = 5f, lift = 10f;
            using (TextLayout lay = new TextLayout(NinjaTrader.Core.Globals.DirectWriteFactory, txt, trialBannerFormat,
                Math.Max(100f, ChartPanel.W - 2 * 12f), 40f))
            {
                float w = lay.Metrics.Width, h = lay.Metrics.Height;
                // The below position puts the banner at the bottom left and the other position at
                // the bottom right. Both sit above the lower edge.
                float x = below ? ChartPanel.X + lift + margin : ChartPanel.X + ChartPanel.W - w - lift - margin;
                int slot = RegisterTrialSlot(below);
                // Each slot lifts the banner by one plate height plus 4 pixels. With a text height
                // of 14, slot 1 sits 28 pixels above slot 0.
                float y = ChartPanel.Y + ChartPanel.H - h - lift - margin - slot * (h + 2f * margin + 4f);
                using (SharpDX.Direct2D1.Brush plate = (last ? Brushes.DarkRed : Brushes.Black).ToDxBrush(RenderTarget))
                {
                    plate.Opacity = last ? 0.80f : 0.50f;
                    RenderTarget.FillRectangle(new RectangleF(x - margin, y - margin,
                        w + 2f * margin, h + 2f * margin), plate);
                }
                using (SharpDX.Direct2D1.Brush txtBrush = Brushes.White.ToDxBrush(RenderTarget))
                {
                    txtBrush.Opacity = last ? 1f : 0.85f;
                    RenderTarget.DrawTextLayout(new Vector2(x, y), lay, txtBrush);
                }
            }
        }

        /// <summary>
        /// Records this entry under the chart in the shared table with its panel and corner. The
        /// slot is the position of "NORSAREL" among the entries on the same panel and corner,
        /// sorted ordinally. Any exception gives slot 0.
        /// </summary>
        private int RegisterTrialSlot(bool below)
        {
            try
            {
                if (ChartControl == null || ChartPanel == null) return 0;
                Hashtable domain = GetTrialSlotTable();
                lock (domain)
                {
                    Hashtable slots = domain[ChartControl] as Hashtable;
                    if (slots == null) domain[ChartControl] = slots = new Hashtable();
                    trialSlotChart = ChartControl;
                    slots["NORSAREL"] = new object[] { ChartPanel, below };
                    List<string> slotList = new List<string>();
                    foreach (DictionaryEntry de in slots)
                    {
                        object[] v = de.Value as object[];
                        if (v != null && ReferenceEquals(v[0], ChartPanel) && (bool)v[1] == below)
                            slotList.Add((string)de.Key);
                    }
                    slotList.Sort(StringComparer.Ordinal);
                    return Math.Max(0, slotList.IndexOf("NORSAREL"));
                }
            }
            catch { return 0; }
        }

        /// <summary>
        /// trialSlotChart is cleared before the table is touched, so a second call returns at once.
        /// The chart's entry is dropped once its last slot is removed.
        /// </summary>
        private void UnregisterTrialSlot()
        {
            try
            {
                object chart = trialSlotChart;
                if (chart == null) return;
                trialSlotChart = null;
                Hashtable domain = GetTrialSlotTable();
                lock (domain)
                {
                    Hashtable slots = domain[chart] as Hashtable;
                    if (slots == null) return;
                    slots.Remove("NORSAREL");
                    if (slots.Count == 0) domain.Remove(chart);
                }
            }
            catch { }
        }

        /// <summary>
        /// AppDomain data under a fixed key lets every piece of code in the domain that uses that
        /// key share one table. Locking on the AppDomain makes sure only one table is created.
        /// </summary>
        private static Hashtable GetTrialSlotTable()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            lock (domain)
            {
                Hashtable map = domain.GetData("MilaBex.TrialHintSlots.v1") as Hashtable;
                if (map == null)
                {
                    map = new Hashtable();
                    domain.SetData("MilaBex.TrialHintSlots.v1", map);
                }
                return map;
            }
        }
        #endregion

        /// <summary>
        /// Draws text on a semi-transparent black plate at the top left, or at the bottom right
        /// when below is set. It skips empty text and calls made before a render target exists.
        /// </summary>
        private void DrawCornerText(string text, bool below = false)
        {
            if (RenderTarget == null || ChartPanel == null || String.IsNullOrEmpty(text))
                return;
            if (cornerTextFormat == null)
                cornerTextFormat = new TextFormat(NinjaTrader.Core.Globals.DirectWriteFactory, "Arial", FontWeight.Bold, FontStyle.Normal, 15f);
            float m = 8f;                        // Innenabstand Hintergrund um Text
            float pad = 12f;                     // Abstand vom Chart-Rand
            using (TextLayout lay = new TextLayout(NinjaTrader.Core.Globals.DirectWriteFactory, text, cornerTextFormat,
                Math.Max(100f, ChartPanel.W - 2 * pad), 240f))
            {
                float w = lay.Metrics.Width, h = lay.Metrics.Height;
                float x = below ? ChartPanel.X + ChartPanel.W - w - pad - m : ChartPanel.X + pad;
                float y = below ? ChartPanel.Y + ChartPanel.H - h - pad - m : ChartPanel.Y + pad;
                using (SharpDX.Direct2D1.Brush plate = Brushes.Black.ToDxBrush(RenderTarget))
                {
                    plate.Opacity = 0.66f;
                    RenderTarget.FillRectangle(new RectangleF(x - m, y - m, w + 2 * m, h + 2 * m), plate);
                }
                using (SharpDX.Direct2D1.Brush txt = Brushes.White.ToDxBrush(RenderTarget))
                    RenderTarget.DrawTextLayout(new Vector2(x, y), lay, txt);
            }
        }

        /// <summary>
        /// Read-only display that joins the last key message with the license status. The setter
        /// ignores input, and XmlIgnore keeps the text out of saved settings.
        /// </summary>
        [XmlIgnore]
        [Display(ResourceType = typeof(global::Localization.UiText), Name = "Lic_Status", Order = 1, GroupName = "Grp_Lizenz")]
        [ReadOnly(true)]
        public string LicenseStatusText
        {
            get { return (licenseMessage != null ? licenseMessage + "  ·  " : "") + global::Localization.LicenseFileReader.StatusMessage; }
            set { }
        }

        [XmlIgnore]
        [Display(ResourceType = typeof(global::Localization.UiText), Name = "Lic_OnlineKey", Description = "Lic_OnlineKey_Desc", Order = 2, GroupName = "Grp_Lizenz")]
        public string LicenseOnlineKey
        {
            // The grid shows only the masked form of the stored key.
            get { return global::Localization.LicenseKey.MaskedKey; }
            set
            {
                // Ignores blank input and any text containing the mask bullet, including the
                // masked key the grid echoes back. Only a newly typed key is handed on.
                if (String.IsNullOrWhiteSpace(value) || value.IndexOf('•') >= 0 || value == global::Localization.LicenseKey.MaskedKey)
                    return;
                // The result of LicenseKey.C is stored in licenseMessage and appears in front of
                // the status in LicenseStatusText.
                licenseMessage = global::Localization.LicenseKey.C(value);
            }
        }
    }
}
