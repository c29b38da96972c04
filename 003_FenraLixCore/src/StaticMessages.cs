/*
 * Holds the user-facing text as constants. These cover dialog prompts, the consent text on the
 * emulate page, API and sign-in error messages, and messages that send the user back to username
 * login after a biometric failure.
 */
namespace FenraLix.Core
{
    public static class StaticMessages
    {
        /// <summary>
        /// Uses "\r\n" line breaks, while the biometric and campus texts below use "\n".
        /// </summary>
        public const string LogonPersistCredentialsDialog = "Would you like to remember your password?\r\n\r\nYou can clear your password at any time by selecting Logout in the app";
        public const string AreYouSureExitDialog = "Are you sure you want to exit?";
        public const string AreYouSureLogOff = "Are you sure you want to log off?";

        public const string OnCampusPromptTxt = "This app has been designed to be tailored to the needs " +
                   "of students both on and off campus. \n\nPlease choose whether you intend to physically visit a BralaLio campus. \n\n" +
                   "I will be physically visiting a BralaLio campus.";
        public const string OnCampusPromptTitle = "Welcome to the BralaLio Student App";

        //emulate page:
        public const string EmulatePageConsentText = "Staff access to the personal information of Students is on a \"need to know\" basis: " +
            "only staff who need the information in order to carry out their authorised work, in " +
            "the personal and/or academic interests of students, are permitted to have access to student files. " +
            "Privacy and confidentiality considerations apply to the information.";

        /// <summary>
        /// The same wording also appears as a separate literal in FenraLixRestClient's 503
        /// exception. Editing this constant changes only the ExceptionMessage there, not the
        /// Message.
        /// </summary>
        public const string ServiceUnavailable = "The server is currently unavailable. Please try again shortly.";
        public const string StudentNotAvailableEmulate = "Student is not available to emulate.";
        public const string ServerError = "Server error occurred.";
        public const string NoEmulateAccess = "You do not have emulate access.";

        /// <summary>
        /// FenraLixRestClient uses this as the Message when an Error header is present. For other
        /// failed statuses it becomes the inner message, and so the ExceptionMessage.
        /// </summary>
        public const string ApiErrorOccurred = "An API error occurred. Please contact IT help-desk.";
        public const string UnknownErrorOccurred = "An unknown error occurred.";
        public const string UserPassError = "Login failed. Please check username and password.";
        public const string SignInError = "An error occurred while signing in. Please contact IT help-desk.";
        public const string GraphApiError = "Something went wrong with the API call.";
        /// <summary>
        /// The wait it mentions is fixed text; nothing in this class reads it from a policy
        /// setting.
        /// </summary>
        public const string CircuitBreakerError = "Oops! This component is having too many errors.\r\nPlease re-try after 5 seconds.";
        /// <summary>
        /// Used as the inner message of the 403 exception, so it becomes that exception's
        /// ExceptionMessage. The outer Message repeats it as a separate literal.
        /// </summary>
        public const string ForbiddenError = "You are not authorized to view this data.";

        public const string BiometricCanceledText = "You decided to cancel biometric input.\n\n" +
                "Please proceed to login with username.";

        public const string BiometricTooManyAttemptsText = "Too many attempts.\n\n" +
                        "Please proceed to login with username.";

        public const string BiometricFallbackErrorText = "Unable to read your biometrics.\n\n" +
                        "Please proceed to login with username.";

        public const string BiometricGenerelErrorText = "Your bio-metrics did not work.\n\n" +
                "Please proceed to login with username.";

        public const string BiometricNotAvailableErrorText = "Biometrics is not availble on your platform";
    }
}
