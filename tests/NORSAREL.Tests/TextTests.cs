/*
 * Checks the UiText strings and the converter of NORSARELZoneMode under several UI cultures.
 * InCulture sets CurrentUICulture around a single test body.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Localization;
using NinjaTrader.NinjaScript.Indicators.MilaBex;
using Xunit;

namespace NORSAREL.Tests
{
    public sealed class TextTests
    {
        private static void InCulture(string name, Action test)
        {
            CultureInfo old = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(name);
            // The finally block restores the old culture even when an assertion throws, so the
            // next test starts in its own culture.
            try { test(); }
            finally { CultureInfo.CurrentUICulture = old; }
        }

        [Theory]
        [InlineData("de-DE", true)]
        [InlineData("de-AT", true)]
        [InlineData("en-US", false)]
        [InlineData("fr-FR", false)]
        public void GermanOnlyForGermanUiCulture(string culture, bool german) => InCulture(culture, () =>
        {
            // de-AT counts as German too, so the language part decides, and every other culture
            // gets English.
            Assert.Equal(german ? "Nach Folgeperiode" : "After next period", UiText.E_Zone_NachFolge);
            // Localize returns its first argument under a German UI culture and its second
            // otherwise.
            Assert.Equal(german ? "de" : "en", UiText.Localize("de", "en"));
        });

        // NachFolgeperiode: its display name differs from the member name in both languages.
        [Theory]
        [InlineData("de-DE")]
        [InlineData("en-US")]
        public void ChoiceConverterShowsDisplayName(string culture) => InCulture(culture, () =>
            Assert.Equal(UiText.E_Zone_NachFolge, TypeDescriptor.GetConverter(typeof(NORSARELZoneMode)).ConvertToString(NORSARELZoneMode.NachFolgeperiode)));

        [Theory]
        [InlineData("de-DE")]
        [InlineData("en-US")]
        public void ChoiceConverterReadsDisplayNameAndMemberName(string culture) => InCulture(culture, () =>
        {
            TypeConverter c = TypeDescriptor.GetConverter(typeof(NORSARELZoneMode));
            // The display name in the current language converts back to the enum member.
            Assert.Equal(NORSARELZoneMode.NachFolgeperiode, c.ConvertFromString(UiText.E_Zone_NachFolge));
            Assert.Equal(NORSARELZoneMode.NachFolgeperiode, c.ConvertFromString("NachFolgeperiode"));    // saved settings
        });
    }
}
