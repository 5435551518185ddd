// Stand-in for NinjaTrader 8 (not NinjaTrader's code): global folders and factories.
using System;
using System.IO;

namespace NinjaTrader.Core
{
    public static class Globals
    {
        private static SharpDX.DirectWrite.Factory directWriteFactory;
        private static SharpDX.Direct2D1.Factory d2dFactory;
        private static string userDataDir;

        /// <summary>Created on first use; needs DirectWrite (Windows).</summary>
        public static SharpDX.DirectWrite.Factory DirectWriteFactory
        {
            get { return directWriteFactory ?? (directWriteFactory = new SharpDX.DirectWrite.Factory()); }
        }

        /// <summary>Created on first use; needs Direct2D (Windows).</summary>
        public static SharpDX.Direct2D1.Factory D2DFactory
        {
            get { return d2dFactory ?? (d2dFactory = new SharpDX.Direct2D1.Factory()); }
        }

        /// <summary>The program folder, e.g. C:\Program Files\NinjaTrader 8.</summary>
        public static string InstallDir
        {
            get { return Path.Combine(Folder(Environment.SpecialFolder.ProgramFiles), "NinjaTrader 8"); }
        }

        /// <summary>
        /// The user's NinjaTrader data folder, by default Documents\NinjaTrader 8\ (ending with a
        /// separator). Settable, so tests can point it at a temporary folder; null restores the
        /// default.
        /// </summary>
        public static string UserDataDir
        {
            get
            {
                return userDataDir ?? Path.Combine(Folder(Environment.SpecialFolder.MyDocuments), "NinjaTrader 8") + Path.DirectorySeparatorChar;
            }
            set { userDataDir = value; }
        }

        // DoNotVerify: the path even where the folder does not exist yet.
        private static string Folder(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder, Environment.SpecialFolderOption.DoNotVerify);
        }
    }
}

namespace NinjaTrader.Core.FloatingPoint
{
    // The indicator imports this namespace but calls none of its members.
    public static class Extensions
    {
    }
}
