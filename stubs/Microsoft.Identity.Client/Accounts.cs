// Stand-in for Microsoft.Identity.Client (MSAL): the account types FenraLix uses.
namespace Microsoft.Identity.Client
{
    public interface IAccount
    {
        string Username { get; }

        string Environment { get; }

        AccountId HomeAccountId { get; }
    }

    public class AccountId
    {
        public AccountId(string identifier, string objectId, string tenantId)
        {
            Identifier = identifier;
            ObjectId = objectId;
            TenantId = tenantId;
        }

        public string Identifier { get; }

        public string ObjectId { get; }

        public string TenantId { get; }
    }

    internal class Account : IAccount
    {
        public string Username { get; set; }

        public string Environment { get; set; }

        public AccountId HomeAccountId => new AccountId(Username + "." + TenantId, Username, TenantId);

        public string TenantId { get; set; }
    }

    public enum Prompt
    {
        SelectAccount,
        ForceLogin,
        Consent,
        NoPrompt
    }

    public class MsalException : System.Exception
    {
        public MsalException(string errorCode, string errorMessage) : base(errorMessage)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    /// <summary>Thrown where the user ends interactive sign-in.</summary>
    public class MsalClientException : MsalException
    {
        public MsalClientException(string errorCode, string errorMessage) : base(errorCode, errorMessage)
        {
        }
    }

    /// <summary>Thrown by silent sign-in where no account or token can be used without the user.</summary>
    public class MsalUiRequiredException : MsalException
    {
        public MsalUiRequiredException(string errorCode, string errorMessage) : base(errorCode, errorMessage)
        {
        }
    }
}
