using System;
using System.IO;
using System.Threading.Tasks;
using FenraLix.Core;

namespace FenraLix.Tests.Support
{
    /// <summary>
    /// Gives each test a new, empty device folder (secure storage, accounts, local database).
    /// </summary>
    public static class TestDevice
    {
        public static string Reset()
        {
            var dir = Path.Combine(Path.GetTempPath(), "fenralix-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("FENRALIX_DEVICE_DIR", dir);
            return dir;
        }

        /// <summary>
        /// Signs the user in through the sign-in stand-in, answering its prompt.
        /// </summary>
        public static async Task SignIn(string userName)
        {
            AppData.InitAuthClient();
            var previousIn = Console.In;
            Console.SetIn(new StringReader(userName + "\n"));
            try
            {
                await AppData.AcquireTokenInteractive(Config.Settings.DefaultScopes).ExecuteAsync();
            }
            finally
            {
                Console.SetIn(previousIn);
            }
        }
    }
}
