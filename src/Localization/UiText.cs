/*
 * Supplies every user-visible text of the indicator's settings, license messages and enum display
 * names in German or English, and picks the language again on each property read. Each property
 * passes its two literals to Pick, which asks De. De compares the two-letter ISO language name of
 * the calling thread's CultureInfo.CurrentUICulture with "de". No field is stored and nothing is
 * cached, so a change of UI culture shows on the next read and no call order is needed. Every
 * non-German UI language gives English, including the invariant culture, whose code is "iv".
 */
using System.Globalization;

namespace Localization
{
	/// <summary>
	/// Zweisprachigkeit Deutsch / Englisch.
	///
	/// Der Anzeigetext wird zur Laufzeit anhand der Windows-Anzeigesprache
	/// gewaehlt (CultureInfo.CurrentUICulture, nicht das Zahlenformat).
	/// Nicht-Deutsch = englisch.
	/// </summary>
	public static class UiText
	{
		/// <summary>
		/// This is evaluated on every access, not stored, so each text follows the UI culture in
		/// effect at the moment of the read. A thread running under a different UI culture gets the
		/// other language.
		/// </summary>
		private static bool De
		{
			// The property is read-only, with no setter. The language can only be changed by
			// changing the thread's UI culture.
			get
			{
				// All German regional cultures share the code "de", so de-DE, de-AT and de-CH each
				// give true. By contrast, fr-FR gives "fr" and so English. The comparison is
				// ordinal and case-sensitive, and .NET reports these codes in lowercase.
				return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de";
			}
		}

		/// <summary>Waehlt den deutschen Text, sonst den englischen.</summary>
		private static string Pick(string de, string en)
		{
			// There is no null or empty check: the chosen argument is returned unchanged and the
			// other is ignored. Placeholders such as {0} are not filled here; formatting is left
			// to the caller.
			return De ? de : en;
		}

		/// <summary>Oeffentlicher Zugriff auf die Sprachwahl.</summary>
		public static string Localize(string de, string en)
		{
			// Public pass-through to Pick for texts that are not properties of this class. Like
			// the properties, it picks the language at call time, so a string the caller keeps
			// stays in the language that was current when it was fetched.
			return Pick(de, en);
		}

		// Gruppen
		public static string Grp_Lizenz      { get { return Pick("0. Lizenz", "0. License"); } }
		/// <summary>
		/// Group titles carry their ordering number inside the text in both languages. Numbering
		/// and order must be kept in step by editing both literals. A plain string sort would place
		/// "10." between "1." and "2.".
		/// </summary>
		public static string Grp_Session     { get { return Pick("1. Session & Zeiten", "1. Session & Times"); } }
		/// <summary>
		/// Both arguments are the same, so the result does not depend on the UI culture.
		/// </summary>
		public static string Grp_Ranges      { get { return Pick("2. Ranges", "2. Ranges"); } }
		public static string Grp_Profil      { get { return Pick("3. Profil-Berechnung", "3. Profile calculation"); } }
		public static string Grp_Marken      { get { return Pick("4. Marken & Toleranz", "4. Marks & tolerance"); } }
		public static string Grp_Berge       { get { return Pick("5. Berge", "5. Mountains"); } }
		public static string Grp_ZonenAnz    { get { return Pick("6. Zonen anzeigen", "6. Show zones"); } }
		public static string Grp_ZonenVerh   { get { return Pick("7. Zonen-Verhalten", "7. Zone behavior"); } }
		/// <summary>
		/// Same text in both languages, as for the Ranges group.
		/// </summary>
		public static string Grp_Alerts      { get { return Pick("8. Alerts", "8. Alerts"); } }
		public static string Grp_BiasPanel   { get { return Pick("9. Bias-Panel", "9. Bias panel"); } }
		/// <summary>
		/// Highest group number; a new group after it needs the next number written into both
		/// literals.
		/// </summary>
		public static string Grp_Darstellung { get { return Pick("10. Darstellung & Farben", "10. Display & colors"); } }

		// Lizenz
		public static string Lic_Status        { get { return Pick("Lizenzstatus", "License status"); } }

		/// <summary>
		/// The leading ▶ and the "(click)" suffix mark this entry as an action rather than an
		/// input. The German and English texts keep the same symbol so the entry reads alike in
		/// either language.
		/// </summary>
		public static string Lic_Copy          { get { return Pick("▶ Geräte-Anforderung kopieren (anklicken)", "▶ Copy device request (click)"); } }
		/// <summary>
		/// The description says the device ID and the hardware binding are copied together. It
		/// calls them the first and second line of the request, so that order must match
		/// Lic_MachineId_Desc and Lic_Hardware_Desc.
		/// </summary>
		public static string Lic_Copy_Desc     { get { return Pick("Anklicken legt Geräte-ID und Hardware-Bindung gesammelt (beide Zeilen) in die Zwischenablage – genau so an den Hersteller senden.", "Click to copy the Device ID and hardware binding (both lines) to the clipboard – send exactly this to the vendor."); } }
		public static string Lic_MachineId     { get { return Pick("Geräte-ID", "Device ID"); } }
		/// <summary>
		/// Describes the device ID as the first line of the request and gives the keyboard route
		/// (click, select all, copy) for copying it alone.
		/// </summary>
		public static string Lic_MachineId_Desc { get { return Pick("Zeile 1 der Geräte-Anforderung. Hineinklicken, Strg+A, Strg+C – oder oben gesammelt kopieren.", "Line 1 of the device request. Click into it, Ctrl+A, Ctrl+C – or use Copy device request above."); } }
		public static string Lic_Hardware      { get { return Pick("Hardware-Bindung (V2)", "Hardware binding (V2)"); } }
		/// <summary>
		/// Counterpart of Lic_MachineId_Desc for the second line; the two descriptions differ only
		/// in which line they name.
		/// </summary>
		public static string Lic_Hardware_Desc { get { return Pick("Zeile 2 der Geräte-Anforderung. Hineinklicken, Strg+A, Strg+C – oder oben gesammelt kopieren.", "Line 2 of the device request. Click into it, Ctrl+A, Ctrl+C – or use Copy device request above."); } }
		public static string Lic_Import        { get { return Pick("▶ Lizenzdatei (.lic) wählen… (anklicken)", "▶ Choose license file (.lic)… (click)"); } }
		/// <summary>
		/// The text says the chosen file is imported at once. It leaves the chart reload with F5 to
		/// the user as a separate step.
		/// </summary>
		public static string Lic_Import_Desc   { get { return Pick("Anklicken öffnet die Dateiauswahl; die gewählte .lic wird sofort importiert. Danach Chart mit F5 neu laden.", "Click to open the file dialog; the selected .lic is imported immediately. Then reload the chart with F5."); } }

		// Online-Lizenzierung
		public static string Lic_OnlineKey      { get { return Pick("Lizenzschlüssel (online)", "License key (online)"); } }
		/// <summary>
		/// Shows the expected key shape with X placeholders and states a seven-day offline period.
		/// That period exists only as text here and must match Lic_St_Offline, which repeats the
		/// same seven days.
		/// </summary>
		public static string Lic_OnlineKey_Desc { get { return Pick("Lizenzschlüssel aus der Kauf-E-Mail einfügen (ASP-XXXXX-XXXXX-XXXXX-XXXXX) und mit OK bestätigen. Der Indikator aktiviert sich online und verlängert die Lizenz danach automatisch. Ohne Internet läuft er bis zu 7 Tage weiter.", "Paste the license key from your purchase email (ASP-XXXXX-XXXXX-XXXXX-XXXXX) and confirm with OK. The indicator activates online and renews the license automatically afterwards. Without internet it keeps running for up to 7 days."); } }
		/// <summary>
		/// Action entry in the same "▶ … (click)" form as the other license actions.
		/// </summary>
		public static string Lic_OnlineRemove    { get { return Pick("▶ Online-Lizenz von diesem Rechner entfernen (anklicken)", "▶ Remove online license from this computer (click)"); } }
		/// <summary>
		/// The removal text names both the key and the online license, matching the wording of
		/// Lic_Key_Removed.
		/// </summary>
		public static string Lic_OnlineRemove_Desc { get { return Pick("Entfernt Lizenzschlüssel und Online-Lizenz von diesem Rechner (z. B. vor einem Rechnerwechsel).", "Removes the license key and online license from this computer (e.g. before moving to another computer)."); } }

		// Lizenz-Meldungen (LicenseFileReader, LicenseKey). {0} = Datum yyyy-MM-dd (UTC).
		public static string Lic_St_None        { get { return Pick("Keine Lizenz auf diesem Rechner.", "No license on this computer."); } }
		/// <summary>
		/// Has no placeholder, unlike Lic_St_FullUntil. Passing it through string.Format with a
		/// date argument does no harm, because surplus arguments are ignored.
		/// </summary>
		public static string Lic_St_Full        { get { return Pick("Lizenz gültig.", "License valid."); } }
		/// <summary>
		/// Contains {0}. Calling string.Format on it with no argument throws a FormatException, and
		/// showing it unformatted displays the literal {0}.
		/// </summary>
		public static string Lic_St_FullUntil   { get { return Pick("Lizenz gültig bis {0}.", "License valid until {0}."); } }
		/// <summary>
		/// Same single-placeholder pattern as Lic_St_FullUntil. FullUntil, Trial and Online each
		/// take exactly one argument at index 0.
		/// </summary>
		public static string Lic_St_Trial       { get { return Pick("Testlizenz gültig bis {0}.", "Trial license valid until {0}."); } }
		/// <summary>
		/// Also promises automatic renewal, which this class does not perform; it only returns the
		/// sentence.
		/// </summary>
		public static string Lic_St_Online      { get { return Pick("Online-Lizenz aktiv (gültig bis {0}, verlängert sich automatisch).", "Online license active (valid until {0}, renews automatically)."); } }
		/// <summary>
		/// Has no placeholder; the seven days are fixed in both literals. A different period means
		/// editing this text and Lic_OnlineKey_Desc together.
		/// </summary>
		public static string Lic_St_Offline     { get { return Pick("Online-Lizenz: seit über 7 Tagen keine Verbindung zum Lizenzserver.", "Online license: no contact with the license server for more than 7 days."); } }
		/// <summary>
		/// Ends with a colon and a space in both languages, so a caller can append the failure
		/// detail directly.
		/// </summary>
		public static string Lic_St_ReadFailed  { get { return Pick("Lizenzordner nicht lesbar: ", "License folder not readable: "); } }
		public static string Lic_Imported       { get { return Pick("Lizenz importiert.", "License imported."); } }
		/// <summary>
		/// Missing, Malformed, Signature, Product, Device and Expired form one family of check
		/// failures. Each is a complete sentence with no placeholder.
		/// </summary>
		public static string Lic_Err_Missing    { get { return Pick("Lizenzdatei nicht gefunden.", "License file not found."); } }
		public static string Lic_Err_Malformed  { get { return Pick("Lizenzdatei beschädigt oder im falschen Format.", "License file damaged or in the wrong format."); } }
		public static string Lic_Err_Signature  { get { return Pick("Signatur ungültig – die Lizenz stammt nicht vom Hersteller.", "Invalid signature – the license was not issued by the vendor."); } }
		/// <summary>
		/// Names the product literally in both languages, so a rename needs both literals changed.
		/// </summary>
		public static string Lic_Err_Product    { get { return Pick("Die Lizenz gilt nicht für NORSAREL.", "The license is not for NORSAREL."); } }
		public static string Lic_Err_Device     { get { return Pick("Die Lizenz gilt für einen anderen Rechner.", "The license is for another computer."); } }
		public static string Lic_Err_Expired    { get { return Pick("Die Lizenz ist abgelaufen.", "The license has expired."); } }
		/// <summary>
		/// Prefix form like Lic_St_ReadFailed: a trailing colon and space, with the detail appended
		/// by the caller. It covers both reading and saving.
		/// </summary>
		public static string Lic_Err_File       { get { return Pick("Lizenzdatei nicht lesbar oder nicht speicherbar: ", "License file could not be read or saved: "); } }
		/// <summary>
		/// Repeats the key shape from Lic_OnlineKey_Desc; if the accepted format changes, both
		/// texts need the same edit.
		/// </summary>
		public static string Lic_Key_Format     { get { return Pick("Ungültiger Lizenzschlüssel – erwartet ASP-XXXXX-XXXXX-XXXXX-XXXXX.", "Invalid license key – expected ASP-XXXXX-XXXXX-XXXXX-XXXXX."); } }
		public static string Lic_Key_Refused    { get { return Pick("Der Lizenzserver hat den Lizenzschlüssel abgelehnt.", "The license server refused the license key."); } }
		/// <summary>
		/// Tells the user the key is kept and activation is retried. This class only returns the
		/// sentence and performs no retry.
		/// </summary>
		public static string Lic_Key_NoServer   { get { return Pick("Lizenzserver nicht erreichbar. Der Schlüssel ist gespeichert, die Aktivierung wird automatisch wiederholt.", "License server not reachable. The key is saved, activation is retried automatically."); } }
		public static string Lic_Key_Activated  { get { return Pick("Online-Lizenz aktiviert.", "Online license activated."); } }
		/// <summary>
		/// Wording mirrors Lic_OnlineRemove_Desc, so the confirmation names the same two items the
		/// action promised to remove.
		/// </summary>
		public static string Lic_Key_Removed    { get { return Pick("Lizenzschlüssel und Online-Lizenz entfernt.", "License key and online license removed."); } }

		// Enum-Anzeigenamen
		public static string E_Session_Full   { get { return Pick("Ganze Session", "Whole session"); } }
		/// <summary>
		/// Display names for the two session modes. P_SessionMode_Desc describes the same pair:
		/// whole session and free time window.
		/// </summary>
		public static string E_Session_Window { get { return Pick("Zeitfenster", "Time window"); } }

		/// <summary>
		/// First of three zone-formation names. ZoneMode_d explains all three in these words, so
		/// renaming one requires a matching change to that description.
		/// </summary>
		public static string E_Zone_Sofort    { get { return Pick("Sofort", "Immediate"); } }
		public static string E_Zone_Vorlaeufig { get { return Pick("Vorläufig", "Provisional"); } }
		/// <summary>
		/// Third zone-formation choice. Its German wording matches the "NachFolgeperiode" label
		/// used inside ZoneMode_d.
		/// </summary>
		public static string E_Zone_NachFolge { get { return Pick("Nach Folgeperiode", "After next period"); } }

		/// <summary>
		/// Two extension targets, described together in ExtendMode_d: the current candle versus the
		/// right chart edge.
		/// </summary>
		public static string E_Ext_Bar        { get { return Pick("Bis aktueller Bar", "To current bar"); } }
		public static string E_Ext_Rand       { get { return Pick("Bis rechter Rand", "To right edge"); } }

		/// <summary>
		/// The two zone-break choices. BreakMode_d says how each decides a break; only period close
		/// separates violated from broken.
		/// </summary>
		public static string E_Brk_Periode    { get { return Pick("Periodenschluss", "Period close"); } }
		public static string E_Brk_Minute     { get { return Pick("Minutenschluss", "Minute close"); } }

		/// <summary>
		/// Four corner names: the top pair, then the bottom pair, with left before right in each.
		/// </summary>
		public static string E_Pos_OL         { get { return Pick("Oben links", "Top left"); } }
		public static string E_Pos_OR         { get { return Pick("Oben rechts", "Top right"); } }
		public static string E_Pos_UL         { get { return Pick("Unten links", "Bottom left"); } }
		public static string E_Pos_UR         { get { return Pick("Unten rechts", "Bottom right"); } }

		// Zeitformat
		public static string E_Time_Auto      { get { return Pick("Automatisch (Windows)", "Automatic (Windows)"); } }
		/// <summary>
		/// The 24-hour and 12-hour names use one sample time, 14:05 and 2:05 PM, so the two labels
		/// show the same clock time in each format.
		/// </summary>
		public static string E_Time_24        { get { return Pick("24-Stunden (14:05)", "24-hour (14:05)"); } }
		public static string E_Time_12        { get { return Pick("12-Stunden (2:05 PM)", "12-hour (2:05 PM)"); } }

		/// <summary>
		/// Label of the time-format setting whose three choices are the E_Time_ names above.
		/// </summary>
		public static string TimeDisplay      { get { return Pick("Uhrzeit-Format", "Time format"); } }
		public static string TimeDisplay_d    { get { return Pick("Format der vom Indikator gezeichneten Uhrzeiten (Zonen-Labels, Panel). \u201eAutomatisch\u201c folgt dem Windows-Format wie der Chart. Die Zeit-Eingabefelder unten nutzen den NT-eigenen Editor und folgen immer dem System.", "Format of the times drawn by the indicator (zone labels, panel). 'Automatic' follows the Windows format like the chart. The time input fields below use NinjaTrader's own editor and always follow the system."); } }

		// Session
		public static string P_SessionMode    { get { return Pick("Session-Modus", "Session mode"); } }
		/// <summary>
		/// Contrasts the chart's trading-hours template with a freely chosen window, matching the
		/// two E_Session_ names.
		/// </summary>
		public static string P_SessionMode_Desc { get { return Pick("Ganze Session laut Trading-Hours-Template des Charts oder freies Zeitfenster", "Whole session per the chart trading-hours template, or a free time window"); } }
		public static string WindowStart      { get { return Pick("Fenster Start (nur Zeitfenster)", "Window start (Time window only)"); } }
		/// <summary>
		/// Start and end are in the platform's own time, which the text calls German time. The RTH,
		/// Asia and open-range settings instead use New York or Tokyo time.
		/// </summary>
		public static string WindowStart_d    { get { return Pick("Gilt nur im Modus Zeitfenster. Deutsche Zeit (NinjaTrader-Zeit)", "Applies only in Time window mode. German time (NinjaTrader time)"); } }
		public static string WindowEnd        { get { return Pick("Fenster Ende (nur Zeitfenster)", "Window end (Time window only)"); } }
		/// <summary>
		/// An end earlier than the start wraps past midnight. For example, a start of 22:00 and an
		/// end of 02:00 cover four hours across the date change.
		/// </summary>
		public static string WindowEnd_d      { get { return Pick("Gilt nur im Modus Zeitfenster. Deutsche Zeit. Ende vor Start = über Mitternacht", "Applies only in Time window mode. German time. End before start = over midnight"); } }
		public static string RthStartEt       { get { return Pick("RTH Start (New Yorker Zeit)", "RTH start (New York time)"); } }
		/// <summary>
		/// Given in New York time and converted including daylight saving. New York and German time
		/// are usually six hours apart, so the 09:30 default is 15:30 German time for most of the
		/// year.
		/// </summary>
		public static string RthStartEt_d     { get { return Pick("US-Cash-Open in ET, Standard 09:30. Umrechnung in die NinjaTrader-Zeit inkl. Zeitumstellung automatisch", "US cash open in ET, default 09:30. Conversion to NinjaTrader time incl. DST automatic"); } }
		public static string RthEndEt         { get { return Pick("RTH Ende (New Yorker Zeit)", "RTH end (New York time)"); } }
		/// <summary>
		/// With the 16:15 default end and the 09:30 default start, the RTH part spans 6 h 45 min.
		/// </summary>
		public static string RthEndEt_d       { get { return Pick("Ende des RTH-Teilprofils im 24h-Chart in ET, Standard 16:15 wie das Template 'CME US Index Futures RTH'", "End of the RTH sub-profile in the 24h chart in ET, default 16:15 like the 'CME US Index Futures RTH' template"); } }
		/// <summary>
		/// Period length in minutes. Settings that count periods depend on it: with 30-minute
		/// periods, two IB periods cover one hour.
		/// </summary>
		public static string PeriodMinutes    { get { return Pick("TPO-Periode (Min)", "TPO period (min)"); } }
		public static string TicksPerRow      { get { return Pick("Ticks pro Zeile (0 = Auto)", "Ticks per row (0 = auto)"); } }
		/// <summary>
		/// Zero is a valid value meaning an automatic per-instrument choice, so the setting's range
		/// must admit 0. Both languages list the same per-instrument tick counts.
		/// </summary>
		public static string TicksPerRow_d    { get { return Pick("Standard 4. Auto (0): NQ 20, ES 4, RTY 5 Ticks", "Default 4. Auto (0): NQ 20, ES 4, RTY 5 ticks"); } }

		// Profil
		public static string ValueAreaPercent { get { return Pick("Value Area %", "Value Area %"); } }
		public static string MinTailRows      { get { return Pick("Tail min. Zeilen", "Tail min. rows"); } }
		/// <summary>
		/// Per the text, a tail needs at least this many single-TPO rows at the extreme. With a
		/// minimum of 2, one single row counts as a poor high or low, and two rows form a tail.
		/// </summary>
		public static string MinTailRows_d    { get { return Pick("Mindestanzahl Single-TPO-Zeilen am Extrem für einen Tail. Weniger (ab 1) = Poor High/Low", "Minimum number of single-TPO rows at the extreme for a Tail. Fewer (from 1) = Poor High/Low"); } }
		public static string IgnoreLastPeriodTails { get { return Pick("Tails der letzten Periode ignorieren", "Ignore last period tails"); } }
		/// <summary>
		/// Excludes single prints that come only from the last or still-running period, so a tail
		/// made by the newest letter alone does not count.
		/// </summary>
		public static string IgnoreLastPeriodTails_d { get { return Pick("Single Prints, die nur aus der letzten (bzw. laufenden) Periode stammen, gelten nicht als Tail", "Single Prints that come only from the last (or current) period do not count as a Tail"); } }
		public static string MinSinglePrintRows { get { return Pick("Single Prints min. Zeilen", "Single Prints min. rows"); } }
		public static string MinLedgePeriods  { get { return Pick("Ledge min. Perioden", "Ledge min. periods"); } }
		/// <summary>
		/// Per the text, with a minimum of 2, two consecutive periods sharing the same high already
		/// form a ledge.
		/// </summary>
		public static string MinLedgePeriods_d { get { return Pick("Mindestanzahl aufeinanderfolgender Perioden mit identischem Hoch/Tief", "Minimum number of consecutive periods with identical high/low"); } }
		public static string StrongLedgePeriods { get { return Pick("Starke Ledge ab Perioden", "Strong Ledge from periods"); } }
		/// <summary>
		/// Works with MinLedgePeriods: ledges from that minimum up to one below this value are
		/// drawn normally, and from this value on they are drawn thicker.
		/// </summary>
		public static string StrongLedgePeriods_d { get { return Pick("Ab dieser Anzahl wird die Ledge dicker gezeichnet", "From this count the Ledge is drawn thicker"); } }
		public static string MinHiddenTailRows { get { return Pick("Hidden Tail min. freie Zeilen", "Hidden Tail min. free rows"); } }
		/// <summary>
		/// Counts rows at a period's end that neither the preceding nor the following period
		/// reached.
		/// </summary>
		public static string MinHiddenTailRows_d { get { return Pick("Mindestanzahl Zeilen am Periodenende ohne Vorgänger- und Nachfolgeperiode", "Minimum rows at the period end without a preceding and following period"); } }
		public static string MinSpikeRows      { get { return Pick("Spike min. Zeilen", "Spike min. rows"); } }
		/// <summary>
		/// Reference codes like the one at the start of this description are kept verbatim in both
		/// languages; only the prose after the colon is translated.
		/// </summary>
		public static string MinSpikeRows_d    { get { return Pick("V2-D02: Tail nur aus der letzten Periode, Mindestgröße wie BT/ST", "V2-D02: Tail only from the last period, minimum size like BT/ST"); } }
		public static string IbPeriods         { get { return Pick("IB-Perioden", "IB periods"); } }
		/// <summary>
		/// The default of A plus B means two periods, so with 30-minute periods the IB covers the
		/// first hour from the IB/open reference.
		/// </summary>
		public static string IbPeriods_d       { get { return Pick("V2-D06: Initial Balance = erste Perioden ab IB/Open-Bezug (Standard A + B)", "V2-D06: Initial Balance = first periods from the IB/Open reference (default A + B)"); } }
		public static string NakedLookbackSessions { get { return Pick("Naked-Levels: Sessions zurück (0 = alle)", "Naked levels: sessions back (0 = all)"); } }
		/// <summary>
		/// Zero means no limit, counting all loaded sessions. A positive value n hides POC, VAH and
		/// VAL of sessions more than n back.
		/// </summary>
		public static string NakedLookbackSessions_d { get { return Pick("0 = alle geladenen Sessions. Sonst werden POC/VAH/VAL älterer Sessions nicht mehr angezeigt", "0 = all loaded sessions. Otherwise POC/VAH/VAL of older sessions are no longer shown"); } }

		// Marken
		public static string ToleranceNQ      { get { return Pick("Toleranz NQ/MNQ (Ticks)", "Tolerance NQ/MNQ (ticks)"); } }
		/// <summary>
		/// The four tolerance texts each give an at-the-mark distance in ticks for one instrument
		/// family. The last one covers every instrument outside the first three.
		/// </summary>
		public static string ToleranceNQ_d    { get { return Pick("V2 Frage 7: Abstand 'an der Marke'", "V2 question 7: distance 'at the mark'"); } }
		public static string ToleranceES      { get { return Pick("Toleranz ES/MES (Ticks)", "Tolerance ES/MES (ticks)"); } }
		public static string ToleranceRTY     { get { return Pick("Toleranz RTY/M2K (Ticks)", "Tolerance RTY/M2K (ticks)"); } }
		public static string ToleranceOther   { get { return Pick("Toleranz andere (Ticks)", "Tolerance other (ticks)"); } }
		public static string ClusterMinLevels { get { return Pick("Levels-Cluster min. Levels", "Levels cluster min. levels"); } }
		/// <summary>
		/// At or above this count of naked marks inside the tail zone the label gets two stars;
		/// below it, one star.
		/// </summary>
		public static string ClusterMinLevels_d { get { return Pick("V5-D04: ab so vielen naked Marken in der Tail-Zone = ** (sonst *)", "V5-D04: from this many naked marks in the Tail zone = ** (otherwise *)"); } }
		public static string DoubleTailMinRows { get { return Pick("Doppeltes Tail min. Zeilen", "Double Tail min. rows"); } }
		/// <summary>
		/// Counts the free rows at the extreme of the later of two periods inside the tail zone.
		/// </summary>
		public static string DoubleTailMinRows_d { get { return Pick("V5-D03: freie Zeilen am Extrem der späteren Periode in der Tail-Zone", "V5-D03: free rows at the extreme of the later period in the Tail zone"); } }

		// Berge
		public static string BergSmoothRows    { get { return Pick("Berg: Glättung (Zeilen)", "Mountain: smoothing (rows)"); } }
		/// <summary>
		/// The width in rows of a moving average over the per-row TPO count, applied before cores
		/// and valleys are judged.
		/// </summary>
		public static string BergSmoothRows_d  { get { return Pick("V7-D01: gleitender Mittelwert der TPO-Zahl", "V7-D01: moving average of the TPO count"); } }
		public static string BergCorePercent   { get { return Pick("Berg: Kern-Schwelle %", "Mountain: core threshold %"); } }
		/// <summary>
		/// With 60 % and a local peak of 10 TPOs, rows holding 6 or more belong to the core.
		/// </summary>
		public static string BergCorePercent_d { get { return Pick("V7-D01: Kern = Zeilen >= x % der lokalen Spitze", "V7-D01: core = rows >= x % of the local peak"); } }
		public static string BergValleyPercent { get { return Pick("Berg: Tal-Schwelle %", "Mountain: valley threshold %"); } }
		/// <summary>
		/// A valley splits two mountains when its count is at most this share of the smaller peak.
		/// With 40 % and peaks of 10 and 8, a dip to 3 splits them (3 ≤ 3.2), but a dip to 4 does
		/// not.
		/// </summary>
		public static string BergValleyPercent_d { get { return Pick("V7-D01: Tal zwischen zwei Bergen <= x % der kleineren Spitze", "V7-D01: valley between two mountains <= x % of the smaller peak"); } }
		public static string BergMinPeriods    { get { return Pick("Berg: min. Perioden im Kern", "Mountain: min. periods in core"); } }
		/// <summary>
		/// Per the text, a core that spans only two periods does not qualify as a mountain.
		/// </summary>
		public static string BergMinPeriods_d  { get { return Pick("V7-D01: zwei Buchstaben sind kein Berg", "V7-D01: two letters are not a mountain"); } }
		public static string BergRelevance     { get { return Pick("Berg-Relevanz % vom POC", "Mountain relevance % of POC"); } }
		/// <summary>
		/// With 50 % and a POC row of 12 TPOs, a mountain needs a peak of at least 6. The mountain
		/// holding the POC qualifies whatever its share.
		/// </summary>
		public static string BergRelevance_d   { get { return Pick("Spitze des Bergs mindestens dieser Anteil der POC-Zeile; POC-Berg immer relevant (NORSARELCoreSignals)", "Peak of the mountain at least this share of the POC row; POC mountain always relevant (NORSARELCoreSignals)"); } }

		public static string BergAcceptPeriods   { get { return Pick("Berg: Akzeptanz Perioden", "Mountain: acceptance periods"); } }
		/// <summary>
		/// The first run of this many period closes beyond the mountain switches its role; a second
		/// such run ends it.
		/// </summary>
		public static string BergAcceptPeriods_d { get { return Pick("So viele Periodenschlüsse jenseits = Bruch (Rollenwechsel); zweiter Bruch = Ende", "This many period closes beyond = break (role change); second break = end"); } }
		public static string BergTestsConfirm    { get { return Pick("Berg: Tests für bestätigt", "Mountain: tests to confirm"); } }
		public static string BreakoutMinPercent   { get { return Pick("Ausbruch min. % der Berghöhe", "Breakout min. % of mountain height"); } }
		/// <summary>
		/// A breakout must move at least this share of the mountain's height, so 100 % means the
		/// full height, with tolerance.
		/// </summary>
		public static string BreakoutMinPercent_d { get { return Pick("V7-D02: 100-%-Ausbruch mit Toleranz", "V7-D02: 100% breakout with tolerance"); } }

		// Zonen anzeigen
		public static string ShowPoc          { get { return Pick("POC anzeigen", "Show POC"); } }
		/// <summary>
		/// Each Show entry labels an on/off display option; only some of them have an _d
		/// description.
		/// </summary>
		public static string ShowValueArea    { get { return Pick("VAH/VAL anzeigen", "Show VAH/VAL"); } }
		public static string ShowTails        { get { return Pick("Buying/Selling Tails anzeigen", "Show Buying/Selling Tails"); } }
		public static string ShowHiddenTails  { get { return Pick("Hidden Buying/Selling Tails anzeigen", "Show Hidden Buying/Selling Tails"); } }
		public static string ShowSinglePrints { get { return Pick("Single Prints anzeigen", "Show Single Prints"); } }
		public static string ShowPoorHighLow  { get { return Pick("Poor High/Low anzeigen", "Show Poor High/Low"); } }
		public static string ShowLedges       { get { return Pick("Ledges anzeigen", "Show Ledges"); } }
		public static string ShowSpikes       { get { return Pick("Spike-Zonen anzeigen", "Show Spike zones"); } }
		/// <summary>
		/// The spike zone is the free part of the last period and, per the text, applies to the
		/// following day rather than to its own session.
		/// </summary>
		public static string ShowSpikes_d     { get { return Pick("V2-D02: freier Teil der letzten Periode, gilt für den Folgetag", "V2-D02: free part of the last period, applies to the following day"); } }
		public static string ShowTradedLevels { get { return Pick("Gehandelte Levels anzeigen", "Show traded levels"); } }
		/// <summary>
		/// When off, levels that have been traded are hidden completely instead of drawn dotted.
		/// </summary>
		public static string ShowTradedLevels_d { get { return Pick("POC/VAH/VAL, die nicht mehr naked sind, gepunktet anzeigen (aus = ausblenden)", "Show POC/VAH/VAL that are no longer naked as dotted (off = hide)"); } }
		public static string ShowDayRefs      { get { return Pick("Open, IB, Vortageshoch/-tief anzeigen", "Show Open, IB, prior day high/low"); } }
		public static string ShowDoubleTails  { get { return Pick("Doppelte Tails anzeigen", "Show Double Tails"); } }
		/// <summary>
		/// The description consists only of codes and short names, so both languages carry the same
		/// text.
		/// </summary>
		public static string ShowDoubleTails_d { get { return Pick("V5-D03: BT2/ST2", "V5-D03: BT2/ST2"); } }
		public static string ShowHiddenSP     { get { return Pick("Versteckte Single Prints anzeigen", "Show hidden Single Prints"); } }
		public static string ShowHiddenSP_d   { get { return Pick("V7-D06: vSPL/vSPS", "V7-D06: vSPL/vSPS"); } }
		public static string ShowBerge        { get { return Pick("Berge anzeigen", "Show Mountains"); } }
		/// <summary>
		/// Mountains are shown as balance areas inside the profile.
		/// </summary>
		public static string ShowBerge_d      { get { return Pick("V7-D01: Balance-Bereiche im Profil", "V7-D01: balance areas in the profile"); } }
		public static string ShowSmallBerge   { get { return Pick("Kleine Berge (grau) anzeigen", "Show small Mountains (grey)"); } }
		/// <summary>
		/// Quotes the BergRelevance label in each language, so renaming that label requires
		/// updating this text too.
		/// </summary>
		public static string ShowSmallBerge_d { get { return Pick("Berge unter 'Berg-Relevanz % vom POC'", "Mountains below 'Mountain relevance % of POC'"); } }
		public static string ShowCoveredBerge { get { return Pick("Überdeckte Berge (grau) anzeigen", "Show covered Mountains (grey)"); } }
		/// <summary>
		/// A grey, covered mountain is an older one overlapped by a more recent relevant mountain.
		/// </summary>
		public static string ShowCoveredBerge_d { get { return Pick("Ältere Berge, die ein jüngerer relevanter Berg überlappt", "Older mountains overlapped by a more recent relevant mountain"); } }

		// Zonenverhalten
		public static string BreakMode        { get { return Pick("Zonenbruch", "Zone break"); } }
		/// <summary>
		/// Period-close mode has two stages: a 1-minute close beyond marks the zone violated, and a
		/// period close beyond marks it broken. Minute-close mode breaks on the first 1-minute
		/// close beyond.
		/// </summary>
		public static string BreakMode_d      { get { return Pick("Periodenschluss: 1-Min-Schluss jenseits = verletzt, Periodenschluss jenseits = gebrochen. Minutenschluss: sofort gebrochen", "Period close: 1-min close beyond = violated, period close beyond = broken. Minute close: broken immediately"); } }
		// v0.8.8: Zonen, die eine Periode komplett durchlaufen hat
		public static string BreakOnTraverse {
			// Written across several lines, but it behaves like the one-line properties: each read
			// calls Pick again.
			get { return Pick("Zone endet beim Durchlaufen", "Zone ends on traverse"); }
		}
		public static string BreakOnTraverse_d {
			// Zone 100–102 ends when a completed period has a low of 99.75 and a high of 102.25,
			// wherever it closed. The text excludes levels, spikes and mountains from this rule.
			get { return Pick("v0.8.8: Zone endet zusätzlich, wenn eine abgeschlossene Periode sie komplett durchlaufen hat (Tief <= Unterkante und Hoch >= Oberkante), egal wo der Schluss liegt. Linien: Periode handelt auf beiden Seiten. Nicht für Levels, Spikes und Berge", "v0.8.8: Zone also ends when a completed period has fully traversed it (low <= lower edge and high >= upper edge), regardless of where the close is. Lines: period trades on both sides. Not for levels, spikes and mountains"); }
		}

		// v0.8.9: kein HBT/HST in einem BT/ST
		public static string NoHiddenFromTails {
			get { return Pick("Hidden Tails aus BT/ST unterdrücken", "Suppress Hidden Tails from BT/ST"); }
		}
		public static string NoHiddenFromTails_d {
			// On means a hidden tail inside a buying or selling tail of the same session is never
			// created, even after that tail breaks. Off means one is created at the same spot once
			// the tail breaks.
			get { return Pick(
				"v0.8.9: An = ein Hidden Tail, der in einem Buying/Selling Tail derselben Session liegt, entsteht nie – auch nicht, nachdem das BT/ST gebrochen ist. Aus = nach dem Bruch des BT/ST wird an derselben Stelle ein HBT/HST angelegt (Verhalten bis v0.8.8)",
				"v0.8.9: On = a Hidden Tail that lies inside a Buying/Selling Tail of the same session never forms - not even after the BT/ST is broken. Off = after the BT/ST breaks, an HBT/HST is created at the same spot (behavior up to v0.8.8)"); }
		}
		public static string ShowDeveloping   { get { return Pick("Laufende Session anzeigen", "Show developing session"); } }
		/// <summary>
		/// Values of the running session are told apart from finished ones by dashed drawing.
		/// </summary>
		public static string ShowDeveloping_d { get { return Pick("Developing-Werte gestrichelt", "Developing values dashed"); } }
		public static string ExtendZones      { get { return Pick("Zonen bis zum Durchbruch verlängern", "Extend zones until breakout"); } }
		public static string ExtendMode       { get { return Pick("Verlängern bis", "Extend until"); } }
		/// <summary>
		/// Explains the two E_Ext_ choices: up to the current candle or up to the right chart edge.
		/// </summary>
		public static string ExtendMode_d     { get { return Pick("BisAktuellerBar: bis zur aktuellen Kerze. BisRechterRand: bis zum rechten Chartrand", "To current bar: up to the current candle. To right edge: up to the right chart edge"); } }
		public static string ZoneMode         { get { return Pick("Zonenbildung", "Zone formation"); } }
		/// <summary>
		/// P is the zone's own period and Q the next one. Immediate mode forms the zone after P,
		/// provisional mode shows it faint with "?" and adjusts it during Q, and after-next-period
		/// mode waits for Q to finish. Single prints wait for Q in every mode.
		/// </summary>
		public static string ZoneMode_d       { get { return Pick("Sofort: Zone entsteht nach ihrer Periode P, ohne Korrektur durch die Folgeperiode Q. Vorläufig: Zone erscheint nach P blass mit '?', wird während Q verkleinert oder entfernt und nach Q bestätigt (Tails, Hidden Tails, Poor High/Low). Single Prints entstehen immer erst nach Q. NachFolgeperiode: Zone entsteht erst, wenn auch Q abgeschlossen ist.", "Immediate: zone forms after its period P, without correction by the following period Q. Provisional: zone appears after P faint with '?', is shrunk or removed during Q and confirmed after Q (Tails, Hidden Tails, Poor High/Low). Single Prints always form only after Q. After next period: zone forms only once Q is also complete."); } }
		public static string KeepTestedZones  { get { return Pick("Durchbrochene Zonen behalten", "Keep broken zones"); } }
		/// <summary>
		/// When on, a broken zone stays visible but stops at the breakout candle; when off, it
		/// disappears.
		/// </summary>
		public static string KeepTestedZones_d { get { return Pick("Durchbrochene Zonen enden an der Durchbruchkerze statt zu verschwinden", "Broken zones end at the breakout candle instead of disappearing"); } }

		// Bias-Panel
		public static string ShowPanel        { get { return Pick("Bias-Panel anzeigen", "Show Bias panel"); } }
		public static string PanelDetailed    { get { return Pick("Alle Stufen anzeigen", "Show all stages"); } }
		/// <summary>
		/// When off, the panel shows only the result, notes and zones instead of stages 1 to 5 with
		/// their status.
		/// </summary>
		public static string PanelDetailed_d  { get { return Pick("Stufen 1–5 einzeln mit Status (sonst nur Ergebnis, Hinweise, Zonen)", "Stages 1-5 individually with status (otherwise only result, notes, zones)"); } }
		public static string PanelPosition    { get { return Pick("Position", "Position"); } }
		public static string PanelFontSize    { get { return Pick("Schriftgröße", "Font size"); } }
		public static string VaTrendEarly    { get { return Pick("VA-Trend vor der RTH-IB", "VA trend before RTH IB"); } }
		/// <summary>
		/// Evaluating stage 4 after the session's first IB periods marks the result provisional;
		/// when off, stage 4 waits for the RTH IB to close.
		/// </summary>
		public static string VaTrendEarly_d  { get { return Pick("Stufe 4 schon nach den ersten IB-Perioden der Session bewerten (im 24h-Chart z. B. für den Morgen, als vorläufig markiert). Aus: erst ab Schluss der RTH-IB", "Evaluate stage 4 already after the first IB periods of the session (in the 24h chart e.g. for the morning, marked as provisional). Off: only from the close of the RTH IB"); } }
		public static string HighlightSearchZones  { get { return Pick("Long/Short-Zone im Chart hervorheben", "Highlight Long/Short zone in chart"); } }
		/// <summary>
		/// Zones that follow the bias get a thick border in the long or short color. Zones against
		/// the bias get a dashed border and no fill.
		/// </summary>
		public static string HighlightSearchZones_d { get { return Pick("v0.9.1: die Zonen aus \u201eLong suchen\u201c/\u201eShort suchen\u201c mit dickem Rand in Long-/Shortfarbe; gestrichelt ohne Füllung, wenn gegen den Bias", "v0.9.1: the zones from 'Look for Long'/'Look for Short' with a thick border in Long/Short color; dashed without fill when against the bias"); } }
		public static string HighlightWidth        { get { return Pick("Hervorhebung Randstärke (px)", "Highlight border width (px)"); } }
		public static string HighlightFillOpacity  { get { return Pick("Hervorhebung Füllung (%)", "Highlight fill (%)"); } }
		/// <summary>
		/// At 0 % there is no extra fill and only the highlight border is drawn.
		/// </summary>
		public static string HighlightFillOpacity_d { get { return Pick("0 = keine zusätzliche Füllung", "0 = no additional fill"); } }
		/// <summary>
		/// The German label uses escaped typographic quotes and a single ellipsis character; the
		/// English uses straight quotes and three dots.
		/// </summary>
		public static string HighlightLabel        { get { return Pick("Hervorhebung Label \u201eLONG/SHORT seit …\u201c", "Highlight label 'LONG/SHORT since ...'"); } }
		public static string LongBrush        { get { return Pick("Farbe Long", "Color Long"); } }
		public static string ShortBrush       { get { return Pick("Farbe Short", "Color Short"); } }
		public static string BalanceBrush     { get { return Pick("Farbe Balance", "Color Balance"); } }
		/// <summary>
		/// One color serves both neutral and against-bias display, so the two cases cannot be told
		/// apart by color.
		/// </summary>
		public static string NeutralBrush     { get { return Pick("Farbe Neutral / gegen Bias", "Color Neutral / against bias"); } }
		public static string ShowLabels       { get { return Pick("Labels an Zonen anzeigen", "Show labels on zones"); } }
		public static string ZoneLabelBornTime { get { return Pick("Entstehungszeit im Zonen-Label", "Birth time in zone label"); } }
		/// <summary>
		/// The birth time is the close of the period that detected the zone. A date is added only
		/// when that day differs from the label's date, and POC, VAH and VAL never show it.
		/// </summary>
		public static string ZoneLabelBornTime_d { get { return Pick("v1.1.1: Uhrzeit, zu der die Zone entstanden ist (Schluss der Periode, mit der sie erkannt wurde), hinter dem Label, z. B. \u201eBT 28.10. 10:30\u201c. Mit Datum, wenn der Entstehungstag vom Datum im Label abweicht. Nicht bei POC/VAH/VAL", "v1.1.1: time at which the zone formed (close of the period it was detected with), after the label, e.g. 'BT 28.10. 10:30'. With date when the birth day differs from the date in the label. Not for POC/VAH/VAL"); } }
		public static string AreaOpacity      { get { return Pick("Deckkraft Zonen %", "Zone opacity %"); } }
		public static string LineWidth        { get { return Pick("Linienstärke", "Line width"); } }
		/// <summary>
		/// The color labels from here on follow the pattern "Farbe X" / "Color X", each naming the
		/// zone type its brush is for.
		/// </summary>
		public static string PocBrush         { get { return Pick("Farbe POC", "Color POC"); } }
		public static string ValueAreaBrush   { get { return Pick("Farbe VAH/VAL", "Color VAH/VAL"); } }
		public static string BuyingTailBrush  { get { return Pick("Farbe Buying Tail", "Color Buying Tail"); } }
		public static string SellingTailBrush { get { return Pick("Farbe Selling Tail", "Color Selling Tail"); } }
		public static string HiddenBuyingTailBrush  { get { return Pick("Farbe Hidden Buying Tail", "Color Hidden Buying Tail"); } }
		public static string HiddenSellingTailBrush { get { return Pick("Farbe Hidden Selling Tail", "Color Hidden Selling Tail"); } }
		public static string SinglePrintLongBrush   { get { return Pick("Farbe Single Print Long", "Color Single Print Long"); } }
		public static string SinglePrintShortBrush  { get { return Pick("Farbe Single Print Short", "Color Single Print Short"); } }
		public static string PoorHighLowBrush { get { return Pick("Farbe Poor High/Low", "Color Poor High/Low"); } }
		public static string LedgeBrush       { get { return Pick("Farbe Ledge", "Color Ledge"); } }
		public static string SpikeBrush       { get { return Pick("Farbe Spike", "Color Spike"); } }
		public static string DayRefBrush      { get { return Pick("Farbe Open / Vortageshoch/-tief", "Color Open / prior day high/low"); } }
		public static string IbBrush          { get { return Pick("Farbe Initial Balance", "Color Initial Balance"); } }
		/// <summary>
		/// Four mountain colors: balance, support, resistance, and one shared by small and covered
		/// mountains.
		/// </summary>
		public static string BergBrush        { get { return Pick("Farbe Berg Balance", "Color Mountain Balance"); } }
		public static string BergSupportBrush { get { return Pick("Farbe Berg Support", "Color Mountain Support"); } }
		public static string BergResistBrush  { get { return Pick("Farbe Berg Widerstand", "Color Mountain Resistance"); } }
		public static string BergSmallBrush   { get { return Pick("Farbe Berg klein / überdeckt", "Color Mountain small / covered"); } }

		// v0.9.2: Referenzlevels für das 24h-Chart
		public static string ShowRthLevels    { get { return Pick("RTH-Levels (24h-Chart)", "RTH levels (24h chart)"); } }
		/// <summary>
		/// RTH values carry an r prefix, count as marks, and are tracked as naked in the same way
		/// as the session POC, VAH and VAL.
		/// </summary>
		public static string ShowRthLevels_d  { get { return Pick("rPOC/rVAH/rVAL des RTH-Teils jeder Session anzeigen und als Marke zählen (naked wie POC/VAH/VAL)", "Show rPOC/rVAH/rVAL of the RTH part of each session and count as a mark (naked like POC/VAH/VAL)"); } }
		public static string PrevExtremesAsMark { get { return Pick("Vortageshoch/-tief als Marke", "Prior day high/low as mark"); } }
		/// <summary>
		/// The prior session's high and low, and in the 24h chart the prior-day RTH high and low,
		/// count as marks for tail-at-mark.
		/// </summary>
		public static string PrevExtremesAsMark_d { get { return Pick("Hoch/Tief der Vorsession und (24h-Chart) der Vortages-RTH zählen als Marke für Tail an Marke", "High/low of the prior session and (24h chart) of the prior-day RTH count as a mark for Tail at mark"); } }
		public static string ShowOvernight    { get { return Pick("Overnight-Hoch/-Tief", "Overnight high/low"); } }
		/// <summary>
		/// The overnight high and low are taken before the RTH open and serve as a line and mark
		/// only from the RTH open on.
		/// </summary>
		public static string ShowOvernight_d  { get { return Pick("24h-Chart: Hoch/Tief vor dem RTH-Open, ab RTH-Open als Linie und Marke", "24h chart: high/low before the RTH open, from RTH open as a line and mark"); } }

		// v0.9.3: Asia-Range
		public static string ShowAsiaRange    { get { return Pick("Asia-Range anzeigen", "Show Asia range"); } }
		/// <summary>
		/// The Asia range applies only in the 24h chart and appears both as lines and in the panel.
		/// </summary>
		public static string ShowAsiaRange_d  { get { return Pick("24h-Chart: Hoch/Tief von Asia-Start bis Asia-Ende als Linien und im Panel", "24h chart: high/low from Asia start to Asia end as lines and in the panel"); } }
		public static string AsiaStartEt      { get { return Pick("Asia Start (New Yorker Zeit)", "Asia start (New York time)"); } }
		/// <summary>
		/// New York and German time are usually six hours apart, so 18:00 ET is midnight German
		/// time for most of the year.
		/// </summary>
		public static string AsiaStartEt_d    { get { return Pick("Standard 18:00 ET = Globex-Open", "Default 18:00 ET = Globex open"); } }
		public static string AsiaEndJst       { get { return Pick("Asia Ende (Tokioter Zeit)", "Asia end (Tokyo time)"); } }
		/// <summary>
		/// Tokyo stays at UTC+9 all year, so 11:30 JST is 02:30 UTC. That is 04:30 in German summer
		/// time (UTC+2) and 03:30 in winter time (UTC+1), as stated.
		/// </summary>
		public static string AsiaEndJst_d     { get { return Pick("Standard 11:30 JST = Mittagspause Tokio (deutsche Sommerzeit 04:30, Winterzeit 03:30)", "Default 11:30 JST = Tokyo lunch break (German summer time 04:30, winter time 03:30)"); } }
		public static string AsiaAsMark       { get { return Pick("Asia-Hoch/-Tief als Marke", "Asia high/low as mark"); } }
		/// <summary>
		/// The Asia high and low count only for zones formed after the Asia end, when the range is
		/// complete.
		/// </summary>
		public static string AsiaAsMark_d     { get { return Pick("Zählt für Zonen, die nach dem Asia-Ende entstehen", "Counts for zones that form after the Asia end"); } }

		// v0.9.4: Europa-Range
		public static string ShowEuropeRange  { get { return Pick("Europa-Range anzeigen", "Show Europe range"); } }
		/// <summary>
		/// The Europe range is a note only and takes no part in the bias stages.
		/// </summary>
		public static string ShowEuropeRange_d { get { return Pick("24h-Chart: Hoch/Tief der Europa-Range als Linien und im Panel (nur Hinweis, keine Bias-Stufe)", "24h chart: high/low of the Europe range as lines and in the panel (note only, no bias stage)"); } }
		public static string EuropeStart      { get { return Pick("Europa Start (deutsche Zeit)", "Europe start (German time)"); } }
		/// <summary>
		/// With the 10:00 default end, the default Europe window is one hour in German time.
		/// </summary>
		public static string EuropeStart_d    { get { return Pick("MEZ/MESZ, Standard 09:00 (Xetra/London-Open)", "CET/CEST, default 09:00 (Xetra/London open)"); } }
		public static string EuropeEnd        { get { return Pick("Europa Ende (deutsche Zeit)", "Europe end (German time)"); } }
		public static string EuropeEnd_d      { get { return Pick("MEZ/MESZ, Standard 10:00", "CET/CEST, default 10:00"); } }
		public static string EuropeAsMark    { get { return Pick("Europa-Hoch/-Tief als Marke", "Europe high/low as mark"); } }
		/// <summary>
		/// Like the Asia range, it counts only for zones formed after the range's end.
		/// </summary>
		public static string EuropeAsMark_d  { get { return Pick("v0.9.7: zählt für Zonen, die nach dem Europa-Ende entstehen", "v0.9.7: counts for zones that form after the Europe end"); } }

		// v0.9.7: Open Range
		public static string ShowOpenRange    { get { return Pick("Open Range anzeigen", "Show Open Range"); } }
		/// <summary>
		/// Unlike the Asia and Europe ranges, the open range applies in both the RTH and the 24h
		/// chart.
		/// </summary>
		public static string ShowOpenRange_d  { get { return Pick("v0.9.7: Hoch/Tief der Open Range als Linien und im Panel (RTH- und 24h-Chart)", "v0.9.7: high/low of the Open Range as lines and in the panel (RTH and 24h chart)"); } }
		public static string OpenRangeMinutes { get { return Pick("Open Range Dauer (Minuten ab RTH-Start)", "Open Range duration (minutes from RTH start)"); } }
		/// <summary>
		/// The start is fixed at RTH start, so only the length is set: 09:30 plus 15 minutes ends
		/// at 09:45 ET, and 30 minutes would end at 10:00. The quoted group name must match
		/// Grp_Session.
		/// </summary>
		public static string OpenRangeMinutes_d { get { return Pick("v0.9.9: beginnt immer am RTH Start (Gruppe 1 \u201eSession & Zeiten\u201c, New Yorker Zeit), Standard 15 Minuten = 09:30–09:45 ET", "v0.9.9: always starts at RTH start (group 1 'Session & Times', New York time), default 15 minutes = 09:30-09:45 ET"); } }
		public static string OpenRangeAsMark  { get { return Pick("Open-Range-Hoch/-Tief als Marke", "Open Range high/low as mark"); } }
		/// <summary>
		/// Like the other ranges, it counts as a mark only for zones formed after the range ends.
		/// </summary>
		public static string OpenRangeAsMark_d { get { return Pick("Zählt für Zonen, die nach dem Ende der Open Range entstehen", "Counts for zones that form after the end of the Open Range"); } }

		/// <summary>
		/// Brush labels for the reference levels and ranges above, one per type, in the same
		/// color-label pattern.
		/// </summary>
		public static string RthLevelBrush    { get { return Pick("Farbe RTH-Levels", "Color RTH levels"); } }
		public static string OvernightBrush   { get { return Pick("Farbe Overnight", "Color Overnight"); } }
		public static string AsiaBrush        { get { return Pick("Farbe Asia-Range", "Color Asia range"); } }
		public static string EuropeBrush      { get { return Pick("Farbe Europa-Range", "Color Europe range"); } }
		public static string OpenRangeBrush   { get { return Pick("Farbe Open Range", "Color Open Range"); } }

		// Alerts
		public static string AlertOnTest      { get { return Pick("Alert bei Durchbruch", "Alert on break"); } }
	}
}
