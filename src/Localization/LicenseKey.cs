using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Localization
{
	/// <summary>
	/// Online-Lizenz: Lizenzschlüssel (ASP-XXXXX-XXXXX-XXXXX-XXXXX) in online.key, die signierte Antwort
	/// des Lizenzservers in online.lic (Lizenzordner, siehe LicenseFileReader). Aktivierung:
	/// POST {Server}/activate, Formular product, key, device (Geräte-ID), binding (Hardware-Bindung V2);
	/// 200 = Lizenztext im .lic-Format mit issued, 4xx = abgelehnt, sonst/kein Netz = nicht erreichbar.
	/// Verlängert sich selbst (Load, älter als 1 Tag); ohne Server gilt sie bis 7 Tage nach issued.
	/// </summary>
	public static class LicenseKey
	{
		/// <summary>Hersteller-Host. Die Umgebungsvariable NORSAREL_LICENSE_SERVER ersetzt ihn (Tests, Stand-in).</summary>
		private const string DefaultServer = "https://vendor.example";
		private const string ServerVariable = "NORSAREL_LICENSE_SERVER";
		private const string KeyFile = "online.key";

		private static readonly Regex Pattern = new Regex("^ASP(-[A-Z0-9]{5}){4}$");
		private static readonly object sync = new object();
		private static DateTime lastAttempt = DateTime.MinValue;
		private static bool renewing;

		/// <summary>Die letzte Meldung (Eingabe, Aktivierung, Verlängerung, Entfernen).</summary>
		public static string LastMessage { get; private set; }

		public static bool HasKey
		{
			get { return ReadKey() != null; }
		}

		/// <summary>Gespeicherter Schlüssel mit '•' statt der Zeichen, nur die letzte Gruppe sichtbar; "" ohne Schlüssel.</summary>
		public static string MaskedKey
		{
			get
			{
				string k = ReadKey();
				return k == null ? "" : "ASP-•••••-•••••-•••••-" + k.Substring(k.Length - 5);
			}
		}

		/// <summary>Nimmt einen Schlüssel an, speichert ihn und aktiviert ihn online. Gibt die Meldung zurück.</summary>
		public static string C(string key)
		{
			string k = (key ?? "").Trim().ToUpperInvariant();
			if (!Pattern.IsMatch(k))
				return LastMessage = UiText.Lic_Key_Format;
			try
			{
				Directory.CreateDirectory(LicenseFileReader.Folder);
				File.WriteAllText(KeyPath, k);
			}
			catch (Exception ex)
			{
				return LastMessage = UiText.Lic_Err_File + ex.Message;
			}
			LastMessage = Activate(k);
			LicenseFileReader.Load();
			return LastMessage;
		}

		/// <summary>Entfernt Schlüssel und Online-Lizenz von diesem Rechner.</summary>
		public static void B()
		{
			try
			{
				if (File.Exists(KeyPath)) File.Delete(KeyPath);
				if (File.Exists(OnlinePath)) File.Delete(OnlinePath);
				LastMessage = UiText.Lic_Key_Removed;
			}
			catch (Exception ex)
			{
				LastMessage = UiText.Lic_Err_File + ex.Message;
			}
			LicenseFileReader.Load();
		}

		private static string KeyPath { get { return Path.Combine(LicenseFileReader.Folder, KeyFile); } }
		private static string OnlinePath { get { return Path.Combine(LicenseFileReader.Folder, LicenseFileReader.OnlineFile); } }

		private static string ReadKey()
		{
			try
			{
				string k = File.Exists(KeyPath) ? File.ReadAllText(KeyPath).Trim() : null;
				return k != null && Pattern.IsMatch(k) ? k : null;
			}
			catch { return null; }
		}

		/// <summary>
		/// Von LicenseFileReader.Load: verlängert im Hintergrund, wenn ein Schlüssel gespeichert ist und die
		/// Online-Lizenz fehlt oder älter als 1 Tag ist; höchstens alle 15 Minuten ein Versuch.
		/// </summary>
		internal static void RenewIfDue()
		{
			string key = ReadKey();
			if (key == null) return;
			try
			{
				LicenseFileReader.License lic;
				if (File.Exists(OnlinePath)
					&& LicenseFileReader.Check(File.ReadAllText(OnlinePath, Encoding.UTF8), true, out lic) == null
					&& DateTime.UtcNow - lic.Issued < TimeSpan.FromDays(1))
					return;
			}
			catch { }
			lock (sync)
			{
				if (renewing || DateTime.UtcNow - lastAttempt < TimeSpan.FromMinutes(15)) return;
				renewing = true;
				lastAttempt = DateTime.UtcNow;
			}
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					LastMessage = Activate(key);
					LicenseFileReader.Load();
				}
				catch { }
				finally { lock (sync) renewing = false; }
			});
		}

		// Eine Anfrage an den Lizenzserver; legt eine gültige Antwort als online.lic ab. Gibt die Meldung zurück.
		private static string Activate(string key)
		{
			lock (sync) lastAttempt = DateTime.UtcNow;
			string answer;
			try
			{
				string server = Environment.GetEnvironmentVariable(ServerVariable);
				if (String.IsNullOrWhiteSpace(server)) server = DefaultServer;
				string body = "product=" + Uri.EscapeDataString(KeyConstants.ShortText) + "&key=" + Uri.EscapeDataString(key)
					+ "&device=" + Uri.EscapeDataString(DeviceRequest.A()) + "&binding=" + Uri.EscapeDataString(DeviceRequest.a());
				byte[] data = Encoding.UTF8.GetBytes(body);

				ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(server.Trim().TrimEnd('/') + "/activate");
				req.Method = "POST";
				req.ContentType = "application/x-www-form-urlencoded";
				req.Timeout = 15000;
				req.ReadWriteTimeout = 15000;
				if (req.RequestUri.IsLoopback) req.Proxy = null;
				using (Stream s = req.GetRequestStream())
					s.Write(data, 0, data.Length);
				using (WebResponse resp = req.GetResponse())
				using (StreamReader r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
					answer = r.ReadToEnd();
			}
			catch (WebException ex)
			{
				HttpWebResponse resp = ex.Response as HttpWebResponse;
				int code = resp == null ? 0 : (int)resp.StatusCode;
				if (resp != null) resp.Close();
				if (code < 400 || code >= 500)
					return UiText.Lic_Key_NoServer;
				// Abgelehnt (Schlüssel ungültig oder gesperrt): eine alte Online-Lizenz gilt nicht mehr.
				try { if (File.Exists(OnlinePath)) File.Delete(OnlinePath); } catch { }
				return UiText.Lic_Key_Refused;
			}
			catch (Exception)
			{
				return UiText.Lic_Key_NoServer;
			}

			// Die Antwort wird wie eine .lic geprüft.
			LicenseFileReader.License lic;
			string err = LicenseFileReader.Check(answer, true, out lic);
			if (err != null) return err;
			try { File.WriteAllText(OnlinePath, answer, new UTF8Encoding(false)); }
			catch (Exception ex) { return UiText.Lic_Err_File + ex.Message; }
			return UiText.Lic_Key_Activated;
		}
	}
}
