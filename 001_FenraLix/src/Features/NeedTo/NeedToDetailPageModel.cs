/*
 * Page model for one week's need-to-know and need-to-do items, shown as two segments of a single
 * page. Init takes the week passed in through navigation. Each time the view appears, LoadData
 * copies the week's two lists, stamps each student record with its item id and subscribes to its
 * change events. Those subscriptions are removed when the view disappears. When a record raises
 * "IsCompleteEvent", the handler reads the user name, saves the completion through the repository
 * and asks the cache helper to fetch the series data again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using FenraLix.Model.Repository.Interface;
using FenraLix.Models;
using FenraLix.Persistence;
using Xamarin.Essentials;

namespace FenraLix.Features.NeedTo
{
    public class NeedToDetailPageModel : FreshBasePageModel
    {
        #region Backing Properties
        /// <summary>
        /// Index of the selected segment, where 0 is the first entry of _segmentItems, which
        /// ShowNTK treats as the need-to-know tab.
        /// </summary>
        private int _segmentSelectedTab;
        private List<string> _segmentItems = new List<string>() { "Need To Know", "Need To Do" };
        /// <summary>
        /// This count is stored separately from _segmentItems and is not recomputed when
        /// SegmentItems is replaced.
        /// </summary>
        private int _segmentItemsCount = 2;

        private WeeksModel _weekObject;
        private List<WeekNeedToModel> _weekNTKList = new List<WeekNeedToModel>();
        private List<WeekNeedToModel> _weekNTDList = new List<WeekNeedToModel>();
        private bool _showExtraPadding;
        private bool _showNoDataMsgNTD;
        private bool _showNoDataMsgNTK;
        #endregion
        #region Public Properties

        public int SegmentSelectedTab
        {
            get => _segmentSelectedTab;
            set
            {
                if (_segmentSelectedTab == value)
                {
                    return;
                }
                _segmentSelectedTab = value;
                // ShowNTK is computed from this value, so bindings to it are notified here too;
                // the early return above keeps reselecting the same tab from raising either event.
                RaisePropertyChanged(nameof(ShowNTK));
                RaisePropertyChanged(nameof(SegmentSelectedTab));
            }
        }

        public List<string> SegmentItems
        {
            get => _segmentItems;
            set
            {
                // For a List, Equals compares references, so assigning a new list with the same
                // contents still raises the change.
                if (Equals(_segmentItems, value))
                {
                    return;
                }
                _segmentItems = value;
                RaisePropertyChanged(nameof(SegmentItems));
            }
        }
        public int SegmentItemsCount
        {
            get => _segmentItemsCount;
            set
            {
                if (_segmentItemsCount == value)
                {
                    return;
                }
                _segmentItemsCount = value;
                RaisePropertyChanged(nameof(SegmentItemsCount));
            }
        }

        /// <summary>
        /// True only for index 0, so selecting index 1 shows the need-to-do segment.
        /// </summary>
        public bool ShowNTK => SegmentSelectedTab == 0;

        public WeeksModel WeekObject
        {
            get => _weekObject;
            set
            {
                if (Equals(_weekObject, value))
                {
                    return;
                }
                _weekObject = value;
                RaisePropertyChanged(nameof(WeekObject));
            }
        }

        public List<WeekNeedToModel> WeekNTKList
        {
            get => _weekNTKList;
            set
            {
                if (Equals(_weekNTKList, value))
                {
                    return;
                }
                _weekNTKList = value;
                // NTKsAvailable is derived from this list, so it is refreshed together with it.
                RaisePropertyChanged(nameof(NTKsAvailable));
                RaisePropertyChanged(nameof(WeekNTKList));
            }
        }

        public List<WeekNeedToModel> WeekNTDList
        {
            get => _weekNTDList;
            set
            {
                if (Equals(_weekNTDList, value))
                {
                    return;
                }
                _weekNTDList = value;
                RaisePropertyChanged(nameof(NTDsAvailable));
                RaisePropertyChanged(nameof(WeekNTDList));
            }
        }
        /// <summary>
        /// Reads the current list only; items added to the list in place raise no change
        /// notification.
        /// </summary>
        public bool NTKsAvailable => WeekNTKList.Any();
        public bool NTDsAvailable => WeekNTDList.Any();

        public bool ShowExtraPadding
        {
            get => _showExtraPadding;
            private set
            {
                if (_showExtraPadding == value)
                {
                    return;
                }
                _showExtraPadding = value;
                RaisePropertyChanged(nameof(ShowExtraPadding));
            }
        }

        public bool ShowNoDataMsgNTD
        {
            get => _showNoDataMsgNTD;
            private set
            {
                if (_showNoDataMsgNTD == value)
                {
                    return;
                }
                _showNoDataMsgNTD = value;
                RaisePropertyChanged(nameof(ShowNoDataMsgNTD));
            }
        }

        public bool ShowNoDataMsgNTK
        {
            get => _showNoDataMsgNTK;
            private set
            {
                if (_showNoDataMsgNTK == value)
                {
                    return;
                }
                _showNoDataMsgNTK = value;
                RaisePropertyChanged(nameof(ShowNoDataMsgNTK));
            }
        }
        #endregion

        #region Properties and Fields
        /// <summary>
        /// Read on every use, so it follows whichever user App.GlobalInitData holds at that moment.
        /// </summary>
        private string _studentId => App.GlobalInitData.CurrentUserId;
        private readonly INeedToWeeksRepository _needToWeeksRepo;
        private readonly ICacheHelper _cacheHelper;

        #endregion

        #region Constructor
        public NeedToDetailPageModel(INeedToWeeksRepository needToWeeksRepo, ICacheHelper cachehelper)
        {
            _needToWeeksRepo = needToWeeksRepo;
            _cacheHelper = cachehelper;

            // Subscribed once for the page model's lifetime; the handler acts only on iOS.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }
        #endregion
        #region Methods

        public override void Init(object initData)
        {
            // A null or non-WeeksModel initData leaves WeekObject null, which LoadData then turns
            // into two empty lists.
            WeekObject = initData as WeeksModel;
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Keeps only the major part of the version, e.g. "14.4.1" gives "14"; a string
                // without a dot is used whole.
                var version = DeviceInfo.VersionString.Contains('.') ? DeviceInfo.VersionString.Split('.')[0] : DeviceInfo.VersionString;
                // If parsing fails, iosVersion stays 0, so ShowExtraPadding becomes false.
                int.TryParse(version, out var iosVersion);
                // Example: version 13 in landscape gives true, while version 10, or portrait on
                // any version, gives false.
                ShowExtraPadding = iosVersion >= 11 && e.DisplayInfo.Orientation == DisplayOrientation.Landscape;
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // Runs on every appearance, so returning to the page rebuilds the lists and their
            // subscriptions.
            LoadData();
        }
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            // Mirrors the subscriptions made in LoadData, so the next appearance does not attach a
            // second handler to the same student records.
            foreach (var item in WeekNTKList)
            {
                item.Student.PropertyChanged -= Student_PropertyChanged_Know;
            }
            foreach (var item in WeekNTDList)
            {
                item.Student.PropertyChanged -= Student_PropertyChanged_Do;
            }
        }

        private void LoadData()
        {
            // Both messages are hidden first and set again only once the lists are loaded.
            ShowNoDataMsgNTD = false;
            ShowNoDataMsgNTK = false;
            WeekNTKList = WeekObject?.WeekNTKList ?? new List<WeekNeedToModel>();
            WeekNTDList = WeekObject?.WeekNTDList ?? new List<WeekNeedToModel>();
            foreach (var item in WeekNTKList)
            {
                // The handler receives only the student record as sender, so the record carries
                // its parent item's id for the repository call.
                item.Student.NeedToKnowItemId = item.Id;
                item.Student.PropertyChanged += Student_PropertyChanged_Know;
            }
            foreach (var item in WeekNTDList)
            {
                item.Student.NeedToDoItemId = item.Id;
                item.Student.PropertyChanged += Student_PropertyChanged_Do;
            }
            // An empty list, including the null-week case, shows the no-data message for that
            // segment.
            ShowNoDataMsgNTK = !WeekNTKList.Any();
            ShowNoDataMsgNTD = !WeekNTDList.Any();
        }

        private async void Student_PropertyChanged_Do(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only this property name triggers a save; other property changes on the record are
            // ignored.
            if (e.PropertyName == "IsCompleteEvent")
            {
                // Awaits the async secure-storage read so the save below runs with the user
                // name already known.
                var userName = await GetUserName();
                // The type check runs after the await, and a sender of any other type causes no
                // save and no refresh.
                if (sender is WeekStudent item)
                {
                    // The completion flag is read from the record at the time of the save, and the
                    // item id is passed as a string.
                    _needToWeeksRepo.UpdateNeedToDo(_studentId, userName, item.IsComplete, item.NeedToDoItemId.ToString());
                    FetchNewNeedToCounts();
                }
            }
        }
        private async void Student_PropertyChanged_Know(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCompleteEvent")
            {
                var userName = await GetUserName();
                if (sender is WeekStudent item)
                {
                    // Same flow as the need-to-do handler, but saves through UpdateNeedToKnow with
                    // the need-to-know item id.
                    _needToWeeksRepo.UpdateNeedToKnow(_studentId, userName, item.IsComplete, item.NeedToKnowItemId.ToString());
                    FetchNewNeedToCounts();
                }
            }
        }

        private async Task<string> GetUserName()
        {
            string userName;
            // In emulate mode the name is read from a different secure-storage key; either read
            // can return null when nothing is stored under that key.
            if (App.GlobalInitData.IsEmulate)
            {
                userName = await SecureStorage.GetAsync("emulatestudentname");
            }
            else
            {
                userName = await SecureStorage.GetAsync("graph_account_name");
            }
            return userName;
        }

        /// <summary>
        /// Refresh the cached need-to counts
        /// </summary>
        private async void FetchNewNeedToCounts()
        {
            // The cache key is "needtos_" followed by the current user id, and the same id is
            // passed again along with true.
            var weekReturn = await _cacheHelper.GetNeedToSeriesData("needtos_" + App.GlobalInitData.CurrentUserId, App.GlobalInitData.CurrentUserId,
                                                                        true);
        }
        #endregion

    }
}
