using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Localization
{
	/// <summary>
	/// Geräte-Anforderung: Zeile 1 Geräte-ID, Zeile 2 Hardware-Bindung (V2). Beide hängen nur an der
	/// Rechnerkennung (Windows: MachineGuid, sonst /etc/machine-id), bleiben also für einen Rechner gleich.
	/// </summary>
	public static class DeviceRequest
	{
		private static string machine;

		/// <summary>Geräte-ID: SHA-256 über Produkt und Rechnerkennung, 10 Bytes als XXXX-XXXX-XXXX-XXXX-XXXX.</summary>
		public static string A()
		{
			using (SHA256 sha = SHA256.Create())
				return Group(sha.ComputeHash(Encoding.UTF8.GetBytes(KeyConstants.ShortText + "|" + Machine())), 10);
		}

		/// <summary>Hardware-Bindung V2: HMAC-SHA256 mit dem 32-Byte-Geheimnis über Geräte-ID und Rechnerkennung.</summary>
		public static string a()
		{
			using (HMACSHA256 mac = new HMACSHA256(Convert.FromBase64String(KeyConstants.TailText)))
				return "V2-" + Group(mac.ComputeHash(Encoding.UTF8.GetBytes("V2|" + A() + "|" + Machine())), 16);
		}

		/// <summary>Beide Zeilen, so wie sie in die Zwischenablage kommen.</summary>
		public static string B()
		{
			return A() + "\r\n" + a();
		}

		/// <summary>Text für das Ausgabefenster, solange keine Lizenz gilt.</summary>
		public static string BuildRequestText()
		{
			return "  " + UiText.Lic_MachineId + ": " + A() + "\n  " + UiText.Lic_Hardware + ": " + a();
		}

		// Hex in Vierergruppen, nur die ersten count Bytes.
		private static string Group(byte[] hash, int count)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < count; i++)
			{
				if (i > 0 && i % 2 == 0) sb.Append('-');
				sb.Append(hash[i].ToString("X2"));
			}
			return sb.ToString();
		}

		// Rechnerkennung, einmal gelesen.
		private static string Machine()
		{
			if (machine != null) return machine;
			string id = null;
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				id = ReadMachineGuid();
			foreach (string f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
			{
				if (!String.IsNullOrWhiteSpace(id)) break;
				try { if (File.Exists(f)) id = File.ReadAllText(f); } catch { }
			}
			// Letzter Ausweg: Rechnername
			if (String.IsNullOrWhiteSpace(id)) id = Environment.MachineName;
			return machine = id.Trim().ToLowerInvariant();
		}

		// HKLM\SOFTWARE\Microsoft\Cryptography\MachineGuid, 64-Bit-Ansicht (auch aus 32-Bit-Prozessen).
		private static string ReadMachineGuid()
		{
			try
			{
				using (Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
				using (Microsoft.Win32.RegistryKey k = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
					return k == null ? null : k.GetValue("MachineGuid") as string;
			}
			catch { return null; }
		}
	}
}
