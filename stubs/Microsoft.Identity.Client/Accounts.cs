// Stand-in for Microsoft.Identity.Client (MSAL): the account types FenraLix uses.
namespace Microsoft.Identity.Client
{
    public interface IAccount
    {
        string Username { get; }

        AccountId HomeAccountId { get; }
    }

    public class AccountId
    {
        public AccountId(string tenantId)
        {
            TenantId = tenantId;
        }

        public string TenantId { get; }
    }

    internal class Account : IAccount
    {
        public string Username { get; set; }

        public AccountId HomeAccountId => new AccountId(TenantId);

        public string TenantId { get; set; }
    }

    public enum Prompt
    {
        ForceLogin,
        Consent,
        NoPrompt
    }

    public class MsalException : System.Exception
    {
        public MsalException(string errorMessage) : base(errorMessage)
        {
        }
    }

    /// <summary>Thrown where the user ends interactive sign-in.</summary>
    public class MsalClientException : MsalException
    {
        public MsalClientException(string errorMessage) : base(errorMessage)
        {
        }
    }

    /// <summary>Thrown by silent sign-in where no account or token can be used without the user.</summary>
    public class MsalUiRequiredException : MsalException
    {
        public MsalUiRequiredException(string errorMessage) : base(errorMessage)
        {
        }
    }
}
