// ReSharper disable once CheckNamespace
namespace FenraLix.Core
{
    /// <summary>
    /// Base class for the per-environment settings. Properties that have no default here return
    /// null unless a subclass overrides them.
    /// </summary>
    public class Settings
    {
        /* Production store */
        public virtual string ApiEndpointPrefix { get; }

        public virtual string ClientID { get; }

        public virtual string[] SMA_API_Scopes { get; }

        public virtual string Tenant => "organizations";

        public virtual string HomeTenant { get; }

        public virtual string DomainHint { get; }

        public virtual string RedirectURI { get; }

        /// <summary>
        /// Built from HomeTenant on every read, so a subclass that overrides only HomeTenant also
        /// changes the authority.
        /// </summary>
        public virtual string Authority => $"https://login.microsoftonline.com/{HomeTenant}";

        public virtual string AppLocalDbName { get; } = "BralaLioStudentApp.realm";

        public virtual string AirshipFcmSenderId { get; } = "<fcm-sender-id>";

        public virtual string[] DefaultScopes { get; } = { "User.Read" };

        /// <summary>
        /// Microsoft Graph's profile of the signed-in user.
        /// </summary>
        public virtual string GraphApiEndpoint { get; } = "https://graph.microsoft.com/v1.0/me";
    }
}
