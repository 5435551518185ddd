/*
 * Declares the option enums shown in the indicator's property grid and, inside the NORSAREL
 * partial class, the brush and alert settings, the per-instance state collections, the delete and
 * undo buttons on the chart toolbar, license file import, and the nested data types the rest of
 * the class fills in. Each enum value takes its caption from a UiText resource through its Display
 * attribute, and ChoiceConverter is attached as the grid's type converter. Every brush setting is
 * a pair: a Brush shown in the grid but kept out of XML, and a hidden string property that carries
 * it when settings are saved. AttachToChart and DetachFromChart work as a pair on the shared
 * OwnerChart, DeleteButton and UndoButton fields: every menu item and handler the first adds, the
 * second removes. SessionRecord ties one session's SessionData, BucketBuffers and ProfileZone list
 * together, and DeletedZoneRecord holds a removed zone with its session and earlier fill and test
 * state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using Localization;
using NinjaTrader.Cbi;
using NinjaTrader.Core.FloatingPoint;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;

/// <summary>
/// Each value's caption comes from the UiText resource named in its Display attribute. A new member
/// therefore needs its own attribute whose Name is a key that exists in UiText, like the members
/// below.
/// </summary>
[TypeConverter(typeof(ChoiceConverter))]
public enum NORSARELBreakMode
{
    [Display(ResourceType = typeof(UiText), Name = "E_Brk_Periode")] Periodenschluss,
    [Display(ResourceType = typeof(UiText), Name = "E_Brk_Minute")]  Minutenschluss
}
[TypeConverter(typeof(ChoiceConverter))]
public enum NORSARELSessionMode
{
    [Display(ResourceType = typeof(UiText), Name = "E_Session_Full")]   GanzeSession,
    [Display(ResourceType = typeof(UiText), Name = "E_Session_Window")] Zeitfenster
}
[TypeConverter(typeof(ChoiceConverter))]
public enum NORSARELZoneMode
{
    [Display(ResourceType = typeof(UiText), Name = "E_Zone_Sofort")]        Sofort,
    [Display(ResourceType = typeof(UiText), Name = "E_Zone_Vorlaeufig")]    Vorläufig,
    [Display(ResourceType = typeof(UiText), Name = "E_Zone_NachFolge") ] NachFolgeperiode
}
[TypeConverter(typeof(ChoiceConverter))]
public enum NORSARELExtendMode
{
    [Display(ResourceType = typeof(UiText), Name = "E_Ext_Bar")]  BisAktuellerBar,
    [Display(ResourceType = typeof(UiText), Name = "E_Ext_Rand")] BisRechterRand
}
[TypeConverter(typeof(ChoiceConverter))]
public enum NORSARELPanelPos
{
    [Display(ResourceType = typeof(UiText), Name = "E_Pos_OL")] ObenLinks,
    [Display(ResourceType = typeof(UiText), Name = "E_Pos_OR")] ObenRechts,
    [Display(ResourceType = typeof(UiText), Name = "E_Pos_UL")] UntenLinks,
    [Display(ResourceType = typeof(UiText), Name = "E_Pos_UR")] UntenRechts
}
[TypeConverter(typeof(ChoiceConverter))]
public enum NORSARELTimeFormat
{
    [Display(ResourceType = typeof(UiText), Name = "E_Time_Auto")] Automatisch,
    [Display(ResourceType = typeof(UiText), Name = "E_Time_24")]   H24,
    [Display(ResourceType = typeof(UiText), Name = "E_Time_12")]   H12
}

namespace NinjaTrader.NinjaScript.Indicators.MilaBex
{
    // --------------------------------------------------------------------------
    public partial class NORSAREL : NinjaTrader.Gui.NinjaScript.IndicatorRenderBase
    {
        /// <summary>
        /// XmlIgnore keeps the Brush object out of XML serialization, and the string property below
        /// carries its value instead.
        /// </summary>
        [XmlIgnore]
        [Display(ResourceType = typeof(UiText), Name = "OvernightBrush", Order = 28, GroupName = "Grp_Darstellung")]
        public System.Windows.Media.Brush OvernightBrush
        { get { return overnightBrush; } set { overnightBrush = value; } }

        /// <summary>
        /// Hidden from the grid. It round-trips the brush through Serialize.BrushToString and
        /// StringToBrush. Because the setter goes through OvernightBrush, both properties always
        /// read and write the same overnightBrush field.
        /// </summary>
        [Browsable(false)]
        public string OvernightBrushSerializable
        { get { return Serialize.BrushToString(OvernightBrush); } set { OvernightBrush = Serialize.StringToBrush(value); } }

        /// <summary>
        /// Follows the same Brush plus string pattern as OvernightBrush. Order 29 places it
        /// directly after OvernightBrush in the Grp_Darstellung group.
        /// </summary>
        [XmlIgnore]
        [Display(ResourceType = typeof(UiText), Name = "AsiaBrush", Order = 29, GroupName = "Grp_Darstellung")]
        public System.Windows.Media.Brush AsiaBrush
        { get { return asiaBrush; } set { asiaBrush = value; } }

        [Browsable(false)]
        public string AsiaBrushSerializable
        { get { return Serialize.BrushToString(AsiaBrush); } set { AsiaBrush = Serialize.StringToBrush(value); } }

        [XmlIgnore]
        [Display(ResourceType = typeof(UiText), Name = "EuropeBrush", Order = 30, GroupName = "Grp_Darstellung")]
        public System.Windows.Media.Brush EuropeBrush
        { get { return europeBrush; } set { europeBrush = value; } }

        [Browsable(false)]
        public string EuropeBrushSerializable
        { get { return Serialize.BrushToString(EuropeBrush); } set { EuropeBrush = Serialize.StringToBrush(value); } }

        [XmlIgnore]
        [Display(ResourceType = typeof(UiText), Name = "OpenRangeBrush", Order = 31, GroupName = "Grp_Darstellung")]
        public System.Windows.Media.Brush OpenRangeBrush
        { get { return openRangeBrush; } set { openRangeBrush = value; } }

        [Browsable(false)]
        public string OpenRangeBrushSerializable
        { get { return Serialize.BrushToString(OpenRangeBrush); } set { OpenRangeBrush = Serialize.StringToBrush(value); } }

        // ---------------- Alerts (Gruppe 8) ----------------
        [Display(ResourceType = typeof(UiText), Name = "AlertOnTest", Order = 1, GroupName = "Grp_Alerts")]
        public bool AlertOnTest { get { return alertOnTest; } set { alertOnTest = value; } }

        // ---------------- Variablen ----------------
        private List<SessionRecord> sessions = new List<SessionRecord>();
        /// <summary>
        /// A set, so adding an id that is already present leaves a single entry.
        /// </summary>
        private HashSet<string> developingZoneIds = new HashSet<string>();
        private List<ExtendedZoneData> extendedZones = new List<ExtendedZoneData>();
        private HashSet<string> ReferenceLineTags = new HashSet<string>();
        private BiasReport BiasInfo = new BiasReport();
        private int reportPeriod = -2;
        private List<PanelLine> PanelLines = new List<PanelLine>();
        /// <summary>
        /// Each DeletedZoneRecord refers to its SessionRecord and ProfileZone objects, which are
        /// classes, so later changes to those objects show through these entries.
        /// </summary>
        private List<DeletedZoneRecord> DeletedZones = new List<DeletedZoneRecord>();

        /// <summary>
        /// Static, so every NORSAREL instance in the process shares this value, and it outlives any
        /// single instance.
        /// </summary>
        private static int TwelveHourCache = -1;

        /// <summary>
        /// Finds the hosting Chart window from ChartControl.Parent, so ChartControl must be set
        /// before this runs. If a Chart is found, it adds the delete and undo buttons to that
        /// Chart's main menu and subscribes to tab, mouse and key events. If no Chart holds the
        /// control, it returns early and OwnerChart stays null, which makes DetachFromChart skip
        /// the menu cleanup. Expects one DetachFromChart call between two calls, because it
        /// overwrites DeleteButton and UndoButton without removing earlier ones.
        /// </summary>
        private void AttachToChart()
        {
            OwnerChart = Window.GetWindow(ChartControl.Parent) as NinjaTrader.Gui.Chart.Chart;
            if (OwnerChart == null) return;

            DeleteButton = CreateButton(
                UiText.Localize("Zone löschen", "Delete Zone"),
                UiText.Localize("Lösch-Modus: der nächste Klick auf eine Zone oder einen Berg löscht sie bis zum Neuladen. Esc oder erneuter Klick bricht ab.",
                      "Delete mode: the next click on a zone or mountain deletes it until reload. Esc or another click cancels."));
            // The handler is attached as soon as the button exists, so DetachFromChart can remove
            // this same delegate.
            DeleteButton.Click += OnDeleteButtonClick;
            UndoButton = CreateButton(
                UiText.Localize("Rückgängig", "Undo"),
                UiText.Localize("Zuletzt gelöschte Zone wiederherstellen", "Restore last deleted zone"));
            UndoButton.Click += OnUndoButtonClick;

            OwnerChart.MainMenu.Add(DeleteButton);
            OwnerChart.MainMenu.Add(UndoButton);
            OwnerChart.MainTabControl.SelectionChanged += OnTabSelectionChanged;
            ChartControl.PreviewMouseLeftButtonDown += OnChartMouseDown;
            ChartControl.PreviewKeyDown += OnKeyDown;

            // Runs last, after both buttons exist and are already in the menu.
            UpdateButtonVisibility();
        }

        /// <summary>
        /// Every removal is guarded by a null check, so the method also runs to the end when
        /// AttachToChart returned early or was never called.
        /// </summary>
        private void DetachFromChart()
        {
            if (ChartControl != null)
            {
                ChartControl.PreviewMouseLeftButtonDown -= OnChartMouseDown;
                ChartControl.PreviewKeyDown -= OnKeyDown;
                // The cursor is reset only while delete mode is still on. Clearing IsDeleteMode
                // before this line would skip the reset.
                if (IsDeleteMode) ChartControl.Cursor = null;
            }
            IsDeleteMode = false;
            if (OwnerChart != null)
            {
                OwnerChart.MainTabControl.SelectionChanged -= OnTabSelectionChanged;
                if (DeleteButton != null) { DeleteButton.Click -= OnDeleteButtonClick; OwnerChart.MainMenu.Remove(DeleteButton); }
                if (UndoButton != null) { UndoButton.Click -= OnUndoButtonClick; OwnerChart.MainMenu.Remove(UndoButton); }
            }
            // Clearing the references lets a later AttachToChart start fresh, and the removed
            // chart objects are no longer held here.
            DeleteButton = null; UndoButton = null; OwnerChart = null;
        }

        /// <summary>
        /// The state argument is not read, and all the work happens in UndoLastDelete.
        /// </summary>
        private void OnUndoEvent(object state)
        {
            UndoLastDelete();
        }

        /// <summary>
        /// The empty catch swallows any exception from ForceRefresh, so a failed redraw never
        /// reaches the caller.
        /// </summary>
        private void RefreshChart() { try { ForceRefresh(); } catch { } }

        /// <summary>
        /// Opens a WinForms file dialog and, when the user confirms, stores the c member of the
        /// result of LicenseFileReader.B in licenseMessage. Cancelling leaves licenseMessage
        /// unchanged. An exception from the dialog or the reader replaces licenseMessage with a
        /// fixed German prefix followed by ex.Message.
        /// </summary>
        private void ImportLicenseFile()
        {
            try
            {
                using (var dlg = new System.Windows.Forms.OpenFileDialog())
                {
                    // Filter entries alternate between a caption and a pattern, separated by the
                    // pipe character. That gives two choices here: .lic files first, then all
                    // files.
                    dlg.Filter = UiText.Localize("NORSAREL-Lizenz (*.lic)|*.lic|Alle Dateien (*.*)|*.*",
                                       "NORSAREL license (*.lic)|*.lic|All files (*.*)|*.*");
                    // The dialog does not accept the name of a file that does not exist, so the
                    // reader is only given paths that existed when the user chose them.
                    dlg.CheckFileExists = true;
                    dlg.Title = UiText.Localize("NORSAREL-Lizenzdatei wählen", "Choose NORSAREL license file");
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        licenseMessage = LicenseFileReader.B(dlg.FileName).c;
                }
            }
            catch (Exception ex)
            {
                licenseMessage = "Import fehlgeschlagen: " + ex.Message;
            }
        }

        /// <summary>
        /// A mutable record for one zone or level in a session profile. Kind decides which of the
        /// computed properties below return true. Fields without an initializer start at CLR
        /// defaults: for example, Bottom and Top start at 0 and the DateTime fields at
        /// DateTime.MinValue.
        /// </summary>
        private class ProfileZone
        {
            public string Id;
            public string Label;
            public ZoneKind Kind;
            public double Bottom;
            public double Top;
            public DateTime StartTime;
            public bool IsFilled;
            public DateTime TestedAt;
            public int Side;
            public bool IsProvisional;
            public int FirstBarIndex;
            public int BottomRow;
            public int TopRow;
            public bool IsLocked;
            public int Rank;
            public string PlainLabel;
            public bool IsLong;
            public int Score;
            public bool IsStrong;
            public DateTime TradedAt;
            public bool IsHidden;
            public int MarkCount;
            public bool IsBreakout;
            public double BreakoutPercent;
            public bool IsDeleted;
            public bool IsViolated;
            public DateTime CreatedAt;
            public int Serial;
            public int PeakCount;
            public int PocCount;
            public bool ContainsPoc;
            public bool IsRelevant;
            public bool IsCovered;
            public bool IsConfirmed;
            public int AcceptanceCount;
            public int PendingSide;
            public int PendingBars;
            public int TestCount;
            public int Gap;
            public int Total;
            public DateTime PendingSince;

            /// <summary>
            /// True for exactly six kinds: POC, VAH and VAL, both for the full session and for Rth.
            /// </summary>
            public bool IsLevel
            {
                get
                {
                    return Kind == ZoneKind.POC || Kind == ZoneKind.VAH || Kind == ZoneKind.VAL
                        || Kind == ZoneKind.RthPOC || Kind == ZoneKind.RthVAH || Kind == ZoneKind.RthVAL;
                }
            }

            public bool IsSpike
            {
                get { return Kind == ZoneKind.SpikeHigh || Kind == ZoneKind.SpikeLow; }
            }

            /// <summary>
            /// True for six kinds: the buying and selling tails, their hidden forms, and both
            /// double tails.
            /// </summary>
            public bool IsTailKind
            {
                get
                {
                    return Kind == ZoneKind.BuyingTail || Kind == ZoneKind.SellingTail
                        || Kind == ZoneKind.HiddenBuyingTail || Kind == ZoneKind.HiddenSellingTail
                        || Kind == ZoneKind.DoubleTailHigh || Kind == ZoneKind.DoubleTailLow;
                }
            }

            /// <summary>
            /// Covers three of the six tail kinds. For example, DoubleTailLow counts as buying side
            /// but DoubleTailHigh does not, and any kind that is not a tail returns false.
            /// </summary>
            public bool IsBuyingSide
            {
                get { return Kind == ZoneKind.BuyingTail || Kind == ZoneKind.HiddenBuyingTail || Kind == ZoneKind.DoubleTailLow; }
            }

            /// <summary>
            /// A superset of IsLevel: the same six kinds plus PoorHigh, PoorLow, LedgeTop and
            /// LedgeBottom, ten kinds in all. A new level kind has to be added to both lists.
            /// </summary>
            public bool IsLine
            {
                get
                {
                    return Kind == ZoneKind.POC || Kind == ZoneKind.VAH || Kind == ZoneKind.VAL
                        || Kind == ZoneKind.RthPOC || Kind == ZoneKind.RthVAH || Kind == ZoneKind.RthVAL
                        || Kind == ZoneKind.PoorHigh || Kind == ZoneKind.PoorLow
                        || Kind == ZoneKind.LedgeTop || Kind == ZoneKind.LedgeBottom;
                }
            }

            /// <summary>
            /// -1 means the zone has no period key or traded bar. NaN prices mean "not set", and any
            /// comparison with NaN is false, so test these with double.IsNaN.
            /// </summary>
            public int PeriodKey = -1;
            public bool IsNaked = true;
            public int TradedBarIndex = -1;
            /// <summary>
            /// Starts as an empty string rather than null.
            /// </summary>
            public string DayLabel = "";
            public double SourceBottom = double.NaN;
            public double SourceTop = double.NaN;
        }

        /// <summary>
        /// Per-session state. High fields start at double.MinValue and low fields at
        /// double.MaxValue, so any real price is above the starting high and below the starting
        /// low. For example, after a first price of 4500 is recorded, MaxPrice and MinPrice would
        /// both become 4500. A field still at its starting value, or still NaN, has not been set
        /// yet and should be checked before use.
        /// </summary>
        private class SessionData
        {
            public string SessionKey;
            public DateTime SessionDate;
            public DateTime SessionBegin;
            public DateTime SessionEnd;
            public DateTime LastBarTime;
            public double LastClose;
            public bool IsIbComplete;
            public int StartIndex;
            public int RthOpenPeriod;
            public bool EndsAfterRth;
            /// <summary>
            /// This is another SessionData, so a session can hold a separate Rth profile of the
            /// same shape.
            /// </summary>
            public SessionData RthProfile;
            public bool RthLevelsComputed;
            public bool HasOvernightRange;
            public bool HasAsiaRange;
            public bool IsAsiaComplete;
            public DateTime AsiaRangeStart;
            public DateTime AsiaRangeEnd;
            public bool HasEuropeRange;
            public bool IsEuropeComplete;
            public DateTime EuropeRangeStart;
            public DateTime EuropeRangeEnd;
            public bool HasOpenRange;
            public bool IsOpenRangeComplete;
            public DateTime OpenRangeStart;
            public DateTime OpenRangeEnd;
            public double MaxPrice = double.MinValue;
            public double MinPrice = double.MaxValue;
            public double RthOpenPrice = double.NaN;
            public double IbHigh = double.MinValue;
            public double IbLow = double.MaxValue;
            public double PriorHigh = double.NaN;
            public double PriorLow = double.NaN;
            public double OpenPrice = double.NaN;
            public double ClosePrice = double.NaN;
            public int ClosedPeriod = -1;
            public int LastPeriod = -1;
            public int ResolvedPeriod = -1;
            /// <summary>
            /// The ...ByLevel maps are keyed by price level, so each level appears at most once per
            /// session; the ...ByPeriod maps are keyed by period.
            /// </summary>
            public Dictionary<int, int> FirstMinuteByLevel = new Dictionary<int, int>();
            /// <summary>
            /// The List for a new level has to be created and stored before its first Add.
            /// </summary>
            public Dictionary<int, List<int>> PeriodsByLevel = new Dictionary<int, List<int>>();
            public Dictionary<int, double> HighByPeriod = new Dictionary<int, double>();
            public Dictionary<int, double> LowByPeriod = new Dictionary<int, double>();
            public Dictionary<int, double> CloseByPeriod = new Dictionary<int, double>();
            /// <summary>
            /// Before real Rth bounds are assigned, RthOpenTime and RthEndTime span every
            /// representable DateTime, so any bar time falls between them.
            /// </summary>
            public bool HasRth = true;
            public DateTime RthOpenTime = DateTime.MinValue;
            public DateTime RthEndTime = DateTime.MaxValue;
            public double RthPoc = double.NaN;
            public double RthVah = double.NaN;
            public double RthVal = double.NaN;
            public double PriorRthHigh = double.NaN;
            public double PriorRthLow = double.NaN;
            public double PriorRthVah = double.NaN;
            public double PriorRthVal = double.NaN;
            public double OvernightHigh = double.MinValue;
            public double OvernightLow = double.MaxValue;
            public double AsiaHigh = double.MinValue;
            public double AsiaLow = double.MaxValue;
            public double EuropeHigh = double.MinValue;
            public double EuropeLow = double.MaxValue;
            public double OpenRangeHigh = double.MinValue;
            public double OpenRangeLow = double.MaxValue;
        }

        /// <summary>
        /// The two int arrays start null and have to be allocated before use, while the three lists
        /// start empty.
        /// </summary>
        private class BucketBuffer
        {
            public int FirstBucket;
            public int LastBucket;
            public int[] BucketCounts;
            public int[] FirstPeriods;
            public int TotalCount;
            public int PocRow;
            public int VahRow;
            public int ValRow;
            public bool HasBuyingTail;
            public int BuyingTailTopRow;
            public int BuyingTailPeriod;
            public bool HasSellingTail;
            public int SellingTailBottomRow;
            public int SellingTailPeriod;
            public bool HasPoorHigh;
            public int PoorHighPeriod;
            public bool HasPoorLow;
            public int PoorLowPeriod;
            public List<int[]> SinglePrints = new List<int[]>();
            public List<int[]> HiddenTails = new List<int[]>();
            public List<int[]> Ledges = new List<int[]>();
        }

        private class ExtendedZoneData
        {
            public DateTime Time;
            public double Bottom;
            public double Top;
            public bool IsLine;
            public System.Windows.Media.Brush Fill;
            public string Caption;
            public bool IsProvisional;
            public bool IsDashed;
            public bool IsViolated;
            public int LineWidth;
        }

        /// <summary>
        /// SetupBias and SetupTexts both have six slots, so valid indexes are 0 to 5 and index i in
        /// one matches index i in the other. SetupTexts entries start null, whereas LeadText and
        /// FlipText start empty.
        /// </summary>
        private class BiasReport
        {
            public int Bias;
            public int LeadSetup;

            /// <summary>
            /// Appends to Notes and NoteBias together, so entry i in one list matches
            /// entry i in the other. Any removal must take from both lists.
            /// </summary>
            public void AddNote(string text, int bias)
            {
                Notes.Add(text);
                NoteBias.Add(bias);
            }

            public string LeadText = "";
            public string FlipText = "";
            public int[] SetupBias = new int[6];
            public string[] SetupTexts = new string[6];
            public List<string> Notes = new List<string>();
            public List<int> NoteBias = new List<int>();
        }

        private class PanelLine
        {
            public string Text;
            public System.Windows.Media.Brush TextBrush;
            public bool IsHeader;
        }

        /// <summary>
        /// Groups one session's SessionData with its two BucketBuffers and its zone list.
        /// DeletedBergRanges holds double arrays of the same type as DeletedZoneRecord.BergRange.
        /// </summary>
        private class SessionRecord
        {
            public SessionData Profile;
            public BucketBuffer Buckets;
            public bool IsFinal;
            public bool IsRunning;
            public int NextZoneIndex;
            public int SessionIndex;
            public BucketBuffer RthBuckets;
            public List<ProfileZone> Zones = new List<ProfileZone>();
            public List<double[]> DeletedBergRanges = new List<double[]>();
        }

        /// <summary>
        /// Keeps the zone together with the SessionRecord it belongs to, and stores WasFilled and
        /// PriorTestedAt in separate fields next to the zone's own IsFilled and TestedAt.
        /// </summary>
        private class DeletedZoneRecord
        {
            public SessionRecord Session;
            public ProfileZone Zone;
            public bool WasFilled;
            public DateTime PriorTestedAt;
            public double[] BergRange;
        }

        /// <summary>
        /// Members take implicit values counting up from 0, with POC as 0, so inserting a member
        /// shifts every later value. SinglePrint, HiddenSinglePrint and Berg fall under none of the
        /// IsLevel, IsSpike, IsTailKind or IsLine properties.
        /// </summary>
        private enum ZoneKind
        {
            POC,
            VAH,
            VAL,
            BuyingTail,
            SellingTail,
            HiddenBuyingTail,
            HiddenSellingTail,
            SinglePrint,
            PoorHigh,
            PoorLow,
            LedgeTop,
            LedgeBottom,
            SpikeHigh,
            SpikeLow,
            DoubleTailHigh,
            DoubleTailLow,
            HiddenSinglePrint,
            Berg,
            RthPOC,
            RthVAH,
            RthVAL
        }
    }
}
