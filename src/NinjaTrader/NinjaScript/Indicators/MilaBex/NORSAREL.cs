/*
 * Builds price-row profiles for each trading session from an added 1-minute series, derives zones
 * and marks from them, and draws them with a bias panel on the price panel. OnStateChange sets
 * defaults, adds the minute series, resets all per-load state in DataLoaded and checks the
 * license. OnBarUpdate feeds each minute bar into either the whole-session path or the time-window
 * path. Once history is complete it draws all stored zones, then only extends them on later bars.
 * OnRender paints the collected zones, highlights for the nearest long and short zones, the panel
 * and a banner.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using Localization;
using Brush = System.Windows.Media.Brush;
using DashStyle = SharpDX.Direct2D1.DashStyle;
using DxBrush = SharpDX.Direct2D1.Brush;

namespace NinjaTrader.NinjaScript.Indicators.MilaBex
{
    [Gui.CategoryOrder("0. Lizenz", 5), Gui.CategoryOrder("0. License", 6)]
    [Gui.CategoryOrder("1. Session & Zeiten", 10), Gui.CategoryOrder("1. Session & Times", 11)]
    [Gui.CategoryOrder("2. Ranges", 20)]
    [Gui.CategoryOrder("3. Profil-Berechnung", 30), Gui.CategoryOrder("3. Profile calculation", 31)]
    [Gui.CategoryOrder("4. Marken & Toleranz", 40), Gui.CategoryOrder("4. Marks & tolerance", 41)]
    [Gui.CategoryOrder("5. Berge", 50), Gui.CategoryOrder("5. Mountains", 51)]
    [Gui.CategoryOrder("6. Zonen anzeigen", 60), Gui.CategoryOrder("6. Show zones", 61)]
    [Gui.CategoryOrder("7. Zonen-Verhalten", 70), Gui.CategoryOrder("7. Zone behavior", 71)]
    [Gui.CategoryOrder("8. Alerts", 80)]
    [Gui.CategoryOrder("9. Bias-Panel", 90), Gui.CategoryOrder("9. Bias panel", 91)]
    [Gui.CategoryOrder("10. Darstellung & Farben", 100), Gui.CategoryOrder("10. Display & colors", 101)]
    public partial class NORSAREL : Gui.NinjaScript.IndicatorRenderBase
    {
        #region Backing state
        /// <summary>
        /// Session being filled. It is null until the first session bar arrives; ProcessSessionBar
        /// replaces it at each session start, and while it is null the bar is not processed there.
        /// </summary>
        private SessionData currentSession;
        /// <summary>
        /// Passed with the session to UpdateRangeStats; cleared to null on each DataLoaded.
        /// </summary>
        private SessionRecord currentDay;
        private SessionIterator sessionIterator;
        /// <summary>
        /// Price height of one profile row, TickSize × rowTicks. OnBarUpdate does nothing while it
        /// is zero or negative.
        /// </summary>
        private double rowHeight;
        private int rowTicks;
        /// <summary>
        /// False until the first complete bar. It chooses between drawing every zone once and only
        /// extending open zones.
        /// </summary>
        private bool ZonesEnabled;
        private SimpleFont labelFont;
        /// <summary>
        /// Index of the latest processed minute bar, refreshed on every OnBarUpdate of series 1.
        /// </summary>
        private int CachedBarIndex;
        private int bergSerial;
        private double barOpen;
        private SessionData reportSession;
        private string LastLongZoneId;
        private string LastShortZoneId;
        private DateTime LongZoneChangedTime;
        private DateTime ShortZoneChangedTime;
        /// <summary>
        /// Timestamp of the last processed minute bar. Highlight labels format zone times against
        /// it.
        /// </summary>
        private DateTime CurrentBarTime;
        /// <summary>
        /// Nearest zones read by RenderHighlights; a null value simply draws no highlight for that
        /// side.
        /// </summary>
        private ProfileZone NearestLongZone;
        private ProfileZone NearestShortZone;
        private bool reportHadOpen;
        private TimeZoneInfo etZone;
        private TimeZoneInfo easternTimeZone;
        private TimeZoneInfo jstZone;
        private TimeZoneInfo europeTimeZone;
        /// <summary>
        /// Set in Terminated so that OnRender returns at once afterwards; cleared again in
        /// DataLoaded.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Guards the LicenseFileReader.Changed subscription, because DataLoaded can run more than
        /// once for one instance.
        /// </summary>
        private bool changeHooked;
        private TextFormat cornerTextFormat;
        private TextFormat trialBannerFormat;
        private string licenseMessage;
        private const int largeSentinel = 1000000;
        /// <summary>
        /// Chart and button fields used by AttachButtons in Historical and DetachButtons in
        /// Terminated.
        /// </summary>
        private NinjaTrader.Gui.Chart.Chart OwnerChart;
        private Button DeleteButton;
        private Button UndoButton;
        private bool IsDeleteMode;
        private bool ButtonsAttached;
        /// <summary>
        /// Last ChartScale handed to OnRender, kept for use outside the render call.
        /// </summary>
        private ChartScale PriceScale;
        private object trialSlotChart;
        private NORSARELSessionMode activeSessionMode;
        private DateTime windowStart;
        private DateTime windowEnd;
        private DateTime rthStartEt;
        private DateTime rthEndEt;
        private int periodMinutes;
        private int ticksPerRow;
        private int valueAreaPercent;
        private int minTailRows;
        private bool ignoreLastPeriodTails;
        private int minSinglePrintRows;
        private int minLedgePeriods;
        private int strongLedgePeriods;
        private int minHiddenTailRows;
        private int minSpikeRows;
        private int ibPeriods;
        private int nakedLookbackSessions;
        private int toleranceNQ;
        private int toleranceES;
        private int toleranceRTY;
        private int toleranceOther;
        private int clusterMinLevels;
        private int doubleTailMinRows;
        private int bergSmoothRows;
        private int bergCorePercent;
        private int bergValleyPercent;
        private int bergMinPeriods;
        private int bergRelevance;
        private int bergAcceptPeriods;
        private int bergTestsConfirm;
        private int breakoutMinPercent;
        private bool pocVisible;
        private bool showValueArea;
        private bool showTails;
        private bool showHiddenTails;
        private bool showSinglePrints;
        private bool showPoorHighLow;
        private bool showLedges;
        private bool showSpikes;
        private bool showTradedLevels;
        private bool showDayRefs;
        private bool showDoubleTails;
        private bool showHiddenSP;
        private bool showBerge;
        private bool showSmallBerge;
        private bool showCoveredBerge;
        private NORSARELBreakMode breakMode;
        private bool breakOnTraverse;
        private bool noHiddenFromTails;
        private bool showDeveloping;
        private bool extendZones;
        private NORSARELExtendMode activeExtendMode;
        private NORSARELZoneMode activeZoneMode;
        private bool keepTestedZones;
        private bool showPanel;
        private bool panelDetailed;
        private NORSARELPanelPos panelPos;
        private int panelFontSize;
        private bool vaTrendEarly;
        private bool highlightSearchZones;
        private int highlightWidth;
        private int highlightFillOpacity;
        private bool highlightLabel;
        private Brush longBrush;
        private Brush shortBrush;
        private Brush balanceBrush;
        private Brush neutralBrush;
        private bool showLabels;
        private bool zoneLabelBornTime;
        private NORSARELTimeFormat timeDisplay;
        private int areaOpacity;
        private int lineWidth;
        private Brush pocBrush;
        private Brush valueAreaBrush;
        private Brush buyingTailBrush;
        private Brush sellingTailBrush;
        private Brush hiddenBuyingTailBrush;
        private Brush hiddenSellingTailBrush;
        private Brush singlePrintLongBrush;
        private Brush singlePrintShortBrush;
        private Brush poorHighLowBrush;
        private Brush ledgeBrush;
        private Brush spikeBrush;
        private Brush dayRefBrush;
        private Brush ibBrush;
        private Brush bergBrush;
        private Brush bergSupportBrush;
        private Brush bergResistBrush;
        private Brush bergSmallBrush;
        private bool showRthLevels;
        private bool prevExtremesAsMark;
        private bool showOvernight;
        private bool showAsiaRange;
        private DateTime asiaStartEt;
        private DateTime asiaEndJst;
        private bool asiaAsMark;
        private bool showEuropeRange;
        private DateTime europeStart;
        private DateTime europeEnd;
        private bool europeAsMark;
        private bool showOpenRange;
        private int openRangeMinuteCount;
        private bool openRangeAsMark;
        private Brush rthLevelBrush;
        private Brush overnightBrush;
        private Brush asiaBrush;
        private Brush europeBrush;
        private Brush openRangeBrush;
        private bool alertOnTest;
        #endregion

        /// <summary>
        /// Drives the NinjaScript lifecycle. Defaults are set first, Configure adds the data
        /// series, DataLoaded rebuilds all state, Historical attaches the buttons and Terminated
        /// releases hooks and DirectWrite resources.
        /// </summary>
        protected override void OnStateChange()
        {
            if (State == State.SetDefaults)
            {
                Description = UiText.Localize(
                    "NORSAREL v1.2.0: Zonen, Marken, Berge und Bias; IB/Open ab RTH-Open, Asia-, Europa- und Open Range.",
                    "NORSAREL v1.2.0: zones, marks, mountains and bias; IB/Open from RTH open, Asia, Europe and Open Range.");
                Name = "NORSAREL";
                // With OnBarClose, OnBarUpdate sees each minute bar once, after it has closed, so
                // high, low and close are final.
                Calculate = Calculate.OnBarClose;
                IsOverlay = true;
                DisplayInDataBox = false;
                DrawOnPricePanel = true;
                PaintPriceMarkers = false;
                IsSuspendedWhileInactive = false;
                ScaleJustification = ScaleJustification.Right;

                // GanzeSession sends bars through ProcessSessionBar; any other mode goes through
                // ProcessWindowBar.
                SessionMode = NORSARELSessionMode.GanzeSession;
                // Parsing a time-only string gives a DateTime on the current date with that clock
                // time.
                WindowStart = DateTime.Parse("00:00", CultureInfo.InvariantCulture);
                WindowEnd = DateTime.Parse("23:00", CultureInfo.InvariantCulture);
                RthStartEt = DateTime.Parse("09:30", CultureInfo.InvariantCulture);
                RthEndEt = DateTime.Parse("16:15", CultureInfo.InvariantCulture);
                PeriodMinutes = 30;
                TicksPerRow = 4;
                ValueAreaPercent = 68;
                MinTailRows = 4;
                IgnoreLastPeriodTails = true;
                MinSinglePrintRows = 3;
                MinLedgePeriods = 2;
                StrongLedgePeriods = 3;
                MinHiddenTailRows = 4;
                MinSpikeRows = 4;
                IbPeriods = 2;
                NakedLookbackSessions = 0;
                ToleranceNQ = 10;
                ToleranceES = 2;
                ToleranceRTY = 2;
                ToleranceOther = 4;
                ClusterMinLevels = 2;
                DoubleTailMinRows = 2;
                BergSmoothRows = 3;
                BergCorePercent = 50;
                BergValleyPercent = 33;
                BergMinPeriods = 3;
                BreakoutMinPercent = 80;
                BergRelevance = 45;
                BergAcceptPeriods = 3;
                BergTestsConfirm = 2;
                BreakMode = NORSARELBreakMode.Periodenschluss;
                BreakOnTraverse = true;
                NoHiddenFromTails = true;
                ShowPoc = true;
                ShowValueArea = true;
                ShowTails = true;
                ShowHiddenTails = true;
                ShowSinglePrints = true;
                ShowPoorHighLow = true;
                ShowLedges = true;
                ShowSpikes = true;
                ShowTradedLevels = true;
                ShowDayRefs = true;
                ShowDoubleTails = true;
                ShowHiddenSP = true;
                ShowBerge = false;
                ShowSmallBerge = false;
                ShowCoveredBerge = false;
                    ShowPanel = true;
                    HighlightSearchZones = true;
                    HighlightWidth = 3;
                // Zero skips FillRectangle in RenderZoneHighlight, leaving only the outline.
                HighlightFillOpacity = 25;                        // 0 = nur Rahmen
                HighlightLabel = true;
                PanelDetailed = true;
                PanelPosition = NORSARELPanelPos.ObenLinks;
                PanelFontSize = 12;
                ShowDeveloping = true;
                ExtendZones = true;
                ZoneMode = NORSARELZoneMode.Vorläufig;
                ExtendMode = NORSARELExtendMode.BisRechterRand;
                KeepTestedZones = true;
                ShowLabels = true;
                ZoneLabelBornTime = true;
                TimeDisplay = NORSARELTimeFormat.Automatisch;
                AreaOpacity = 25;
                LineWidth = 2;
                PocBrush = Brushes.Gold;
                ValueAreaBrush = Brushes.DodgerBlue;
                BuyingTailBrush = Brushes.LimeGreen;
                SellingTailBrush = Brushes.Red;
                HiddenBuyingTailBrush = Brushes.SeaGreen;
                HiddenSellingTailBrush = Brushes.Orange;
                SinglePrintLongBrush = Brushes.YellowGreen;
                SinglePrintShortBrush = Brushes.MediumPurple;
                PoorHighLowBrush = Brushes.HotPink;
                LedgeBrush = Brushes.Cyan;
                SpikeBrush = Brushes.Magenta;
                DayRefBrush = Brushes.Silver;
                IbBrush = Brushes.Khaki;
                BergBrush = Brushes.SlateGray;
                BergSupportBrush = Brushes.SeaGreen;
                BergResistBrush = Brushes.IndianRed;
                BergSmallBrush = Brushes.DimGray;
                LongBrush = Brushes.LimeGreen;
                ShortBrush = Brushes.Red;
                BalanceBrush = Brushes.Orange;
                NeutralBrush = Brushes.Gray;
                AlertOnTest = false;
                ShowRthLevels = true;
                PrevExtremesAsMark = true;
                ShowOvernight = true;
                ShowAsiaRange = true;
                AsiaStartEt = DateTime.Parse("18:00", CultureInfo.InvariantCulture);
                AsiaEndJst =DateTime.Parse("11:30", CultureInfo.InvariantCulture);    // Japan-Zeit
                AsiaAsMark = true;
                ShowEuropeRange = true;
                EuropeStart = DateTime.Parse("09:00", CultureInfo.InvariantCulture);
                EuropeEnd = DateTime.Parse("10:00", CultureInfo.InvariantCulture);
                EuropeAsMark = true;
                ShowOpenRange = true;
                OpenRangeMinutes = 15;
                OpenRangeAsMark = true;
                OpenRangeBrush = Brushes.Goldenrod;
                VaTrendEarly = true;

                RthLevelBrush = Brushes.Plum;
                OvernightBrush = Brushes.LightSlateGray;
                AsiaBrush = Brushes.MediumAquamarine;
                EuropeBrush = Brushes.CornflowerBlue;
            }
            else if (State == State.Configure)
            {
                // All Highs[1], Times[1], BarsArray[1] and CurrentBars[1] lookups depend on this
                // being the first added series.
                AddDataSeries(BarsPeriodType.Minute, 1);          // Index 1: Basis-Detailkerzen
            }
            else if (State == State.DataLoaded)
            {
                // Built on the minute series, so session boundaries come from that series' trading
                // hours.
                sessionIterator = new SessionIterator(BarsArray[1]);
                // With a result of 4 and a TickSize of 0.25, each row is 1.0 point tall.
                rowTicks = GetTicksPerRow();
                rowHeight = TickSize * rowTicks;
                labelFont = new SimpleFont("Arial", 10);
                // Everything from here on is reset so that a reload starts from empty collections
                // and null references, not the previous run's zones.
                sessions.Clear();
                developingZoneIds.Clear();
                ReferenceLineTags.Clear();
                CachedBarIndex = 0;
                bergSerial = 0;
                BiasInfo = new BiasReport();
                reportPeriod = -2;
                reportSession = null;
                PanelLines = new List<PanelLine>();
                LastLongZoneId = null;
                LastShortZoneId = null;
                NearestLongZone = null;
                NearestShortZone = null;
                CurrentBarTime = DateTime.MinValue;
                currentSession = null;
                currentDay = null;
                ZonesEnabled = false;
                extendedZones = new List<ExtendedZoneData>();
                DeletedZones.Clear();
                reportHadOpen = false;
                InitializeTimeZones();
                disposed = false;

                // Load runs on every DataLoaded. The event hook is added only once; a Changed
                // event makes the chart repaint so the license state shown updates.
                LicenseFileReader.Load();
                if (!changeHooked)
                {
                    LicenseFileReader.Changed += InvalidateChartAsync;
                    changeHooked = true;
                }
                // When the license blocks the run, only the device request is printed. OnBarUpdate
                // and OnRender check AllowRun themselves and stay inactive.
                if (!LicenseFileReader.AllowRun)
                {
                    Print("NORSAREL: " + LicenseFileReader.StatusMessage +
                        UiText.Localize("  Geräte-Anforderung (in den Indikator-Einstellungen):\n", "  Device request (in the indicator settings):\n") +
                        DeviceRequest.BuildRequestText());
                    return;
                }
            }
            else if (State == State.Historical)
            {
                // Buttons are attached when the indicator enters Historical and removed again in
                // Terminated.
                AttachButtons();
            }
            else if (State == State.Terminated)
            {
                // Setting disposed before releasing the text formats lets any later OnRender exit
                // before it touches them.
                DetachButtons();
                disposed = true;
                if (changeHooked)
                {
                    LicenseFileReader.Changed -= InvalidateChartAsync;
                    changeHooked = false;
                }
                if (cornerTextFormat != null)
                {
                    cornerTextFormat.Dispose();
                    cornerTextFormat = null;
                }
                if (trialBannerFormat != null)
                {
                    trialBannerFormat.Dispose();
                    trialBannerFormat = null;
                }
                // Trial slot registration is released as the last step of teardown.
                UnregisterTrialSlot();
            }
        }

        #region OnBarUpdate – Kernlogik bar-genau
        /// <summary>
        /// Handles only the added minute series. The bar's data is fed to zone touches, then to the
        /// session or window profile, then to nearest-zone tracking, and drawing runs only once the
        /// history is complete.
        /// </summary>
        protected override void OnBarUpdate()
        {
            if (!LicenseFileReader.AllowRun) return;

            // The primary series is ignored; all profile work happens at 1-minute resolution.
            if (BarsInProgress != 1) return;
            // Waits until both series have data and the minute series has at least two bars.
            // Zero rowHeight means no usable row size.
            if (CurrentBars[0] < 0 || CurrentBars[1] < 1 || rowHeight <= 0) return;

            // NinjaTrader stamps a bar with its close time, so subtracting one minute gives the
            // open time of this 1-minute bar.
            var localTime = Times[1][0];
            var localBarOpenTime = localTime.AddMinutes(-1);
            double high = Highs[1][0], low = Lows[1][0], close = Closes[1][0];
            barOpen = Opens[1][0];
            // The minute bar's index; a level traded on this bar stays visible up to it.
            CachedBarIndex = CurrentBars[1];

            // True in realtime, or for the last two historical bars. With Count 1000 that is
            // indices 998 and 999, so the heavy drawing steps are skipped while most of the
            // history loads.
            bool barsComplete = State == State.Realtime ||
                (CurrentBars[1] >= BarsArray[1].Count - 2);
            // Touches are checked against the existing zones before this bar changes the profile,
            // so a bar cannot test a zone that it creates itself.
            ProcessZoneTouches(localTime, high, low, close);
            if (SessionMode == NORSARELSessionMode.GanzeSession)
                ProcessSessionBar(localBarOpenTime, localTime, high, low, close);
            else
                ProcessWindowBar(localBarOpenTime, localTime, high, low, close);
            CurrentBarTime = localTime;

            // Nearest zones are only tracked while a session is open; outside one the last values
            // stay in place.
            if (currentSession != null) UpdateNearestZones(close);

            if (barsComplete)
            {
                // The first complete bar draws every stored zone once and prints a summary. Later
                // bars only extend open zones. ZonesEnabled is reset in DataLoaded, so a reload
                // draws everything again.
                if (!ZonesEnabled)
                {
                    ZonesEnabled = true;
                    DrawAllZones(localTime);
                    Print(string.Format(
                        UiText.Localize("NORSAREL {0}: {1} Sessions geladen, Zeilengröße {2} Ticks", "NORSAREL {0}: {1} sessions loaded, row size {2} ticks"),
                        Instrument.MasterInstrument.Name, sessions.Count, rowTicks));
                }
                else
                {
                    ExtendOpenZones(localTime);
                }
                // These run in this order on every complete bar: developing zones, then day
                // references, then CollectExtendedZones gathers what OnRender draws, then the
                // panel is rebuilt from the close.
                UpdateDevelopingZones(localTime);
                DrawDayReferences(localTime);
                CollectExtendedZones();
                RebuildPanel(close);
            }
        }
        #endregion

        #region OnRender – Zeichnung
        /// <summary>
        /// Renders nothing after Terminated. Without a license it shows only the status text;
        /// otherwise it draws zones, then highlights, then the panel and the banner, each on top of
        /// the one before.
        /// </summary>
        protected override void OnRender(ChartControl chartControl, ChartScale chartScale)
        {
            if (disposed) return;

            if (!LicenseFileReader.AllowRun)
            {
                // The base render runs first so that the corner text is painted over it.
                base.OnRender(chartControl, chartScale);
                DrawCornerText("NORSAREL · " + LicenseFileReader.StatusMessage +
                    UiText.Localize("\nLizenz: in den Einstellungen des Indikators (Eigenschaften).", "\nLicense: in the indicator settings (properties)."), false);
                return;
            }

            base.OnRender(chartControl, chartScale);
            // The scale is stored before the null checks, so it stays current even when nothing is
            // drawn.
            PriceScale = chartScale;
            if (RenderTarget == null || ChartPanel == null) return;

            RenderExtendedZones(chartControl, chartScale);
            RenderHighlights(chartControl, chartScale);
            DrawPanel();
            DrawTrialBanner();
        }

        /// <summary>
        /// Draws each collected zone from its formation time to the right panel edge, as either a
        /// solid or dashed line or a filled, outlined band, with an optional caption at the right.
        /// </summary>
        private void RenderExtendedZones(ChartControl chartControl, ChartScale chartScale)
        {
            // A local reference keeps one list for the whole loop, even if the field is replaced
            // meanwhile.
            var list = extendedZones;
            if (list == null || list.Count == 0 || RenderTarget == null || ChartPanel == null) return;

            float left = ChartPanel.X;
            float right = ChartPanel.X + ChartPanel.W;
            AntialiasMode oldAA = RenderTarget.AntialiasMode;
            RenderTarget.AntialiasMode = AntialiasMode.Aliased;
            // A new text format is made on each render and released in the finally block, together
            // with restoring the antialias mode.
            TextFormat tf = ShowLabels ? labelFont.ToDirectWriteTextFormat() : null;
            try {
                foreach (ExtendedZoneData vl in list) {
                    float xL = chartControl.GetXByTime(vl.Time);
                    if (xL >= right) continue;            // noch nicht gebildet → ausblenden
                    // Zones that formed left of the visible area are clamped so they start at the
                    // panel edge.
                    if (xL < left) xL = left;
                    float y1 = chartScale.GetYByValue(vl.Top);
                    float y2 = chartScale.GetYByValue(vl.Bottom);
                    using (DxBrush b = vl.Fill.ToDxBrush(RenderTarget)) {
                        // Lines are drawn at Bottom. Dashed ones are drawn as 2 px segments every
                        // 6 px. Opacity is 0.5 when provisional, 0.6 when dashed and 1 otherwise.
                        if (vl.IsLine) { b.Opacity = vl.IsProvisional ? 0.5f : vl.IsDashed ? 0.6f : 1f; if (vl.IsDashed) for (float x = xL; x < right; x += 6) RenderTarget.DrawLine(new Vector2(x, y2), new Vector2(Math.Min(x + 2, right), y2), b, 1f); else RenderTarget.DrawLine(new Vector2(xL, y2), new Vector2(right, y2), b, vl.LineWidth); b.Opacity = 1f; }
                        else {
                            // The area runs from Top to Bottom and is at least 1 px tall, so a
                            // flat zone still shows.
                            var rect = new RectangleF(xL, y1, right - xL, Math.Max(1f, y2 - y1));
                            bool muted = vl.IsProvisional || vl.IsViolated;
                            // Provisional or violated areas get half the fill, but never below 1
                            // percent. At AreaOpacity 25 this gives 12 through integer division,
                            // so opacity 0.12.
                            float fill = muted ? Math.Max(1, AreaOpacity / 2) : AreaOpacity;
                            b.Opacity = fill / 100f;
                            RenderTarget.FillRectangle(rect, b);
                            b.Opacity = muted ? 0.5f : 1f;
                            RenderTarget.DrawRectangle(rect, b, 1f);
                            b.Opacity = 1f;
                        }
                        if (tf != null) {
                            // Captions are laid out in a box at most 400 px wide and two font
                            // heights tall.
                            using (var tl = new TextLayout(Core.Globals.DirectWriteFactory, vl.Caption, tf, 400f, tf.FontSize * 2f)) {
                                float tw = tl.Metrics.Width;
                                float th = tl.Metrics.Height;
                                // The caption is right-aligned 4 px from the panel edge and sits
                                // just above the zone's Top.
                                RenderTarget.DrawTextLayout(new Vector2(right - tw - 4, y1 - th - 2), tl, b);
                            }
                        }
                    }
                }
            } finally {
                if (tf != null) tf.Dispose();
                RenderTarget.AntialiasMode = oldAA;
            }
        }

        /// <summary>
        /// A bias of -1 marks the long highlight as against bias, and 1 marks the short one. A
        /// missing report gives 0, and then neither is marked.
        /// </summary>
        private void RenderHighlights(ChartControl chartControl, ChartScale chartScale)
        {
            if (!HighlightSearchZones || RenderTarget == null || ChartPanel == null) return;

            var report = BiasInfo;
            int bias = report == null ? 0 : report.Bias;
            RenderZoneHighlight(chartControl, chartScale, NearestLongZone, true, bias == -1, LongZoneChangedTime);
            RenderZoneHighlight(chartControl, chartScale, NearestShortZone, false, bias == 1, ShortZoneChangedTime);
        }

        /// <summary>
        /// Draws a band over one live zone from its start to the right edge. With the bias it is
        /// filled and solid; against the bias it has no fill and a dashed outline at 0.7 opacity.
        /// An optional label names the side and the zone's time.
        /// </summary>
        private void RenderZoneHighlight(ChartControl chartControl, ChartScale chartScale, ProfileZone zone, bool isLong, bool againstBias, DateTime bornTime)
        {
            // Filled or deleted zones lose their highlight at once, even while they are still the
            // stored nearest zone.
            if (zone == null || zone.IsFilled || zone.IsDeleted) return;

            float left = ChartPanel.X;
            float right = ChartPanel.X + ChartPanel.W;
            float x1 = chartControl.GetXByTime(zone.StartTime);
            if (x1 >= right) return;
            if (x1 < left) x1 = left;

            float yLo = chartScale.GetYByValue(zone.Top);
            float yHi = chartScale.GetYByValue(zone.Bottom);
            // Where Top and Bottom coincide, moving the two y values apart by HighlightWidth each
            // way makes a band 2 × HighlightWidth tall. That is 6 px at width 3.
            if (zone.IsLine) { yLo -= HighlightWidth; yHi += HighlightWidth; }
            float top = Math.Min(yLo, yHi);
            float bot = Math.Max(yLo, yHi);
            // The band is at least 2 px tall, whatever the zone's height.
            RectangleF r = new RectangleF(x1, top, right - x1, Math.Max(2f, bot - top));

            AntialiasMode oldAA = RenderTarget.AntialiasMode;
            RenderTarget.AntialiasMode = AntialiasMode.Aliased;
            StrokeStyle dashStroke = null;
            TextFormat tf = null;
            try {
                using (DxBrush b = (isLong ? LongBrush : ShortBrush).ToDxBrush(RenderTarget)) {
                    // Fill is drawn only when the zone agrees with the bias, so zones against the
                    // bias show as an outline only.
                    if (!againstBias && HighlightFillOpacity > 0) {
                        b.Opacity = HighlightFillOpacity / 100f;
                        RenderTarget.FillRectangle(r, b);
                    }
                    b.Opacity = againstBias ? 0.7f : 1f;
                    if (againstBias) {
                        // The dash stroke is created only when needed and released in the finally
                        // block.
                        dashStroke = new StrokeStyle(Core.Globals.D2DFactory, new StrokeStyleProperties { DashStyle = DashStyle.Dash });
                        RenderTarget.DrawRectangle(r, b, HighlightWidth, dashStroke);
                    } else {
                        RenderTarget.DrawRectangle(r, b, HighlightWidth);
                    }

                    if (HighlightLabel) {
                        var currentLabel = (isLong ? "▲ LONG" : "▼ SHORT") + UiText.Localize(" entst. ", " born ") + FormatZoneTime(zone, CurrentBarTime) +
                            (againstBias ? UiText.Localize(" (gegen Bias)", " (against bias)") : "");
                        // The label font follows the panel font size but never drops below 8.
                        tf = new SimpleFont("Arial", Math.Max(8, PanelFontSize)) { Bold = true }.ToDirectWriteTextFormat();
                        using (var tl = new TextLayout(Core.Globals.DirectWriteFactory, currentLabel, tf, 600f, tf.FontSize * 2f)) {
                            float tw = tl.Metrics.Width;
                            float th = tl.Metrics.Height;
                            // Right-aligned with a 6 px margin. When zone captions are shown, a
                            // further 120 px is kept free for them, and the label never starts
                            // left of the band start plus 4 px.
                            float tx = Math.Max(x1 + 4f, right - tw - 6f - (ShowLabels ? 120f : 0f));
                            // Long labels sit below the band and short labels above it.
                            float ty = isLong ? bot + 2f : top - th - 2f;
                            b.Opacity = 1f;
                            RenderTarget.DrawTextLayout(new Vector2(tx, ty), tl, b);
                        }
                    }
                    b.Opacity = 1f;
                }
            } finally {
                if (dashStroke != null) dashStroke.Dispose();
                if (tf != null) tf.Dispose();
                RenderTarget.AntialiasMode = oldAA;
            }
        }
        #endregion

        #region Session & Fensterlogik
        /// <summary>
        /// On the first minute bar of a trading session, closes any running session and opens a new
        /// one with its bounds from the session iterator. It then passes the bar to the
        /// running-session steps.
        /// </summary>
        private void ProcessSessionBar(DateTime barTime, DateTime localTime,
            double high, double low, double close)
        {
            if (BarsArray[1].IsFirstBarOfSession)
            {
                if (currentSession != null) CloseSession();
                // The iterator is moved to the session that contains this bar before its
                // ActualSessionBegin and ActualSessionEnd are read.
                sessionIterator.GetNextSession(localTime, true);
                currentSession = new SessionData();
                currentSession.SessionBegin = sessionIterator.ActualSessionBegin;
                currentSession.SessionEnd = sessionIterator.ActualSessionEnd;
                // The key is the calendar date of SessionEnd formatted as yyyyMMdd. A session
                // that opens in the evening is therefore filed under the date on which that
                // boundary falls.
                currentSession.SessionDate = currentSession.SessionEnd.Date;
                currentSession.SessionKey = currentSession.SessionDate.ToString("yyyyMMdd");
                // A new profile is started for the session just created, before its first bar is
                // added.
                StartNewProfile();
            }
            // Bars before the first detected session start have no session and are dropped.
            if (currentSession == null) return;
            ProcessRunningBar(barTime, localTime, high, low, close);
        }

        // The running session takes the bar; used by both session modes.
        private void ProcessRunningBar(DateTime barTime, DateTime localTime,
            double high, double low, double close)
        {
            // The profile and range statistics take the bar first. Zone resolution, zone updates
            // and the report then work from the updated data, and the profile cursor moves on
            // last.
            UpdateSessionProfile(currentSession, barTime, localTime, high, low, close);
            UpdateRangeStats(currentSession, currentDay, barTime, localTime, high, low, close);
            ResolveZones();
            UpdateZones();
            RefreshReport();
            AdvanceProfileCursor();

            // A bar stamped at or after SessionEnd closes the session on that bar, instead of
            // waiting for the next session's first bar.
            if (localTime >= currentSession.SessionEnd)
                CloseSession();
        }
        #endregion
    }
}
