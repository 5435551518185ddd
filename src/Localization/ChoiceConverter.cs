using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;

namespace Localization
{
	/// <summary>
	/// TypeConverter der NORSAREL…-Enums: zeigt jedes Mitglied mit seinem Display-Namen (UiText-Eigenschaft
	/// gleichen Namens, aktuelle UI-Sprache) und wandelt einen solchen Namen zurück in das Mitglied.
	/// Die Mitglieder selbst sind die Standardwerte (EnumConverter); der Mitgliedsname wird weiter
	/// angenommen, so bleiben gespeicherte Einstellungen lesbar.
	/// </summary>
	public class ChoiceConverter : EnumConverter
	{
		public ChoiceConverter(Type type) : base(type)
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
			{
				FieldInfo f = EnumType.GetField(Enum.GetName(EnumType, value) ?? "", BindingFlags.Public | BindingFlags.Static);
				string name = f == null ? null : DisplayName(f);
				if (name != null) return name;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string s = value as string;
			if (s != null)
				foreach (FieldInfo f in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
					if (String.Equals(DisplayName(f), s.Trim(), StringComparison.CurrentCultureIgnoreCase))
						return f.GetValue(null);
			// sonst Mitgliedsname (gespeicherte Einstellungen)
			return base.ConvertFrom(context, culture, value);
		}

		// Name aus [Display]: mit ResourceType die statische Eigenschaft dieses Namens, sonst der Name selbst.
		private static string DisplayName(FieldInfo f)
		{
			DisplayAttribute d = (DisplayAttribute)Attribute.GetCustomAttribute(f, typeof(DisplayAttribute));
			if (d == null || d.Name == null) return null;
			if (d.ResourceType == null) return d.Name;
			PropertyInfo p = d.ResourceType.GetProperty(d.Name, BindingFlags.Public | BindingFlags.Static);
			return p == null ? d.Name : p.GetValue(null, null) as string;
		}
	}
}
