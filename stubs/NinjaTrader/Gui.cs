// Stand-in for NinjaTrader 8 (not NinjaTrader's code): property-grid attributes, dash styles,
// brush serialization and the WPF-to-Direct2D brush conversion.
using System;
using System.Globalization;
using System.Windows.Media;

namespace NinjaTrader.Gui
{
    /// <summary>Orders a property-grid category of a NinjaScript class.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CategoryOrderAttribute : Attribute
    {
        public CategoryOrderAttribute(string category, int order)
        {
            Category = category;
            Order = order;
        }

        public string Category { get; private set; }

        public int Order { get; private set; }
    }

    /// <summary>Names the property-grid editor for a property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute(string editorKey)
        {
            EditorKey = editorKey;
        }

        public string EditorKey { get; private set; }
    }

    public enum DashStyleHelper
    {
        Dash,
        DashDot,
        DashDotDot,
        Solid
    }

    /// <summary>Brushes as strings, for settings that are saved as XML.</summary>
    public static class Serialize
    {
        /// <summary>The WPF text form of the brush, e.g. #FFFFD700 for a solid gold brush.</summary>
        public static string BrushToString(Brush brush)
        {
            return brush == null ? null : brush.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Reads what BrushToString wrote (or a color name); the brush is frozen.</summary>
        public static Brush StringToBrush(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            var brush = (Brush)new BrushConverter().ConvertFromInvariantString(value);
            if (brush != null && brush.CanFreeze) brush.Freeze();
            return brush;
        }
    }

    public static class DxExtensions
    {
        /// <summary>A Direct2D brush for a solid WPF brush, its opacity included.</summary>
        public static SharpDX.Direct2D1.Brush ToDxBrush(this Brush brush, SharpDX.Direct2D1.RenderTarget renderTarget)
        {
            var solid = brush as SolidColorBrush;
            if (solid == null) throw new NotSupportedException("Only solid color brushes are converted.");
            Color c = solid.Color;
            var color = new SharpDX.Color4(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f * (float)solid.Opacity);
            return new SharpDX.Direct2D1.SolidColorBrush(renderTarget, color);
        }
    }
}
