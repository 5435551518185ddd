// Stand-in for NinjaTrader 8 (not NinjaTrader's code): the NinjaScript base with its series, its
// output and its draw objects, plus a small public surface for the host that drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript.DrawingTools;

namespace NinjaTrader.NinjaScript
{
    public enum State
    {
        SetDefaults,
        Configure,
        DataLoaded,
        Historical,
        Realtime,
        Terminated
    }

    public enum Calculate
    {
        OnBarClose
    }

    public enum Priority
    {
        Low
    }

    /// <summary>Values of a series by bars ago: [0] is the bar being processed.</summary>
    public interface ISeries<T>
    {
        T this[int barsAgo] { get; }
    }

    /// <summary>One field (time, open, high ...) of a Bars object, read relative to its current bar.</summary>
    internal sealed class BarsValueSeries<T> : ISeries<T>
    {
        private readonly Bars bars;
        private readonly Func<Bars, int, T> read;

        public BarsValueSeries(Bars bars, Func<Bars, int, T> read)
        {
            this.bars = bars;
            this.read = read;
        }

        public T this[int barsAgo]
        {
            get
            {
                int index = bars.CurrentBar - barsAgo;
                if (index < 0 || index >= bars.Count)
                    throw new ArgumentOutOfRangeException("barsAgo", "Bar " + index + " does not exist (current bar " + bars.CurrentBar + ", count " + bars.Count + ").");
                return read(bars, index);
            }
        }
    }

    public abstract class NinjaScriptBase
    {
        private readonly List<Bars> barsList = new List<Bars>();
        private readonly Dictionary<string, DateTime> alertRearm = new Dictionary<string, DateTime>();

        protected NinjaScriptBase()
        {
            DrawObjects = new Dictionary<string, DrawingTool>();
            PrintLog = new List<string>();
            BarsArray = new Bars[0];
            SetSeriesArrays();
        }

        /// <summary>Set by the host (see HostSetState).</summary>
        public State State { get; set; }

        public Calculate Calculate { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>Set by the host before DataLoaded.</summary>
        public Instrument Instrument { get; set; }

        public double TickSize
        {
            get { return Instrument == null ? 0 : Instrument.MasterInstrument.TickSize; }
        }

        /// <summary>Index of the series whose bar is being processed.</summary>
        public int BarsInProgress { get; private set; }

        public Bars[] BarsArray { get; private set; }

        /// <summary>Each series' current bar, -1 before its first.</summary>
        public int[] CurrentBars
        {
            get
            {
                var current = new int[BarsArray.Length];
                for (int i = 0; i < current.Length; i++) current[i] = BarsArray[i].CurrentBar;
                return current;
            }
        }

        public ISeries<DateTime>[] Times { get; private set; }

        public ISeries<double>[] Opens { get; private set; }

        public ISeries<double>[] Highs { get; private set; }

        public ISeries<double>[] Lows { get; private set; }

        public ISeries<double>[] Closes { get; private set; }

        /// <summary>Draw objects by tag; Draw.* adds or replaces, RemoveDrawObject removes.</summary>
        public Dictionary<string, DrawingTool> DrawObjects { get; private set; }

        /// <summary>Every line printed, in order.</summary>
        public List<string> PrintLog { get; private set; }

        /// <summary>Where Print writes besides PrintLog; null means Console.Out.</summary>
        public TextWriter Output { get; set; }

        protected virtual void OnStateChange()
        {
        }

        protected virtual void OnBarUpdate()
        {
        }

        /// <summary>Adds a series for the script's instrument and trading hours; only in Configure.</summary>
        protected void AddDataSeries(BarsPeriodType barsPeriodType, int barsPeriodValue)
        {
            if (State != State.Configure)
                throw new InvalidOperationException("AddDataSeries is only allowed in State.Configure.");
            if (BarsArray.Length == 0)
                throw new InvalidOperationException("The host adds the primary series before Configure.");
            var period = new BarsPeriod { BarsPeriodType = barsPeriodType, Value = barsPeriodValue };
            HostAddSeries(new Bars(period, BarsArray[0].TradingHours));
        }

        public void Print(object value)
        {
            string text = value == null ? string.Empty : value.ToString();
            PrintLog.Add(text);
            (Output ?? Console.Out).WriteLine(text);
        }

        /// <summary>
        /// Raises an alert, printed as "Alert (priority): message". The same id stays silent for
        /// rearmSeconds after it fired.
        /// </summary>
        public void Alert(string id, Priority priority, string message, string soundLocation, int rearmSeconds, Brush backBrush, Brush foreBrush)
        {
            DateTime now = DateTime.Now;
            DateTime rearmed;
            if (alertRearm.TryGetValue(id, out rearmed) && now < rearmed) return;
            alertRearm[id] = now.AddSeconds(rearmSeconds);
            Print("Alert (" + priority + "): " + message);
        }

        public void RemoveDrawObject(string tag)
        {
            DrawObjects.Remove(tag);
        }

        /// <summary>Runs customEvent at once: the host has a single thread for data and events.</summary>
        public void TriggerCustomEvent(Action<object> customEvent, object state)
        {
            customEvent(state);
        }

        // ---- The host's part ----

        /// <summary>Host: adds a series (the first one is the chart's primary series); returns its index.</summary>
        public int HostAddSeries(Bars bars)
        {
            if (bars == null) throw new ArgumentNullException("bars");
            barsList.Add(bars);
            BarsArray = barsList.ToArray();
            SetSeriesArrays();
            return BarsArray.Length - 1;
        }

        /// <summary>Host: sets State and calls OnStateChange.</summary>
        public void HostSetState(State state)
        {
            State = state;
            OnStateChange();
        }

        /// <summary>Host: makes barIndex the current bar of series barsIndex and calls OnBarUpdate for it.</summary>
        public void HostBarUpdate(int barsIndex, int barIndex)
        {
            Bars bars = BarsArray[barsIndex];
            if (barIndex < 0 || barIndex >= bars.Count) throw new ArgumentOutOfRangeException("barIndex");
            bars.CurrentBar = barIndex;
            BarsInProgress = barsIndex;
            OnBarUpdate();
        }

        private void SetSeriesArrays()
        {
            int n = BarsArray.Length;
            Times = new ISeries<DateTime>[n];
            Opens = new ISeries<double>[n];
            Highs = new ISeries<double>[n];
            Lows = new ISeries<double>[n];
            Closes = new ISeries<double>[n];
            for (int i = 0; i < n; i++)
            {
                Bars b = BarsArray[i];
                Times[i] = new BarsValueSeries<DateTime>(b, (s, k) => s.GetTime(k));
                Opens[i] = new BarsValueSeries<double>(b, (s, k) => s.GetOpen(k));
                Highs[i] = new BarsValueSeries<double>(b, (s, k) => s.GetHigh(k));
                Lows[i] = new BarsValueSeries<double>(b, (s, k) => s.GetLow(k));
                Closes[i] = new BarsValueSeries<double>(b, (s, k) => s.GetClose(k));
            }
        }
    }
}
