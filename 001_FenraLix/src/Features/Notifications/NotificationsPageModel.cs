/*
 * Page model that rebuilds the notification list each time its page appears. On appearing, it
 * builds an inbox over the injected cache helper with the "pushmessages" key, sorts its messages
 * by highest Index first, and assigns the new list to PushMessages so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FreshMvvm;
using Microsoft.AppCenter.Analytics;
using FenraLix.NavigationServices;
using FenraLix.Persistence;
using Xamarin.Forms;

namespace FenraLix.Features.Notifications
{
    public class NotificationsPageModel : FreshBasePageModel
    {
        private List<PushMessage> _pushMessages = new List<PushMessage>();

        public List<PushMessage> PushMessages
        {
            get => _pushMessages;
            set
            {
                // List does not override Equals, so this is a reference check, and assigning the
                // same instance raises no change notification.
                if (Equals(_pushMessages, value)) {
                    return;
                }

                _pushMessages = value;
                RaisePropertyChanged();
            }
        }

        private readonly ICacheHelper _cacheHelper;

        public NotificationsPageModel(ICacheHelper cacheHelper)
        {
            _cacheHelper = cacheHelper;
        }

        public override void Init(object initData)
        {
            base.Init(initData);
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            LoadMessages();
        }

        private void LoadMessages()
        {
            PushMessages.Clear();
            var inboxPageModel = new SMAPushMessageInbox(_cacheHelper, "pushmessages");

            // Sorting by Index descending turns indices 3, 1, 2 into 3, 2, 1.
            PushMessages = inboxPageModel.InboxMessages.Value
                .Select(x => x)
                .OrderByDescending(x => x.Index)
                .ToList();
        }
    }
}
