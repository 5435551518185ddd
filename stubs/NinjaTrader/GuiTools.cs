// Stand-in for NinjaTrader 8 (not NinjaTrader's code): the font type of the drawing tools.
using System;
using SharpDX.DirectWrite;

namespace NinjaTrader.Gui.Tools
{
    public class SimpleFont
    {
        private readonly string familyName;

        public SimpleFont(string familyName, double size)
        {
            if (string.IsNullOrEmpty(familyName)) throw new ArgumentException("A family name is needed.", "familyName");
            this.familyName = familyName;
            Size = size;
        }

        public double Size { get; set; }

        public bool Bold { get; set; }

        /// <summary>A DirectWrite format for this font; the caller disposes it.</summary>
        public TextFormat ToDirectWriteTextFormat()
        {
            return new TextFormat(Core.Globals.DirectWriteFactory, familyName,
                Bold ? FontWeight.Bold : FontWeight.Normal, FontStyle.Normal, (float)Size);
        }
    }
}
