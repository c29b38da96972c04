/*
 * Backs a staff directory screen: the page part builds grouped-list header cells styled from page
 * or application resources, and the page model runs searches, exposes results and error text, and
 * starts email and phone actions. A search reads through the cache helper under a key built from
 * the search text, maps the records to display models, and sets SearchResultsAvail and SearchError
 * from the outcome. An unauthorized HTTP failure goes to the token expiry service, whose callback
 * clears IsBusy and reruns the search. IsBusy keeps searches from overlapping and makes taps do
 * nothing while a search runs. The tap commands are null until ViewIsAppearing has run.
 */
using FreshMvvm;
using System;
using System.Windows.Input;
using System.Collections.Generic;
using FenraLix;
using FenraLix.Core.Exceptions;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraLix.Extensions;
using System.Net;
using Xamarin.Essentials;
using Syncfusion.XForms.TextInputLayout;

namespace FenraLix.Features
{
    public partial class StaffDirectoryPage : ContentPage
    {
        /// <summary>
        /// Each header binds its label to the group's Key, so the grouped items the list shows must
        /// expose a Key property; the top padding of 10 spaces groups apart.
        /// </summary>
        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = FindStyle("ListGroupTitleBoldStyle")
                };
                headerLabel.SetBinding(Label.TextProperty, "Key");

                var headerLayout = new StackLayout
                {
                    Padding = new Thickness(0, 10, 0, 0)
                };
                headerLayout.Children.Add(headerLabel);

                return new ViewCell { View = headerLayout };
            });
        }

        /// <summary>
        /// Returns null when neither dictionary holds the key or the found resource is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            object resource;
            // Page resources are checked before application resources, so a page-level style wins
            // over an application style with the same key.
            if (Resources != null && Resources.TryGetValue(key, out resource))
            {
                return resource as Style;
            }

            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out resource))
            {
                return resource as Style;
            }

            return null;
        }
    }

    public class StaffDirectoryPageModel : FreshBasePageModel
    {
        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }
        /// <summary>
        /// Starts empty, so a search before any input uses the key "directory_search_" and an empty
        /// search text.
        /// </summary>
        string _searchCriteria = "";
        public string SearchCriteria
        {
            get { return _searchCriteria; }
            set
            {
                if (string.Equals(_searchCriteria, value, StringComparison.Ordinal))
                {
                    return;
                }

                _searchCriteria = value;
                RaisePropertyChanged("SearchCriteria");
            }
        }

        private string _searchError = "";
        public string SearchError
        {
            get { return _searchError; }
            set
            {
                if (string.Equals(_searchError, value, StringComparison.Ordinal))
                {
                    return;
                }

                _searchError = value;
                RaisePropertyChanged("SearchError");
            }
        }

        /// <summary>
        /// Starts as an empty list so bindings see a non-null collection before the first search.
        /// </summary>
        private List<DirectoryListingModel> _searchResults = new List<DirectoryListingModel> { };
        public List<DirectoryListingModel> SearchResults
        {
            get { return _searchResults; }
            set
            {
                // For lists this compares references, so assigning any new list raises the change
                // even if its contents match.
                if (Equals(_searchResults, value)) return;
                _searchResults = value;
                RaisePropertyChanged("SearchResults");
            }
        }

        /// <summary>
        /// Starts true so the no-results state is not shown before any search.
        /// </summary>
        bool _searchResultsAvail = true;
        public bool SearchResultsAvail
        {
            get { return _searchResultsAvail; }
            set
            {
                if (_searchResultsAvail == value)
                {
                    return;
                }
                _searchResultsAvail = value;
                RaisePropertyChanged("SearchResultsAvail");
            }
        }

        /// <summary>
        /// Pull-to-refresh and search run the same logic.
        /// </summary>
        public Command RefreshCommand => SearchCommand;

        public Command SearchCommand
        {
            get
            {
                // A new Command is built on every access, so each caller, including the retry
                // callback below, gets its own instance.
                return new Command(
                   async (obj) =>
                   {
                       // Drops a second search request while one is still in progress.
                       if (IsBusy)
                       {
                           return;
                       }
                       IsBusy = true;
                       // Clears the previous message so an old error does not stay visible during
                       // a new attempt.
                       SearchError = "";

                       try
                       {
                           // The cache key joins a prefix and the search text; for "smith" it is
                           // "directory_search_smith".
                           List<DirectoryListingDataModel> arrDirectoryListing = await _cacheHelper.GetDirectorySearch("directory_search_" + SearchCriteria, SearchCriteria, true);
                           SearchResults = AutoMapper.Mapper.Map<List<DirectoryListingModel>>(arrDirectoryListing);

                           // A null or empty mapped list counts as no results and shows the
                           // not-found message.
                           if (SearchResults != null && SearchResults.Count > 0)
                           {
                               SearchResultsAvail = true;
                           }
                           else
                           {
                               SearchError = "No Directory Listings Found";
                               SearchResultsAvail = false;
                           }
                       }
                       catch (Exception ex)
                       {
                           if (ex is AppHttpException)
                           {
                               var httpEx = ex as AppHttpException;
                               if (httpEx.StatusCode == HttpStatusCode.Unauthorized)
                               {
                                   // IsBusy is cleared before rerunning because otherwise the
                                   // rerun would hit the busy guard and return at once.
                                   Action onTokenUpdatedCallBack = () =>
                                   {
                                       IsBusy = false;
                                       SearchCommand.Execute(obj);
                                       return;
                                   };

                                   var challengeResult = await _tokenExpiryHandlingService
                                       .HandleChallengeFromWebApi(httpEx.HttpHeaderList, this, onTokenUpdatedCallBack);

                                   // When the service reports it handled the challenge, the method
                                   // returns with IsBusy still true; the callback resets it before
                                   // retrying.
                                   if (challengeResult == true)
                                       return;
                               }
                           }

                           // Reached for any other exception and for an unauthorized response
                           // whose challenge was not handled.
                           SearchError = "An error occured while performing directory search";
                           SearchResultsAvail = false;
                       }

                       // Runs after success or a general failure, but not after a handled token
                       // challenge.
                       IsBusy = false;
                   });
            }
        }

        private ICommand _emailStaffCommand;
        public ICommand EmailStaffCommand
        {
            get { return _emailStaffCommand; }
            private set
            {
                if (Equals(_emailStaffCommand, value))
                {
                    return;
                }
                _emailStaffCommand = value;
                RaisePropertyChanged("EmailStaffCommand");
            }
        }
        
        private ICommand _phoneStaffCommand;
        public ICommand PhoneStaffCommand
        {
            get { return _phoneStaffCommand; }
            private set
            {
                if (Equals(_phoneStaffCommand, value))
                {
                    return;
                }
                _phoneStaffCommand = value;
                RaisePropertyChanged("PhoneStaffCommand");
            }
        }
        
        public StaffDirectoryPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        /// <summary>
        /// New command instances are assigned on each appearance, so the setters always raise a
        /// change and bindings pick them up.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            EmailStaffCommand = new Command(OnEmailTappedAsync);
            PhoneStaffCommand = new Command(OnPhoneTappedAsync);
        }
        
        public async void OnEmailTappedAsync(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            // A direct cast, so a non-listing parameter throws here; a null parameter passes and
            // is ignored by the check below.
            DirectoryListingModel clickedListing = (DirectoryListingModel)obj;

            if (clickedListing != null && clickedListing.EmailAvail)
            {
                // Only the address argument is filled; the first two arguments are passed as empty
                // strings.
                await ContactActions.SendEmailAsync("", "", clickedListing.Email);
            }

        }
        public async void OnPhoneTappedAsync(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            DirectoryListingModel clickedListing = (DirectoryListingModel)obj;

            if (clickedListing != null && clickedListing.LocationsAvail)
            {
                //check phone numbers available
                List<string> phoneList = new List<string>();
                // Only locations flagged as having a phone contribute a number.
                foreach (DirectoryLocationModel loc in clickedListing.Locations)
                {
                    if (loc.PhoneAvail)
                    {
                        phoneList.Add(loc.Phone);
                    }
                }

                // Two or more numbers open a picker; exactly one is dialed directly; none does
                // nothing. For example, a listing with three locations of which two have phones
                // shows a sheet with those two numbers.
                if (phoneList != null && phoneList.Count > 1)
                {
                    const string cancel = "Cancel";
                    var phoneSelected = await Application.Current.MainPage.DisplayActionSheet("Select Phone Number:",
                        cancel, null, phoneList.ToArray());

                    // An empty result or the cancel text means the user chose no number, so no
                    // call is made.
                    if (!string.IsNullOrEmpty(phoneSelected) && !phoneSelected.Equals(cancel))
                    {
                        ContactActions.MakePhoneCall(phoneSelected);
                    }

                }
                else if (phoneList.Count == 1)
                {
                    ContactActions.MakePhoneCall(phoneList[0]);
                }
            }
        }
    }
}
