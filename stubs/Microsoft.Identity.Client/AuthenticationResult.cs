// Stand-in for Microsoft.Identity.Client (MSAL): the result of a sign-in.
using System;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// Holds only token, account and expiry, unlike MSAL's fuller result.
    /// </summary>
    public class AuthenticationResult
    {
        public AuthenticationResult(string accessToken, IAccount account, DateTimeOffset expiresOn)
        {
            AccessToken = accessToken;
            Account = account;
            ExpiresOn = expiresOn;
        }

        public string AccessToken { get; }

        public IAccount Account { get; }

        public DateTimeOffset ExpiresOn { get; }
    }
}
