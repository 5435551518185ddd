// Stand-in for NinjaTrader 8 (not NinjaTrader's code): draw objects kept by tag on their owner.
using System;
using System.Windows;
using System.Windows.Media;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Tools;

namespace NinjaTrader.NinjaScript.DrawingTools
{
    public abstract class DrawingTool
    {
        public string Tag { get; internal set; }

        public bool IsAutoScale { get; internal set; }
    }

    public class Line : DrawingTool
    {
        /// <summary>
        /// This stub keeps the start and end as flat time and price properties, whereas
        /// NinjaTrader's Line holds them in StartAnchor and EndAnchor chart anchors.
        /// </summary>
        public DateTime StartTime { get; internal set; }

        public double StartY { get; internal set; }

        public DateTime EndTime { get; internal set; }

        public double EndY { get; internal set; }

        public Brush Brush { get; internal set; }

        public DashStyleHelper DashStyle { get; internal set; }

        public int Width { get; internal set; }
    }

    // Kept like a line from its start to its end corner, with an area fill.
    public class Rectangle : Line
    {
        public Brush AreaBrush { get; internal set; }

        public int AreaOpacity { get; internal set; }
    }

    public class Text : DrawingTool
    {
        public string DisplayText { get; internal set; }

        /// <summary>
        /// NinjaTrader's Text keeps its position in an Anchor chart anchor; this stub uses separate
        /// Time and Y properties instead.
        /// </summary>
        public DateTime Time { get; internal set; }

        public double Y { get; internal set; }

        public int YPixelOffset { get; internal set; }

        public Brush TextBrush { get; internal set; }

        public SimpleFont Font { get; internal set; }

        public TextAlignment Alignment { get; internal set; }

        public Brush OutlineBrush { get; internal set; }

        public Brush AreaBrush { get; internal set; }

        public int AreaOpacity { get; internal set; }
    }

    /// <summary>Each call adds the object under its tag, replacing an older one with that tag.</summary>
    public static class Draw
    {
        public static Line Line(NinjaScriptBase owner, string tag, bool isAutoScale, DateTime startTime, double startY,
            DateTime endTime, double endY, Brush brush, DashStyleHelper dashStyle, int width)
        {
            return Keep(owner, tag, isAutoScale, new Line
            {
                StartTime = startTime, StartY = startY, EndTime = endTime, EndY = endY,
                Brush = brush, DashStyle = dashStyle, Width = width
            });
        }

        public static Rectangle Rectangle(NinjaScriptBase owner, string tag, bool isAutoScale, DateTime startTime, double startY,
            DateTime endTime, double endY, Brush brush, Brush areaBrush, int areaOpacity)
        {
            return Keep(owner, tag, isAutoScale, new Rectangle
            {
                StartTime = startTime, StartY = startY, EndTime = endTime, EndY = endY,
                Brush = brush, AreaBrush = areaBrush, AreaOpacity = areaOpacity
            });
        }

        public static Text Text(NinjaScriptBase owner, string tag, bool isAutoScale, string text, DateTime time, double y,
            int yPixelOffset, Brush textBrush, SimpleFont font, TextAlignment alignment, Brush outlineBrush,
            Brush areaBrush, int areaOpacity)
        {
            return Keep(owner, tag, isAutoScale, new Text
            {
                DisplayText = text, Time = time, Y = y, YPixelOffset = yPixelOffset, TextBrush = textBrush,
                Font = font, Alignment = alignment, OutlineBrush = outlineBrush, AreaBrush = areaBrush,
                AreaOpacity = areaOpacity
            });
        }

        private static T Keep<T>(NinjaScriptBase owner, string tag, bool isAutoScale, T tool) where T : DrawingTool
        {
            if (owner == null) throw new ArgumentNullException("owner");
            if (string.IsNullOrEmpty(tag)) throw new ArgumentException("A tag is needed.", "tag");
            tool.Tag = tag;
            tool.IsAutoScale = isAutoScale;
            owner.DrawObjects[tag] = tool;
            return tool;
        }
    }
}
