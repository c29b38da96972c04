/*
 * Loads the campuses for a PC finder screen from a cache helper, maps them to a model, attaches an
 * image file to each known campus code and exposes the list, an availability flag and an error
 * message for binding. A load runs each time the view appears, and again through the refresh
 * command, which passes a refresh flag to the cache helper. IsBusy stays set while a load runs,
 * and refresh requests and campus taps are ignored during that time. An unauthorized HTTP error
 * goes to the token expiry service, which can retry the load. Tapping a campus pushes a detail
 * page model and passes the tapped campus to it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using FreshMvvm;
using Syncfusion.ListView.XForms;
using FenraLix.Core.Exceptions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class PcFinderPageModel : FreshBasePageModel
    {
        GlobalInitData globalInitData;

        public GlobalInitData GlobalInitData
        {
            get { return globalInitData; }
            set
            {
                if (Equals(globalInitData, value)) return;
                globalInitData = value;
                RaisePropertyChanged(nameof(GlobalInitData));
            }
        }

        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        ICommand refreshCommand;
        /// <summary>
        /// The setter raises change notifications for both this name and RefreshCommand, so
        /// bindings to the public command update when it is created.
        /// </summary>
        ICommand _RefreshCommand
        {
            get { return refreshCommand; }
            set
            {
                if (Equals(refreshCommand, value)) return;
                refreshCommand = value;
                RaisePropertyChanged(nameof(RefreshCommand));
                RaisePropertyChanged(nameof(_RefreshCommand));
            }
        }
        /// <summary>
        /// The command is created on first read, and the assignment goes through the setter above,
        /// so the change is announced once.
        /// </summary>
        public ICommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new Command(async () => await ExecuteRefreshCommand()));

        string pCFinderCampusError;
        public string PCFinderCampusError
        {
            get { return pCFinderCampusError; }
            set
            {
                if (string.Equals(pCFinderCampusError, value, StringComparison.Ordinal)) return;
                pCFinderCampusError = value;
                RaisePropertyChanged(nameof(PCFinderCampusError));
            }
        }

        List<PCFinderCampusModel> pcFinderCampuses;
        public List<PCFinderCampusModel> PCFinderCampuses
        {
            get { return pcFinderCampuses; }
            set
            {
                if (Equals(pcFinderCampuses, value)) return;
                pcFinderCampuses = value;
                RaisePropertyChanged(nameof(PCFinderCampuses));
            }
        }

        bool pcFinderCampusesAvail;
        public bool PCFinderCampusesAvail
        {
            get { return pcFinderCampusesAvail; }
            set
            {
                if (pcFinderCampusesAvail == value) return;
                pcFinderCampusesAvail = value;
                RaisePropertyChanged(nameof(PCFinderCampusesAvail));
            }
        }

        Command campusTapCommand;
        public Command CampusTapCommand
        {
            get { return campusTapCommand; }
            protected set
            {
                if (Equals(campusTapCommand, value))
                    return;
                campusTapCommand = value;
                RaisePropertyChanged(nameof(CampusTapCommand));
            }
        }

        readonly ILocalDbStorage _localDatabase;
        readonly ICacheHelper _cacheHelper;
        readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public PcFinderPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }
        public override void Init(object initData)
        {
            base.Init(initData);

            // Copies the app-wide init data so the page can bind to it.
            GlobalInitData = App.GlobalInitData;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The tap command is created only after the load has finished. Each time the view
            // appears, a new command replaces the old one.
            await GetCampuses();

            CampusTapCommand = new Command(OnCampusTapped);
        }

        public async Task GetCampuses(bool refresh = false)
        {
            // This stays true for the whole load. OnCampusTapped and ExecuteRefreshCommand check
            // it before doing anything.
            IsBusy = true;

            // Clears the message from any earlier attempt before this load starts.
            PCFinderCampusError = "";

            try
            {
                // The refresh argument is passed on unchanged, so only the refresh command asks
                // the cache helper for a refresh.
                var PCFinderCampusesData = await _cacheHelper.GetPCFinderCampuses("pcfinder_campuses", refresh);

                var PCFinderData = Mapper.Map<PCFinderModel>(PCFinderCampusesData);

                // Null data, a null campus list and an empty list all count as unavailable. They
                // show the same message as a failed request.
                if (PCFinderData != null && PCFinderData.Campuses != null && PCFinderData.Campuses.Count > 0)
                {
                    foreach (var campusitem in PCFinderData.Campuses)
                    {
                        // A code outside these six leaves that campus's Image as mapped, for
                        // example a code "XY" keeps its original value.
                        switch (campusitem.Code)
                        {
                            case "ML":
                                campusitem.Image = "MawsonLakes.png";
                                break;
                            case "CW":
                                campusitem.Image = "CityWest.png";
                                break;
                            case "CE":
                                campusitem.Image = "CityEast.png";
                                break;
                            case "MG":
                                campusitem.Image = "Magill.png";
                                break;
                            case "WH":
                                campusitem.Image = "Whyalla.png";
                                break;
                            case "MT":
                                campusitem.Image = "MtGambier.png";
                                break;
                        }
                    }

                    // The list is replaced as a whole, so the reference comparison in the setter
                    // raises a change.
                    PCFinderCampuses = PCFinderData.Campuses;
                    PCFinderCampusesAvail = true;
                }
                else
                {
                    PCFinderCampusError = "PC Finder not currently available";
                    PCFinderCampusesAvail = false;
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException ape)
                {
                    if (ape.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The retry clears IsBusy before it calls this method again with the same
                        // refresh flag.
                        Action onTokenRefreshSucceeded = async () => { IsBusy = false; await GetCampuses(refresh); };
                        var handlingResponse = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(ape.HttpHeaderList, this,
                            retryAction: onTokenRefreshSucceeded);
                        // When the token service handles the challenge, the method returns without
                        // clearing IsBusy or setting an error. IsBusy stays true until the retry
                        // action runs. An unhandled challenge or any other status falls through to
                        // the generic error.
                        if (handlingResponse) return;
                    }
                }
                // Every other exception gives the same message and flag as an empty result.
                PCFinderCampusError = "PC Finder not currently available";
                PCFinderCampusesAvail = false;
            }

            IsBusy = false;
        }

        public void OnCampusTapped(object obj)
        {
            // Taps made while a load is in progress are ignored.
            if (IsBusy)
                return;

            // The command parameter is expected to be a Syncfusion ItemTappedEventArgs whose
            // ItemData is a campus model.
            var x = (Syncfusion.ListView.XForms.ItemTappedEventArgs)obj;
            var item = (PCFinderCampusModel)x.ItemData;

            // The tapped campus becomes the init data of the campus detail page model.
            CoreMethods.PushPageModel<PcFinderCampusPageModel>(item);
        }

        public async Task ExecuteRefreshCommand()
        {
            if (IsBusy)
                return;

            // Unlike the load on appearing, this one asks the cache helper to refresh.
            await GetCampuses(refresh: true);
        }
    }
}
