/*
 * Builds and draws a text panel that sums up the bias, the session ranges and the nearest untested
 * long and short zones. It also handles the chart buttons and clicks that delete a zone or undo
 * the last deletion, and it computes a session profile from per-level period lists: POC, value
 * area, tails, poor highs and lows, ledges, single prints and hidden tails. RebuildPanel first
 * refreshes NearestLongZone and NearestShortZone through FindNearestZone, then stores a fresh
 * PanelLines list, which DrawPanel renders on the next paint. Deletions are pushed onto
 * DeletedZones and popped by UndoLastDelete, and both paths end in RefreshAll, which rebuilds the
 * panel.
 */
#region Using declarations
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using Microsoft.Win32;
using NinjaTrader.Cbi;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using Localization;
#endregion

namespace NinjaTrader.NinjaScript.Indicators.MilaBex
{
	public partial class NORSAREL : NinjaTrader.Gui.NinjaScript.IndicatorRenderBase
	{
		#region Range- & Bias-Hilfen
		/// <summary>
		/// Bias codes map as 1 long, -1 short and 2 balance, and any other value, 0 included, gets
		/// the neutral brush.
		/// </summary>
		private Brush BrushForBias(int dir)
		{
			return dir == 1 ? LongBrush : dir == -1 ? ShortBrush
				: dir == 2 ? BalanceBrush : NeutralBrush;
		}

		private ProfileZone FindNearestZone(bool isLong, double price, out SessionRecord owner)
		{
			// Returns null with a null owner when no zone fits. Long candidates lie wholly below
			// the price and the highest one wins; short candidates lie wholly above it and the
			// lowest one wins. Filled and provisional zones never count.
			owner = null;
			ProfileZone best = null;
			// Comparisons are strict, so when two zones share the best edge, the one met first in
			// session order stays.
			foreach (SessionRecord session in sessions)
			{
				foreach (ProfileZone zone in session.Zones)
				{
					if (zone.IsFilled || zone.IsProvisional)
						continue;

					bool isSinglePrint = zone.Kind == ZoneKind.SinglePrint || zone.Kind == ZoneKind.HiddenSinglePrint;
					// A single print counts by its side, and only in a running session.
					bool longCandidate = zone.Kind == ZoneKind.BuyingTail || zone.Kind == ZoneKind.HiddenBuyingTail || zone.Kind == ZoneKind.DoubleTailLow
						|| (isSinglePrint && zone.IsLong && session.IsRunning);
					bool shortCandidate = zone.Kind == ZoneKind.SellingTail || zone.Kind == ZoneKind.HiddenSellingTail || zone.Kind == ZoneKind.DoubleTailHigh
						|| (isSinglePrint && !zone.IsLong && session.IsRunning);

					// A zone whose top equals the price is not a long candidate. Example: price
					// 100 with long zone tops 95 and 98 gives the 98 zone.
					if (isLong && longCandidate && zone.Top < price && (best == null || zone.Top > best.Top))
					{
						best = zone;
						owner = session;
					}
					if (!isLong && shortCandidate && zone.Bottom > price && (best == null || zone.Bottom < best.Bottom))
					{
						best = zone;
						owner = session;
					}
				}
			}
			return best;
		}

		private void UpdateNearestZones(double price)
		{
			// The owner is discarded here; only the zones are kept.
			SessionRecord owner;
			NearestLongZone = FindNearestZone(true, price, out owner);
			NearestShortZone = FindNearestZone(false, price, out owner);

			// A missing zone counts as id "", so losing or gaining a zone also counts as a change.
			// The change time stamped here later becomes the reference day in FormatZoneLine.
			string longId = NearestLongZone == null ? "" : NearestLongZone.Id;
			string shortId = NearestShortZone == null ? "" : NearestShortZone.Id;
			if (longId != LastLongZoneId)
			{
				LastLongZoneId = longId;
				LongZoneChangedTime = CurrentBarTime;
			}
			if (shortId != LastShortZoneId)
			{
				LastShortZoneId = shortId;
				ShortZoneChangedTime = CurrentBarTime;
			}
		}
		#endregion

		#region Bias-Panel
		private void RebuildPanel(double price)
		{
			// The nearest zones are refreshed even when the panel is hidden, so NearestLongZone
			// and NearestShortZone stay current for other readers.
			UpdateNearestZones(price);
			if (!ShowPanel)
			{
				PanelLines = new List<PanelLine>();
				return;
			}

			// A new list is filled and assigned to PanelLines only at the end. DrawPanel copies
			// the reference once, so it never sees a half-built list.
			List<PanelLine> lines = new List<PanelLine>();
			BiasReport bias = BiasInfo;
			if (currentSession == null)
			{
				lines.Add(new PanelLine { Text = UiText.Localize("NORSAREL – keine laufende Session", "NORSAREL – no running session"), TextBrush = NeutralBrush, IsHeader = true });
				PanelLines = lines;
				return;
			}

			// The lead text is appended only when LeadSetup is above 0.
			string header = "BIAS " + GetBiasName(bias.Bias) + (bias.LeadSetup > 0 ? "  –  " + bias.LeadText : "");
			lines.Add(new PanelLine { Text = header, TextBrush = BrushForBias(bias.Bias), IsHeader = true });
			if (!string.IsNullOrEmpty(bias.FlipText))
				lines.Add(new PanelLine { Text = "   " + bias.FlipText, TextBrush = BrushForBias(bias.Bias) });

			string phase = DescribePhase(currentSession);
			if (phase != null)
				lines.Add(new PanelLine { Text = phase, TextBrush = Brushes.LightGray });

			if (PanelDetailed)
			{
				// SetupTexts and SetupBias are read at indexes 1..5. The setup whose number
				// equals bias.LeadSetup is shown bold.
				for (int setup = 1; setup <= 5; setup++)
				{
					lines.Add(new PanelLine
					{
						Text = string.Format("{0} {1}: {2}", setup, GetSetupName(setup), bias.SetupTexts[setup]),
						TextBrush = bias.SetupBias[setup] != 0 ? BrushForBias(bias.SetupBias[setup]) : NeutralBrush,
						IsHeader = setup == bias.LeadSetup
					});
				}
			}

			// FormatRangeText reports the price's side of the range through rangeBias. A value of
			// 0 keeps the range's own colour; any other value uses the bias brush.
			int rangeBias;
			if (ShowOvernight && currentSession.HasOvernightRange)
			{
				string text = FormatRangeText("Overnight", true, currentSession.SessionBegin, currentSession.RthOpenTime, currentSession.OvernightHigh, currentSession.OvernightLow, price, out rangeBias);
				lines.Add(new PanelLine { Text = text, TextBrush = rangeBias == 0 ? OvernightBrush : BrushForBias(rangeBias) });
			}
			// A range whose high still holds double.MinValue has no price yet and is skipped.
			if (currentSession.HasAsiaRange && currentSession.AsiaHigh != double.MinValue)
			{
				string text = FormatRangeText(UiText.Localize("Asia-Range", "Asia range"), currentSession.IsAsiaComplete, currentSession.AsiaRangeStart, currentSession.AsiaRangeEnd, currentSession.AsiaHigh, currentSession.AsiaLow, price, out rangeBias);
				lines.Add(new PanelLine { Text = text, TextBrush = rangeBias == 0 ? AsiaBrush : BrushForBias(rangeBias) });
			}
			if (currentSession.HasEuropeRange && currentSession.EuropeHigh != double.MinValue)
			{
				string text = FormatRangeText(UiText.Localize("Europa-Range", "Europe range"), currentSession.IsEuropeComplete, currentSession.EuropeRangeStart, currentSession.EuropeRangeEnd, currentSession.EuropeHigh, currentSession.EuropeLow, price, out rangeBias);
				lines.Add(new PanelLine { Text = text, TextBrush = rangeBias == 0 ? EuropeBrush : BrushForBias(rangeBias) });
			}
			if (currentSession.HasOpenRange && currentSession.OpenRangeHigh != double.MinValue)
			{
				string text = FormatRangeText("Open Range", currentSession.IsOpenRangeComplete, currentSession.OpenRangeStart, currentSession.OpenRangeEnd, currentSession.OpenRangeHigh, currentSession.OpenRangeLow, price, out rangeBias);
				lines.Add(new PanelLine { Text = text, TextBrush = rangeBias == 0 ? OpenRangeBrush : BrushForBias(rangeBias) });
			}

			// NoteBias is read at the same index as Notes, so it needs at least as many entries.
			for (int i = 0; i < bias.Notes.Count; i++)
			{
				lines.Add(new PanelLine
				{
					Text = UiText.Localize("Hinweis: ", "Note: ") + bias.Notes[i],
					TextBrush = bias.NoteBias[i] == 0 ? Brushes.White : BrushForBias(bias.NoteBias[i])
				});
			}

			// A line is dimmed to neutral when there is no zone or when the bias points the other
			// way, and in that case its text is marked against bias.
			ProfileZone longZone = NearestLongZone;
			ProfileZone shortZone = NearestShortZone;
			lines.Add(new PanelLine
			{
				Text = FormatZoneLine(UiText.Localize("Long suchen", "Look for Long"), longZone, bias.Bias == -1, LongZoneChangedTime),
				TextBrush = longZone == null || bias.Bias == -1 ? NeutralBrush : LongBrush
			});
			lines.Add(new PanelLine
			{
				Text = FormatZoneLine(UiText.Localize("Short suchen", "Look for Short"), shortZone, bias.Bias == 1, ShortZoneChangedTime),
				TextBrush = shortZone == null || bias.Bias == 1 ? NeutralBrush : ShortBrush
			});
			PanelLines = lines;
		}

		private DateTime GetZoneTime(ProfileZone zone)
		{
			// DateTime.MinValue in CreatedAt means no creation time, so the zone's start time is
			// used instead.
			return zone.CreatedAt != DateTime.MinValue ? zone.CreatedAt : zone.StartTime;
		}

		private static bool Uses12HourClock()
		{
			// TwelveHourCache is negative until the first lookup, then holds 1 or 0. The answer
			// stays cached from then on, including a false left by two failed lookups.
			if (TwelveHourCache >= 0)
				return TwelveHourCache == 1;

			bool twelveHour = false;
			try
			{
				// The Windows user short-time pattern is read first and the current culture's
				// pattern is the fallback. A lowercase "h" means a 12-hour clock, while "HH"
				// patterns use uppercase only.
				string pattern = Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\International", "sShortTime", null) as string;
				if (string.IsNullOrEmpty(pattern))
					pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
				twelveHour = pattern != null && pattern.Contains("h");
			}
			catch
			{
				try
				{
					twelveHour = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("h");
				}
				catch
				{
				}
			}
			TwelveHourCache = twelveHour ? 1 : 0;
			return twelveHour;
		}

		private string FormatTime(DateTime time)
		{
			bool twelveHour;
			switch (TimeDisplay)
			{
				case NORSARELTimeFormat.H24:
					twelveHour = false;
					break;
				case NORSARELTimeFormat.H12:
					twelveHour = true;
					break;
				default:
					twelveHour = Uses12HourClock();
					break;
			}
			// The 12-hour form uses the invariant culture so the marker is AM/PM. Example: 14:05
			// gives "2:05 PM" or, in 24-hour form, "14:05".
			return twelveHour ? time.ToString("h:mm tt", CultureInfo.InvariantCulture) : time.ToString("HH:mm");
		}

		private string FormatZoneTime(ProfileZone zone, DateTime reference)
		{
			DateTime born = GetZoneTime(zone);
			// The "dd.MM. " prefix is added only when the zone was born on a different day from
			// the reference, so same-day zones show just the time.
			return born.Date == reference.Date ? FormatTime(born) : born.ToString("dd.MM. ") + FormatTime(born);
		}

		private string FormatZoneLabel(ProfileZone zone)
		{
			string label = zone.Label;
			// Levels never get a birth time, and neither does a zone whose time is still
			// DateTime.MinValue.
			if (ZoneLabelBornTime && !zone.IsLevel)
			{
				DateTime born = GetZoneTime(zone);
				if (born != DateTime.MinValue)
				{
					string day = born.ToString("dd.MM.");
					// The date is left out when it equals the zone's DayLabel.
					label = label + " " + (day == zone.DayLabel ? FormatTime(born) : day + " " + FormatTime(born));
				}
			}
			return label + (zone.IsViolated ? UiText.Localize(" verl.", " viol.") : "");
		}

		private string FormatZoneLine(string title, ProfileZone zone, bool againstBias, DateTime since)
		{
			if (zone == null)
				return title + UiText.Localize(": keine aktive Zone", ": no active zone");

			// When no change time was recorded yet, the current bar time decides whether the date
			// is shown.
			string born = UiText.Localize("  (entst. ", "  (born ") + FormatZoneTime(zone, since == DateTime.MinValue ? CurrentBarTime : since) + ")";
			return string.Format("{0}: {1} {2}–{3}{4}{5}{6}",
				title,
				zone.Label,
				FormatPrice(zone.Bottom),
				FormatPrice(zone.Top),
				zone.IsViolated ? UiText.Localize(" (verletzt)", " (violated)") : "",
				againstBias ? UiText.Localize("  (gegen Bias)", "  (against bias)") : "",
				born);
		}

		/// <summary>
		/// Every line is measured first so the box's width and total height are known. The
		/// background is drawn next and the text last, each line advancing by its own measured
		/// height.
		/// </summary>
		private void DrawPanel()
		{
			List<PanelLine> lines = PanelLines;
			if (!ShowPanel || lines == null || lines.Count == 0)
				return;

			SimpleFont font = new SimpleFont("Arial", PanelFontSize);
			SimpleFont boldFont = new SimpleFont("Arial", PanelFontSize);
			boldFont.Bold = true;
			SharpDX.DirectWrite.TextFormat format = font.ToDirectWriteTextFormat();
			SharpDX.DirectWrite.TextFormat boldFormat = boldFont.ToDirectWriteTextFormat();
			List<SharpDX.DirectWrite.TextLayout> layouts = new List<SharpDX.DirectWrite.TextLayout>();
			try
			{
				float width = 0f;
				float height = 0f;
				foreach (PanelLine line in lines)
				{
					// Each layout is at most 2000 px wide and three font sizes high. layouts[i]
					// belongs to lines[i], which the drawing loop relies on.
					SharpDX.DirectWrite.TextLayout layout = new SharpDX.DirectWrite.TextLayout(NinjaTrader.Core.Globals.DirectWriteFactory, line.Text, line.IsHeader ? boldFormat : format, 2000f, PanelFontSize * 3f);
					layouts.Add(layout);
					width = Math.Max(width, layout.Metrics.Width);
					height += layout.Metrics.Height;
				}

				float padding = 6f;
				float margin = 8f;
				bool left = PanelPosition == NORSARELPanelPos.ObenLinks || PanelPosition == NORSARELPanelPos.UntenLinks;
				bool top = PanelPosition == NORSARELPanelPos.ObenLinks || PanelPosition == NORSARELPanelPos.ObenRechts;
				// Right-hand panels keep an extra 60 px from the edge, and both vertical positions
				// keep 18 px. Example: panel X 0, W 800 and text width 200 give x = 800 − 200 − 12
				// − 8 − 60 = 520.
				float x = left
					? ChartPanel.X + margin
					: ChartPanel.X + ChartPanel.W - width - 2f * padding - margin - 60f;
				float y = top
					? ChartPanel.Y + margin + 18f
					: ChartPanel.Y + ChartPanel.H - height - 2f * padding - margin - 18f;

				// The DirectX brushes are created against the current RenderTarget on each call
				// and disposed right after use.
				using (SharpDX.Direct2D1.Brush background = Brushes.Black.ToDxBrush(RenderTarget))
				{
					background.Opacity = 0.65f;
					RenderTarget.FillRectangle(new SharpDX.RectangleF(x, y, width + 2f * padding, height + 2f * padding), background);
				}

				float lineY = y + padding;
				for (int i = 0; i < lines.Count; i++)
				{
					using (SharpDX.Direct2D1.Brush textBrush = lines[i].TextBrush.ToDxBrush(RenderTarget))
					{
						RenderTarget.DrawTextLayout(new SharpDX.Vector2(x + padding, lineY), layouts[i], textBrush);
					}
					lineY += layouts[i].Metrics.Height;
				}
			}
			finally
			{
				// The finally block frees the layouts and formats even if a draw call throws.
				foreach (SharpDX.DirectWrite.TextLayout layout in layouts)
					layout.Dispose();
				format.Dispose();
				boldFormat.Dispose();
			}
		}
		#endregion

		#region Buttons & Maus
		private void AttachButtons()
		{
			// ButtonsAttached prevents attaching twice. The work is queued on the chart's
			// dispatcher.
			if (ChartControl == null || ButtonsAttached)
				return;
			ButtonsAttached = true;
			ChartControl.Dispatcher.InvokeAsync(new Action(AttachToChart));
		}

		private void DetachButtons()
		{
			// The flag is cleared at once, before the queued detach runs, so a later AttachButtons
			// call can queue a new attach.
			if (ChartControl == null || !ButtonsAttached)
				return;
			ButtonsAttached = false;
			ChartControl.Dispatcher.InvokeAsync(new Action(DetachFromChart));
		}

		private Button CreateButton(string content, string toolTip)
		{
			// Focusable is false, so a click on these buttons never takes keyboard focus.
			return new Button
			{
				Content = content,
				ToolTip = toolTip,
				Margin = new Thickness(4, 2, 0, 2),
				Padding = new Thickness(6, 0, 6, 0),
				Foreground = Brushes.White,
				Background = Brushes.Transparent,
				BorderBrush = Brushes.Gray,
				Focusable = false
			};
		}

		private void UpdateButtonVisibility()
		{
			// Only DeleteButton is null-checked, so UndoButton must exist whenever DeleteButton
			// does.
			if (OwnerChart == null || DeleteButton == null)
				return;

			bool active = false;
			// The buttons show only while the tab holding this chart control is the selected tab.
			// Hiding them also leaves delete mode.
			foreach (TabItem tab in OwnerChart.MainTabControl.Items)
			{
				ChartTab chartTab = tab.Content as ChartTab;
				if (chartTab != null && chartTab.ChartControl == ChartControl && tab == OwnerChart.MainTabControl.SelectedItem)
					active = true;
			}

			Visibility visibility = active ? Visibility.Visible : Visibility.Collapsed;
			DeleteButton.Visibility = visibility;
			UndoButton.Visibility = visibility;
			if (!active)
				SetDeleteMode(false);
		}

		private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			UpdateButtonVisibility();
		}

		private void SetDeleteMode(bool on)
		{
			IsDeleteMode = on;
			if (DeleteButton != null)
				DeleteButton.Background = on ? Brushes.DarkRed : Brushes.Transparent;
			if (ChartControl != null)
				ChartControl.Cursor = on ? Cursors.Cross : null;
		}

		private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
		{
			SetDeleteMode(!IsDeleteMode);
		}

		private void OnUndoButtonClick(object sender, RoutedEventArgs e)
		{
			SetDeleteMode(false);
			// The undo runs through TriggerCustomEvent, in the NinjaScript event context rather
			// than directly inside the WPF click handler.
			TriggerCustomEvent(OnUndoEvent, null);
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (IsDeleteMode && e.Key == Key.Escape)
			{
				SetDeleteMode(false);
				e.Handled = true;
			}
		}

		private void OnChartMouseDown(object sender, MouseButtonEventArgs e)
		{
			ClickContext click = new ClickContext();
			click.Owner = this;
			// Outside delete mode the click is left unhandled and passes on to the chart.
			if (!IsDeleteMode || ChartControl == null)
				return;

			e.Handled = true;
			Point position = e.GetPosition(ChartControl);
			// The WPF position is converted to device pixels to match ChartPanel and GetXByTime.
			// Delete mode ends after a single click.
			click.Horizontal = ChartingExtensions.ConvertToHorizontalPixels(position.X, ChartControl.PresentationSource);
			click.Vertical = ChartingExtensions.ConvertToVerticalPixels(position.Y, ChartControl.PresentationSource);
			SetDeleteMode(false);
			TriggerCustomEvent(click.Execute, null);
		}

		private void DeleteZoneAt(float x, float y)
		{
			ChartScale scale = PriceScale;
			if (scale == null || ChartControl == null || ChartPanel == null)
				return;

			float rightEdge = ChartPanel.X + ChartPanel.W;
			// Open zones end at the running session's last bar, otherwise at the last session's
			// last bar, otherwise at DateTime.MaxValue.
			DateTime endTime = currentSession != null
				? currentSession.LastBarTime
				: sessions.Count > 0 ? sessions[sessions.Count - 1].Profile.LastBarTime : DateTime.MaxValue;

			// smallest zone under the cursor wins, on a tie the younger one
			ProfileZone hit = null;
			SessionRecord hitSession = null;
			foreach (SessionRecord session in sessions)
			{
				// Only drawn sessions (the running one too) and visible non-level zones can be hit,
				// with 5 px of tolerance.
				if (!session.IsFinal)
					continue;
				foreach (ProfileZone zone in session.Zones)
				{
					if (zone.IsLevel || !IsZoneVisible(zone))
						continue;

					float xStart = ChartControl.GetXByTime(zone.StartTime);
					float xEnd = IsExtendedToRightEdge(zone) ? rightEdge : ChartControl.GetXByTime(GetZoneEndTime(session, zone, endTime));
					// GetYByValue gives smaller y for higher prices, so Top gives the upper pixel
					// edge and Bottom the lower.
					float yLow = scale.GetYByValue(zone.Top);
					float yHigh = scale.GetYByValue(zone.Bottom);
					if (x < xStart - 5f || x > xEnd + 5f || y < yLow - 5f || y > yHigh + 5f)
						continue;

					// size is Top minus Bottom, which is not negative, so the smallest zone ranks
					// first. Half a tick of slack
					// treats sizes that differ only by rounding as equal.
					double size = zone.Top - zone.Bottom;
					// Example with TickSize 0.25: sizes 2.0 and 2.1 differ by 0.1, which is less
					// than 0.125, so they count as equal and the later start wins.
					if (hit == null
						|| size < hit.Top - hit.Bottom - TickSize * 0.5
						|| Math.Abs(size - (hit.Top - hit.Bottom)) < TickSize * 0.5 && zone.StartTime > hit.StartTime)
					{
						hit = zone;
						hitSession = session;
					}
				}
			}
			if (hit == null)
				return;

			// The record keeps the prior filled state and TestedAt so undo can restore them. An
			// unfilled zone is marked filled, tested at endTime, which also makes FindNearestZone
			// skip it.
			DeletedZoneRecord record = new DeletedZoneRecord { Session = hitSession, Zone = hit, WasFilled = hit.IsFilled, PriorTestedAt = hit.TestedAt };
			hit.IsDeleted = true;
			if (!hit.IsFilled)
			{
				hit.IsFilled = true;
				hit.TestedAt = endTime;
			}
			EraseZone(hit);
			if (hit.Kind == ZoneKind.Berg)
			{
				// The same array is added to DeletedBergRanges and kept in the record, because undo
				// removes it by reference and double[] has no value equality.
				record.BergRange = new double[] { hit.Bottom, hit.Top };
				hitSession.DeletedBergRanges.Add(record.BergRange);
				RecalculateSession(hitSession);
			}
			// DeletedZones works as a stack, and undo always takes the newest entry.
			DeletedZones.Add(record);
			Print(string.Format(UiText.Localize("NORSAREL {0}: {1} {2}–{3} gelöscht", "NORSAREL {0}: {1} {2}–{3} deleted"),
				Instrument.MasterInstrument.Name, hit.Label, FormatPrice(hit.Bottom), FormatPrice(hit.Top)));
			RefreshAll();
		}

		private void UndoLastDelete()
		{
			if (DeletedZones.Count == 0)
				return;

			DeletedZoneRecord record = DeletedZones[DeletedZones.Count - 1];
			DeletedZones.RemoveAt(DeletedZones.Count - 1);
			record.Zone.IsDeleted = false;
			record.Zone.IsFilled = record.WasFilled;
			record.Zone.TestedAt = record.PriorTestedAt;
			if (record.BergRange != null)
			{
				record.Session.DeletedBergRanges.Remove(record.BergRange);
				// The zone is put back into the session's list if the recalculation dropped it.
				if (!record.Session.Zones.Contains(record.Zone))
					record.Session.Zones.Add(record.Zone);
				RecalculateSession(record.Session);
			}
			// The zone is redrawn only when zones are enabled, its session is drawn and the zone
			// is still listed.
			if (ZonesEnabled && record.Session.IsFinal && record.Session.Zones.Contains(record.Zone))
				DrawZoneIfVisible(record.Session, record.Zone, currentSession != null ? currentSession.LastBarTime : record.Session.Profile.LastBarTime);

			Print(string.Format("NORSAREL {0}: {1} wiederhergestellt", Instrument.MasterInstrument.Name, record.Zone.Label));
			RefreshAll();
		}

		private void RecalculateSession(SessionRecord session)
		{
			// The running session whose profile is the current one gets a new developing profile
			// and its Berg zones added again. Any other session only has the breakouts of its
			// active Berg zones recomputed.
			if (session.IsRunning && currentSession != null && session.Profile == currentSession)
			{
				AddBergZones(session, BuildProfile(currentSession, true), ZonesEnabled);
				return;
			}
			UpdateZoneBreakouts(session, session.Zones.Where(ZoneFilterCache.Instance.IsActiveBerg).ToList(), ZonesEnabled);
		}

		private void RefreshAll()
		{
			// Extended zones are collected before the panel is rebuilt, and ForceRefresh then
			// repaints the chart.
			CollectExtendedZones();
			if (currentSession != null)
				RebuildPanel(currentSession.LastClose);
			ForceRefresh();
		}
		#endregion

		#region Profil-Berechnung
		private BucketBuffer BuildProfile(SessionData data, bool developing)
		{
			BucketBuffer buffer = new BucketBuffer();
			// PeriodsByLevel must not be empty, because Min and Max throw on an empty key set.
			// Example: keys 100..104 give 5 rows.
			buffer.FirstBucket = data.PeriodsByLevel.Keys.Min();
			buffer.LastBucket = data.PeriodsByLevel.Keys.Max();
			int rows = buffer.LastBucket - buffer.FirstBucket + 1;
			buffer.BucketCounts = new int[rows];
			buffer.FirstPeriods = new int[rows];

			for (int row = 0; row < rows; row++)
			{
				List<int> periods;
				if (data.PeriodsByLevel.TryGetValue(buffer.FirstBucket + row, out periods) && periods.Count > 0)
				{
					buffer.BucketCounts[row] = periods.Count;
					// Only the first listed period of a row is kept. -1 marks an empty row, which
					// GetLevelSummary skips and HasPeriodAtOrAfter never counts for a limit of 0
					// or more.
					buffer.FirstPeriods[row] = periods[0];
					// TotalCount ends as the total print count over all rows, which is the base for
					// the value-area target.
					buffer.TotalCount += periods.Count;
				}
				else
				{
					buffer.BucketCounts[row] = 0;
					buffer.FirstPeriods[row] = -1;
				}
			}

			// POC: most prints, on a tie the row nearest the middle
			double middle = (rows - 1) / 2d;
			int poc = 0;
			for (int row = 1; row < rows; row++)
			{
				if (buffer.BucketCounts[row] > buffer.BucketCounts[poc]
					|| buffer.BucketCounts[row] == buffer.BucketCounts[poc] && Math.Abs(row - middle) < Math.Abs(poc - middle))
					poc = row;
			}
			buffer.PocRow = poc;

			// value area: grow two rows at a time towards the heavier side
			double target = buffer.TotalCount * ValueAreaPercent / 100d;
			int lower = poc;
			int upper = poc;
			int covered = buffer.BucketCounts[poc];
			while (covered < target && (lower > 0 || upper < rows - 1))
			{
				int above = -1;
				int below = -1;
				if (upper < rows - 1)
					above = buffer.BucketCounts[upper + 1] + (upper + 2 < rows ? buffer.BucketCounts[upper + 2] : 0);
				if (lower > 0)
					below = buffer.BucketCounts[lower - 1] + (lower - 2 >= 0 ? buffer.BucketCounts[lower - 2] : 0);

				// On equal sums both sides grow in the same pass. A side with no rows left is -1,
				// so it loses to any real side. The loop stops once the target is met or both ends
				// are reached.
				bool takeAbove = above >= below;
				bool takeBelow = below >= above;
				if (takeAbove && above >= 0)
				{
					for (int step = Math.Min(2, rows - 1 - upper); step > 0; step--)
					{
						upper++;
						covered += buffer.BucketCounts[upper];
					}
				}
				if (takeBelow && below >= 0)
				{
					for (int step = Math.Min(2, lower); step > 0; step--)
					{
						lower--;
						covered += buffer.BucketCounts[lower];
					}
				}
			}
			// VahRow holds the upper row of the value area and ValRow the lower one.
			// AddValueAreaLevels reads them as VAH and VAL in that order.
			buffer.VahRow = upper;
			buffer.ValRow = lower;

			// Tails with any row whose first period is at or past this limit are rejected. A
			// finished session without CheckAfterNextPeriod uses int.MaxValue, so no period rules
			// a tail out.
			int periodLimit = developing
				? (CheckAfterNextPeriod ? data.LastPeriod - 1 : data.LastPeriod)
				: (CheckAfterNextPeriod ? data.LastPeriod : int.MaxValue);

			// Rows with at most one print are counted inward from each end. If every row has at
			// most one print, bottomTail equals rows and the tail and single-print steps are
			// skipped.
			int bottomTail = 0;
			while (bottomTail < rows && buffer.BucketCounts[bottomTail] <= 1)
				bottomTail++;
			int topTail = 0;
			while (topTail < rows && buffer.BucketCounts[rows - 1 - topTail] <= 1)
				topTail++;

			if (bottomTail < rows)
			{
				int firstPeriod;
				bool lastPeriodOnly;

				GetLevelSummary(buffer, 0, bottomTail - 1, data.LastPeriod, out firstPeriod, out lastPeriodOnly);
				// Example: with MinTailRows 2, bottom counts 1,1,3 give a tail over rows 0..1.
				// BuyingTailTopRow is its top row and BuyingTailPeriod its earliest period.
				if (bottomTail >= MinTailRows && !(IgnoreLastPeriodTails && lastPeriodOnly) && !HasPeriodAtOrAfter(buffer, 0, bottomTail - 1, periodLimit))
				{
					buffer.HasBuyingTail = true;
					buffer.BuyingTailTopRow = bottomTail - 1;
					buffer.BuyingTailPeriod = firstPeriod;
				}

				GetLevelSummary(buffer, rows - topTail, rows - 1, data.LastPeriod, out firstPeriod, out lastPeriodOnly);
				if (topTail >= MinTailRows && !(IgnoreLastPeriodTails && lastPeriodOnly) && !HasPeriodAtOrAfter(buffer, rows - topTail, rows - 1, periodLimit))
				{
					buffer.HasSellingTail = true;
					buffer.SellingTailBottomRow = rows - topTail;
					buffer.SellingTailPeriod = firstPeriod;
				}

				// tails shorter than the minimum
				GetLevelSummary(buffer, 0, bottomTail - 1, data.LastPeriod, out firstPeriod, out lastPeriodOnly);
				// A poor low is a one-print run at the bottom that is at least 1 row but shorter
				// than MinTailRows.
				if (bottomTail >= 1 && bottomTail < MinTailRows && !(IgnoreLastPeriodTails && lastPeriodOnly) && !HasPeriodAtOrAfter(buffer, 0, bottomTail - 1, periodLimit))
				{
					buffer.HasPoorLow = true;
					buffer.PoorLowPeriod = firstPeriod;
				}

				GetLevelSummary(buffer, rows - topTail, rows - 1, data.LastPeriod, out firstPeriod, out lastPeriodOnly);
				if (topTail >= 1 && topTail < MinTailRows && !(IgnoreLastPeriodTails && lastPeriodOnly) && !HasPeriodAtOrAfter(buffer, rows - topTail, rows - 1, periodLimit))
				{
					buffer.HasPoorHigh = true;
					buffer.PoorHighPeriod = firstPeriod;
				}
			}

			AddLedges(data, buffer, periodLimit);

			// A developing profile leaves the newest period out of single prints.
			int singlePrintLimit = developing ? data.LastPeriod - 1 : data.LastPeriod;
			if (bottomTail < rows)
			{
				// Single prints are searched only between the two tails. Example: counts 3,1,1,1,4
				// with MinSinglePrintRows 2 give the run rows 1..3, stored as {start, end, first
				// period}.
				int last = rows - 1 - topTail;
				int row = bottomTail;
				while (row <= last)
				{
					if (buffer.BucketCounts[row] > 1)
					{
						row++;
						continue;
					}

					int end = row;
					while (end + 1 <= last && buffer.BucketCounts[end + 1] <= 1)
						end++;

					if (end - row + 1 >= MinSinglePrintRows && !HasPeriodAtOrAfter(buffer, row, end, singlePrintLimit))
					{
						int firstPeriod;
						bool lastPeriodOnly;
						GetLevelSummary(buffer, row, end, data.LastPeriod, out firstPeriod, out lastPeriodOnly);
						buffer.SinglePrints.Add(new int[] { row, end, firstPeriod });
					}
					row = end + 1;
				}
			}

			AddHiddenTails(data, buffer, rows, developing);
			return buffer;
		}

		private void AddHiddenTails(SessionData data, BucketBuffer buffer, int rows, bool developing)
		{
			// For each period the lowest and highest row it reached is found. From each extreme,
			// the code then counts inward the rows this period holds alone, with neither
			// neighbouring period present.
			int periods = data.LastPeriod + 1;
			if (periods < 2)
				return;

			int[] lowest = new int[periods];
			int[] highest = new int[periods];
			for (int period = 0; period < periods; period++)
			{
				lowest[period] = int.MaxValue;
				highest[period] = int.MinValue;
			}

			for (int row = 0; row < rows; row++)
			{
				List<int> list;
				if (!data.PeriodsByLevel.TryGetValue(buffer.FirstBucket + row, out list))
					continue;
				foreach (int period in list)
				{
					if (period < 0 || period >= periods)
						continue;
					if (row < lowest[period])
						lowest[period] = row;
					if (row > highest[period])
						highest[period] = row;
				}
			}

			// Finished profiles skip the last period and developing ones the last two.
			int lastPeriod = developing ? data.LastPeriod - 2 : data.LastPeriod - 1;
			for (int period = 0; period <= lastPeriod; period++)
			{
				if (lowest[period] == int.MaxValue)
					continue;

				int span = highest[period] - lowest[period] + 1;

				int count = 0;
				// For period 0 the neighbour -1 never matches, because IsPeriodAtRow returns false
				// for negative periods.
				for (int row = lowest[period];
					row <= highest[period] && IsPeriodAtRow(data, buffer, period, row) && !IsPeriodAtRow(data, buffer, period - 1, row) && !IsPeriodAtRow(data, buffer, period + 1, row);
					row++)
					count++;
				// A period that holds its whole span alone is not a hidden tail. Bottom runs are
				// stored with side 1 and top runs with side 0.
				if (count >= MinHiddenTailRows && count < span)
					buffer.HiddenTails.Add(new int[] { lowest[period], lowest[period] + count - 1, period, 1 });

				count = 0;
				for (int row = highest[period];
					row >= lowest[period] && IsPeriodAtRow(data, buffer, period, row) && !IsPeriodAtRow(data, buffer, period - 1, row) && !IsPeriodAtRow(data, buffer, period + 1, row);
					row--)
					count++;
				if (count >= MinHiddenTailRows && count < span)
					buffer.HiddenTails.Add(new int[] { highest[period] - count + 1, highest[period], period, 0 });
			}
		}

		private void AddLedges(SessionData data, BucketBuffer buffer, int periodLimit)
		{
			// periodLimit can cut off the newest periods. Here the extremes are bucket keys, not
			// rows.
			int periods = Math.Min(data.LastPeriod + 1, periodLimit);
			if (periods < 2)
				return;

			int[] lowest = new int[periods];
			int[] highest = new int[periods];
			for (int period = 0; period < periods; period++)
			{
				lowest[period] = int.MaxValue;
				highest[period] = int.MinValue;
			}

			foreach (KeyValuePair<int, List<int>> level in data.PeriodsByLevel)
			{
				foreach (int period in level.Value)
				{
					if (period < 0 || period >= periods)
						continue;
					if (level.Key < lowest[period])
						lowest[period] = level.Key;
					if (level.Key > highest[period])
						highest[period] = level.Key;
				}
			}

			AddLedgeRuns(buffer, highest, periods, 1);
			AddLedgeRuns(buffer, lowest, periods, 0);
		}

		private void AddLedgeRuns(BucketBuffer buffer, int[] extremes, int count, int side)
		{
			// Runs of consecutive periods that share the same extreme are stored as {start period,
			// length, side, key}. Example: highs 10,12,12,11 with MinLedgePeriods 2 give start 1,
			// length 2.
			int start = 0;
			while (start < count)
			{
				// A period with no prints keeps its sentinel value, which is skipped and also ends
				// any run beside it.
				if (extremes[start] == int.MaxValue || extremes[start] == int.MinValue)
				{
					start++;
					continue;
				}

				int end = start;
				while (end + 1 < count && extremes[end + 1] == extremes[start])
					end++;

				int length = end - start + 1;
				if (length >= MinLedgePeriods)
					buffer.Ledges.Add(new int[] { start, length, side, extremes[start] });
				start = end + 1;
			}
		}

		private bool IsPeriodAtRow(SessionData data, BucketBuffer buffer, int period, int row)
		{
			// Negative periods never match, so period - 1 at period 0 is safe.
			if (period < 0)
				return false;
			List<int> list;
			return data.PeriodsByLevel.TryGetValue(buffer.FirstBucket + row, out list) && list.Contains(period);
		}

		private static bool HasPeriodAtOrAfter(BucketBuffer buffer, int from, int to, int limit)
		{
			// Only the first period listed for each row is checked. Empty rows hold -1, which
			// never reaches a limit of 0 or more.
			for (int row = from; row <= to; row++)
			{
				if (buffer.FirstPeriods[row] >= limit)
					return true;
			}
			return false;
		}

		private void GetLevelSummary(BucketBuffer buffer, int from, int to, int lastPeriod, out int firstPeriod, out bool onlyLastPeriod)
		{
			// Rows marked empty are skipped. With no filled row, onlyLastPeriod stays true and
			// firstPeriod falls back to 0.
			firstPeriod = int.MaxValue;
			onlyLastPeriod = true;
			for (int row = from; row <= to; row++)
			{
				int period = buffer.FirstPeriods[row];
				if (period < 0)
					continue;
				if (period < firstPeriod)
					firstPeriod = period;
				if (period != lastPeriod)
					onlyLastPeriod = false;
			}
			if (firstPeriod == int.MaxValue)
				firstPeriod = 0;
		}

		private void AddValueAreaLevels(SessionRecord session, string prefix, string suffix)
		{
			SessionData data = session.Profile;
			// session.Buckets must already hold a built profile. The three levels are bucket low
			// prices, each stored as a zone whose bottom and top are equal and which begins at the
			// session start.
			BucketBuffer buffer = session.Buckets;
			string tagPrefix = prefix + data.SessionKey + "_";
			string day = data.SessionDate.ToString("dd.MM.");

			double poc = GetBucketLowPrice(buffer.FirstBucket + buffer.PocRow);
			double vah = GetBucketLowPrice(buffer.FirstBucket + buffer.VahRow);
			double val = GetBucketLowPrice(buffer.FirstBucket + buffer.ValRow);

			CreateZone(session, tagPrefix, ZoneKind.POC, 0, poc, poc, data.SessionBegin, suffix, day);
			CreateZone(session, tagPrefix, ZoneKind.VAH, 0, vah, vah, data.SessionBegin, suffix, day);
			CreateZone(session, tagPrefix, ZoneKind.VAL, 0, val, val, data.SessionBegin, suffix, day);
		}
		#endregion
	}
}
