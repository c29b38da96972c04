// Stand-in for Microsoft.Identity.Client (MSAL) and the sign-in service behind it. Interactive sign-in asks
// for the user name on the console, as the sign-in page would; an empty answer or the end of input is a
// cancel. It issues an unsigned JWT access token (upn, name, iat, exp) and keeps the signed-in accounts in the
// device folder, so silent sign-in works on the next start. FENRALIX_TOKEN_LIFETIME (seconds, default 3600)
// sets how long a token lives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Microsoft.Identity.Client
{
    public interface IPublicClientApplication
    {
        string Authority { get; }

        AcquireTokenSilentParameterBuilder AcquireTokenSilent(string[] scopes, IAccount account);

        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(string[] scopes);

        Task<IEnumerable<IAccount>> GetAccountsAsync();

        Task RemoveAsync(IAccount account);
    }

    public class PublicClientApplicationBuilder
    {
        private readonly PublicClientApplication _application;

        private PublicClientApplicationBuilder(string clientId)
        {
            _application = new PublicClientApplication { ClientId = clientId, Authority = "https://login.microsoftonline.com/common" };
        }

        public static PublicClientApplicationBuilder Create(string clientId) => new PublicClientApplicationBuilder(clientId);

        /// <summary>
        /// The redirect URI is dropped, unlike MSAL, which uses it to receive the interactive
        /// sign-in's reply.
        /// </summary>
        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri) => this;

        public PublicClientApplicationBuilder WithAuthority(string authority)
        {
            _application.Authority = authority;
            return this;
        }

        /// <summary>
        /// Ignored here, whereas MSAL adds these parameters to its sign-in requests.
        /// </summary>
        public PublicClientApplicationBuilder WithExtraQueryParameters(string extraQueryParameters) => this;

        public PublicClientApplicationBuilder WithIosKeychainSecurityGroup(string keychainSecurityGroup) => this;

        /// <summary>
        /// Here the tenant only ends up in the token's tid claim and in the accounts, whereas MSAL
        /// also points the authority at that tenant.
        /// </summary>
        public PublicClientApplicationBuilder WithTenantId(string tenantId)
        {
            _application.TenantId = tenantId;
            return this;
        }

        public IPublicClientApplication Build() => _application;
    }

    internal class PublicClientApplication : IPublicClientApplication
    {
        private static readonly object Gate = new object();

        /// <summary>Tokens issued in this process, by user name.</summary>
        private static readonly Dictionary<string, AuthenticationResult> Tokens = new Dictionary<string, AuthenticationResult>(StringComparer.OrdinalIgnoreCase);

        public string ClientId { get; set; }

        public string Authority { get; set; }

        public string TenantId { get; set; }

        private static string AccountsFile => Path.Combine(DeviceFolder.Path, "msal-accounts.txt");

        /// <summary>
        /// The scopes are ignored here, whereas MSAL requests a token for them.
        /// </summary>
        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(string[] scopes, IAccount account) =>
            new AcquireTokenSilentParameterBuilder(this, account);

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(string[] scopes) =>
            new AcquireTokenInteractiveParameterBuilder(this);

        public Task<IEnumerable<IAccount>> GetAccountsAsync() =>
            Task.FromResult<IEnumerable<IAccount>>(ReadUserNames().Select(ToAccount).ToList());

        public Task RemoveAsync(IAccount account)
        {
            if (account != null)
            {
                lock (Gate)
                {
                    Tokens.Remove(account.Username);
                    WriteUserNames(ReadUserNames().Where(x => !x.Equals(account.Username, StringComparison.OrdinalIgnoreCase)));
                }
            }
            return Task.CompletedTask;
        }

        internal AuthenticationResult SignInInteractive(string loginHint)
        {
            Console.WriteLine("Sign in: user name" + (string.IsNullOrEmpty(loginHint) ? "" : $" [{loginHint}]") + ":");
            var userName = Console.In.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(userName))
                throw new MsalClientException("User canceled authentication.");

            lock (Gate)
            {
                var names = ReadUserNames();
                if (!names.Contains(userName, StringComparer.OrdinalIgnoreCase))
                    WriteUserNames(names.Concat(new[] { userName }));
                return Issue(userName);
            }
        }

        internal AuthenticationResult SignInSilent(IAccount account, bool forceRefresh)
        {
            lock (Gate)
            {
                if (account == null || !ReadUserNames().Contains(account.Username, StringComparer.OrdinalIgnoreCase))
                    throw new MsalUiRequiredException("No account or login hint was passed to the AcquireTokenSilent call.");

                if (!forceRefresh && Tokens.TryGetValue(account.Username, out var cached) && cached.ExpiresOn > DateTimeOffset.UtcNow.AddMinutes(1))
                    return cached;

                return Issue(account.Username);
            }
        }

        private AuthenticationResult Issue(string userName)
        {
            var lifetime = int.TryParse(Environment.GetEnvironmentVariable("FENRALIX_TOKEN_LIFETIME"), out var seconds) ? seconds : 3600;
            var expiresOn = DateTimeOffset.UtcNow.AddSeconds(lifetime);
            var header = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}");
            var payload = Base64Url($"{{\"upn\":\"{userName}\",\"name\":\"{userName}\",\"tid\":\"{TenantId}\",\"iat\":{(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000m).ToString(CultureInfo.InvariantCulture)},\"exp\":{expiresOn.ToUnixTimeSeconds()}}}");
            var result = new AuthenticationResult($"{header}.{payload}.", ToAccount(userName), expiresOn);
            Tokens[userName] = result;
            return result;
        }

        private IAccount ToAccount(string userName) =>
            new Account { Username = userName, TenantId = TenantId };

        private static string Base64Url(string text) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static List<string> ReadUserNames() =>
            File.Exists(AccountsFile) ? File.ReadAllLines(AccountsFile).Where(x => x.Length > 0).ToList() : new List<string>();

        private static void WriteUserNames(IEnumerable<string> names) => File.WriteAllLines(AccountsFile, names);
    }

    public class AcquireTokenSilentParameterBuilder
    {
        private readonly PublicClientApplication _application;
        private readonly IAccount _account;
        private bool _forceRefresh;

        internal AcquireTokenSilentParameterBuilder(PublicClientApplication application, IAccount account)
        {
            _application = application;
            _account = account;
        }

        public AcquireTokenSilentParameterBuilder WithForceRefresh(bool forceRefresh)
        {
            _forceRefresh = forceRefresh;
            return this;
        }

        public Task<AuthenticationResult> ExecuteAsync() => Task.Run(() => _application.SignInSilent(_account, _forceRefresh));
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        private readonly PublicClientApplication _application;
        private string _loginHint;

        internal AcquireTokenInteractiveParameterBuilder(PublicClientApplication application)
        {
            _application = application;
        }

        public AcquireTokenInteractiveParameterBuilder WithParentActivityOrWindow(object parent) => this;

        /// <summary>
        /// Ignored here, as are the extra consent scopes below, whereas MSAL passes both to the
        /// sign-in page.
        /// </summary>
        public AcquireTokenInteractiveParameterBuilder WithPrompt(Prompt prompt) => this;

        public AcquireTokenInteractiveParameterBuilder WithExtraScopesToConsent(string[] scopes) => this;

        public AcquireTokenInteractiveParameterBuilder WithLoginHint(string loginHint)
        {
            _loginHint = loginHint;
            return this;
        }

        public AcquireTokenInteractiveParameterBuilder WithExtraQueryParameters(string extraQueryParameters) => this;

        /// <summary>
        /// The request's authority is ignored, whereas MSAL sends this request to the given
        /// authority.
        /// </summary>
        public AcquireTokenInteractiveParameterBuilder WithAuthority(string authority, bool validateAuthority) => this;

        public Task<AuthenticationResult> ExecuteAsync() => Task.Run(() => _application.SignInInteractive(_loginHint));
    }
}
