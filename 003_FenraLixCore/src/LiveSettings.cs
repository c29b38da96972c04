// ReSharper disable once CheckNamespace

namespace FenraLix.Core
{
    public class LiveSettings : Settings
    {
        // AAD App Registration
        // "Mobile applications that call web APIs"
        public override string ApiEndpointPrefix => "https://api.university.example/smav4";
        /// <summary>
        /// Must match the app registration and the redirect URI below.
        /// </summary>
        public override string ClientID => "<client-id>";

        public override string[] SMA_API_Scopes { get; } = new[]
        {
            "api://<api-app-id>/access_as_user"
        };

        public override string HomeTenant => "<tenant-id>";

        /// <summary>
        /// Passed as a raw query string to WithExtraQueryParameters, so it has to stay in key=value
        /// form.
        /// </summary>
        public override string DomainHint => "domain_hint=university.example";

        // The redirect URI carries the url encoded signature hash.
        // https://docs.microsoft.com/en-us/azure/active-directory/develop/msal-net-system-browser-android-considerations#update-app-service-on-azure
        public override string RedirectURI { get; } = "msauth://au.edu.bralalio.unisamobileapp/<url-encoded-signature-hash>";
    }
}
