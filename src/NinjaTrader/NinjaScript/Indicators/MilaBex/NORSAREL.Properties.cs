/*
 * Exposes the indicator's settings and licence controls to the NinjaTrader property grid. The
 * CategoryOrder attributes rank the category headings, each given once in German and once in
 * English. Each Display attribute names UiText as its resource type, so its Name, Description and
 * GroupName are keys resolved through that type rather than literal text. The licence entries act
 * as buttons or read-only displays: the bool ones always read false and act when true is written,
 * the string ones are computed on each read, and results go to licenseMessage. Every other public
 * property is a plain pass-through to one private field, and two private flags are derived from
 * activeZoneMode.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using NinjaTrader.Gui;
using NinjaTrader.Gui.NinjaScript;

namespace NinjaTrader.NinjaScript.Indicators.MilaBex
{
    [CategoryOrder("0. Lizenz", 5)]
    [CategoryOrder("0. License", 6)]
    [CategoryOrder("1. Session & Zeiten", 10)]
    [CategoryOrder("1. Session & Times", 11)]
    [CategoryOrder("2. Ranges", 20)]
    [CategoryOrder("3. Profil-Berechnung", 30)]
    [CategoryOrder("3. Profile calculation", 31)]
    [CategoryOrder("4. Marken & Toleranz", 40)]
    [CategoryOrder("4. Marks & tolerance", 41)]
    [CategoryOrder("5. Berge", 50)]
    [CategoryOrder("5. Mountains", 51)]
    [CategoryOrder("6. Zonen anzeigen", 60)]
    [CategoryOrder("6. Show zones", 61)]
    [CategoryOrder("7. Zonen-Verhalten", 70)]
    [CategoryOrder("7. Zone behavior", 71)]
    [CategoryOrder("8. Alerts", 80)]
    [CategoryOrder("9. Bias-Panel", 90)]
    [CategoryOrder("9. Bias panel", 91)]
    [CategoryOrder("10. Darstellung & Farben", 100)]
    [CategoryOrder("10. Display & colors", 101)]
    public partial class NORSAREL : IndicatorRenderBase
	{
		// =====================================================================
		// Lizenz-Bedienung
		// =====================================================================

		// --- Button: Geräte-Anforderung in Zwischenablage kopieren ---
		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "Lic_Copy", Description = "Lic_Copy_Desc", Order = 3, GroupName = "Grp_Lizenz")]
		public bool LicenseCopyRequest
		{
			// Always reports false, so the grid shows an unchecked box and each tick reaches the
			// setter as a new press. XmlIgnore keeps the value out of saved templates, so loading
			// never repeats the copy.
			get { return false; }
			// The work runs synchronously inside the setter, so the grid edit does not finish
			// until the clipboard call and the message update have completed. LicenseImportTrigger
			// works the other way and only queues its work.
			set
			{
				// Only a change to true acts. The grid writing false back is ignored.
				if (!value)
					return;
				// Clipboard access can throw when the clipboard cannot be opened. The exception
				// text goes into licenseMessage instead of escaping the property setter into the
				// grid.
				try
				{
					// Clipboard.SetText replaces whatever the clipboard held. It throws
					// ArgumentNullException if B() returns null, and the catch below reports that
					// case like any other failure.
					System.Windows.Clipboard.SetText(global::Localization.DeviceRequest.B());
					// licenseMessage is assigned only after SetText returns, so a failed copy
					// never shows this success text. The catch writes its own message instead.
					licenseMessage = global::Localization.UiText.Localize(
						"Geräte-Anforderung in die Zwischenablage kopiert.",
						"Device request copied to clipboard.");
				}
				catch (Exception ex)
				{
					// Only ex.Message is kept. The exception type and stack trace are dropped, and
					// the earlier licenseMessage text is overwritten.
					licenseMessage = "Kopieren fehlgeschlagen: " + ex.Message;
				}
			}
		}

		// --- Anzeige: Maschinen-ID (MachineId) ---
		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "Lic_MachineId", Description = "Lic_MachineId_Desc", Order = 4, GroupName = "Grp_Lizenz")]
		public string LicenseMachineId
		{
			// Recomputed from DeviceRequest.A() on every read. Nothing is cached or saved here.
			get { return global::Localization.DeviceRequest.A(); }
			// Accepts and discards any edit typed into the grid, so the shown value always comes
			// from the getter.
			set { }
		}

		// --- Anzeige: Hardware-Verifikation (HardwareProof) ---
		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "Lic_Hardware", Description = "Lic_Hardware_Desc", Order = 5, GroupName = "Grp_Lizenz")]
		public string LicenseHardwareProof
		{
			// Same read-only pattern as LicenseMachineId, sourced from DeviceRequest.a().
			get { return global::Localization.DeviceRequest.a(); }
			// Any value written here is discarded. A read straight after a write therefore returns
			// a freshly computed a() value, not the written one.
			set { }
		}

		// --- Button: Lizenz aus Datei importieren ---
		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "Lic_Import", Description = "Lic_Import_Desc", Order = 6, GroupName = "Grp_Lizenz")]
		public bool LicenseImportTrigger
		{
			// Same button pattern as LicenseCopyRequest: it always reads false and acts only when
			// set to true.
			get { return false; }
			// This setter does no licence work itself. It only schedules ImportLicenseFile and
			// returns at once, so the grid edit completes before the import starts.
			set
			{
				// A false write schedules nothing. Because the getter always reports false, only a
				// real tick from the user gets past this check.
				if (!value)
					return;
				// Queued with BeginInvoke on the dispatcher of the thread running the setter, so
				// ImportLicenseFile runs after the setter has returned rather than inside the
				// grid's edit.
				System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(ImportLicenseFile));
			}
		}

		/// <summary>
		/// Button pattern that acts only while a key is present. With no key, ticking it does
		/// nothing and licenseMessage keeps its previous text.
		/// </summary>
		[XmlIgnore]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "Lic_OnlineRemove", Description = "Lic_OnlineRemove_Desc", Order = 7, GroupName = "Grp_Lizenz")]
		public bool LicenseOnlineRemove
		{
			// Always reads false, so the box looks unticked after every press and the next tick
			// again arrives as a true write.
			get { return false; }
			set
			{
				// The checks short-circuit. A false write returns before HasKey is read, and B()
				// is reached only when true is written while a key is present.
				if (!value || !global::Localization.LicenseKey.HasKey) return;
				// B() runs synchronously within the setter, and licenseMessage is updated only
				// after it returns.
				global::Localization.LicenseKey.B();
				// The text shown is whatever LicenseKey.LastMessage holds after B() returns.
				licenseMessage = global::Localization.LicenseKey.LastMessage;
			}
		}

		// --- Lizenz-Status-Text ---
		[Browsable(false), XmlIgnore]
		public string LicenseStatus
		{
			// Hidden from the grid and not serialized. It is read live on each access, so it
			// always reflects the current StatusMessage.
			get { return global::Localization.LicenseFileReader.StatusMessage; }
		}

		/// <summary>
		/// SessionMode reads and writes activeSessionMode directly, with no validation and no
		/// change notification. Every public setting from here to the end follows the same
		/// pass-through pattern with its own field.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "P_SessionMode", Description = "P_SessionMode_Desc", Order = 1, GroupName = "Grp_Session")]
		public NORSARELSessionMode SessionMode
		{ get { return activeSessionMode; } set { activeSessionMode = value; } }

		/// <summary>
		/// Edited with the grid's time editor.
		/// </summary>
		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "WindowStart", Description = "WindowStart_d", Order = 2, GroupName = "Grp_Session")]
		public DateTime WindowStart
		{ get { return windowStart; } set { windowStart = value; } }

		/// <summary>
		/// The grid's time editor is attached, but the full DateTime is stored. Nothing here orders
		/// WindowStart and WindowEnd, so an end earlier than the start is accepted as given.
		/// </summary>
		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "WindowEnd", Description = "WindowEnd_d", Order = 3, GroupName = "Grp_Session")]
		public DateTime WindowEnd
		{ get { return windowEnd; } set { windowEnd = value; } }

		// --- RTH-Start/Ende (US-Zeit ET) ---
		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "RthStartEt", Description = "RthStartEt_d", Order = 4, GroupName = "Grp_Session")]
		public DateTime RthStartEt
		{ get { return rthStartEt; } set { rthStartEt = value; } }

		/// <summary>
		/// Stored the same way as RthStartEt. The two values are set independently, and no check
		/// here relates them to each other or to the window times.
		/// </summary>
		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "RthEndEt", Description = "RthEndEt_d", Order = 5, GroupName = "Grp_Session")]
		public DateTime RthEndEt
		{ get { return rthEndEt; } set { rthEndEt = value; } }

		/// <summary>
		/// Range limits are applied by the property grid only. The setters copy values unchanged,
		/// so code that assigns these properties directly must keep within the stated ranges
		/// itself.
		/// </summary>
		[Range(1, 240), Display(ResourceType = typeof(global::Localization.UiText), Name = "PeriodMinutes", Order = 1, GroupName = "Grp_Profil")]
		public int PeriodMinutes
		{ get { return periodMinutes; } set { periodMinutes = value; } }

		/// <summary>
		/// Unlike the other row settings, 0 is accepted here.
		/// </summary>
		[Range(0, 1000), Display(ResourceType = typeof(global::Localization.UiText), Name = "TicksPerRow", Description = "TicksPerRow_d", Order = 2, GroupName = "Grp_Profil")]
		public int TicksPerRow
		{ get { return ticksPerRow; } set { ticksPerRow = value; } }

		/// <summary>
		/// No Description key is given, so this entry has no description text in the grid. The
		/// value is kept as a whole-number percent, so 70 is stored as 70.
		/// </summary>
		[Range(1, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "ValueAreaPercent", Order = 3, GroupName = "Grp_Profil")]
		public int ValueAreaPercent
		{ get { return valueAreaPercent; } set { valueAreaPercent = value; } }

		/// <summary>
		/// Order 4 places it after ValueAreaPercent in the profile group. Its grid range of 1 to
		/// 100 means 0 cannot be entered there.
		/// </summary>
		[Range(1, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "MinTailRows", Description = "MinTailRows_d", Order = 4, GroupName = "Grp_Profil")]
		public int MinTailRows
		{ get { return minTailRows; } set { minTailRows = value; } }

		/// <summary>
		/// A plain switch. Its default value is whatever ignoreLastPeriodTails starts as, since
		/// this property sets none.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "IgnoreLastPeriodTails", Description = "IgnoreLastPeriodTails_d", Order = 5, GroupName = "Grp_Profil")]
		public bool IgnoreLastPeriodTails
		{ get { return ignoreLastPeriodTails; } set { ignoreLastPeriodTails = value; } }

		/// <summary>
		/// Order 6 puts it before MinHiddenTailRows, which has Order 7. The grid sorts entries by
		/// Order, not by where they appear in the source.
		/// </summary>
		[Range(1, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "MinSinglePrintRows", Order = 6, GroupName = "Grp_Profil")]
		public int MinSinglePrintRows
		{ get { return minSinglePrintRows; } set { minSinglePrintRows = value; } }

		/// <summary>
		/// Both ledge limits share the range 2 to 50 and are set independently. Nothing here keeps
		/// StrongLedgePeriods at or above MinLedgePeriods.
		/// </summary>
		[Range(2, 50), Display(ResourceType = typeof(global::Localization.UiText), Name = "MinLedgePeriods", Description = "MinLedgePeriods_d", Order = 8, GroupName = "Grp_Profil")]
		public int MinLedgePeriods
		{ get { return minLedgePeriods; } set { minLedgePeriods = value; } }

		/// <summary>
		/// Because the two ranges are identical, a StrongLedgePeriods of 2 with a MinLedgePeriods
		/// of 50 passes the grid check.
		/// </summary>
		[Range(2, 50), Display(ResourceType = typeof(global::Localization.UiText), Name = "StrongLedgePeriods", Description = "StrongLedgePeriods_d", Order = 9, GroupName = "Grp_Profil")]
		public int StrongLedgePeriods
		{ get { return strongLedgePeriods; } set { strongLedgePeriods = value; } }

		/// <summary>
		/// Declared after the ledge settings but shown before them. Order 7 sits between
		/// MinSinglePrintRows (6) and MinLedgePeriods (8).
		/// </summary>
		[Range(1, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "MinHiddenTailRows", Description = "MinHiddenTailRows_d", Order = 7, GroupName = "Grp_Profil")]
		public int MinHiddenTailRows
		{ get { return minHiddenTailRows; } set { minHiddenTailRows = value; } }

		/// <summary>
		/// Order 10 places it after both ledge settings in the profile group.
		/// </summary>
		[Range(1, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "MinSpikeRows", Description = "MinSpikeRows_d", Order = 10, GroupName = "Grp_Profil")]
		public int MinSpikeRows
		{ get { return minSpikeRows; } set { minSpikeRows = value; } }

		/// <summary>
		/// Declared among the profile settings, but GroupName puts it in the session group. There,
		/// Order 6 places it after RthEndEt.
		/// </summary>
		[Range(1, 10), Display(ResourceType = typeof(global::Localization.UiText), Name = "IbPeriods", Description = "IbPeriods_d", Order = 6, GroupName = "Grp_Session")]
		public int IbPeriods
		{ get { return ibPeriods; } set { ibPeriods = value; } }

		/// <summary>
		/// The range starts at 0, so zero lookback sessions is a valid grid entry, and the cap is
		/// 500.
		/// </summary>
		[Range(0, 500), Display(ResourceType = typeof(global::Localization.UiText), Name = "NakedLookbackSessions", Description = "NakedLookbackSessions_d", Order = 12, GroupName = "Grp_Profil")]
		public int NakedLookbackSessions
		{ get { return nakedLookbackSessions; } set { nakedLookbackSessions = value; } }

		/// <summary>
		/// Each per-instrument tolerance accepts 0 to 100, and 0 is a valid setting.
		/// </summary>
		[Range(0, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "ToleranceNQ", Description = "ToleranceNQ_d", Order = 1, GroupName = "Grp_Marken")]
		public int ToleranceNQ
		{ get { return toleranceNQ; } set { toleranceNQ = value; } }

		/// <summary>
		/// Same 0 to 100 range as ToleranceNQ. It has no Description key, like ToleranceRTY and
		/// ToleranceOther.
		/// </summary>
		[Range(0, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "ToleranceES", Order = 2, GroupName = "Grp_Marken")]
		public int ToleranceES
		{ get { return toleranceES; } set { toleranceES = value; } }

		[Range(0, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "ToleranceRTY", Order = 3, GroupName = "Grp_Marken")]
		public int ToleranceRTY
		{ get { return toleranceRTY; } set { toleranceRTY = value; } }

		/// <summary>
		/// Order 4 places it last among the tolerances, before ClusterMinLevels at Order 5.
		/// </summary>
		[Range(0, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "ToleranceOther", Order = 4, GroupName = "Grp_Marken")]
		public int ToleranceOther
		{ get { return toleranceOther; } set { toleranceOther = value; } }

		/// <summary>
		/// Limited to 1 to 20 in the grid, so a cluster needs at least one level.
		/// </summary>
		[Range(1, 20), Display(ResourceType = typeof(global::Localization.UiText), Name = "ClusterMinLevels", Description = "ClusterMinLevels_d", Order = 5, GroupName = "Grp_Marken")]
		public int ClusterMinLevels
		{ get { return clusterMinLevels; } set { clusterMinLevels = value; } }

		/// <summary>
		/// Declared in the tolerance area but grouped with the profile settings. Order 11 puts it
		/// between MinSpikeRows (10) and NakedLookbackSessions (12).
		/// </summary>
		[Range(1, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "DoubleTailMinRows", Description = "DoubleTailMinRows_d", Order = 11, GroupName = "Grp_Profil")]
		public int DoubleTailMinRows
		{ get { return doubleTailMinRows; } set { doubleTailMinRows = value; } }

		/// <summary>
		/// Capped at 21, not at the 100 used by most row counts in this class, and 1 is the
		/// smallest value allowed.
		/// </summary>
		[Range(1, 21), Display(ResourceType = typeof(global::Localization.UiText), Name = "BergSmoothRows", Description = "BergSmoothRows_d", Order = 4, GroupName = "Grp_Berge")]
		public int BergSmoothRows
		{ get { return bergSmoothRows; } set { bergSmoothRows = value; } }

		/// <summary>
		/// BergCorePercent and BergValleyPercent each accept 1 to 100 and are set independently.
		/// Nothing here relates one to the other.
		/// </summary>
		[Range(1, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "BergCorePercent", Description = "BergCorePercent_d", Order = 5, GroupName = "Grp_Berge")]
		public int BergCorePercent
		{ get { return bergCorePercent; } set { bergCorePercent = value; } }

		[Range(1, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "BergValleyPercent", Description = "BergValleyPercent_d", Order = 6, GroupName = "Grp_Berge")]
		public int BergValleyPercent
		{ get { return bergValleyPercent; } set { bergValleyPercent = value; } }

		/// <summary>
		/// The range is 1 to 50, so this is bounded differently from the 2 to 50 range of the ledge
		/// settings.
		/// </summary>
		[Range(1, 50), Display(ResourceType = typeof(global::Localization.UiText), Name = "BergMinPeriods", Description = "BergMinPeriods_d", Order = 7, GroupName = "Grp_Berge")]
		public int BergMinPeriods
		{ get { return bergMinPeriods; } set { bergMinPeriods = value; } }

		[Range(1, 100), Display(ResourceType = typeof(global::Localization.UiText), Name = "BergRelevance", Description = "BergRelevance_d", Order = 8, GroupName = "Grp_Berge")]
		public int BergRelevance
		{ get { return bergRelevance; } set { bergRelevance = value; } }

		/// <summary>
		/// BergAcceptPeriods and BergTestsConfirm share the range 1 to 20. Only BergAcceptPeriods
		/// has a Description key.
		/// </summary>
		[Range(1, 20), Display(ResourceType = typeof(global::Localization.UiText), Name = "BergAcceptPeriods", Description = "BergAcceptPeriods_d", Order = 9, GroupName = "Grp_Berge")]
		public int BergAcceptPeriods
		{ get { return bergAcceptPeriods; } set { bergAcceptPeriods = value; } }

		/// <summary>
		/// Order 10 shows it just before BreakoutMinPercent, which is the last entry in the Berge
		/// group.
		/// </summary>
		[Range(1, 20), Display(ResourceType = typeof(global::Localization.UiText), Name = "BergTestsConfirm", Order = 10, GroupName = "Grp_Berge")]
		public int BergTestsConfirm
		{ get { return bergTestsConfirm; } set { bergTestsConfirm = value; } }

		/// <summary>
		/// The upper bound is 1000, so values above 100 percent are accepted.
		/// </summary>
		[Range(1, 1000), Display(ResourceType = typeof(global::Localization.UiText), Name = "BreakoutMinPercent", Description = "BreakoutMinPercent_d", Order = 11, GroupName = "Grp_Berge")]
		public int BreakoutMinPercent
		{ get { return breakoutMinPercent; } set { breakoutMinPercent = value; } }

		/// <summary>
		/// The backing field is pocVisible, not showPoc, so anyone looking for where this flag is
		/// read must search for that name.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowPoc", Order = 1, GroupName = "Grp_ZonenAnz")]
		public bool ShowPoc
		{ get { return pocVisible; } set { pocVisible = value; } }

		/// <summary>
		/// Order 2 keeps it directly after ShowPoc. ShowTradedLevels, which is declared further
		/// down, takes Order 3.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowValueArea", Order = 2, GroupName = "Grp_ZonenAnz")]
		public bool ShowValueArea
		{ get { return showValueArea; } set { showValueArea = value; } }

		/// <summary>
		/// ShowTails and ShowHiddenTails are separate switches. Nothing here makes one depend on
		/// the other.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowTails", Order = 4, GroupName = "Grp_ZonenAnz")]
		public bool ShowTails
		{ get { return showTails; } set { showTails = value; } }

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowHiddenTails", Order = 5, GroupName = "Grp_ZonenAnz")]
		public bool ShowHiddenTails
		{ get { return showHiddenTails; } set { showHiddenTails = value; } }

		/// <summary>
		/// Order 7 places it after ShowDoubleTails (6) and before ShowHiddenSP (8), even though
		/// both of those are declared later.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowSinglePrints", Order = 7, GroupName = "Grp_ZonenAnz")]
		public bool ShowSinglePrints
		{ get { return showSinglePrints; } set { showSinglePrints = value; } }

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowPoorHighLow", Order = 9, GroupName = "Grp_ZonenAnz")]
		public bool ShowPoorHighLow
		{ get { return showPoorHighLow; } set { showPoorHighLow = value; } }

		/// <summary>
		/// Order 10 puts it after ShowPoorHighLow (9) and before ShowSpikes (11).
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowLedges", Order = 10, GroupName = "Grp_ZonenAnz")]
		public bool ShowLedges
		{ get { return showLedges; } set { showLedges = value; } }

		// --- Zonen anzeigen: Spikes (MFP) ---
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowSpikes", Description = "ShowSpikes_d", Order = 11, GroupName = "Grp_ZonenAnz")]
		public bool ShowSpikes
		{ get { return showSpikes; } set { showSpikes = value; } }

		// --- Zonen anzeigen: Gehandelte Level ---
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowTradedLevels", Description = "ShowTradedLevels_d", Order = 3, GroupName = "Grp_ZonenAnz")]
		public bool ShowTradedLevels
		{ get { return showTradedLevels; } set { showTradedLevels = value; } }

		// --- Zonen anzeigen: Vortages-/Wochen-Referenzlinien ---
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowDayRefs", Order = 12, GroupName = "Grp_ZonenAnz")]
		public bool ShowDayRefs
		{ get { return showDayRefs; } set { showDayRefs = value; } }

		/// <summary>
		/// Declared late in the class, but Order 6 puts it directly after ShowHiddenTails in the
		/// display group.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowDoubleTails", Description = "ShowDoubleTails_d", Order = 6, GroupName = "Grp_ZonenAnz")]
		public bool ShowDoubleTails
		{ get { return showDoubleTails; } set { showDoubleTails = value; } }

		/// <summary>
		/// Order 8 slots it between ShowSinglePrints and ShowPoorHighLow.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowHiddenSP", Description = "ShowHiddenSP_d", Order = 8, GroupName = "Grp_ZonenAnz")]
		public bool ShowHiddenSP
		{ get { return showHiddenSP; } set { showHiddenSP = value; } }

		// --- Zonen anzeigen: Berge ---
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowBerge", Description = "ShowBerge_d", Order = 1, GroupName = "Grp_Berge")]
		public bool ShowBerge
		{ get { return showBerge; } set { showBerge = value; } }

		/// <summary>
		/// ShowSmallBerge and ShowCoveredBerge are independent of ShowBerge here, so each keeps its
		/// own value whatever ShowBerge is set to.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowSmallBerge", Description = "ShowSmallBerge_d", Order = 2, GroupName = "Grp_Berge")]
		public bool ShowSmallBerge
		{ get { return showSmallBerge; } set { showSmallBerge = value; } }

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowCoveredBerge", Description = "ShowCoveredBerge_d", Order = 3, GroupName = "Grp_Berge")]
		public bool ShowCoveredBerge
		{ get { return showCoveredBerge; } set { showCoveredBerge = value; } }

		/// <summary>
		/// Order 2 in the zone-behaviour group places it directly under ZoneMode, which has Order 1
		/// there.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "BreakMode", Description = "BreakMode_d", Order = 2, GroupName = "Grp_ZonenVerh")]
		public NORSARELBreakMode BreakMode
		{ get { return breakMode; } set { breakMode = value; } }

		/// <summary>
		/// An independent switch. Nothing here ties its value to BreakMode.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "BreakOnTraverse", Description = "BreakOnTraverse_d", Order = 3, GroupName = "Grp_ZonenVerh")]
		public bool BreakOnTraverse
		{ get { return breakOnTraverse; } set { breakOnTraverse = value; } }

		/// <summary>
		/// Order 4 puts it after BreakOnTraverse in the zone-behaviour group.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "NoHiddenFromTails", Description = "NoHiddenFromTails_d", Order = 4, GroupName = "Grp_ZonenVerh")]
		public bool NoHiddenFromTails
		{ get { return noHiddenFromTails; } set { noHiddenFromTails = value; } }

		/// <summary>
		/// Order 14 makes it the last entry in the display group, since no other entry there has an
		/// Order above 12.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowDeveloping", Description = "ShowDeveloping_d", Order = 14, GroupName = "Grp_ZonenAnz")]
		public bool ShowDeveloping
		{ get { return showDeveloping; } set { showDeveloping = value; } }

		/// <summary>
		/// ExtendZones and ExtendMode are stored independently. ExtendMode stays editable and keeps
		/// its value while ExtendZones is off.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ExtendZones", Order = 5, GroupName = "Grp_ZonenVerh")]
		public bool ExtendZones
		{ get { return extendZones; } set { extendZones = value; } }

		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ExtendMode", Description = "ExtendMode_d", Order = 6, GroupName = "Grp_ZonenVerh")]
		public NORSARELExtendMode ExtendMode
		{ get { return activeExtendMode; } set { activeExtendMode = value; } }

		/// <summary>
		/// Writing ZoneMode changes CheckAfterNextPeriod and ShowProvisionalTails at once, because
		/// both read activeZoneMode on every access instead of caching it.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ZoneMode", Description = "ZoneMode_d", Order = 1, GroupName = "Grp_ZonenVerh")]
		public NORSARELZoneMode ZoneMode
		{ get { return activeZoneMode; } set { activeZoneMode = value; } }

		/// <summary>
		/// Derived from the zone mode, so it is never stored or shown in the grid.
		/// CheckAfterNextPeriod and ShowProvisionalTails test different values of the same enum, so
		/// at most one of them is true at a time.
		/// </summary>
		private bool CheckAfterNextPeriod
		{
			// True only for NachFolgeperiode. Every other mode yields false.
			get { return activeZoneMode == NORSARELZoneMode.NachFolgeperiode; }
		}

		private bool ShowProvisionalTails
		{
			// True only for Vorläufig. Any other mode, including NachFolgeperiode, yields false.
			get { return activeZoneMode == NORSARELZoneMode.Vorläufig; }
		}

		/// <summary>
		/// Order 7 makes it the last entry in the zone-behaviour group.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "KeepTestedZones", Description = "KeepTestedZones_d", Order = 7, GroupName = "Grp_ZonenVerh")]
		public bool KeepTestedZones
		{ get { return keepTestedZones; } set { keepTestedZones = value; } }

		/// <summary>
		/// ShowPanel has no Description key, while PanelDetailed has one.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "ShowPanel", Order = 1, GroupName = "Grp_BiasPanel")]
		public bool ShowPanel
		{ get { return showPanel; } set { showPanel = value; } }

		/// <summary>
		/// Set independently of ShowPanel, so it keeps its value while the panel is switched off.
		/// </summary>
		[Display(ResourceType = typeof(global::Localization.UiText), Name = "PanelDetailed", Description = "PanelDetailed_d", Order = 2, GroupName = "Grp_BiasPanel")]
		public bool PanelDetailed
		{ get { return panelDetailed; } set { panelDetailed = value; } }
	}
}
