// Stand-in for NinjaTrader 8 (not NinjaTrader's code): bars, trading hours and sessions.
using System;
using System.Collections.Generic;

namespace NinjaTrader.Data
{
    public enum BarsPeriodType
    {
        Minute
    }

    public class BarsPeriod
    {
        public BarsPeriodType BarsPeriodType { get; set; }

        public int Value { get; set; }
    }

    /// <summary>
    /// A trading-hours template reduced to one session a day: it begins at Begin and ends at End
    /// (times of day in NinjaTrader time, i.e. the PC's local time). An End at or before Begin
    /// means the session runs over midnight and ends the next day.
    /// </summary>
    public class TradingHours
    {
        public TradingHours(string name, TimeSpan begin, TimeSpan end)
        {
            if (begin < TimeSpan.Zero || begin >= TimeSpan.FromDays(1)) throw new ArgumentOutOfRangeException("begin");
            if (end < TimeSpan.Zero || end >= TimeSpan.FromDays(1)) throw new ArgumentOutOfRangeException("end");
            Name = name;
            Begin = begin;
            End = end;
        }

        /// <summary>CME US index futures, 18:00 to 17:00 next day, taken as local time.</summary>
        public static TradingHours CmeUsIndexFuturesEth
        {
            get { return new TradingHours("CME US Index Futures ETH", new TimeSpan(18, 0, 0), new TimeSpan(17, 0, 0)); }
        }

        public string Name { get; private set; }

        public TimeSpan Begin { get; private set; }

        public TimeSpan End { get; private set; }

        /// <summary>
        /// The session containing time, or the next one when time falls between sessions. With
        /// includesEndTimeStamp a time equal to a session end belongs to that session, otherwise a
        /// time equal to a session begin does.
        /// </summary>
        public void FindSession(DateTime time, bool includesEndTimeStamp, out DateTime begin, out DateTime end)
        {
            for (DateTime day = time.Date.AddDays(-2); ; day = day.AddDays(1))
            {
                begin = day + Begin;
                end = End > Begin ? day + End : day.AddDays(1) + End;
                if (includesEndTimeStamp ? time <= end : time < end)
                    return;
            }
        }
    }

    /// <summary>One data series: bars stamped with their close time, oldest first.</summary>
    public class Bars
    {
        private readonly List<DateTime> times = new List<DateTime>();
        private readonly List<double> opens = new List<double>();
        private readonly List<double> highs = new List<double>();
        private readonly List<double> lows = new List<double>();
        private readonly List<double> closes = new List<double>();

        public Bars(BarsPeriod barsPeriod, TradingHours tradingHours)
        {
            if (barsPeriod == null) throw new ArgumentNullException("barsPeriod");
            if (tradingHours == null) throw new ArgumentNullException("tradingHours");
            BarsPeriod = barsPeriod;
            TradingHours = tradingHours;
            CurrentBar = -1;
        }

        public BarsPeriod BarsPeriod { get; private set; }

        public TradingHours TradingHours { get; private set; }

        public int Count { get { return times.Count; } }

        /// <summary>Index of the bar being processed, -1 before the first.</summary>
        public int CurrentBar { get; set; }

        /// <summary>True when the current bar is the first bar of its trading session.</summary>
        public bool IsFirstBarOfSession
        {
            get { return IsFirstBarOfSessionByIndex(CurrentBar); }
        }

        /// <summary>Appends a bar; times must not go backward.</summary>
        public void Add(DateTime time, double open, double high, double low, double close)
        {
            if (times.Count > 0 && time < times[times.Count - 1])
                throw new ArgumentException("Bar time " + time.ToString("o") + " is before the last bar.", "time");
            times.Add(time);
            opens.Add(open);
            highs.Add(high);
            lows.Add(low);
            closes.Add(close);
        }

        public DateTime GetTime(int index) { return times[index]; }

        public double GetOpen(int index) { return opens[index]; }

        public double GetHigh(int index) { return highs[index]; }

        public double GetLow(int index) { return lows[index]; }

        public double GetClose(int index) { return closes[index]; }

        /// <summary>
        /// A bar opens a session when it is the first bar, or when it falls in another session than
        /// the bar before it. Bar stamps mark the close, so a stamp equal to a session end still
        /// belongs to that session.
        /// </summary>
        public bool IsFirstBarOfSessionByIndex(int index)
        {
            if (index < 0 || index >= Count) return false;
            if (index == 0) return true;
            DateTime begin, end, prevBegin, prevEnd;
            TradingHours.FindSession(times[index], true, out begin, out end);
            TradingHours.FindSession(times[index - 1], true, out prevBegin, out prevEnd);
            return end != prevEnd;
        }
    }

    /// <summary>Walks the sessions of a series' trading hours.</summary>
    public class SessionIterator
    {
        private readonly Bars bars;

        public SessionIterator(Bars bars)
        {
            if (bars == null) throw new ArgumentNullException("bars");
            this.bars = bars;
        }

        public DateTime ActualSessionBegin { get; private set; }

        public DateTime ActualSessionEnd { get; private set; }

        /// <summary>
        /// Finds the session around time (or the next one if time lies between sessions) and sets
        /// ActualSessionBegin and ActualSessionEnd. With includesEndTimeStamp, a time equal to a
        /// session end counts as inside that session.
        /// </summary>
        public bool GetNextSession(DateTime time, bool includesEndTimeStamp)
        {
            DateTime begin, end;
            bars.TradingHours.FindSession(time, includesEndTimeStamp, out begin, out end);
            ActualSessionBegin = begin;
            ActualSessionEnd = end;
            return true;
        }
    }
}
