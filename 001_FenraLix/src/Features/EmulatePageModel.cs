/*
 * Backs a page where a staff user enters a student username and then acts as that student. The
 * emulate command validates the trimmed name locally and asks the emulate repository for that
 * student. On success it rewrites secure storage, the shared App.GlobalInitData.LoggedInUser and
 * the AppData fields so that later pages see the student's identity. It then rebuilds the main
 * tabs and swaps the root navigation to the home stack. Failures surface through ErrorMessage, and
 * ButtonEnabled is held false while a request runs.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using AutoMapper;
using FreshMvvm;
using FenraLix.Core;
using FenraLix.Core.Exceptions;
using FenraLix.Core.Util;
using FenraLix.Features.InitData;
using FenraLix.Model.DTO;
using FenraLix.Model.Models;
using FenraLix.Model.Repository.Interface;
using FenraLix.NavigationContainers;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class EmulatePageModel : FreshBasePageModel
    {
        /// <summary>
        /// Starts as an empty string rather than null, so the Trim calls in EmulateCommand do not
        /// throw before the user has typed anything.
        /// </summary>
        private string _studentName = "";
        private bool _buttonEnabled = true;

        private readonly IEmulateRepository _emulateRepository;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;
        /// <summary>
        /// Like the other setters, this one raises a change notification only when the value
        /// differs by ordinal comparison, which avoids redundant UI refreshes.
        /// </summary>
        public string StudentName
        {
            get => _studentName;
            set
            {
                if (string.Equals(_studentName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _studentName = value;
                RaisePropertyChanged(nameof(StudentName));
            }
        }

        public bool ButtonEnabled
        {
            get => _buttonEnabled;
            set
            {
                if (_buttonEnabled == value)
                {
                    return;
                }
                _buttonEnabled = value;
                RaisePropertyChanged(nameof(ButtonEnabled));
            }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public string ConsentMsg => 
            "Staff access to the personal information of Students is on a \"need to know\" basis: only staff who need the information in order to carry out their authorised work, in the personal and/or academic interests of students, are permitted to have access to student files. Privacy and confidentiality considerations apply to the information.";

        private GlobalInitData _globalInitData;
        public GlobalInitData GlobalInitData
        {
            get => _globalInitData;
            set
            {
                if (Equals(_globalInitData, value))
                {
                    return;
                }
                _globalInitData = value;
                RaisePropertyChanged(nameof(GlobalInitData));
            }
        }
        public EmulatePageModel(IEmulateRepository emulateRepository, ITokenExpiryHandlingService tknHandler)
        {
            _emulateRepository = emulateRepository;
            _tokenExpiryHandlingService = tknHandler;
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            GlobalInitData = App.GlobalInitData;
        }

        /// <summary>
        /// Clears any message left over from a previous visit each time the page is shown again.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            ErrorMessage = "";
        }

        /// <summary>
        /// A new Command is built on every read of this property, and the unauthorized handler
        /// below reads it again to retry the whole flow.
        /// </summary>
        public Command EmulateCommand => new Command(async () =>
        {
            // This flag is written before validation, so it is stored even when validation stops
            // the command.
            await SecureStorage.SetAsync("isEmulate", "Y");

            ErrorMessage = "";
            ButtonEnabled = false;

            // The validation failure returns before the try block, so it must re-enable the button
            // itself because the finally block never runs on this path.
            if (!ValidateStudentLocally(StudentName.Trim()))
            {
                ButtonEnabled = true;
                return;
            }
            try
            {
                var userPrincipalName = await SecureStorage.GetAsync("graph_account_name");
                // The request sends only the part of the staff principal name before '@'. The full
                // name is kept for EmulateStaffUsername and AppData.
                EmulateModel emulateModel =
                    await _emulateRepository.EmulateUser(GetUserName(userPrincipalName), StudentName.Trim());

                EmulateDto responseDTO = Mapper.Map<EmulateDto>(emulateModel);

                // Both the student id and the username must be non-empty; a null DTO or either
                // value missing is reported as the student being unavailable.
                if (responseDTO != null && responseDTO.EmulateStudentId?.Length > 0 &&
                    responseDTO.EmulateStudentUsername?.Length > 0)
                {
                    await SecureStorage.SetAsync("emulatestudentname", responseDTO.EmulateStudentUsername);
                    await SecureStorage.SetAsync("emulatestudentid", responseDTO.EmulateStudentId);
                    var userFullName = await SecureStorage.GetAsync("graph_display_name");

                    // Overwriting the shared logged-in user makes the rest of the app act as the
                    // student. For example, a display name "Jo Smith" and the student "abcde12x"
                    // give "Jo Smith as abcde12x".
                    App.GlobalInitData.LoggedInUser.UserPrincipalName = responseDTO.EmulateStudentUsername;
                    App.GlobalInitData.LoggedInUser.UserId = responseDTO.EmulateStudentId;
                    App.GlobalInitData.LoggedInUser.DisplayName =
                        $"{userFullName} as {responseDTO.EmulateStudentUsername}";
                    App.GlobalInitData.LoggedInUser.StudentCohortFlag =
                        responseDTO.StudentCohortFlag;
                    App.GlobalInitData.EmulateStudentId = responseDTO.EmulateStudentId;
                    App.GlobalInitData.EmulateStaffUsername = userPrincipalName;

                    AppData.LoggedInUsername = userPrincipalName;
                    AppData.EmulatedUsername = responseDTO.EmulateStudentUsername;

                    // The container is constructed only to register itself under
                    // HomeNavigationStack, which SwitchOutRootNavigation looks up by that name
                    // below.
                    new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<HomePageModel>(),
                        NavigationStacks.HomeNavigationStack);

                    // The on-campus prompt and the tabbed page both use the student's cohort flag,
                    // and both run before the root navigation is switched.
                    await Bootstrapper.PromptForOnCampusStatus(responseDTO.StudentCohortFlag);

                    await Bootstrapper.CreateMainTabbedPage(responseDTO.StudentCohortFlag);
                    CoreMethods.SwitchOutRootNavigation(NavigationStacks.HomeNavigationStack);
                }
                else
                {
                    ErrorMessage = "Student is not available to emulate.";
                }
            }
            catch (AppHttpException ex)
            {
                // A 401 response goes to the token service together with an action that re-runs
                // this command. A false result means the challenge was not resolved and is shown
                // as missing emulate access.
                if (ex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Action pageReload = () => { EmulateCommand.Execute(null); };
                    bool analysisSuccess =
                        await _tokenExpiryHandlingService.HandleChallengeFromWebApi(ex.HttpHeaderList, this, pageReload);
                    if (!analysisSuccess)
                    {
                        ErrorMessage = "You do not have emulate access.";
                    }
                }
                else
                {
                    // Other HTTP failures show the server's message when one is present and are
                    // logged.
                    ErrorMessage = string.IsNullOrEmpty(ex.ExceptionMessage)
                        ? "An API error occurred. Please contact IT help-desk."
                        : ex.ExceptionMessage;
                    AppCenterLogging.TrackError(ex);
                }
            }
            catch (Polly.ExecutionRejectedException ex)
            {
                ErrorMessage = "Oops! This component is having too many errors.\r\nPlease re-try after 5 seconds.";
                AppCenterLogging.TrackError(ex);
            }
            catch (Exception ex)
            {
                ErrorMessage = "An unknown error occurred.";
                AppCenterLogging.TrackError(ex);
            }
            finally
            {
                // Re-enables the button after every outcome of the request, including thrown
                // exceptions.
                ButtonEnabled = true;
            }
        });

        private string GetUserName(string userPrincipalName)
        {
            if (userPrincipalName.Contains("@"))
            {
                string[] userNameArr = userPrincipalName.Split('@');
                return userNameArr[0];
            }

            return userPrincipalName;
        }

        /// <summary>
        /// Sets ErrorMessage and returns false on the first failed rule. Because the length must be
        /// exactly 8, the pattern forces five letters, two digits and one letter or digit. For
        /// example, "abcde12x" passes, "abcd12x" fails the length rule, and "abc12345" fails the
        /// pattern.
        /// </summary>
        private bool ValidateStudentLocally(string studentName)
        {
            if (string.IsNullOrEmpty(studentName))
            {
                ErrorMessage = "Student name cannot be empty";
                return false;
            }

            if (studentName.Length != 8)
            {
                ErrorMessage = "Student Username " + studentName + " is invalid";
                return false;
            }
            else
            {
                Regex reSlashInStudent = new Regex(@"^[a-zA-Z]{4,8}[0-9]{2}[a-zA-Z0-9]{1}$");
                if (!reSlashInStudent.IsMatch(studentName))
                {
                    ErrorMessage = "Student Username is invalid";
                    return false;
                }
            }

            if (studentName.Length > 12)
            {
                ErrorMessage = "Student ID has invalid length";
                return false;
            }
            else
            {
                // Rejects any character other than ASCII letters and digits.
                Regex reNoSpecialCharStudent = new Regex(@"^[a-zA-Z0-9]+$");
                if (!reNoSpecialCharStudent.IsMatch(studentName))
                {
                    ErrorMessage = "Student ID " + studentName + " has invalid format.";
                    return false;
                }
            }

            return true;
        }
    }
}
