// Stand-in for NinjaTrader 8 (not NinjaTrader's code): the chart window, its tabs, the chart
// control with its panel and price scale, and pixel conversion.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace NinjaTrader.Gui.Chart
{
    public enum ScaleJustification
    {
        Right
    }

    /// <summary>A chart window: a toolbar showing MainMenu above the chart tabs.</summary>
    public class Chart : Window
    {
        public Chart()
        {
            MainMenu = new ObservableCollection<object>();
            MainTabControl = new TabControl();
            var toolBar = new ToolBar { ItemsSource = MainMenu };
            DockPanel.SetDock(toolBar, Dock.Top);
            var dock = new DockPanel();
            dock.Children.Add(toolBar);
            dock.Children.Add(MainTabControl);
            Content = dock;
        }

        public ObservableCollection<object> MainMenu { get; private set; }

        public TabControl MainTabControl { get; private set; }
    }

    /// <summary>The content of one chart tab.</summary>
    public class ChartTab : UserControl
    {
        public ChartTab(ChartControl chartControl)
        {
            ChartControl = chartControl;
            Content = chartControl;
        }

        public ChartControl ChartControl { get; private set; }
    }

    /// <summary>
    /// The chart's drawing area. Times map linearly from FirstTimePainted..LastTimePainted to
    /// CanvasLeft..CanvasRight.
    /// </summary>
    public class ChartControl : UserControl
    {
        public DateTime FirstTimePainted { get; set; }

        public DateTime LastTimePainted { get; set; }

        public int CanvasLeft { get; set; }

        public int CanvasRight { get; set; }

        public PresentationSource PresentationSource
        {
            get { return PresentationSource.FromVisual(this); }
        }

        public int GetXByTime(DateTime time)
        {
            double span = (LastTimePainted - FirstTimePainted).TotalMilliseconds;
            if (span <= 0) return CanvasRight;
            double part = (time - FirstTimePainted).TotalMilliseconds / span;
            return (int)Math.Round(CanvasLeft + part * (CanvasRight - CanvasLeft));
        }
    }

    /// <summary>A panel of the chart, in pixels.</summary>
    public class ChartPanel
    {
        public int X { get; set; }

        public int Y { get; set; }

        public int W { get; set; }

        public int H { get; set; }
    }

    /// <summary>
    /// The price axis of a panel: MaxValue at pixel Top, MinValue at Top + Height.
    /// </summary>
    public class ChartScale
    {
        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public int Top { get; set; }

        public int Height { get; set; }

        public int GetYByValue(double value)
        {
            double range = MaxValue - MinValue;
            if (range <= 0) return Top + Height / 2;
            return (int)Math.Round(Top + (MaxValue - value) / range * Height);
        }
    }

    public static class ChartingExtensions
    {
        /// <summary>Device-independent units to device pixels along x.</summary>
        public static int ConvertToHorizontalPixels(double value, PresentationSource source)
        {
            double scale = source == null || source.CompositionTarget == null ? 1 : source.CompositionTarget.TransformToDevice.M11;
            return (int)Math.Round(value * scale);
        }

        /// <summary>Device-independent units to device pixels along y.</summary>
        public static int ConvertToVerticalPixels(double value, PresentationSource source)
        {
            double scale = source == null || source.CompositionTarget == null ? 1 : source.CompositionTarget.TransformToDevice.M22;
            return (int)Math.Round(value * scale);
        }
    }
}
