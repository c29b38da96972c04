/*
 * Holds app-wide sign-in state in static properties and wraps one MSAL public client.
 * InitAuthClient must run first; until then every MSAL method here returns null or does nothing
 * instead of throwing. GetCurrentAccountAsync picks the cached account that the silent token call
 * uses by default. The removal methods re-read the account cache after each removal, so each pass
 * acts on the cache's current contents.
 */
using Microsoft.Identity.Client;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace FenraLix.Core
{
    /// <summary>
    /// Provides a store for various forms of authentication.
    /// Also provides access to the MSAL public client application.
    /// </summary>
    public static class AppData
    {
        public static string FcmToken { get; set; }
        public static string ApnsToken { get; set; }

        public static string LoggedInUsername { get; set; }

        /* API authentcation info - required for Emulation mode only */
        public static string EmulatedUsername { get; set; }

        /// <summary>
        /// Emulation is on whenever EmulatedUsername is non-empty; setting it to null or an empty
        /// string turns it off.
        /// </summary>
        public static bool IsEmulated => !string.IsNullOrEmpty(EmulatedUsername);
        private static IPublicClientApplication PCA { get; set; }

        public static void InitAuthClient()
        {
            // Calling this again replaces the client. Authority, tenant, domain hint and redirect
            // URI come from whatever Settings object Config holds at that moment.
            PCA = PublicClientApplicationBuilder
                 .Create(Config.Settings.ClientID)
                 .WithRedirectUri(Config.Settings.RedirectURI)
                 .WithAuthority(Config.Settings.Authority)
                 .WithExtraQueryParameters(Config.Settings.DomainHint)
                 .WithIosKeychainSecurityGroup("au.edu.bralalio.fenralixtokencache")
                 .WithTenantId(Config.Settings.HomeTenant)
                 .Build();
        }

        /// <summary>
        /// With no account given, this falls back to GetCurrentAccountAsync; forceRefresh makes
        /// MSAL skip any cached token.
        /// </summary>
        public static async Task<AuthenticationResult> AcquireTokenSilentAsync(string[] scopes, IAccount account = null, bool forceRefresh = false)
        {
            if (PCA == null)
            {
                return null; // Not initialised yet.
            }
            if (account == null)
            {
                account = await GetCurrentAccountAsync();
            }
            return await PCA.AcquireTokenSilent(scopes, account).WithForceRefresh(forceRefresh).ExecuteAsync();
        }

        /// <summary>
        /// The null-conditional call returns a null builder before InitAuthClient, so callers must
        /// check it before chaining onto it.
        /// </summary>
        public static AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(string[] scopes)
        {
            return PCA?.AcquireTokenInteractive(scopes);
        }

        public static async Task<IAccount> GetCurrentAccountAsync()
        {
            if (PCA == null)
            {
                return null; // Not initialised yet.
            }
            var accounts = await PCA.GetAccountsAsync();

            var listOfAccounts = accounts as IList<IAccount> ?? accounts.ToList();
            // The username match runs only when the cache holds two or more accounts and
            // LoggedInUsername is set. A single cached account is returned without checking its
            // name.
            if (listOfAccounts.Count() > 1 && !string.IsNullOrEmpty(LoggedInUsername))
            {
                foreach (var account in listOfAccounts)
                {
                    // This is a case-insensitive prefix match, so a LoggedInUsername of "abc"
                    // selects "ABCdef" if that comes first in the list.
                    if (account.Username.StartsWith(LoggedInUsername, StringComparison.OrdinalIgnoreCase))
                        return account;
                }
            }

            // Also reached when nothing matched, so the first cached account is returned; the
            // result is null only when the cache is empty.
            return listOfAccounts.FirstOrDefault();
        }

        public static async Task<IEnumerable<IAccount>> GetAllAccountsAsync()
        {
            if (PCA == null)
            {
                return null; // Not initialised yet.
            }
            var accounts = await PCA.GetAccountsAsync();

            return accounts;
        }

        public static async Task RemoveAccountAsync(IAccount account)
        {
            if (PCA == null)
            {
                return; // Not initialised yet.
            }

            await PCA.RemoveAsync(account);
        }

        public static async Task RemoveAllAccountsAsync()
        {
            if (PCA == null)
            {
                return; // Not initialised yet.
            }

            var accounts = await PCA.GetAccountsAsync();
            // Removes the first account and fetches the list again, until the cache reports none
            // left.
            while (accounts.Any())
            {
                await PCA.RemoveAsync(accounts.FirstOrDefault());
                accounts = await PCA.GetAccountsAsync();
            }
        }

        public static async Task RemoveOtherAccountsAsync()
        {
            if (PCA == null)
            {
                return; // Not initialised yet.
            }

            var currentAccount = await GetCurrentAccountAsync();
            if (currentAccount == null)
            {
                return; // Not logged in.
            }

            var accounts = await PCA.GetAccountsAsync();
            // Stops once one account remains. When the first account is the current one, the last
            // is removed instead, so each pass still removes an account.
            while (accounts.Count() > 1)
            {
                var account = accounts.First();
                if (!account.Username.Equals(currentAccount.Username, StringComparison.OrdinalIgnoreCase))
                {
                    await PCA.RemoveAsync(account);
                }
                else
                {
                    await PCA.RemoveAsync(accounts.Last());
                }

                accounts = await PCA.GetAccountsAsync();
            }
        }
    }
}
