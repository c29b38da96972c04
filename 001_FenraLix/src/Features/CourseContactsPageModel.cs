using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using FreshMvvm;
using FenraLix.Core.Exceptions;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.NavigationContainers;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Forms;

namespace FenraLix.Features
{
  /// <summary>
  /// Page model for one course's contact list: it loads contacts through the cache helper, maps
  /// them for display and exposes commands to email or phone a selected contact.
  /// </summary>
  public class CourseContactsPageModel : FreshBasePageModel
  {
    #region Fields
    /// <summary>
    /// Copied from App.GlobalInitData in Init; GetContacts reads the current user id from it.
    /// </summary>
    GlobalInitData _globalInitData;
    bool _isBusy;
    ICommand _refreshCommandValue;
    ICommand _emailStaffCommand;
    ICommand _phoneStaffCommand;
    CourseModel _course;
    List<CourseContactModel> _courseContacts;
    /// <summary>
    /// Starts true so the empty-contacts state is not shown before the first load finishes.
    /// </summary>
    bool _contactsAvail = true;
    string _contactsError;
    readonly ILocalDbStorage _localDatabase;
    readonly ICacheHelper _cacheHelper;
    readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;
    #endregion

    #region Public Properties
    public GlobalInitData GlobalInitData
    {
      get => _globalInitData;
      set
      {
        if (Equals(_globalInitData, value))
          return;

        _globalInitData = value;
        RaisePropertyChanged(nameof(GlobalInitData));
      }
    }

    public bool IsBusy 
    { 
      get => _isBusy; 
      set
      {
        if(_isBusy==value)
          return;

        _isBusy = value;
        base.RaisePropertyChanged(nameof(IsBusy));
      }
    }
    /// <summary>
    /// Backing property for the lazily built RefreshCommand; setting it raises a change for the
    /// public RefreshCommand as well.
    /// </summary>
    ICommand _refreshCommand
    {
      get => _refreshCommandValue;
      set
      {
        if (Equals(_refreshCommandValue, value))
          return;

        _refreshCommandValue = value;
        RaisePropertyChanged(nameof(RefreshCommand));
        RaisePropertyChanged(nameof(_refreshCommand));
      }
    }

    /// <summary>
    /// Built on first read and reused afterwards; each execution runs ExecuteRefreshCommand, which
    /// forces a refresh load.
    /// </summary>
    public ICommand RefreshCommand => _refreshCommand ??
     (_refreshCommand = new Command(async () => await ExecuteRefreshCommand()));

    /// <summary>
    /// Null until ViewIsAppearing has finished loading contacts, so email taps bound before then do
    /// nothing.
    /// </summary>
    public ICommand EmailStaffCommand { get => _emailStaffCommand; private set {
        if (Equals(_emailStaffCommand, value))
          return;

        _emailStaffCommand = value;
        RaisePropertyChanged(nameof(EmailStaffCommand));
      } }
    public ICommand PhoneStaffCommand { get => _phoneStaffCommand; private set
      {
        if (Equals(_phoneStaffCommand, value))
          return;

        _phoneStaffCommand = value;
        RaisePropertyChanged(nameof(PhoneStaffCommand));
      } }

    public CourseModel Course
    {
        get => _course;
        set
        {
          if (Equals(_course, value))
            return;

          _course = value;
          RaisePropertyChanged(nameof(Course));
        }
    }

    public List<CourseContactModel> CourseContacts
    {
      get => _courseContacts;
      set
      {
        if (Equals(_courseContacts, value))
          return;

        _courseContacts = value;
        RaisePropertyChanged(nameof(CourseContacts));
      }
    }

    public bool ContactsAvail 
    { 
      get => _contactsAvail; 
      set
      {
        if(_contactsAvail==value)
          return;

        _contactsAvail = value;
        RaisePropertyChanged(nameof(ContactsAvail));
      }
    }

    public string ContactsError 
    { 
      get => _contactsError; 
      set
      {
        // Ordinal comparison, so a message that differs only in letter case still counts as a
        // change and raises the notification.
        if(string.Equals(_contactsError, value, StringComparison.Ordinal))
          return;

        _contactsError = value;
        RaisePropertyChanged(nameof(ContactsError));
      }
    }
    #endregion
    public CourseContactsPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
    {
      _localDatabase = localDb;
      _cacheHelper = cacheHelper;
      _tokenExpiryHandlingService = tknExprHdlr;
    }

    #region Overridden FreshBase methods
    //Used for Navigation with data
    public override void Init(object initData)
    {
      base.Init(initData);
      GlobalInitData = App.GlobalInitData;
      // Course becomes null when the navigation data is not a CourseModel; ViewIsAppearing then
      // leaves the page.
      Course = initData as CourseModel;
      //Set the Navigation
      CurrentNavigationServiceName = NavigationStacks.HomeNavigationStack;
    }

    /// <summary>
    /// Each time the page appears, contacts are reloaded and both contact commands are rebuilt
    /// afterwards, so the email and phone commands only become available once a load attempt has
    /// completed.
    /// </summary>
    protected override async void ViewIsAppearing(object sender, EventArgs e)
    {
      base.ViewIsAppearing(sender,e);
      if(Course == null)
      {
        await CoreMethods.PopPageModel(false, false);
        return;
      }

      await GetContacts();
      EmailStaffCommand = new Command(OnEmailTappedAsync);
      PhoneStaffCommand = new Command(OnPhoneTappedAsync);
    }
    #endregion

    #region Methods for Tab Contacts
    /// <summary>
    /// Loads the contacts and sets CourseContacts, ContactsAvail and ContactsError. If there is no
    /// user id, nothing is loaded and the previous list stays in place with no error shown.
    /// </summary>
    private async Task GetContacts(bool refresh = false)
    {
      IsBusy = true;
      this.ContactsError = "";
      try
      {
        var userId = GlobalInitData.CurrentUserId;

        if (!string.IsNullOrEmpty(userId))
        {
          var courseContacts = new List<CourseContactDataModel>();
          // The cache key joins the user id and then the course id, term code and offer type with
          // no separators. For example, user "u1" and course "C", term "T", offer "O" give
          // "course_contacts_u1_CTO".
          string key = $"course_contacts_{userId}_{Course.CourseId}{Course.TermCode}{Course.OfferTypeCode}";
          courseContacts = await _cacheHelper.GetCourseContacts(key, userId, Course.CourseId, Course.TermCode, Course.OfferTypeCode, refresh);

          this.CourseContacts = Mapper.Map<List<CourseContactModel>>(courseContacts);

          // A null or empty mapped list is treated as no contacts and shows a message instead of
          // the list.
          if (this.CourseContacts != null && this.CourseContacts.Count > 0)
            this.ContactsAvail = true;
          else
          {
            this.ContactsError = "No Course Contacts Available";
            this.ContactsAvail = false;
          }
        }
      }
      catch(Exception exc)
      {
        // A 401 response goes to the token-expiry service along with a retry callback. If the
        // service reports that it can handle the challenge, this method returns with IsBusy still
        // true; the callback clears IsBusy and then runs the same load again.
        if (exc is AppHttpException httpException && httpException.StatusCode == HttpStatusCode.Unauthorized)
        {
          bool canHandleError = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(httpException.HttpHeaderList, this, async () =>
          {
            IsBusy = false;
            await GetContacts(refresh);
          });

          if (canHandleError)
            return;
        }

        // Reached for any other failure, and for a 401 the token service could not handle.
        ContactsError = "An error occured while obtaining Course Contacts";
        ContactsAvail = false;
      }

      IsBusy = false;
    }

    public async Task ExecuteRefreshCommand()
    {
      // Skips the refresh while a load is running, so two loads never overlap from this command.
      if (IsBusy)
        return;

      await GetContacts(true);
    }

    public async void OnEmailTappedAsync(object obj)
    {
      if (IsBusy)
        return;

      // A hard cast, so a non-contact argument throws; a null argument passes the cast and is
      // ignored by the check below.
      var contact = (CourseContactModel)obj;
      if (contact != null && contact.EmailAvail)
      {
        await ContactActions.SendEmailAsync("","",contact.Email);
      }
    }

    public async void OnPhoneTappedAsync(object obj)
    {
      if (IsBusy)
        return;

      var contact = (CourseContactModel)obj;
      if (contact != null && contact.LocationsAvail)
      {
        // Collects only the locations flagged as having a phone number.
        var phone = new List<string>();
        foreach (var number in contact.Locations)
        {
          if (number.PhoneAvail)
            phone.Add(number.Phone);
        }

        // With two or more numbers the user picks one from an action sheet, and a dismissed sheet
        // or "Cancel" places no call. A single number is dialled directly, and no numbers means
        // nothing happens.
        if (phone != null && phone.Count > 1)
        {
          var result = await Application.Current.MainPage
            .DisplayActionSheet("Select Phone Number:", "Cancel", null, phone.ToArray());

          if (!string.IsNullOrEmpty(result) && !result.Equals("Cancel"))
            ContactActions.MakePhoneCall(result);
        }
        else if (phone.Count == 1)
          ContactActions.MakePhoneCall(phone[0]);
      }
    }
    #endregion

  }
}
