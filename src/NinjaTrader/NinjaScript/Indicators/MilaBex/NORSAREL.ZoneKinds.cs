/*
 * Builds, updates and removes the chart zones and reference lines that come from session profiles:
 * RTH levels, spikes at the profile edges, double tails, hidden single prints and mountain (Berg)
 * zones, along with the day reference lines and the status and phase texts. Profile data arrives
 * as SessionData maps (PeriodsByLevel, HighByPeriod, LowByPeriod) and BucketBuffer rows, and
 * GetBucketLowPrice and GetBucketHighPrice turn rows into prices. Zones are made through
 * CreateZone and kept in each SessionRecord.Zones list inside the shared sessions collection.
 * Later passes walk those lists to change flags, then redraw through DrawZoneIfVisible (every such
 * call here is guarded by record.IsFinal) or remove through EraseZone. Reference lines are tracked
 * by tag in ReferenceLineTags, so DrawDayReferences and ClearDrawings can remove each line
 * together with its "_L" label.
 */
namespace NinjaTrader.NinjaScript.Indicators.MilaBex
{
    public partial class NORSAREL : NinjaTrader.Gui.NinjaScript.IndicatorRenderBase
    {
        // berechnet die dyn. RTH-Level-Marken aus dem Eltern-Profil und legt sie als Zonen an
        private void ComputeRthLevels(NORSAREL.SessionRecord record)
        {
            // A null record gives a null session, so the guard below returns early without
            // touching anything.
            NORSAREL.SessionData session = record == null ? null : record.Profile;
            // Returns early when there is no parent RTH profile, when the levels were already
            // computed, or when the parent has no traded levels.
            if (session == null || session.RthProfile == null || session.RthLevelsComputed || session.RthProfile.PeriodsByLevel.Count == 0) {
                return;
            }
            // The flag is set before any work, so the method runs at most once per session. It
            // stays set even when ShowRthLevels is off and no zones are made, and later calls then
            // do nothing.
            session.RthLevelsComputed = true;
            NORSAREL.SessionData parent = session.RthProfile;
            // LastPeriod is walked down to the highest period present in HighByPeriod. It stops at 0
            // even when period 0 is missing.
            while (parent.LastPeriod > 0 && !parent.HighByPeriod.ContainsKey(parent.LastPeriod)) {
                parent.LastPeriod--;
            }
            // The parent profile is rebuilt into a fresh bucket buffer, and record.RthBuckets
            // keeps it for later use by other code.
            NORSAREL.BucketBuffer buckets = this.BuildProfile(parent, false);
            record.RthBuckets = buckets;
            // Bucket fields are relative to FirstBucket. Example: FirstBucket 100 and PocRow 7
            // give row 107. Each price is the low edge of its row.
            session.RthPoc = GetBucketLowPrice(buckets.FirstBucket + buckets.PocRow);
            session.RthVah = GetBucketLowPrice(buckets.FirstBucket + buckets.VahRow);
            session.RthVal = GetBucketLowPrice(buckets.FirstBucket + buckets.ValRow);
            // The three prices stay stored on the session even when ShowRthLevels is off. Only
            // zone creation and drawing are skipped.
            if (!ShowRthLevels) {
                return;
            }
            // 3 Linien-Marken anlegen
            string prefix = "TELLETRO_" + session.SessionKey + "_";
            // The day label holds the day and month with trailing dots, in the "dd.MM." pattern,
            // and every zone kind in this file uses it.
            string dayLabel = session.SessionDate.ToString("dd.MM.");
            System.Collections.Generic.List<NORSAREL.ProfileZone> zones = new System.Collections.Generic.List<NORSAREL.ProfileZone>();
            // Each RTH level is a zero-height zone: bottom and top are the same price. All three
            // use index 0 rather than record.NextZoneIndex and start at the parent's SessionBegin.
            zones.Add(this.CreateZone(record, prefix, NORSAREL.ZoneKind.RthPOC, 0, session.RthPoc, session.RthPoc, parent.SessionBegin, "", dayLabel));
            zones.Add(this.CreateZone(record, prefix, NORSAREL.ZoneKind.RthVAH, 0, session.RthVah, session.RthVah, parent.SessionBegin, "", dayLabel));
            zones.Add(this.CreateZone(record, prefix, NORSAREL.ZoneKind.RthVAL, 0, session.RthVal, session.RthVal, parent.SessionBegin, "", dayLabel));
            // The zones are always added through CreateZone. They are drawn only when zones are
            // enabled and the record is final.
            if (ZonesEnabled && record.IsFinal) {
                foreach (NORSAREL.ProfileZone zone in zones) {
                    this.DrawZoneIfVisible(record, zone, session.LastBarTime);
                }
            }
        }

        /// <summary>
        /// Gives the inactive text for the cases before IB exists. With HasRth false it reports no
        /// RTH session. Otherwise it reports the pre-open state with RthOpenTime, whatever the
        /// current time is.
        /// </summary>
        private string DescribeSessionStatus(NORSAREL.SessionData session)
        {
            if (!session.HasRth) {
                return global::Localization.UiText.Localize("– keine RTH-Session, inaktiv", "– no RTH session, inactive");
            }
            return global::Localization.UiText.Localize("– vor RTH-Open (", "– before RTH open (") + this.FormatTime(session.RthOpenTime) + global::Localization.UiText.Localize("), inaktiv", "), inactive");
        }

        /// <summary>
        /// Example: RthOpenPeriod 2 and IbPeriods 2 give an end time equal to the start of period
        /// 4, as GetPeriodStart reports it.
        /// </summary>
        private string DescribeIbStatus(NORSAREL.SessionData session)
        {
            // A NaN RthOpenPrice is treated as the session not having opened yet.
            if (!session.HasRth || double.IsNaN(session.RthOpenPrice)) {
                return this.DescribeSessionStatus(session);
            }
            return global::Localization.UiText.Localize("– IB läuft bis ", "– IB running until ") + this.FormatTime(this.GetPeriodStart(session, session.RthOpenPeriod + IbPeriods));
        }

        /// <summary>
        /// The checks run in a fixed order: no RTH session, not yet open (NaN open price), IB still
        /// running, past the RTH close, then plain RTH. An earlier match hides the later ones, so
        /// after the close with IsIbComplete false it still reports the IB text.
        /// </summary>
        private string DescribePhase(NORSAREL.SessionData session)
        {
            if (!session.HasRth) {
                return global::Localization.UiText.Localize("Phase: keine RTH-Session im Fenster – IB/Open-Bausteine inaktiv", "Phase: no RTH session in window – IB/Open components inactive");
            }
            if (double.IsNaN(session.RthOpenPrice)) {
                return global::Localization.UiText.Localize("Phase: vor RTH-Open (", "Phase: before RTH open (") + this.FormatTime(session.RthOpenTime) + global::Localization.UiText.Localize(") – IB/Open-Bausteine inaktiv", ") – IB/Open components inactive");
            }
            if (!session.IsIbComplete) {
                return global::Localization.UiText.Localize("Phase: RTH, IB läuft bis ", "Phase: RTH, IB running until ") + this.FormatTime(this.GetPeriodStart(session, session.RthOpenPeriod + IbPeriods));
            }
            // The after-close text needs the session to extend beyond RTH and the last bar to be
            // at or after RthEndTime.
            if (session.EndsAfterRth && session.LastBarTime >= session.RthEndTime) {
                return global::Localization.UiText.Localize("Phase: nach RTH-Schluss (", "Phase: after RTH close (") + this.FormatTime(session.RthEndTime) + ")";
            }
            return "Phase: RTH";
        }

        /// <summary>
        /// Formats "label start–end: low–high" and sets position to 1 when price is above high, -1
        /// when below low, and 0 when the range is still running or the price is inside it.
        /// </summary>
        private string FormatRangeText(string label, bool complete, System.DateTime start, System.DateTime end, double high, double low, double price, out int position)
        {
            position = 0;
            string text = string.Format("{0} {1}–{2}: {3}–{4}", new object[]{label, this.FormatTime(start), this.FormatTime(end), this.FormatPrice(low), this.FormatPrice(high)});
            // A running range always returns position 0, whatever the price, because the range can
            // still grow.
            if (!complete) {
                return text + global::Localization.UiText.Localize(" (läuft)", " (running)");
            }
            // The bounds count as inside. Example: high 100 and low 95 with price 100 give
            // position 0 and "price in range", while 100.25 gives position 1.
            if (price > high) {
                position = 1;
                return text + global::Localization.UiText.Localize(", Preis darüber", ", price above");
            }
            if (price < low) {
                position = -1;
                return text + global::Localization.UiText.Localize(", Preis darunter", ", price below");
            }
            return text + global::Localization.UiText.Localize(", Preis in der Range", ", price in range");
        }

        // Spikes an den Profilrändern (nur in der letzten Periode gehandelte Einzelzeilen)
        private void AddSpikeZones(NORSAREL.SessionRecord record, NORSAREL.SessionData session, NORSAREL.BucketBuffer buckets)
        {
            // At least two periods are needed, so LastPeriod must be 1 or more.
            if (session == null || buckets == null || session.LastPeriod < 1) {
                return;
            }
            // The row count includes both ends. Example: FirstBucket 100 and LastBucket 119 give
            // 20 rows. BucketCounts and FirstPeriods are indexed from 0 relative to FirstBucket.
            int rowCount = buckets.LastBucket - buckets.FirstBucket + 1;
            int lastPeriod = session.LastPeriod;
            string prefix = "TELLETRO_" + session.SessionKey + "_";
            string dayLabel = session.SessionDate.ToString("dd.MM.");
            // Counts consecutive rows up from the bottom whose bucket count is exactly 1 and whose
            // first period is the last period. The count stops at the first row that fails.
            int lowRows = 0;
            while (lowRows < rowCount && buckets.BucketCounts[lowRows] == 1 && buckets.FirstPeriods[lowRows] == lastPeriod) {
                lowRows++;
            }
            // A spike must cover at least MinSpikeRows rows, but not the whole profile. Example:
            // rowCount 20 and bottom rows 0–2 give a spike over buckets FirstBucket to FirstBucket
            // + 2. Each zone takes the current record.NextZoneIndex and advances it.
            if (lowRows >= MinSpikeRows && lowRows < rowCount) {
                this.CreateZone(record, prefix, NORSAREL.ZoneKind.SpikeLow, record.NextZoneIndex++, GetBucketLowPrice(buckets.FirstBucket), GetBucketHighPrice(buckets.FirstBucket + lowRows - 1), this.GetPeriodStart(session, lastPeriod), "", dayLabel);
            }
            // The same scan runs down from the top. Index rowCount - 1 - highRows starts at the
            // highest row, for example 19 when rowCount is 20.
            int highRows = 0;
            while (highRows < rowCount && buckets.BucketCounts[rowCount - 1 - highRows] == 1 && buckets.FirstPeriods[rowCount - 1 - highRows] == lastPeriod) {
                highRows++;
            }
            // Example: LastBucket 119 and highRows 3 give a spike over buckets 117 to 119, from
            // the low of 117 to the high of 119. Both spike zones start at the start of the last
            // period and are only created here, not drawn.
            if (highRows >= MinSpikeRows && highRows < rowCount) {
                this.CreateZone(record, prefix, NORSAREL.ZoneKind.SpikeHigh, record.NextZoneIndex++, GetBucketLowPrice(buckets.LastBucket - highRows + 1), GetBucketHighPrice(buckets.LastBucket), this.GetPeriodStart(session, lastPeriod), "", dayLabel);
            }
        }

        /// <summary>
        /// Hides and erases level zones of finished sessions that are too far behind sessionIndex.
        /// Setting IsHidden keeps them out of this loop and out of CollectMarkLevels on later
        /// calls.
        /// </summary>
        private void HideLevelsBeyondLookback(int sessionIndex)
        {
            if (NakedLookbackSessions <= 0) {
                return;
            }
            // Running records are never hidden, however old their SessionIndex is.
            foreach (NORSAREL.SessionRecord record in sessions) {
                // Levels are hidden once the record's SessionIndex is NakedLookbackSessions or more
                // behind sessionIndex. Example: index 10, SessionIndex 7 and lookback 3 hide them. A
                // lookback of zero or less disables this.
                if (!record.IsRunning && sessionIndex - record.SessionIndex >= NakedLookbackSessions) {
                    foreach (NORSAREL.ProfileZone zone in record.Zones) {
                        if (zone.IsLevel && !zone.IsHidden) {
                            zone.IsHidden = true;
                            EraseZone(zone);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Erases the drawing of every traded level once the cached bar index has moved past the
        /// bar where it was traded. IsHidden is not set, so such levels can still become marks in
        /// CollectMarkLevels when TradedAt is after the requested time.
        /// </summary>
        private void EraseTradedLevels()
        {
            foreach (NORSAREL.SessionRecord record in sessions) {
                foreach (NORSAREL.ProfileZone zone in record.Zones) {
                    // Traded levels are erased once CachedBarIndex passes TradedBarIndex.
                    if (zone.IsLevel && !zone.IsNaked && CachedBarIndex > zone.TradedBarIndex) {
                        EraseZone(zone);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a tolerance count from one of four settings, chosen by the master instrument
        /// name. Each pair of names shares one setting, and any other name falls back to
        /// ToleranceOther. RecountTailTouches multiplies the result by TickSize.
        /// </summary>
        private int GetTolerance()
        {
            string name = base.Instrument.MasterInstrument.Name;
            if (name == "NQ" || name == "MNQ") {
                return ToleranceNQ;
            }
            if (name == "ES" || name == "MES") {
                return ToleranceES;
            }
            if (name == "RTY" || name == "M2K") {
                return ToleranceRTY;
            }
            return ToleranceOther;
        }

        // letzte Session mit vorhandenem Profil
        private NORSAREL.SessionRecord FindPreviousSession()
        {
            // Searches from the newest record backwards. Running records and records whose Buckets
            // is null are skipped, and null is returned when none qualifies.
            for (int i = sessions.Count - 1; i >= 0; i--) {
                if (!sessions[i].IsRunning && sessions[i].Buckets != null) {
                    return sessions[i];
                }
            }
            return null;
        }

        // Referenzfenster-Linien horizontal bis zum Ende verlängern
        private void DrawDayReferences(System.DateTime endTime)
        {
            // context.Names collects every tag drawn in this call. The cleanup at the end compares
            // ReferenceLineTags against it, so a line whose condition no longer holds is removed
            // rather than left stale.
            NORSAREL.DayReferenceContext context = new NORSAREL.DayReferenceContext();
            context.Names = new System.Collections.Generic.HashSet<string>();
            // Open, IB, prior-day and prior-RTH lines need ShowDayRefs, a current session and at
            // least one traded level.
            if (ShowDayRefs && currentSession != null && currentSession.PeriodsByLevel.Count > 0) {
                System.DateTime dayStart = currentSession.SessionBegin;
                // A NaN RthOpenPrice means the RTH open has not happened, so no open line is drawn
                // yet.
                if (!double.IsNaN(currentSession.RthOpenPrice)) {
                    this.DrawReferenceLine("TELLETRO_REF_OPEN", "Open", this.GetPeriodStart(currentSession, currentSession.RthOpenPeriod), endTime, currentSession.RthOpenPrice, DayRefBrush, NinjaTrader.Gui.DashStyleHelper.DashDot, context.Names);
                }
                // Initial-balance lines are drawn only once IsIbComplete is set. They start at the
                // period RthOpenPeriod + IbPeriods.
                if (currentSession.IsIbComplete) {
                    System.DateTime ibEnd = this.GetPeriodStart(currentSession, currentSession.RthOpenPeriod + IbPeriods);
                    this.DrawReferenceLine("TELLETRO_REF_IBH", "IB H", ibEnd, endTime, currentSession.IbHigh, IbBrush, NinjaTrader.Gui.DashStyleHelper.Dash, context.Names);
                    this.DrawReferenceLine("TELLETRO_REF_IBL", "IB L", ibEnd, endTime, currentSession.IbLow, IbBrush, NinjaTrader.Gui.DashStyleHelper.Dash, context.Names);
                }
                // The prior-day high and low come from the full profile extremes of the newest
                // finished session that has buckets, not from its RTH part.
                NORSAREL.SessionRecord previous = FindPreviousSession();
                if (previous != null) {
                    this.DrawReferenceLine("TELLETRO_REF_PDH", global::Localization.UiText.Localize("VT Hoch", "PD High"), dayStart, endTime, previous.Profile.MaxPrice, DayRefBrush, NinjaTrader.Gui.DashStyleHelper.DashDotDot, context.Names);
                    this.DrawReferenceLine("TELLETRO_REF_PDL", global::Localization.UiText.Localize("VT Tief", "PD Low"), dayStart, endTime, previous.Profile.MinPrice, DayRefBrush, NinjaTrader.Gui.DashStyleHelper.DashDotDot, context.Names);
                }
                // Both prior-RTH lines depend only on PriorRthHigh being a number.
                if (!double.IsNaN(currentSession.PriorRthHigh)) {
                    this.DrawReferenceLine("TELLETRO_REF_RPDH", global::Localization.UiText.Localize("VT RTH Hoch", "PD RTH High"), dayStart, endTime, currentSession.PriorRthHigh, RthLevelBrush, NinjaTrader.Gui.DashStyleHelper.DashDotDot, context.Names);
                    this.DrawReferenceLine("TELLETRO_REF_RPDL", global::Localization.UiText.Localize("VT RTH Tief", "PD RTH Low"), dayStart, endTime, currentSession.PriorRthLow, RthLevelBrush, NinjaTrader.Gui.DashStyleHelper.DashDotDot, context.Names);
                }
            }
            // The overnight and range lines do not depend on ShowDayRefs. They need only a current
            // session with traded levels and their own settings.
            if (currentSession != null && currentSession.PeriodsByLevel.Count > 0) {
                if (ShowOvernight && currentSession.HasOvernightRange) {
                    // Overnight high and low lines start at the RTH open time rather than at the
                    // session begin.
                    this.DrawReferenceLine("TELLETRO_REF_ONH", global::Localization.UiText.Localize("ON Hoch", "ON High"), currentSession.RthOpenTime, endTime, currentSession.OvernightHigh, OvernightBrush, NinjaTrader.Gui.DashStyleHelper.DashDot, context.Names);
                    this.DrawReferenceLine("TELLETRO_REF_ONL", global::Localization.UiText.Localize("ON Tief", "ON Low"), currentSession.RthOpenTime, endTime, currentSession.OvernightLow, OvernightBrush, NinjaTrader.Gui.DashStyleHelper.DashDot, context.Names);
                }
                // double.MinValue in AsiaHigh marks a range with no price yet, so nothing is drawn
                // until a first value is stored.
                if (currentSession.HasAsiaRange && currentSession.AsiaHigh != double.MinValue) {
                    // While the range is still forming, the label gets the running suffix and the
                    // line is solid. Once it is complete the line becomes dashed and the suffix is
                    // dropped.
                    string asiaSuffix = currentSession.IsAsiaComplete ? "" : global::Localization.UiText.Localize(" (läuft)", " (running)");
                    NinjaTrader.Gui.DashStyleHelper asiaStyle = currentSession.IsAsiaComplete ? NinjaTrader.Gui.DashStyleHelper.Dash : NinjaTrader.Gui.DashStyleHelper.Solid;
                    this.DrawReferenceLine("TELLETRO_REF_ASH", "Asia H" + asiaSuffix, currentSession.AsiaRangeStart, endTime, currentSession.AsiaHigh, AsiaBrush, asiaStyle, context.Names);
                    this.DrawReferenceLine("TELLETRO_REF_ASL", "Asia L" + asiaSuffix, currentSession.AsiaRangeStart, endTime, currentSession.AsiaLow, AsiaBrush, asiaStyle, context.Names);
                }
                // Europe lines follow the same rules as the Asia lines: a MinValue high suppresses
                // them, and completion switches the style from solid to dashed.
                if (currentSession.HasEuropeRange && currentSession.EuropeHigh != double.MinValue) {
                    string europeSuffix = currentSession.IsEuropeComplete ? "" : global::Localization.UiText.Localize(" (läuft)", " (running)");
                    NinjaTrader.Gui.DashStyleHelper europeStyle = currentSession.IsEuropeComplete ? NinjaTrader.Gui.DashStyleHelper.Dash : NinjaTrader.Gui.DashStyleHelper.Solid;
                    this.DrawReferenceLine("TELLETRO_REF_EUH", "EU H" + europeSuffix, currentSession.EuropeRangeStart, endTime, currentSession.EuropeHigh, EuropeBrush, europeStyle, context.Names);
                    this.DrawReferenceLine("TELLETRO_REF_EUL", "EU L" + europeSuffix, currentSession.EuropeRangeStart, endTime, currentSession.EuropeLow, EuropeBrush, europeStyle, context.Names);
                }
                // Open-range lines follow the same rules, starting at OpenRangeStart.
                if (currentSession.HasOpenRange && currentSession.OpenRangeHigh != double.MinValue) {
                    string openRangeSuffix = currentSession.IsOpenRangeComplete ? "" : global::Localization.UiText.Localize(" (läuft)", " (running)");
                    NinjaTrader.Gui.DashStyleHelper openRangeStyle = currentSession.IsOpenRangeComplete ? NinjaTrader.Gui.DashStyleHelper.Dash : NinjaTrader.Gui.DashStyleHelper.Solid;
                    this.DrawReferenceLine("TELLETRO_REF_ORH", "OR H" + openRangeSuffix, currentSession.OpenRangeStart, endTime, currentSession.OpenRangeHigh, OpenRangeBrush, openRangeStyle, context.Names);
                    this.DrawReferenceLine("TELLETRO_REF_ORL", "OR L" + openRangeSuffix, currentSession.OpenRangeStart, endTime, currentSession.OpenRangeLow, OpenRangeBrush, openRangeStyle, context.Names);
                }
            }
            // ToList copies the tags first, because ReferenceLineTags is changed inside the loop.
            foreach (string name in System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Where<string>(ReferenceLineTags, context.NameFilter ?? (context.NameFilter = new System.Func<string, bool>(context.IsNotInNameSet)))))
            {
                // Both the line and its text label, which uses the "_L" suffix, are removed for
                // every tag not drawn in this call.
                base.RemoveDrawObject(name);
                base.RemoveDrawObject(name + "_L");
                ReferenceLineTags.Remove(name);
            }
        }

        private void DrawReferenceLine(string tag, string label, System.DateTime start, System.DateTime end, double price, System.Windows.Media.Brush brush, NinjaTrader.Gui.DashStyleHelper dashStyle, System.Collections.Generic.HashSet<string> drawn)
        {
            // The end is clamped so a line never runs backwards. An end before the start gives a
            // zero-length line at the start, and the label is placed there.
            System.DateTime lineEnd = end < start ? start : end;
            // Both ends of the line use the same price, so it is always horizontal.
            NinjaTrader.NinjaScript.DrawingTools.Draw.Line(this, tag, false, start, price, lineEnd, price, brush, dashStyle, 1);
            // The label shows the given text followed by the formatted price, right-aligned at the
            // line end, with transparent outline and area brushes.
            if (ShowLabels) {
                NinjaTrader.NinjaScript.DrawingTools.Draw.Text(this, tag + "_L", false, label + " " + this.FormatPrice(price), lineEnd, price, 10, brush, labelFont, System.Windows.TextAlignment.Right, System.Windows.Media.Brushes.Transparent, System.Windows.Media.Brushes.Transparent, 0);
            }
            // The tag goes into the caller's set, so the cleanup in DrawDayReferences keeps this
            // line.
            drawn.Add(tag);
            // Every tag is recorded in ReferenceLineTags so that ClearDrawings and the cleanup in
            // DrawDayReferences can remove it and its "_L" label.
            ReferenceLineTags.Add(tag);
        }

        private void ClearDrawings()
        {
            // The tags are copied first so the removal loop does not depend on the live
            // collection. Each line and its "_L" label are removed before the collection is
            // cleared.
            foreach (string name in System.Linq.Enumerable.ToList<string>(ReferenceLineTags))
            {
                base.RemoveDrawObject(name);
                base.RemoveDrawObject(name + "_L");
            }
            ReferenceLineTags.Clear();
        }

        // Marken fuer die Tail-Erkennung: offene Level frueherer Sessions, Value-Area-Grenzen und aktivierte Ranges
        private System.Collections.Generic.List<double> CollectMarkLevels(NORSAREL.SessionRecord record, NORSAREL.BucketBuffer buckets, System.DateTime time)
        {
            // The list may hold the same price more than once. RecountTailTouches removes
            // near-duplicates itself.
            System.Collections.Generic.List<double> marks = new System.Collections.Generic.List<double>();
            // Only records that come before record in the sessions list contribute, and the loop
            // stops when it reaches record. If record is not in the list, every finished record is
            // scanned.
            foreach (NORSAREL.SessionRecord earlier in sessions) {
                if (object.ReferenceEquals(earlier, record)) {
                    break;
                }
                // Running records are skipped, so levels of a session still in progress never
                // become marks.
                if (!earlier.IsRunning) {
                    foreach (NORSAREL.ProfileZone level in earlier.Zones) {
                        if (level.IsLevel && !level.IsHidden) {
                            // A level counts while it is naked or was traded after the given
                            // time. Only its Bottom is used.
                            if (level.IsNaked || level.TradedAt > time) {
                                marks.Add(level.Bottom);
                            }
                        }
                    }
                }
            }
            // The value-area high and low of the given buckets are added as marks, but the POC is
            // not.
            if (buckets != null) {
                marks.Add(GetBucketLowPrice(buckets.FirstBucket + buckets.VahRow));
                marks.Add(GetBucketLowPrice(buckets.FirstBucket + buckets.ValRow));
            }
            NORSAREL.SessionData session = record.Profile;
            if (session != null) {
                // Prior-session and prior-RTH extremes are added only when PrevExtremesAsMark is
                // set, each pair gated by a NaN check on its high.
                if (PrevExtremesAsMark) {
                    if (!double.IsNaN(session.PriorHigh)) {
                        marks.Add(session.PriorHigh);
                        marks.Add(session.PriorLow);
                    }
                    if (!double.IsNaN(session.PriorRthHigh)) {
                        marks.Add(session.PriorRthHigh);
                        marks.Add(session.PriorRthLow);
                    }
                }
                // The overnight range counts as a mark only for times at or after the RTH open, so
                // a tail formed earlier does not see it.
                if (ShowOvernight && session.HasOvernightRange && time >= session.RthOpenTime) {
                    marks.Add(session.OvernightHigh);
                    marks.Add(session.OvernightLow);
                }
                // Asia, Europe and open-range marks each need their setting, a completed range,
                // and a time at or after the range end.
                if (AsiaAsMark && session.IsAsiaComplete && time >= session.AsiaRangeEnd) {
                    marks.Add(session.AsiaHigh);
                    marks.Add(session.AsiaLow);
                }
                if (EuropeAsMark && session.HasEuropeRange && session.IsEuropeComplete && time >= session.EuropeRangeEnd) {
                    marks.Add(session.EuropeHigh);
                    marks.Add(session.EuropeLow);
                }
                if (OpenRangeAsMark && session.HasOpenRange && session.IsOpenRangeComplete && time >= session.OpenRangeEnd) {
                    marks.Add(session.OpenRangeHigh);
                    marks.Add(session.OpenRangeLow);
                }
            }
            return marks;
        }

        // Anzahl der Marken im Bereich jedes Tails neu zaehlen
        private void RecountTailTouches(NORSAREL.SessionRecord record, NORSAREL.BucketBuffer buckets, bool draw)
        {
            // Example: a tolerance of 4 at TickSize 0.25 gives a price tolerance of 1.0.
            double tolerance = GetTolerance() * base.TickSize;
            foreach (NORSAREL.ProfileZone zone in record.Zones) {
                // Only tail zones not yet filled are recounted. Filled tails keep their last
                // MarkCount.
                if (zone.IsTailKind && !zone.IsFilled) {
                    // Marks are collected at the tail's own start time, so levels traded after the
                    // tail began still count for it.
                    System.Collections.Generic.List<double> marks = this.CollectMarkLevels(record, buckets, zone.StartTime);
                    // For tail zones this window runs from zone.Bottom up to zone.Top. A buying tail
                    // widens it one tolerance downward, a selling tail one tolerance upward.
                    // Example: tolerance 4 ticks at TickSize 0.25 widens it by 1.0.
                    double lower = zone.IsBuyingSide ? zone.Bottom - tolerance : zone.Bottom;
                    double upper = zone.IsBuyingSide ? zone.Top : zone.Top + tolerance;
                    int touches = 0;
                    System.Collections.Generic.List<double> counted = new System.Collections.Generic.List<double>();
                    foreach (double mark in marks) {
                        NORSAREL.PriceProximityFilter filter = new NORSAREL.PriceProximityFilter();
                        filter.Owner = this;
                        filter.Price = mark;
                        // A mark counts when it lies within the window widened by half a tick on
                        // each side and is not near a mark already counted, as
                        // PriceProximityFilter.IsNearPrice decides. Example: a buying tail 100–101
                        // with tolerance 1.0 and TickSize 0.25 accepts marks from 98.875 to
                        // 101.125.
                        if (!(filter.Price < lower - base.TickSize * 0.5) && !(filter.Price > upper + base.TickSize * 0.5) && !System.Linq.Enumerable.Any<double>(counted, new System.Func<double, bool>(filter.IsNearPrice))) {
                            counted.Add(filter.Price);
                            touches++;
                        }
                    }
                    // Labels are refreshed and the zone redrawn only when the count changes.
                    // Drawing also needs the draw argument and a final record.
                    if (touches != zone.MarkCount) {
                        zone.MarkCount = touches;
                        RefreshZoneLabels(zone);
                        if (draw && record.IsFinal) {
                            this.DrawZoneIfVisible(record, zone, record.Profile.LastBarTime);
                        }
                    }
                }
            }
        }

        // niedrigste/hoechste Preiszeile je Periode
        private void ComputeRowExtremes(NORSAREL.SessionData session, int count, out int[] lowest, out int[] highest)
        {
            // int.MaxValue in lowest and int.MinValue in highest remain for a period with no
            // traded level, and callers test lowest against int.MaxValue to skip such periods.
            lowest = new int[count];
            highest = new int[count];
            for (int i = 0; i < count; i++) {
                lowest[i] = int.MaxValue;
                highest[i] = int.MinValue;
            }
            foreach (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<int>> entry in session.PeriodsByLevel) {
                foreach (int period in entry.Value) {
                    // Periods outside the array are ignored, so a count smaller than the real
                    // period count only drops the extra periods.
                    if (period >= 0 && period < count) {
                        if (entry.Key < lowest[period]) {
                            lowest[period] = entry.Key;
                        }
                        if (entry.Key > highest[period]) {
                            highest[period] = entry.Key;
                        }
                    }
                }
            }
        }

        // double tails: spaetere Periode setzt mit isolierten Zeilen am Tail an
        private void AddDoubleTailZones(NORSAREL.SessionRecord record, int lastPeriod, bool draw)
        {
            // A double tail needs a tail period and at least one later period, so lastPeriod below
            // 1 returns at once.
            NORSAREL.SessionData session = record.Profile;
            if (lastPeriod < 1) {
                return;
            }
            // The pending-tail filter delegate is cached in a static field of ZoneFilterCache
            // after first use. The result is copied to a list because record.Zones is changed
            // inside the loop.
            System.Collections.Generic.List<NORSAREL.ProfileZone> tails = System.Linq.Enumerable.ToList<NORSAREL.ProfileZone>(System.Linq.Enumerable.Where<NORSAREL.ProfileZone>(record.Zones, NORSAREL.ZoneFilterCache.PendingTailFilter ?? (NORSAREL.ZoneFilterCache.PendingTailFilter = new System.Func<NORSAREL.ProfileZone, bool>(NORSAREL.ZoneFilterCache.Instance.IsPendingTail))));
            if (tails.Count == 0) {
                return;
            }
            int[] lowest, highest;
            // The row extremes cover periods 0 to session.LastPeriod, and the loop below reads
            // them for the periods up to lastPeriod.
            this.ComputeRowExtremes(session, session.LastPeriod + 1, out lowest, out highest);
            foreach (NORSAREL.ProfileZone tail in tails) {
                // The tail's period is its minutes after SessionBegin divided by PeriodMinutes,
                // rounded. Example: 90 minutes with PeriodMinutes 30 gives period 3. Only later
                // periods, up to lastPeriod, can form the second tail.
                int tailPeriod = (int)System.Math.Round((tail.StartTime - session.SessionBegin).TotalMinutes / PeriodMinutes);
                // Any tail kind other than BuyingTail is handled as a selling tail.
                bool buying = tail.Kind == NORSAREL.ZoneKind.BuyingTail;
                for (int period = tailPeriod + 1; period <= lastPeriod; period++) {
                    NORSAREL.DoubleTailCandidate candidate = new NORSAREL.DoubleTailCandidate();
                    // Periods with no traded level are skipped.
                    if (lowest[period] != int.MaxValue) {
                        // A buying tail is tested against the later period's lowest row, and a
                        // selling tail against its highest row. Those rows are turned into the low
                        // price or the high price of the row.
                        int edge = buying ? lowest[period] : highest[period];
                        double edgePrice = buying ? GetBucketLowPrice(edge) : GetBucketHighPrice(edge);
                        // The edge price must fall inside the tail's range, widened by half a tick
                        // on each side.
                        if (!(edgePrice < tail.Bottom - base.TickSize * 0.5) && !(edgePrice > tail.Top + base.TickSize * 0.5)) {
                            int rows = 0;
                            int level = edge;
                            // Counts rows from the edge inward, upward for buying and downward for
                            // selling, while the row stays inside the period's span and, as
                            // IsPeriodAtLevel reports, was traded in neither neighbouring period.
                            // Example: buying edge 200 with 200 and 201 isolated and 202 traded in
                            // the previous period gives 2 rows.
                            while (level >= lowest[period] && level <= highest[period] && !IsPeriodAtLevel(session, level, period - 1) && !IsPeriodAtLevel(session, level, period + 1)) {
                                rows++;
                                level += buying ? 1 : -1;
                            }
                            // The run must reach DoubleTailMinRows and must be shorter than the
                            // period's whole span. Example: a span of 200–205 is 6 rows, so a run
                            // of 6 is rejected.
                            if (rows >= DoubleTailMinRows && rows < highest[period] - lowest[period] + 1) {
                                candidate.Kind = buying ? NORSAREL.ZoneKind.DoubleTailLow : NORSAREL.ZoneKind.DoubleTailHigh;
                                // PeriodKey 2000 + period, together with the kind, identifies a
                                // double tail, so each period yields at most one per side.
                                candidate.PeriodKey = 2000 + period;
                                if (!System.Linq.Enumerable.Any<NORSAREL.ProfileZone>(record.Zones, new System.Func<NORSAREL.ProfileZone, bool>(candidate.MatchesKindAndPeriodKey))) {
                                    // A hidden tail of the same period and side is
                                    // replaced. Its id is period * 2 plus 1 for buying. Example:
                                    // period 5 buying removes id 11.
                                    NORSAREL.ZoneKind oldKind = buying ? NORSAREL.ZoneKind.HiddenBuyingTail : NORSAREL.ZoneKind.HiddenSellingTail;
                                    // alte Marke derselben Periode entfernen
                                    for (int i = record.Zones.Count - 1; i >= 0; i--) {
                                        if (record.Zones[i].Kind == oldKind && record.Zones[i].PeriodKey == period * 2 + (buying ? 1 : 0)) {
                                            EraseZone(record.Zones[i]);
                                            record.Zones.RemoveAt(i);
                                        }
                                    }
                                    // Example: a selling edge at row 310 with 3 rows gives rows
                                    // 308 to 310. Here the level keys are passed to the price
                                    // helpers directly, without adding FirstBucket.
                                    int bottomRow = buying ? edge : edge - rows + 1;
                                    int topRow = buying ? edge + rows - 1 : edge;
                                    // The double tail takes the next zone index, starts at the
                                    // start of the later period, and gets PeriodKey right after
                                    // creation so later calls find it through
                                    // MatchesKindAndPeriodKey.
                                    NORSAREL.ProfileZone zone = this.CreateZone(record, "TELLETRO_" + session.SessionKey + "_", candidate.Kind, record.NextZoneIndex++, GetBucketLowPrice(bottomRow), GetBucketHighPrice(topRow), this.GetPeriodStart(session, period), "", session.SessionDate.ToString("dd.MM."));
                                    zone.PeriodKey = candidate.PeriodKey;
                                    if (draw && record.IsFinal) {
                                        this.DrawZoneIfVisible(record, zone, session.LastBarTime);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // hidden single prints innerhalb einer Periode
        private void AddHiddenSinglePrintZones(NORSAREL.SessionRecord record, int lastPeriod, bool draw)
        {
            // Period 0 has no earlier period for the coverage test, so scanning starts at period 1
            // and needs lastPeriod of 1 or more.
            NORSAREL.SessionData session = record.Profile;
            if (lastPeriod < 1) {
                return;
            }
            int[] lowest, highest;
            this.ComputeRowExtremes(session, session.LastPeriod + 1, out lowest, out highest);
            for (int period = 1; period <= lastPeriod; period++) {
                // The span between the period's lowest and highest rows must be at least
                // MinSinglePrintRows + 1. That leaves room for a run of MinSinglePrintRows that
                // touches neither end. Example: MinSinglePrintRows 2 needs a span of at least 3,
                // which is 4 rows.
                if (lowest[period] != int.MaxValue && highest[period] - lowest[period] >= MinSinglePrintRows + 1) {
                    int level = lowest[period];
                    while (level <= highest[period]) {
                        NORSAREL.HiddenRangeFilter filter = new NORSAREL.HiddenRangeFilter();
                        // Rows not isolated in this period are passed over one at a time.
                        if (!IsIsolatedTpo(session, level, period)) {
                            level++;
                            continue;
                        }
                        int firstRow = level;
                        // The run is extended while the next row up is also isolated and still
                        // inside the period's span.
                        while (level + 1 <= highest[period] && IsIsolatedTpo(session, level + 1, period)) {
                            level++;
                        }
                        int lastRow = level;
                        // The scan resumes after the run's last row, so a run is never reported
                        // twice in one pass.
                        level++;
                        // Runs touching the period's lowest or highest row are edges, not hidden
                        // prints, and are dropped along with runs shorter than MinSinglePrintRows.
                        if (firstRow != lowest[period] && lastRow != highest[period] && lastRow - firstRow + 1 >= MinSinglePrintRows) {
                            bool covered = true;
                            // Every row of the run must have a TPO in some period below period -
                            // 1. The loop stops at the first uncovered row, and the run is then
                            // dropped.
                            for (int row = firstRow; row <= lastRow & covered; row++) {
                                covered = HasTpoBefore(session, row, period - 1);
                            }
                            if (!covered) {
                                continue;
                            }
                            // PeriodKey 3000 + period marks hidden single prints.
                            // filter.IsHiddenInRange decides whether an existing zone already
                            // covers this run.
                            filter.PeriodKey = 3000 + period;
                            filter.Low = GetBucketLowPrice(firstRow);
                            filter.High = GetBucketHighPrice(lastRow);
                            if (System.Linq.Enumerable.Any<NORSAREL.ProfileZone>(record.Zones, new System.Func<NORSAREL.ProfileZone, bool>(filter.IsHiddenInRange)))
                            {
                                continue;
                            }
                            // The run's midpoint is compared with the neighbouring periods'
                            // midpoints to choose the zone's direction.
                            double mid = (filter.Low + filter.High) / 2;
                            double previousMid = double.NaN, nextMid = double.NaN;
                            double first, second;
                            // Each neighbour's midpoint averages its HighByPeriod and LowByPeriod
                            // entries. A neighbour that is missing from either dictionary stays
                            // NaN.
                            if (session.HighByPeriod.TryGetValue(period - 1, out first) && session.LowByPeriod.TryGetValue(period - 1, out second)) {
                                previousMid = (first + second) / 2;
                            }
                            if (session.HighByPeriod.TryGetValue(period + 1, out first) && session.LowByPeriod.TryGetValue(period + 1, out second)) {
                                nextMid = (first + second) / 2;
                            }
                            bool upward;
                            // With both neighbours the direction is up when the next midpoint is
                            // above the previous one. Example: previous 100 and next 104 give
                            // upward.
                            if (!double.IsNaN(previousMid) && !double.IsNaN(nextMid)) {
                                upward = nextMid > previousMid;
                            }
                            else if (!double.IsNaN(nextMid)) {
                                upward = nextMid > mid;
                            }
                            else {
                                // With only the previous neighbour, the direction is up when its
                                // midpoint is below the run's midpoint. With neither, it is down.
                                upward = !double.IsNaN(previousMid) && previousMid < mid;
                            }

                            // The zone takes the next zone index and starts at the period's start.
                            // PeriodKey and IsLong are set afterwards, so labels are refreshed
                            // again before any drawing.
                            NORSAREL.ProfileZone zone = this.CreateZone(record, "TELLETRO_" + session.SessionKey + "_", NORSAREL.ZoneKind.HiddenSinglePrint, record.NextZoneIndex++, filter.Low, filter.High, this.GetPeriodStart(session, period), "", session.SessionDate.ToString("dd.MM."));
                            zone.PeriodKey = filter.PeriodKey;
                            zone.IsLong = upward;
                            RefreshZoneLabels(zone);
                            if (draw && record.IsFinal) {
                                this.DrawZoneIfVisible(record, zone, session.LastBarTime);
                            }
                        }
                    }
                }
            }
        }

        // Zeile wurde in dieser Periode, aber nicht in den Nachbarperioden gehandelt
        private static bool IsIsolatedTpo(NORSAREL.SessionData session, int level, int period)
        {
            System.Collections.Generic.List<int> periods;
            if (!session.PeriodsByLevel.TryGetValue(level, out periods) || !periods.Contains(period)) {
                return false;
            }
            return !periods.Contains(period - 1) && !periods.Contains(period + 1);
        }

        /// <summary>
        /// Returns true when the level was traded in any period strictly below the given one, and
        /// false when the level has no entry.
        /// </summary>
        private static bool HasTpoBefore(NORSAREL.SessionData session, int level, int period)
        {
            System.Collections.Generic.List<int> periods;
            if (!session.PeriodsByLevel.TryGetValue(level, out periods)) {
                return false;
            }
            foreach (int p in periods) {
                if (p < period) {
                    return true;
                }
            }
            return false;
        }

        // Berg-Zonen neu berechnen und den Zustand passender alter Berge uebernehmen
        private void AddBergZones(NORSAREL.SessionRecord record, NORSAREL.BucketBuffer buckets, bool draw)
        {
            // Without a bucket buffer or its counts nothing changes, and existing mountains are
            // kept.
            NORSAREL.SessionData session = record.Profile;
            if (buckets == null || buckets.BucketCounts == null) {
                return;
            }
            // The mountain filter delegate is cached statically. Old mountains are copied out
            // first, because they are removed from record.Zones below while their state is still
            // needed for matching.
            System.Collections.Generic.List<NORSAREL.ProfileZone> oldBergs = System.Linq.Enumerable.ToList<NORSAREL.ProfileZone>(System.Linq.Enumerable.Where<NORSAREL.ProfileZone>(record.Zones, NORSAREL.ZoneFilterCache.BergFilter ?? (NORSAREL.ZoneFilterCache.BergFilter = new System.Func<NORSAREL.ProfileZone, bool>(NORSAREL.ZoneFilterCache.Instance.IsBerg))));
            // alte Berg-Marken vor jeder Neuberechnung löschen
            foreach (NORSAREL.ProfileZone old in oldBergs)
            {
                EraseZone(old);
                record.Zones.Remove(old);
            }
            // The POC row's count is the reference height for relevance, and each new mountain
            // stores it as PocCount.
            int peakCount = buckets.BucketCounts[buckets.PocRow];
            string dayLabel = session.SessionDate.ToString("dd.MM.");
            System.Collections.Generic.List<NORSAREL.ProfileZone> newBergs = new System.Collections.Generic.List<NORSAREL.ProfileZone>();
            // As used here, each mountain array holds the bottom and top rows relative to
            // FirstBucket, the peak count, 1 when it contains the POC, and the period it starts
            // in.
            foreach (int[] mountain in this.FindMountains(session, buckets))
            {
                NORSAREL.BergCandidate candidate = new NORSAREL.BergCandidate();
                candidate.Bottom = GetBucketLowPrice(buckets.FirstBucket + mountain[0]);
                candidate.Top = GetBucketHighPrice(buckets.FirstBucket + mountain[1]);
                // A candidate that overlaps a range the user deleted, as
                // BergCandidate.IsSufficientOverlap decides, is not created again.
                if (!System.Linq.Enumerable.Any<double[]>(record.DeletedBergRanges, new System.Func<double[], bool>(candidate.IsSufficientOverlap)))
                {
                    NORSAREL.ProfileZone zone = this.CreateZone(record, "TELLETRO_" + session.SessionKey + "_", NORSAREL.ZoneKind.Berg, record.NextZoneIndex++, candidate.Bottom, candidate.Top, this.GetPeriodStart(session, mountain[4]), "", dayLabel);
                    zone.BottomRow = buckets.FirstBucket + mountain[0];
                    zone.TopRow = buckets.FirstBucket + mountain[1];
                    zone.PeakCount = mountain[2];
                    zone.PocCount = peakCount;
                    zone.ContainsPoc = mountain[3] == 1;
                    // A mountain is relevant when it holds the POC or its peak reaches
                    // BergRelevance percent of the POC count, with a tiny slack for rounding.
                    // Example: BergRelevance 60 and POC count 25 give a threshold of 15, so a peak
                    // of 15 is relevant.
                    zone.IsRelevant = zone.ContainsPoc || mountain[2] >= BergRelevance / 100.0 * peakCount - 1e-09;
                    newBergs.Add(zone);
                }
            }
            System.Collections.Generic.HashSet<NORSAREL.ProfileZone> matched = new System.Collections.Generic.HashSet<NORSAREL.ProfileZone>();
            foreach (NORSAREL.ProfileZone zone in newBergs) {
                NORSAREL.ProfileZone best = null;
                int bestOverlap = 0;
                // Old mountains already matched, or marked deleted, cannot be matched again. A new
                // mountain takes the old one with the largest overlap, and the earlier one wins a
                // tie.
                foreach (NORSAREL.ProfileZone old in oldBergs) {
                    if (!matched.Contains(old) && !old.IsDeleted)
                    {
                        // BottomRow and TopRow hold the absolute bottom and top rows of a
                        // mountain, and overlap counts the shared rows, ends included. Example:
                        // old rows 100–110 and new rows 105–115 share 6 rows. A positive overlap
                        // is needed, and each old mountain can be matched only once.
                        int overlap = System.Math.Min(old.TopRow, zone.TopRow) - System.Math.Max(old.BottomRow, zone.BottomRow) + 1;
                        if (overlap > bestOverlap)
                        {
                            bestOverlap = overlap;
                            best = old;
                        }
                    }
                }
                // A mountain with no match gets a fresh Serial from bergSerial. A matched one
                // inherits Serial and all test and acceptance state, so recomputing the profile
                // does not reset progress.
                if (best == null)
                {
                    zone.Serial = ++bergSerial;
                }
                else
                {
                    matched.Add(best);
                    zone.Serial = best.Serial;
                    zone.Side = best.Side;
                    zone.AcceptanceCount = best.AcceptanceCount;
                    zone.PendingSide = best.PendingSide;
                    zone.PendingBars = best.PendingBars;
                    zone.PendingSince = best.PendingSince;
                    zone.TestCount = best.TestCount;
                    zone.IsConfirmed = best.IsConfirmed;
                    zone.IsFilled = best.IsFilled;
                    zone.TestedAt = best.TestedAt;
                    zone.IsViolated = best.IsViolated;
                    zone.IsCovered = best.IsCovered;
                    zone.Gap = best.Gap;
                    zone.Total = best.Total;
                }
                // Labels are refreshed for every new mountain, matched or not, before the optional
                // redraw.
                RefreshZoneLabels(zone);
                if (draw && record.IsFinal)
                {
                    this.DrawZoneIfVisible(record, zone, session.LastBarTime);
                }
            }
            // Only new mountains that the IsNotFilled filter accepts are passed on to
            // UpdateZoneBreakouts.
            this.UpdateZoneBreakouts(record, System.Linq.Enumerable.ToList<NORSAREL.ProfileZone>(System.Linq.Enumerable.Where<NORSAREL.ProfileZone>(newBergs, NORSAREL.ZoneFilterCache.NotFilledFilter ?? (NORSAREL.ZoneFilterCache.NotFilledFilter = new System.Func<NORSAREL.ProfileZone, bool>(NORSAREL.ZoneFilterCache.Instance.IsNotFilled)))), draw);
        }

        // Test und Akzeptanz je Berg fuer den aktuellen Bar
        private void UpdateBergAcceptance(System.DateTime time, double barHigh, double barLow, double close)
        {
            // Runs once per bar over the open mountains of every session, as
            // ZoneFilterCache.IsOpenBerg selects them, copied to a list before the loop.
            foreach (NORSAREL.SessionRecord record in sessions)
            {
                foreach (NORSAREL.ProfileZone zone in System.Linq.Enumerable.ToList<NORSAREL.ProfileZone>(System.Linq.Enumerable.Where<NORSAREL.ProfileZone>(record.Zones, NORSAREL.ZoneFilterCache.OpenBergFilter ?? (NORSAREL.ZoneFilterCache.OpenBergFilter = new System.Func<NORSAREL.ProfileZone, bool>(NORSAREL.ZoneFilterCache.Instance.IsOpenBerg)))))
                {
                    // Side 0 means the zone's side has not been fixed yet. The first bar
                    // fixes it from the close: 1 when the close is above zone.Top, otherwise -1
                    // when it is below zone.Bottom. If neither holds, it stays 0 and the next bar
                    // tries again.
                    if (zone.Side == 0)
                    {
                        if (close > zone.Top)
                        {
                            zone.Side = 1;
                        }
                        else if (close < zone.Bottom)
                        {
                            zone.Side = -1;
                        }
                    }
                    else
                    {
                        // Set when the close lies beyond the far edge. Example: Side 1 with Bottom
                        // 100 and a close of 99.75 gives true.
                        bool outsideOpposite = zone.Side == 1 ? close < zone.Bottom : close > zone.Top;
                        // A test is a bar whose close stays on the current side while its extreme
                        // reaches the zone edge. When TestCount reaches BergTestsConfirm, IsConfirmed
                        // is set. Example: with BergTestsConfirm 3, the third such bar sets it.
                        if (zone.Side == 1 ? close > zone.Top : close < zone.Bottom)
                        {
                            if (zone.Side == 1 ? barLow <= zone.Top : barHigh >= zone.Bottom)
                            {
                                zone.TestCount++;
                                if (zone.TestCount >= BergTestsConfirm)
                                {
                                    zone.IsConfirmed = true;
                                }
                            }
                        }
                        // PendingSide holds the side of a crossing that is still pending, and
                        // PendingBars counts bars on that side. PendingSince records the bar where
                        // the crossing began. A bar back on the original side clears both.
                        if (outsideOpposite)
                        {
                            // A new crossing, or one on a different side, restarts the counter and
                            // records the bar time as PendingSince.
                            if (zone.PendingSide != -zone.Side)
                            {
                                zone.PendingSide = -zone.Side;
                                zone.PendingBars = 0;
                                zone.PendingSince = time;
                            }
                            // The current bar is counted, so the first close beyond the far edge
                            // gives PendingBars 1. Example: BergAcceptPeriods 3 accepts on the
                            // third consecutive such close.
                            zone.PendingBars++;
                        }
                        else
                        {
                            zone.PendingSide = 0;
                            zone.PendingBars = 0;
                        }
                        // Acceptance needs PendingBars to reach BergAcceptPeriods, or another relevant
                        // mountain on the far side. Acceptance flips Side to the new side,
                        // raises AcceptanceCount and resets the test state. After two acceptances the
                        // zone goes to MarkZoneTested instead of being redrawn.
                        if (zone.PendingSide != 0 && (zone.PendingBars >= BergAcceptPeriods || this.IsBergContested(zone)))
                        {
                            zone.Side = zone.PendingSide;
                            zone.AcceptanceCount++;
                            zone.PendingSide = 0;
                            zone.PendingBars = 0;
                            zone.TestCount = 0;
                            zone.IsConfirmed = false;
                        }
                    }
                    // IsViolated is true only while a crossing is pending and at least one bar has
                    // been counted.
                    zone.IsViolated = zone.PendingSide != 0 && zone.PendingBars > 0;
                    RefreshZoneLabels(zone);
                    // From the second acceptance on, the zone goes to MarkZoneTested with the bar
                    // time and is not redrawn here.
                    if (zone.AcceptanceCount >= 2)
                    {
                        this.MarkZoneTested(record, zone, time);
                    }
                    else if (ZonesEnabled && record.IsFinal)
                    {
                        this.DrawZoneIfVisible(record, zone, time);
                    }
                }
            }
        }

        // ein anderer relevanter Berg liegt jenseits des Bergs auf der Seite des Ausbruchs
        private bool IsBergContested(NORSAREL.ProfileZone zone)
        {
            // Example: PeriodMinutes 30 and PendingSince 10:30 give 10:00, so mountains starting
            // at or after 10:00 can contest the crossing.
            System.DateTime since = zone.PendingSince.AddMinutes(-PeriodMinutes);
            foreach (NORSAREL.SessionRecord record in sessions)
            {
                foreach (NORSAREL.ProfileZone other in record.Zones)
                {
                    // The other mountain may belong to any session, must be a relevant Berg that
                    // is neither filled nor deleted, and must not be the zone itself.
                    if (!object.ReferenceEquals(other, zone) && other.Kind == NORSAREL.ZoneKind.Berg && !other.IsFilled && !other.IsDeleted && other.IsRelevant && !(other.StartTime < since))
                    {
                        // The other mountain must lie wholly beyond the zone on the side of the
                        // pending crossing: below zone.Bottom for a downward crossing, above
                        // zone.Top otherwise.
                        if (zone.PendingSide == -1 ? other.Top < zone.Bottom : other.Bottom > zone.Top)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        // Berge markieren, die von einem relevanten Berg einer spaeteren Session ueberlappt werden
        private void MarkOverlappedBergs()
        {
            foreach (NORSAREL.SessionRecord record in sessions)
            {
                foreach (NORSAREL.ProfileZone zone in record.Zones)
                {
                    // Every Berg zone is checked, whatever its own flags, against relevant,
                    // non-deleted mountains of later sessions.
                    if (zone.Kind == NORSAREL.ZoneKind.Berg)
                    {
                        bool overlapped = false;
                        foreach (NORSAREL.SessionRecord later in sessions)
                        {
                            // Only records with a higher SessionIndex are treated as later. The
                            // overlap test uses the same inclusive absolute rows as the matching
                            // in AddBergZones.
                            if (later.SessionIndex > record.SessionIndex)
                            {
                                foreach (NORSAREL.ProfileZone other in later.Zones)
                                {
                                    if (other.Kind == NORSAREL.ZoneKind.Berg && other.IsRelevant && !other.IsDeleted && other.BottomRow <= zone.TopRow && other.TopRow >= zone.BottomRow)
                                    {
                                        overlapped = true;
                                        break;
                                    }
                                }
                                if (overlapped) {
                                    break;
                                }
                            }
                        }
                        // IsCovered is cleared again when no later mountain overlaps any more.
                        // Labels and drawing are updated only when the flag changes.
                        if (overlapped != zone.IsCovered)
                        {
                            zone.IsCovered = overlapped;
                            RefreshZoneLabels(zone);
                            if (ZonesEnabled && record.IsFinal)
                            {
                                // The redraw time is the current session's last bar when there is
                                // one, otherwise the record's own last bar.
                                this.DrawZoneIfVisible(record, zone, currentSession != null ? currentSession.LastBarTime : record.Profile.LastBarTime);
                            }
                        }
                    }
                }
            }
        }
    }
}
