// Stand-in for NinjaTrader 8 (not NinjaTrader's code): the base of indicators that draw on a
// chart.
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;
using SharpDX.Direct2D1;

namespace NinjaTrader.Gui.NinjaScript
{
    public abstract class IndicatorRenderBase : NinjaScriptBase
    {
        public bool IsOverlay { get; set; }

        public bool DisplayInDataBox { get; set; }

        public bool DrawOnPricePanel { get; set; }

        public bool PaintPriceMarkers { get; set; }

        public bool IsSuspendedWhileInactive { get; set; }

        public ScaleJustification ScaleJustification { get; set; }

        /// <summary>Set by the host; null without a chart.</summary>
        public ChartControl ChartControl { get; set; }

        /// <summary>Set by the host; null without a chart.</summary>
        public ChartPanel ChartPanel { get; set; }

        /// <summary>Set by the host for the frames it renders; null without Direct2D.</summary>
        public RenderTarget RenderTarget { get; set; }

        /// <summary>Asks the host for a new frame; this stand-in renders none.</summary>
        public void ForceRefresh()
        {
        }

        /// <summary>The base draws the plots; this stand-in has none.</summary>
        protected virtual void OnRender(ChartControl chartControl, ChartScale chartScale)
        {
        }
    }
}
