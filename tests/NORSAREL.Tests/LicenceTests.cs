/*
 * Tests the licence code against a new, empty temporary user data folder. xUnit creates a fresh
 * instance for each test. Its constructor makes the folder, points
 * NinjaTrader.Core.Globals.UserDataDir at it and loads licences from there, and Dispose restores
 * the data folder and the server variable and deletes the directory. The tests check that files
 * and keys are refused, that a stored key can be removed, and that the device request text stays
 * stable.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Localization;
using Xunit;

namespace NORSAREL.Tests
{
    /// <summary>The licence check on an empty temporary data folder; no licence can pass it.</summary>
    [Collection("Licence")]
    public sealed class LicenceTests : IDisposable
    {
        /// <summary>
        /// Tests in the Licence collection do not run in parallel with each other, which matters
        /// because each test changes the process-wide UserDataDir and this environment variable.
        /// </summary>
        private const string ServerVariable = "NORSAREL_LICENSE_SERVER";
        /// <summary>
        /// Field initializers run before the constructor body, so these capture the data folder and
        /// server variable as they were before the test changed them.
        /// </summary>
        private readonly string oldDataDir = NinjaTrader.Core.Globals.UserDataDir;
        private readonly string oldServer = Environment.GetEnvironmentVariable(ServerVariable);
        /// <summary>
        /// A new GUID in the name gives each test its own directory, so no test reads files left
        /// behind by another.
        /// </summary>
        private readonly string temp = Path.Combine(Path.GetTempPath(), "norsarel-lic-" + Guid.NewGuid().ToString("N"));
        private string Folder => Path.Combine(temp, "NORSAREL");

        public LicenceTests()
        {
            Directory.CreateDirectory(temp);
            NinjaTrader.Core.Globals.UserDataDir = temp;
            LicenseFileReader.Load();
        }

        public void Dispose()
        {
            NinjaTrader.Core.Globals.UserDataDir = oldDataDir;
            // SetEnvironmentVariable with a null value removes the variable, so a server variable
            // that was unset before the test is unset again afterwards.
            Environment.SetEnvironmentVariable(ServerVariable, oldServer);
            Directory.Delete(temp, true);
        }

        [Fact]
        public void NoLicenceDoesNotRun()
        {
            Assert.False(LicenseFileReader.AllowRun);
            Assert.Equal(UiText.Lic_St_None, LicenseFileReader.StatusMessage);
            Assert.Null(LicenseFileReader.TrialUntilUtc);
        }

        // A full licence for this device, with the online licence's issued entry when given; signed
        // with a key of our own, or not at all.
        private static string Licence(bool signed, string issued = null)
        {
            // The body has product, device, binding, type and expiry lines, plus an issued line
            // when one is given. When signed is true, a signature line is appended holding the
            // base64 ECDSA P-256 SHA-256 signature over exactly those body bytes, made with a key
            // created fresh on each call.
            string body = "product=NORSAREL\ndevice=" + DeviceRequest.A() + "\nbinding=" + DeviceRequest.a() + "\ntype=full\nexpires=never"
                + (issued == null ? "" : "\nissued=" + issued);
            if (!signed) return body;
            using var own = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            return body + "\nsignature=" + Convert.ToBase64String(own.SignData(Encoding.UTF8.GetBytes(body), HashAlgorithmName.SHA256));
        }

        // An issued entry makes any file an online licence, whose issued must be a time.
        [Theory]
        [InlineData("missing", null, nameof(UiText.Lic_Err_Missing))]
        [InlineData("unsigned", null, nameof(UiText.Lic_Err_Malformed))]
        [InlineData("foreign", null, nameof(UiText.Lic_Err_Signature))]
        [InlineData("foreign", "yesterday", nameof(UiText.Lic_Err_Malformed))]
        [InlineData("foreign", "2026-01-01", nameof(UiText.Lic_Err_Signature))]
        public void ImportRefusesFile(string file, string issued, string message)
        {
            // For the missing case no file is written. The unsigned case writes the body without a
            // signature, and the foreign case writes it signed with a key made in the test.
            string path = Path.Combine(temp, file + ".lic");
            if (file != "missing") File.WriteAllText(path, Licence(file == "foreign", issued));

            LicenseFileReader.Result r = LicenseFileReader.B(path);

            // InlineData accepts only constants, so each case names the UiText property with
            // nameof, and the expected message text is read from that property here by reflection.
            Assert.Equal(typeof(UiText).GetProperty(message).GetValue(null), r.c);
            Assert.False(LicenseFileReader.AllowRun);
            Assert.Equal(UiText.Lic_St_None, LicenseFileReader.StatusMessage);    // the refused file is not kept
        }

        [Fact]
        public void MalformedKeyIsRefusedAndNotStored()
        {
            // This key has three groups after the prefix, whereas the keys used in the tests below
            // have four.
            Assert.Equal(UiText.Lic_Key_Format, LicenseKey.C("ASP-12345-12345-12345"));
            Assert.False(File.Exists(Path.Combine(Folder, "online.key")));
            Assert.False(LicenseFileReader.AllowRun);
        }

        [Fact]
        public void ServerRefusesWellFormedKey()
        {
            // The server is disposed at the end of the method, and the class's Dispose restores
            // the server variable set on the next line.
            using var srv = LicenseServer.LicenseServerStandIn.Start();
            Environment.SetEnvironmentVariable(ServerVariable, srv.Url);

            Assert.Equal(UiText.Lic_Key_Refused, LicenseKey.C("asp-abcde-12345-fghij-67890"));
            Assert.Equal(UiText.Lic_Key_Refused, LicenseKey.LastMessage);
            Assert.False(LicenseFileReader.AllowRun);
        }

        [Fact]
        public void RemovingTheKeyDeletesKeyAndOnlineLicence()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "online.key"), "ASP-ABCDE-12345-FGHIJ-67890");
            File.WriteAllText(Path.Combine(Folder, "online.lic"), Licence(true));
            Assert.True(LicenseKey.HasKey);

            LicenseKey.B();

            Assert.False(LicenseKey.HasKey);
            Assert.False(File.Exists(Path.Combine(Folder, "online.lic")));
            Assert.Equal(UiText.Lic_Key_Removed, LicenseKey.LastMessage);
        }

        [Fact]
        public void DeviceRequestIsStableWithTwoLines()
        {
            string first = DeviceRequest.B();
            // read the machine id again
            typeof(DeviceRequest).GetField("machine", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Assert.Equal(first, DeviceRequest.B());
            // Split on \r\n requires the two lines to be joined by exactly that separator, and the
            // result must be A() followed by a(), with nothing else.
            Assert.Equal(new[] { DeviceRequest.A(), DeviceRequest.a() }, first.Split("\r\n"));
            // Both patterns accept uppercase hex only. The first value is five groups of four, and
            // the second has a V2 prefix followed by eight groups.
            Assert.Matches("^[0-9A-F]{4}(-[0-9A-F]{4}){4}$", DeviceRequest.A());
            Assert.Matches("^V2-[0-9A-F]{4}(-[0-9A-F]{4}){7}$", DeviceRequest.a());
        }
    }
}
