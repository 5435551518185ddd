using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Localization
{
	/// <summary>
	/// Lizenzen dieses Rechners, im Ordner NORSAREL unter dem NinjaTrader-Datenordner
	/// (NinjaTrader.Core.Globals.UserDataDir). Jede *.lic dort wird geprüft; online.lic (LicenseKey)
	/// zählt nur, solange ein Lizenzschlüssel gespeichert ist.
	///
	/// Format einer .lic: UTF-8, eine Angabe je Zeile als key=value:
	///   product=NORSAREL
	///   device=&lt;Geräte-ID, DeviceRequest.A()&gt;
	///   binding=&lt;Hardware-Bindung, DeviceRequest.a()&gt;   (optional; wenn vorhanden, muss sie passen)
	///   type=trial | full
	///   expires=&lt;UTC, yyyy-MM-dd oder yyyy-MM-ddTHH:mm:ssZ&gt; | never   (never nur bei full)
	///   issued=&lt;UTC&gt;   (Online-Lizenz: Zeitpunkt der letzten Server-Antwort, Pflicht in online.lic;
	///                    eine .lic mit issued gilt unter jedem Namen als Online-Lizenz)
	///   signature=&lt;Base64, ECDSA P-256 / SHA-256, r||s (64 Bytes)&gt;
	/// Signiert sind alle nichtleeren Zeilen außer signature, je ohne Rand-Leerzeichen, in Dateireihenfolge,
	/// mit "\n" verbunden (ohne abschließendes "\n"). Weitere Angaben sind erlaubt und mitsigniert.
	/// </summary>
	public static class LicenseFileReader
	{
		/// <summary>Ergebnis des Imports; c ist die angezeigte Meldung.</summary>
		public sealed class Result
		{
			public string c;
		}

		public static bool AllowRun { get; private set; }
		public static string StatusMessage { get; private set; } = UiText.Lic_St_None;
		public static DateTime? TrialUntilUtc { get; private set; }

		/// <summary>Ausgelöst, wenn sich AllowRun, StatusMessage oder TrialUntilUtc ändern.</summary>
		public static event Action Changed;

		private static readonly object sync = new object();
		private static Timer timer;

		internal const string OnlineFile = "online.lic";
		internal static readonly TimeSpan OfflineLimit = TimeSpan.FromDays(7);

		internal static string Folder
		{
			get { return Path.Combine(NinjaTrader.Core.Globals.UserDataDir, KeyConstants.ShortText); }
		}

		/// <summary>Liest alle Lizenzen dieses Rechners und setzt den Zustand; die beste gültige zählt.</summary>
		public static void Load()
		{
			bool allow = false;
			string status = null;
			DateTime? trial = null;
			try
			{
				License best = null;
				string firstError = null;
				string dir = Folder;
				if (Directory.Exists(dir))
					foreach (string f in Directory.GetFiles(dir, "*.lic"))
					{
						bool online = String.Equals(Path.GetFileName(f), OnlineFile, StringComparison.OrdinalIgnoreCase);
						if (online && !LicenseKey.HasKey) continue;
						License lic;
						string err = Check(File.ReadAllText(f, Encoding.UTF8), online, out lic);
						if (err != null) { if (firstError == null) firstError = err; continue; }
						if (best == null || lic.Rank > best.Rank) best = lic;
					}
				if (best == null)
					status = firstError ?? UiText.Lic_St_None;
				else
				{
					allow = true;
					string until = best.Until.HasValue ? best.Until.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null;
					if (best.Trial)
					{
						trial = best.Until;
						status = String.Format(UiText.Lic_St_Trial, until);
					}
					else if (best.Online)
						status = String.Format(UiText.Lic_St_Online, until);
					else
						status = until == null ? UiText.Lic_St_Full : String.Format(UiText.Lic_St_FullUntil, until);
				}
			}
			catch (Exception ex)
			{
				allow = false;
				trial = null;
				status = UiText.Lic_St_ReadFailed + ex.Message;
			}

			bool changed;
			lock (sync)
			{
				changed = allow != AllowRun || status != StatusMessage || trial != TrialUntilUtc;
				AllowRun = allow;
				StatusMessage = status;
				TrialUntilUtc = trial;
				// Stündlich neu prüfen: Ablauf und 7-Tage-Grenze greifen auch ohne Neuladen.
				if (timer == null)
					timer = new Timer(delegate { try { Load(); } catch { } }, null, TimeSpan.FromHours(1), TimeSpan.FromHours(1));
			}
			if (changed)
			{
				Action h = Changed;
				if (h != null) h();
			}
			LicenseKey.RenewIfDue();
		}

		/// <summary>Importiert eine .lic: prüft, legt sie im Lizenzordner ab und lädt neu.</summary>
		public static Result B(string path)
		{
			string msg;
			try
			{
				if (String.IsNullOrEmpty(path) || !File.Exists(path))
					msg = UiText.Lic_Err_Missing;
				else if (new FileInfo(path).Length > 65536)
					msg = UiText.Lic_Err_Malformed;
				else
				{
					string text = File.ReadAllText(path, Encoding.UTF8);
					License lic;
					msg = Check(text, false, out lic);
					if (msg == null)
					{
						// Name aus dem Inhalt: derselbe Import ersetzt sich, andere Lizenzen bleiben.
						string name;
						using (SHA256 sha = SHA256.Create())
							name = "lic-" + BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text)), 0, 6).Replace("-", "") + ".lic";
						Directory.CreateDirectory(Folder);
						File.WriteAllText(Path.Combine(Folder, name), text, new UTF8Encoding(false));
						msg = UiText.Lic_Imported;
					}
				}
			}
			catch (Exception ex)
			{
				msg = UiText.Lic_Err_File + ex.Message;
			}
			Load();
			return new Result { c = msg };
		}

		/// <summary>Geprüfte Lizenz.</summary>
		internal sealed class License
		{
			public bool Trial;
			public bool Online;
			public DateTime? Until;		// null = unbefristet
			public DateTime Issued;		// nur online

			// full vor trial, dann das spätere Ende
			public double Rank
			{
				get { return (Trial ? 0 : 1e7) + (Until.HasValue ? (Until.Value - new DateTime(2000, 1, 1)).TotalDays : 5e6); }
			}
		}

		/// <summary>Prüft den Text einer Lizenz; null = gültig, sonst die Meldung.</summary>
		internal static string Check(string text, bool online, out License lic)
		{
			lic = null;
			Dictionary<string, string> v = new Dictionary<string, string>(StringComparer.Ordinal);
			StringBuilder signed = new StringBuilder();
			string sig = null;
			foreach (string raw in (text ?? "").Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0) continue;
				int eq = line.IndexOf('=');
				if (eq <= 0) return UiText.Lic_Err_Malformed;
				string k = line.Substring(0, eq).Trim();
				if (k == "signature") { if (sig != null) return UiText.Lic_Err_Malformed; sig = line.Substring(eq + 1).Trim(); continue; }
				if (v.ContainsKey(k)) return UiText.Lic_Err_Malformed;
				v[k] = line.Substring(eq + 1).Trim();
				if (signed.Length > 0) signed.Append('\n');
				signed.Append(line);
			}

			string product, device, type, expires, issuedText;
			DateTime until = DateTime.MaxValue, issued = DateTime.MinValue;
			byte[] sigBytes;
			if (sig == null || !v.TryGetValue("product", out product) || !v.TryGetValue("device", out device)
				|| !v.TryGetValue("type", out type) || !v.TryGetValue("expires", out expires))
				return UiText.Lic_Err_Malformed;
			if (type != "trial" && type != "full") return UiText.Lic_Err_Malformed;
			// issued trägt nur die Online-Lizenz: sie bleibt es unter jedem Namen und nach einem Import.
			online = online || v.ContainsKey("issued");
			if (expires == "never" ? type != "full" : !ParseUtc(expires, out until)) return UiText.Lic_Err_Malformed;
			if (online && (!v.TryGetValue("issued", out issuedText) || !ParseUtc(issuedText, out issued))) return UiText.Lic_Err_Malformed;
			try { sigBytes = Convert.FromBase64String(sig); }
			catch (FormatException) { return UiText.Lic_Err_Malformed; }

			// Erst die Signatur, dann erst den Angaben trauen.
			if (!Verify(Encoding.UTF8.GetBytes(signed.ToString()), sigBytes)) return UiText.Lic_Err_Signature;
			if (product != KeyConstants.ShortText) return UiText.Lic_Err_Product;
			string binding;
			if (!String.Equals(device, DeviceRequest.A(), StringComparison.OrdinalIgnoreCase)
				|| (v.TryGetValue("binding", out binding) && !String.Equals(binding, DeviceRequest.a(), StringComparison.OrdinalIgnoreCase)))
				return UiText.Lic_Err_Device;
			DateTime now = DateTime.UtcNow;
			if (now >= until) return UiText.Lic_Err_Expired;
			if (online)
			{
				// ohne Kontakt zum Server gilt die Online-Lizenz bis 7 Tage nach der letzten Antwort
				if (now >= issued + OfflineLimit) return UiText.Lic_St_Offline;
				if (issued + OfflineLimit < until) until = issued + OfflineLimit;
			}
			lic = new License { Trial = type == "trial", Online = online, Until = until == DateTime.MaxValue ? (DateTime?)null : until, Issued = issued };
			return null;
		}

		private static bool ParseUtc(string s, out DateTime t)
		{
			return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out t);
		}

		// ECDSA P-256 mit dem öffentlichen Schlüssel des Herstellers (BCRYPT ECCPUBLIC: "ECS1", Länge, X, Y).
		private static bool Verify(byte[] data, byte[] signature)
		{
			try
			{
				byte[] blob = Convert.FromBase64String(KeyConstants.LongText);
				int n = BitConverter.ToInt32(blob, 4);
				if (Encoding.ASCII.GetString(blob, 0, 4) != "ECS1" || blob.Length != 8 + 2 * n) return false;
				byte[] x = new byte[n], y = new byte[n];
				Array.Copy(blob, 8, x, 0, n);
				Array.Copy(blob, 8 + n, y, 0, n);
				ECParameters p = new ECParameters { Curve = ECCurve.NamedCurves.nistP256, Q = new ECPoint { X = x, Y = y } };
				using (ECDsa ec = ECDsa.Create(p))
					return ec.VerifyData(data, signature, HashAlgorithmName.SHA256);
			}
			catch (Exception) { return false; }
		}
	}
}
