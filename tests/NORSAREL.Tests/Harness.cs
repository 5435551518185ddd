/*
 * Builds a NORSAREL indicator for tests and feeds it one-minute bars directly. The constructor
 * gives the indicator an instrument and two one-minute Bars series on the same session template,
 * then applies default settings. It then writes the private fields the bar methods read and calls
 * InitializeTimeZones last. Bar adds each bar to the second series and calls the indicator's
 * private methods in a fixed sequence. Get, Set and Call reach private members by reflection, and
 * Sessions, Zones and the Zone view read results back out of the indicator's fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript.Indicators.MilaBex;

namespace NORSAREL.Tests
{
    /// <summary>
    /// Drives NORSAREL behind its licence check, as ../shared/NOTES.md describes: the properties as
    /// SetDefaults sets them (brushes aside), the fields DataLoaded sets, and the private methods
    /// that OnBarUpdate calls after the gate, with minute bars on the stand-in's second series.
    /// </summary>
    internal sealed class Harness
    {
        public readonly NinjaTrader.NinjaScript.Indicators.MilaBex.NORSAREL I = new NinjaTrader.NinjaScript.Indicators.MilaBex.NORSAREL();
        public readonly Bars Minutes;

        /// <summary>
        /// If this lookup fails, the type initializer throws, and every use of Harness then fails
        /// with TypeInitializationException.
        /// </summary>
        public static readonly TimeZoneInfo NewYork = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");

        /// <summary>New York wall time as NinjaTrader (local) time.</summary>
        public static DateTime Et(int y, int mo, int d, int h, int mi = 0) =>
            TimeZoneInfo.ConvertTime(new DateTime(y, mo, d, h, mi, 0), NewYork, TimeZoneInfo.Local);

        /// <summary>A session template of the given New York hours, in local time on that date.</summary>
        public static TradingHours EtHours(DateTime date, int beginHour, int endHour) =>
            new TradingHours("ET", Et(date.Year, date.Month, date.Day, beginHour).TimeOfDay, Et(date.Year, date.Month, date.Day, endHour).TimeOfDay);

        /// <summary>
        /// ticksPerRow sets the indicator's TicksPerRow as well as the private rowTicks and
        /// rowHeight fields. With the defaults, rowHeight is 0.25 × 4 = 1.0 price unit per profile
        /// row.
        /// </summary>
        public Harness(TradingHours hours, string name = "ES", double tick = 0.25, int ticksPerRow = 4)
        {
            I.Instrument = new Instrument(new MasterInstrument(name, tick));
            var period = new BarsPeriod { BarsPeriodType = BarsPeriodType.Minute, Value = 1 };
            I.HostAddSeries(new Bars(period, hours));
            Minutes = new Bars(period, hours);
            I.HostAddSeries(Minutes);
            Defaults(I);
            I.TicksPerRow = ticksPerRow;
            // The SessionIterator is built over Minutes, the series that Bar fills, not over the
            // first series.
            Set("sessionIterator", new SessionIterator(Minutes));
            Set("rowTicks", ticksPerRow);
            Set("rowHeight", tick * ticksPerRow);
            Call("InitializeTimeZones");
        }

        /// <summary>
        /// DateTime.Parse of a bare time returns that time on the current date, so these settings
        /// carry today's date along with the hour.
        /// </summary>
        private static DateTime T(string s) => DateTime.Parse(s, CultureInfo.InvariantCulture);

        private static void Defaults(NinjaTrader.NinjaScript.Indicators.MilaBex.NORSAREL i)
        {
            i.SessionMode = NORSARELSessionMode.GanzeSession; i.WindowStart = T("00:00"); i.WindowEnd = T("23:00");
            i.RthStartEt = T("09:30"); i.RthEndEt = T("16:15"); i.PeriodMinutes = 30; i.ValueAreaPercent = 68;
            i.MinTailRows = 4; i.IgnoreLastPeriodTails = true; i.MinSinglePrintRows = 3; i.MinLedgePeriods = 2;
            i.StrongLedgePeriods = 3; i.MinHiddenTailRows = 4; i.MinSpikeRows = 4; i.IbPeriods = 2; i.NakedLookbackSessions = 0;
            i.ToleranceNQ = 10; i.ToleranceES = 2; i.ToleranceRTY = 2; i.ToleranceOther = 4; i.ClusterMinLevels = 2;
            i.DoubleTailMinRows = 2; i.BergSmoothRows = 3; i.BergCorePercent = 50; i.BergValleyPercent = 33; i.BergMinPeriods = 3;
            i.BreakoutMinPercent = 80; i.BergRelevance = 45; i.BergAcceptPeriods = 3; i.BergTestsConfirm = 2;
            i.BreakMode = NORSARELBreakMode.Periodenschluss; i.BreakOnTraverse = true; i.NoHiddenFromTails = true;
            i.ShowPoc = true; i.ShowValueArea = true; i.ShowTails = true; i.ShowHiddenTails = true; i.ShowSinglePrints = true;
            i.ShowPoorHighLow = true; i.ShowLedges = true; i.ShowSpikes = true; i.ShowTradedLevels = true; i.ShowDayRefs = true;
            i.ShowDoubleTails = true; i.ShowHiddenSP = true; i.ShowBerge = false; i.ShowSmallBerge = false; i.ShowCoveredBerge = false;
            i.ShowPanel = true; i.HighlightSearchZones = true; i.HighlightWidth = 3; i.HighlightFillOpacity = 25; i.HighlightLabel = true;
            i.PanelDetailed = true; i.PanelPosition = NORSARELPanelPos.ObenLinks; i.PanelFontSize = 12; i.ShowDeveloping = true;
            i.ExtendZones = true; i.ZoneMode = NORSARELZoneMode.Vorläufig; i.ExtendMode = NORSARELExtendMode.BisRechterRand;
            i.KeepTestedZones = true; i.ShowLabels = true; i.ZoneLabelBornTime = true; i.TimeDisplay = NORSARELTimeFormat.Automatisch;
            i.AreaOpacity = 25; i.LineWidth = 2; i.AlertOnTest = false; i.ShowRthLevels = true; i.PrevExtremesAsMark = true;
            i.ShowOvernight = true; i.ShowAsiaRange = true; i.AsiaStartEt = T("18:00"); i.AsiaEndJst = T("11:30"); i.AsiaAsMark = true;
            i.ShowEuropeRange = true; i.EuropeStart = T("09:00"); i.EuropeEnd = T("10:00"); i.EuropeAsMark = true;
            i.ShowOpenRange = true; i.OpenRangeMinutes = 15; i.OpenRangeAsMark = true; i.VaTrendEarly = true;
        }

        /// <summary>One minute bar stamped with its close time, played as OnBarUpdate plays it after the gate.</summary>
        public void Bar(DateTime close, double o, double h, double l, double c)
        {
            // Minutes.Add must run first so that CurrentBar, set next to Count − 1, points at this
            // bar. After a third bar, Count is 3 and CurrentBar is 2.
            Minutes.Add(close, o, h, l, c);
            Minutes.CurrentBar = Minutes.Count - 1;
            Set("barOpen", o);
            Set("CachedBarIndex", Minutes.CurrentBar);
            // Zone touches are checked before the bar is passed to ProcessSessionBar or
            // ProcessWindowBar, so they see only the state left by earlier bars.
            // UpdateNearestZones runs last, once CurrentBarTime holds this bar's time.
            Call("ProcessZoneTouches", close, h, l, c);
            // Each bar opens one minute before its close, so a bar closing at 09:31 is passed as
            // 09:30 to 09:31. For example, Period(09:30, 100, 102) becomes Bar(09:31, 100, 102,
            // 100, 102).
            if (I.SessionMode == NORSARELSessionMode.GanzeSession)
                Call("ProcessSessionBar", close.AddMinutes(-1), close, h, l, c);
            else
                Call("ProcessWindowBar", close.AddMinutes(-1), close, h, l, c);
            Set("CurrentBarTime", close);
            // When currentSession is null, UpdateNearestZones is skipped for this bar.
            if (Get("currentSession") != null) Call("UpdateNearestZones", c);
        }

        /// <summary>One bar for the period that opens at start, covering low to high.</summary>
        public void Period(DateTime start, double low, double high, double close = double.NaN) =>
            Bar(start.AddMinutes(1), low, high, low, double.IsNaN(close) ? high : close);

        public object Get(string field) => Get(I, field);
        /// <summary>
        /// Get and Set accept only field names because Member uses GetField. A property name yields
        /// null and then a NullReferenceException, and a private field declared on a base class is
        /// not found through I.GetType().
        /// </summary>
        public void Set(string field, object value) => Member(I.GetType(), field).SetValue(I, value);
        /// <summary>
        /// GetMethod with a name alone throws AmbiguousMatchException if the method is overloaded,
        /// and exceptions thrown inside the method arrive wrapped in TargetInvocationException.
        /// </summary>
        public object Call(string method, params object[] args) =>
            I.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(I, args);

        public static object Get(object owner, string field) => Member(owner.GetType(), field).GetValue(owner);

        private static FieldInfo Member(Type type, string name) =>
            type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

        public List<object> Sessions => ((IEnumerable)Get("sessions")).Cast<object>().ToList();

        /// <summary>The zones of session index (from the end when negative).</summary>
        public List<Zone> Zones(int index = -1)
        {
            var all = Sessions;
            // A negative index counts from the end. With 3 sessions, −1 gives index 2 and −3 gives
            // index 0; anything outside that range throws ArgumentOutOfRangeException.
            object record = all[index < 0 ? all.Count + index : index];
            return ((IEnumerable)Get(record, "Zones")).Cast<object>().Select(z => new Zone(z)).ToList();
        }
    }

    /// <summary>A read-only view of a ProfileZone.</summary>
    internal sealed class Zone
    {
        public readonly object Raw;
        public Zone(object raw) { Raw = raw; }
        /// <summary>
        /// The unboxing cast needs the field's exact type, so Bottom and Top must be double fields;
        /// a float or decimal field would throw InvalidCastException.
        /// </summary>
        private T F<T>(string name) => (T)Harness.Get(Raw, name);
        /// <summary>
        /// Kind is read as an object and turned into text with ToString, so for an enum it gives
        /// the member name.
        /// </summary>
        public string Kind => F<object>("Kind").ToString();
        public double Bottom => F<double>("Bottom");
        public double Top => F<double>("Top");
        public string Label => F<string>("Label");
        public bool IsFilled => F<bool>("IsFilled");
        public bool IsProvisional => F<bool>("IsProvisional");
        public bool IsViolated => F<bool>("IsViolated");
        public DateTime StartTime => F<DateTime>("StartTime");
        public override string ToString() => Kind + " " + Bottom + "-" + Top + " " + Label;
    }
}
