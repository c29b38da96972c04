using System;
using Microsoft.Identity.Client;
using FenraLix.Controls;
using FenraLix.Extensions;
using FenraLix.NavigationServices;

namespace FenraLix.Features.InitData
{
    public class GlobalInitData : IInitData
    {
        /// <summary>
        /// A reference to the logged-in user's details
        /// </summary>
        public User LoggedInUser { get; set; }

        /// <summary>
        /// The result of an authentication with the sma API.
        /// </summary>
        public AuthenticationResult SMA_API_Authresult { get; set; }
        public AuthenticationResult Graph_API_Authresult { get; set; }

        public MessageCenterTypes MessageCenterData { get; set; }

        /// <summary>
        /// Null or empty EmulateStudentId means no emulation.
        /// </summary>
        public bool IsEmulate => EmulateStudentId?.Length > 0;

        public string EmulateStudentId { get; set; }
        public string EmulateStaffUsername { get; set; }

        public CustomFingerprintAuthenticationResult FingerprintAuthenticationResult { get; set; }

        /// <summary>
        /// While emulating this returns the emulated student's id, otherwise the signed-in user's
        /// id. It is null when neither is set.
        /// </summary>
        public string CurrentUserId => IsEmulate ? EmulateStudentId : LoggedInUser?.UserId;

        public Guid Id { get; set; }
    }
}
