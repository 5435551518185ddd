// Does the host's part for NORSAREL: one ES chart with 1-minute bars from a CSV file
// (time,open,high,low,close; time is the bar's close stamp in local time).
// Usage: dotnet run --project examples/NORSAREL.Example -- examples/NORSAREL.Example/sample.csv
// WPF does not run on Linux: there the run stops in SetDefaults (it names Brushes) with a
// FileNotFoundException for PresentationCore.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Indicators.MilaBex;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: NORSAREL.Example BARS.csv   (columns time,open,high,low,close)");
            return 2;
        }
        var indicator = new NORSAREL { Instrument = new Instrument(new MasterInstrument("ES", 0.25)) };
        // Print writes only to PrintLog, which the summary below shows.
        indicator.Output = TextWriter.Null;
        try
        {
            var minute = new BarsPeriod { BarsPeriodType = BarsPeriodType.Minute, Value = 1 };
            indicator.HostAddSeries(new Bars(minute, TradingHours.CmeUsIndexFuturesEth));   // the chart's series

            indicator.HostSetState(State.SetDefaults);
            indicator.HostSetState(State.Configure);   // adds the 1-minute series, index 1
            foreach (Bars bars in indicator.BarsArray)
                foreach (string[] f in ReadBars(args[0]))
                    bars.Add(DateTime.Parse(f[0], CultureInfo.InvariantCulture), Price(f[1]), Price(f[2]), Price(f[3]), Price(f[4]));
            indicator.HostSetState(State.DataLoaded);
            indicator.HostSetState(State.Historical);
            // Both series have the same stamps; the chart's bar goes first, as in NinjaTrader.
            for (int i = 0; i < indicator.BarsArray[1].Count; i++)
                for (int series = 0; series < indicator.BarsArray.Length; series++)
                    indicator.HostBarUpdate(series, i);
            indicator.HostSetState(State.Realtime);
            indicator.HostSetState(State.Terminated);
            return 0;
        }
        finally
        {
            Console.WriteLine("NORSAREL printed {0} line(s):", indicator.PrintLog.Count);
            foreach (string line in indicator.PrintLog)
                Console.WriteLine("  " + line);
        }
    }

    static IEnumerable<string[]> ReadBars(string path)
    {
        foreach (string line in File.ReadLines(path))
        {
            string[] f = line.Split(',');
            if (f.Length < 5 || line.StartsWith("time", StringComparison.OrdinalIgnoreCase)) continue;
            yield return f;
        }
    }

    static double Price(string text)
    {
        return double.Parse(text, CultureInfo.InvariantCulture);
    }
}
