// Stand-in for NinjaTrader 8 (not NinjaTrader's code): the instrument types NORSAREL reads.
using System;

namespace NinjaTrader.Cbi
{
    /// <summary>The contract family, e.g. ES with a tick size of 0.25.</summary>
    public class MasterInstrument
    {
        public MasterInstrument(string name, double tickSize)
        {
            if (tickSize <= 0) throw new ArgumentOutOfRangeException("tickSize");
            Name = name;
            TickSize = tickSize;
        }

        public string Name { get; private set; }

        public double TickSize { get; private set; }

        /// <summary>The nearest multiple of TickSize; halves round away from zero.</summary>
        public double RoundToTickSize(double price)
        {
            double ticks = Math.Round(price / TickSize, MidpointRounding.AwayFromZero);
            // Rounding again to the tick's decimals drops binary noise such as 4500.2500000001.
            return Math.Round(ticks * TickSize, Decimals(TickSize));
        }

        private static int Decimals(double tickSize)
        {
            int decimals = 0;
            while (decimals < 10 && Math.Abs(tickSize - Math.Round(tickSize, decimals)) > 1e-12)
                decimals++;
            return decimals;
        }
    }

    /// <summary>One tradable instrument of a master instrument.</summary>
    public class Instrument
    {
        public Instrument(MasterInstrument masterInstrument)
        {
            if (masterInstrument == null) throw new ArgumentNullException("masterInstrument");
            MasterInstrument = masterInstrument;
        }

        public MasterInstrument MasterInstrument { get; private set; }
    }
}
