/*
 * Declares the user-facing settings of the NORSAREL indicator. Each public property reads and
 * writes one backing field of the class, and its attributes decide how the NinjaTrader property
 * grid shows it and how it is saved. Display takes its names and descriptions from
 * Localization.UiText resource keys, GroupName picks the grid section, Order sorts within that
 * section, and Range limits what the grid accepts. Brushes are kept out of the saved XML and
 * carried by hidden string properties that convert through Serialize, while bools, ints, enums and
 * DateTimes are saved directly. No setter here validates, clamps or raises a change notice; each
 * one only stores its value.
 */
#region Using declarations
using NinjaTrader.Cbi;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using NinjaTrader.NinjaScript;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript.DrawingTools;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;
#endregion

namespace NinjaTrader.NinjaScript.Indicators.MilaBex
{
	public partial class NORSAREL : NinjaTrader.Gui.NinjaScript.IndicatorRenderBase
	{
		/// <summary>
		/// XmlSerializer writes enum values by member name. Renaming a member of NORSARELPanelPos
		/// stops older saved settings from matching it.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "PanelPosition", Order = 3, GroupName = "Grp_BiasPanel")]
		public global::NORSARELPanelPos PanelPosition
		{
			// The global:: prefix on the property type starts the name lookup at the global
			// namespace. A type named NORSARELPanelPos inside the NinjaTrader namespaces therefore
			// cannot be chosen in its place, and the same holds for NORSARELTimeFormat and
			// Localization.UiText.
			get { return panelPos; }
			// Any value of the enum type is stored as given, including a cast integer that names
			// no member, because the setter makes no check.
			set { panelPos = value; }
		}

		/// <summary>
		/// Range is checked by the property grid, not by the setter. Values assigned in code reach
		/// panelFontSize unchecked.
		/// </summary>
		[Range(8, 30)]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "PanelFontSize", Order = 4, GroupName = "Grp_BiasPanel")]
		public int PanelFontSize
		{
			get { return panelFontSize; }
			set { panelFontSize = value; }
		}

		/// <summary>
		/// Order 5 places this flag after PanelFontSize (4) and before HighlightSearchZones (6) in
		/// Grp_BiasPanel. The setter itself triggers no redraw or recalculation when the value
		/// changes.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "VaTrendEarly", Description = "VaTrendEarly_d", Order = 5, GroupName = "Grp_BiasPanel")]
		public bool VaTrendEarly
		{
			get { return vaTrendEarly; }
			set { vaTrendEarly = value; }
		}

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "HighlightSearchZones", Description = "HighlightSearchZones_d", Order = 6, GroupName = "Grp_BiasPanel")]
		public bool HighlightSearchZones
		{
			get { return highlightSearchZones; }
			set { highlightSearchZones = value; }
		}

		[Range(1, 10)]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "HighlightWidth", Order = 7, GroupName = "Grp_BiasPanel")]
		public int HighlightWidth
		{
			// The 1 to 10 range applies only to edits made through the grid.
			get { return highlightWidth; }
			set { highlightWidth = value; }
		}

		/// <summary>
		/// Unlike AreaOpacity, whose minimum is 1, this accepts 0. Code reading it must cope with a
		/// zero value.
		/// </summary>
		[Range(0, 100)]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "HighlightFillOpacity", Description = "HighlightFillOpacity_d", Order = 8, GroupName = "Grp_BiasPanel")]
		public int HighlightFillOpacity
		{
			get { return highlightFillOpacity; }
			// A value above 100 assigned from code is stored unchanged, just as 0 is, because the
			// 0 to 100 bound is a grid rule only.
			set { highlightFillOpacity = value; }
		}

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "HighlightLabel", Order = 9, GroupName = "Grp_BiasPanel")]
		public bool HighlightLabel
		{
			get { return highlightLabel; }
			// This flag has no Description key, so the grid shows only its HighlightLabel name
			// text and no help text.
			set { highlightLabel = value; }
		}

		/// <summary>
		/// Every brush setting follows this pair: an XmlIgnore Brush edited in the grid and a
		/// Browsable(false) string that is actually saved. A brush added without its string twin is
		/// not persisted.
		/// </summary>
		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "LongBrush", Order = 4, GroupName = "Grp_Darstellung")]
		public Brush LongBrush
		{
			get { return longBrush; }
			// The setter keeps the Brush reference it is given; nothing here freezes or copies it.
			set { longBrush = value; }
		}
		/// <summary>
		/// Brush cannot be written to the saved XML, so this hidden string twin carries LongBrush
		/// into workspaces and templates. Its setter goes through LongBrush, so any logic added to
		/// that setter also runs when settings load.
		/// </summary>
		[Browsable(false)]
		public string LongBrushSerializable
		{
			// The getter converts on every read, so the saved text follows whatever brush
			// LongBrush holds at save time rather than a cached string.
			get { return Serialize.BrushToString(LongBrush); }
			set { LongBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShortBrush", Order = 5, GroupName = "Grp_Darstellung")]
		public Brush ShortBrush
		{
			get { return shortBrush; }
			set { shortBrush = value; }
		}
		[Browsable(false)]
		public string ShortBrushSerializable
		{
			// XmlSerializer writes this under the property name, so renaming
			// ShortBrushSerializable leaves older saved ShortBrush colours unmatched when settings
			// load.
			get { return Serialize.BrushToString(ShortBrush); }
			set { ShortBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "BalanceBrush", Order = 6, GroupName = "Grp_Darstellung")]
		public Brush BalanceBrush
		{
			get { return balanceBrush; }
			set { balanceBrush = value; }
		}
		[Browsable(false)]
		public string BalanceBrushSerializable
		{
			// XmlSerializer saves only public properties that have both a getter and a setter, so
			// both accessors here are needed for BalanceBrush to reach saved settings.
			get { return Serialize.BrushToString(BalanceBrush); }
			set { BalanceBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "NeutralBrush", Order = 7, GroupName = "Grp_Darstellung")]
		public Brush NeutralBrush
		{
			// If null is assigned, null is stored; nothing here substitutes a default brush.
			get { return neutralBrush; }
			set { neutralBrush = value; }
		}
		[Browsable(false)]
		public string NeutralBrushSerializable
		{
			get { return Serialize.BrushToString(NeutralBrush); }
			set { NeutralBrush = Serialize.StringToBrush(value); }
		}

		/// <summary>
		/// Name and Description are keys looked up in Localization.UiText, and Description keys are
		/// the Name with "_d" appended. A rename here needs the matching resource entry.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowLabels", Order = 1, GroupName = "Grp_Darstellung")]
		public bool ShowLabels
		{
			get { return showLabels; }
			set { showLabels = value; }
		}

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ZoneLabelBornTime", Description = "ZoneLabelBornTime_d", Order = 2, GroupName = "Grp_Darstellung")]
		public bool ZoneLabelBornTime
		{
			get { return zoneLabelBornTime; }
			set { zoneLabelBornTime = value; }
		}

		/// <summary>
		/// Saved by member name like PanelPosition, so NORSARELTimeFormat members must keep their
		/// names for older settings to load.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "TimeDisplay", Description = "TimeDisplay_d", Order = 0, GroupName = "Grp_Session")]
		public global::NORSARELTimeFormat TimeDisplay
		{
			// Order 0 puts TimeDisplay first in Grp_Session, and it is the only Grp_Session
			// setting declared here.
			get { return timeDisplay; }
			set { timeDisplay = value; }
		}

		[Range(1, 100)]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "AreaOpacity", Order = 2, GroupName = "Grp_Darstellung")]
		public int AreaOpacity
		{
			// The grid refuses 0 here, unlike HighlightFillOpacity, but 0 or 101 assigned from
			// code is still stored as is.
			get { return areaOpacity; }
			set { areaOpacity = value; }
		}

		[Range(1, 10)]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "LineWidth", Order = 3, GroupName = "Grp_Darstellung")]
		public int LineWidth
		{
			// The 1 to 10 range applies only to edits made through the grid.
			get { return lineWidth; }
			set { lineWidth = value; }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "PocBrush", Order = 10, GroupName = "Grp_Darstellung")]
		public Brush PocBrush
		{
			// Orders 10 to 27 continue the Grp_Darstellung list after NeutralBrush at 7. Every
			// brush from here on uses the same XmlIgnore brush and string-twin pairing.
			get { return pocBrush; }
			set { pocBrush = value; }
		}
		[Browsable(false)]
		public string PocBrushSerializable
		{
			// The setter assigns PocBrush, so after loading, pocBrush holds whatever
			// Serialize.StringToBrush returned for the saved string.
			get { return Serialize.BrushToString(PocBrush); }
			set { PocBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ValueAreaBrush", Order = 11, GroupName = "Grp_Darstellung")]
		public Brush ValueAreaBrush
		{
			get { return valueAreaBrush; }
			set { valueAreaBrush = value; }
		}
		[Browsable(false)]
		public string ValueAreaBrushSerializable
		{
			get { return Serialize.BrushToString(ValueAreaBrush); }
			set { ValueAreaBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "BuyingTailBrush", Order = 12, GroupName = "Grp_Darstellung")]
		public Brush BuyingTailBrush
		{
			// BuyingTailBrush and SellingTailBrush are settings separate from
			// HiddenBuyingTailBrush and HiddenSellingTailBrush, and each has its own field and its
			// own saved string.
			get { return buyingTailBrush; }
			set { buyingTailBrush = value; }
		}
		[Browsable(false)]
		public string BuyingTailBrushSerializable
		{
			get { return Serialize.BrushToString(BuyingTailBrush); }
			set { BuyingTailBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "SellingTailBrush", Order = 13, GroupName = "Grp_Darstellung")]
		public Brush SellingTailBrush
		{
			get { return sellingTailBrush; }
			set { sellingTailBrush = value; }
		}
		[Browsable(false)]
		public string SellingTailBrushSerializable
		{
			get { return Serialize.BrushToString(SellingTailBrush); }
			set { SellingTailBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "HiddenBuyingTailBrush", Order = 14, GroupName = "Grp_Darstellung")]
		public Brush HiddenBuyingTailBrush
		{
			get { return hiddenBuyingTailBrush; }
			set { hiddenBuyingTailBrush = value; }
		}
		[Browsable(false)]
		public string HiddenBuyingTailBrushSerializable
		{
			get { return Serialize.BrushToString(HiddenBuyingTailBrush); }
			set { HiddenBuyingTailBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "HiddenSellingTailBrush", Order = 15, GroupName = "Grp_Darstellung")]
		public Brush HiddenSellingTailBrush
		{
			get { return hiddenSellingTailBrush; }
			set { hiddenSellingTailBrush = value; }
		}
		[Browsable(false)]
		public string HiddenSellingTailBrushSerializable
		{
			get { return Serialize.BrushToString(HiddenSellingTailBrush); }
			set { HiddenSellingTailBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "SinglePrintLongBrush", Order = 16, GroupName = "Grp_Darstellung")]
		public Brush SinglePrintLongBrush
		{
			// SinglePrintLongBrush and SinglePrintShortBrush have their own fields, so changing
			// LongBrush or ShortBrush leaves them as they are.
			get { return singlePrintLongBrush; }
			set { singlePrintLongBrush = value; }
		}
		[Browsable(false)]
		public string SinglePrintLongBrushSerializable
		{
			get { return Serialize.BrushToString(SinglePrintLongBrush); }
			set { SinglePrintLongBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "SinglePrintShortBrush", Order = 17, GroupName = "Grp_Darstellung")]
		public Brush SinglePrintShortBrush
		{
			get { return singlePrintShortBrush; }
			set { singlePrintShortBrush = value; }
		}
		[Browsable(false)]
		public string SinglePrintShortBrushSerializable
		{
			get { return Serialize.BrushToString(SinglePrintShortBrush); }
			set { SinglePrintShortBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "PoorHighLowBrush", Order = 18, GroupName = "Grp_Darstellung")]
		public Brush PoorHighLowBrush
		{
			get { return poorHighLowBrush; }
			set { poorHighLowBrush = value; }
		}
		[Browsable(false)]
		public string PoorHighLowBrushSerializable
		{
			get { return Serialize.BrushToString(PoorHighLowBrush); }
			set { PoorHighLowBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "LedgeBrush", Order = 19, GroupName = "Grp_Darstellung")]
		public Brush LedgeBrush
		{
			get { return ledgeBrush; }
			set { ledgeBrush = value; }
		}
		[Browsable(false)]
		public string LedgeBrushSerializable
		{
			get { return Serialize.BrushToString(LedgeBrush); }
			set { LedgeBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "SpikeBrush", Order = 20, GroupName = "Grp_Darstellung")]
		public Brush SpikeBrush
		{
			get { return spikeBrush; }
			set { spikeBrush = value; }
		}
		[Browsable(false)]
		public string SpikeBrushSerializable
		{
			get { return Serialize.BrushToString(SpikeBrush); }
			set { SpikeBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "DayRefBrush", Order = 21, GroupName = "Grp_Darstellung")]
		public Brush DayRefBrush
		{
			get { return dayRefBrush; }
			set { dayRefBrush = value; }
		}
		[Browsable(false)]
		public string DayRefBrushSerializable
		{
			get { return Serialize.BrushToString(DayRefBrush); }
			set { DayRefBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "IbBrush", Order = 22, GroupName = "Grp_Darstellung")]
		public Brush IbBrush
		{
			get { return ibBrush; }
			set { ibBrush = value; }
		}
		[Browsable(false)]
		public string IbBrushSerializable
		{
			get { return Serialize.BrushToString(IbBrush); }
			set { IbBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "BergBrush", Order = 23, GroupName = "Grp_Darstellung")]
		public Brush BergBrush
		{
			// BergBrush, BergSupportBrush, BergResistBrush and BergSmallBrush take Orders 23 to 26
			// and are four independent colours; no setter here derives one from another.
			get { return bergBrush; }
			set { bergBrush = value; }
		}
		[Browsable(false)]
		public string BergBrushSerializable
		{
			get { return Serialize.BrushToString(BergBrush); }
			set { BergBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "BergSupportBrush", Order = 24, GroupName = "Grp_Darstellung")]
		public Brush BergSupportBrush
		{
			get { return bergSupportBrush; }
			set { bergSupportBrush = value; }
		}
		[Browsable(false)]
		public string BergSupportBrushSerializable
		{
			get { return Serialize.BrushToString(BergSupportBrush); }
			set { BergSupportBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "BergResistBrush", Order = 25, GroupName = "Grp_Darstellung")]
		public Brush BergResistBrush
		{
			get { return bergResistBrush; }
			set { bergResistBrush = value; }
		}
		[Browsable(false)]
		public string BergResistBrushSerializable
		{
			get { return Serialize.BrushToString(BergResistBrush); }
			set { BergResistBrush = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "BergSmallBrush", Order = 26, GroupName = "Grp_Darstellung")]
		public Brush BergSmallBrush
		{
			get { return bergSmallBrush; }
			set { bergSmallBrush = value; }
		}
		[Browsable(false)]
		public string BergSmallBrushSerializable
		{
			get { return Serialize.BrushToString(BergSmallBrush); }
			set { BergSmallBrush = Serialize.StringToBrush(value); }
		}

		// ===== Ranges =====

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowRthLevels", Description = "ShowRthLevels_d", Order = 1, GroupName = "Grp_Ranges")]
		public bool ShowRthLevels
		{
			// The Show flags in Grp_Ranges only store a bool. The matching AsMark flags are
			// separate settings listed in Grp_Marken.
			get { return showRthLevels; }
			set { showRthLevels = value; }
		}

		/// <summary>
		/// Shown under Grp_Marken even though it sits among the range settings. The grid groups by
		/// GroupName, not by where a property appears in the file.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "PrevExtremesAsMark", Description = "PrevExtremesAsMark_d", Order = 6, GroupName = "Grp_Marken")]
		public bool PrevExtremesAsMark
		{
			// PrevExtremesAsMark, AsiaAsMark, EuropeAsMark and OpenRangeAsMark fill Orders 6 to 9
			// of Grp_Marken, in the same sequence as their range settings appear here.
			get { return prevExtremesAsMark; }
			set { prevExtremesAsMark = value; }
		}

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowOvernight", Description = "ShowOvernight_d", Order = 2, GroupName = "Grp_Ranges")]
		public bool ShowOvernight
		{
			get { return showOvernight; }
			set { showOvernight = value; }
		}

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowAsiaRange", Description = "ShowAsiaRange_d", Order = 3, GroupName = "Grp_Ranges")]
		public bool ShowAsiaRange
		{
			// ShowAsiaRange is independent of AsiaStartEt and AsiaEndJst, so turning it off leaves
			// the stored times unchanged.
			get { return showAsiaRange; }
			set { showAsiaRange = value; }
		}

		/// <summary>
		/// The grid edits this DateTime with the time editor. AsiaEndJst and the Europe times use
		/// the same editor and are stored as separate DateTime fields.
		/// </summary>
		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "AsiaStartEt", Description = "AsiaStartEt_d", Order = 4, GroupName = "Grp_Ranges")]
		public DateTime AsiaStartEt
		{
			// The setter keeps the whole DateTime, date part included, exactly as the editor or
			// loaded settings supply it. XmlSerializer writes DateTime directly, so these time
			// settings need no string twin, unlike the brushes.
			get { return asiaStartEt; }
			set { asiaStartEt = value; }
		}

		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "AsiaEndJst", Description = "AsiaEndJst_d", Order = 5, GroupName = "Grp_Ranges")]
		public DateTime AsiaEndJst
		{
			// No setter here relates AsiaEndJst to AsiaStartEt; each is stored on its own.
			get { return asiaEndJst; }
			set { asiaEndJst = value; }
		}

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "AsiaAsMark", Description = "AsiaAsMark_d", Order = 7, GroupName = "Grp_Marken")]
		public bool AsiaAsMark
		{
			get { return asiaAsMark; }
			set { asiaAsMark = value; }
		}

		/// <summary>
		/// Order sorts only within a group. This 6 in Grp_Ranges does not compete with
		/// PrevExtremesAsMark's 6 in Grp_Marken.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowEuropeRange", Description = "ShowEuropeRange_d", Order = 6, GroupName = "Grp_Ranges")]
		public bool ShowEuropeRange
		{
			get { return showEuropeRange; }
			set { showEuropeRange = value; }
		}

		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "EuropeStart", Description = "EuropeStart_d", Order = 7, GroupName = "Grp_Ranges")]
		public DateTime EuropeStart
		{
			// EuropeStart and EuropeEnd are stored independently, so an end earlier than the start
			// is kept as given.
			get { return europeStart; }
			set { europeStart = value; }
		}

		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "EuropeEnd", Description = "EuropeEnd_d", Order = 8, GroupName = "Grp_Ranges")]
		public DateTime EuropeEnd
		{
			get { return europeEnd; }
			set { europeEnd = value; }
		}

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "EuropeAsMark", Description = "EuropeAsMark_d", Order = 8, GroupName = "Grp_Marken")]
		public bool EuropeAsMark
		{
			get { return europeAsMark; }
			set { europeAsMark = value; }
		}

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowOpenRange", Description = "ShowOpenRange_d", Order = 9, GroupName = "Grp_Ranges")]
		public bool ShowOpenRange
		{
			get { return showOpenRange; }
			// Turning ShowOpenRange off leaves OpenRangeMinutes unchanged.
			set { showOpenRange = value; }
		}

		/// <summary>
		/// Upper bound is 390 minutes, which is 6 h 30 min. The lower bound of 1 keeps the window
		/// from being zero length.
		/// </summary>
		[Range(1, 390)]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "OpenRangeMinutes", Description = "OpenRangeMinutes_d", Order = 10, GroupName = "Grp_Ranges")]
		public int OpenRangeMinutes
		{
			// The backing field is openRangeMinuteCount, not a field named after the property, so
			// a search for openRangeMinutes will not find it.
			get { return openRangeMinuteCount; }
			set { openRangeMinuteCount = value; }
		}

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "OpenRangeAsMark", Description = "OpenRangeAsMark_d", Order = 9, GroupName = "Grp_Marken")]
		public bool OpenRangeAsMark
		{
			get { return openRangeAsMark; }
			set { openRangeAsMark = value; }
		}

		/// <summary>
		/// Declared beside the range settings but listed in Grp_Darstellung at Order 27, after
		/// BergSmallBrush at 26.
		/// </summary>
		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "RthLevelBrush", Order = 27, GroupName = "Grp_Darstellung")]
		public Brush RthLevelBrush
		{
			// The setter stores only the reference. RthLevelBrushSerializable reads it back
			// through this property, so the brush and its saved text always agree.
			get { return rthLevelBrush; }
			set { rthLevelBrush = value; }
		}
		[Browsable(false)]
		public string RthLevelBrushSerializable
		{
			get { return Serialize.BrushToString(RthLevelBrush); }
			set { RthLevelBrush = Serialize.StringToBrush(value); }
		}
	}
}
