/*
 * Keeps a bounded in-memory queue of push messages, filled from a cache at construction and
 * written back on save. Construction starts a load it cannot await, so the inbox can be null or
 * empty for a while; adding a message creates the queue when it is absent. Saving numbers messages
 * by queue position, persists them and then drops the queue, and loading sorts by that number to
 * restore the order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using FenraLix.Persistence;

namespace FenraLix.NavigationServices
{
    public class SMAPushMessageInbox : IPushInbox
    {
        private readonly ICacheHelper _cacheHelper;
        private readonly string _key;

        public Lazy<Queue<PushMessage>> InboxMessages { get; private set; }

        /// <summary>
        /// Adding beyond this count drops the oldest message: with 50 queued, a 51st enqueue brings
        /// the count to 51, so the head is dequeued.
        /// </summary>
        public int MaxLimit { get; set; } = 50;

        public SMAPushMessageInbox(ICacheHelper cacheHelper, string key)
        {
            _cacheHelper = cacheHelper;
            _key = key;

            LoadMessages();
        }

        public async void LoadMessages()
        {
            var messages = await _cacheHelper.GetPushInboxMessages(_key);

            // The inbox is replaced only after the await; messages added before the load
            // completes are moved in after the cached ones.
            var pendingInbox = InboxMessages;
            InboxMessages = CreateLazyInbox();

            // A null cache result yields no messages instead of throwing.
            foreach (var message in messages?.OrderBy(x => x.Index) ?? Enumerable.Empty<PushMessage>())
            {
                InboxMessages.Value.Enqueue(message);
            }

            if (pendingInbox?.IsValueCreated ?? false)
            {
                foreach (var message in pendingInbox.Value)
                {
                    InboxMessages.Value.Enqueue(message);
                }
            }
        }

        private Lazy<Queue<PushMessage>> CreateLazyInbox()
        {
            return new Lazy<Queue<PushMessage>>(() => new Queue<PushMessage>());
        }

        private void PurgeInbox()
        {
            InboxMessages?.Value.Clear();
            InboxMessages = null;
        }

        public void AddNewPushMessage(PushMessage pushInboxMessage)
        {
            if (InboxMessages == null)
            {
                InboxMessages = CreateLazyInbox();
            }

            if (pushInboxMessage != null)
            {
                InboxMessages.Value.Enqueue(pushInboxMessage);

                if (InboxMessages.Value.Count > MaxLimit)
                {
                    InboxMessages.Value.Dequeue();
                }
            }
        }

        public void SaveInboxMessages()
        {
            // No persist call is made when the queue was never created or touched.
            if (InboxMessages?.IsValueCreated ?? false)
            {
                var localInboxQueue = new List<PushMessage>();
                var inboxCount = InboxMessages.Value.Count;

                for (var i = 0; i < inboxCount; i++)
                {
                    var message = InboxMessages.Value.Dequeue();
                    // Index records queue position, 0 for the oldest, and LoadMessages sorts by it
                    // to rebuild the same order.
                    message.Index = i;
                    localInboxQueue.Add(message);
                }

                _cacheHelper.PersistPushInboxMessage(_key, localInboxQueue);

                // After this, InboxMessages is null until the next add or load creates a fresh
                // queue.
                PurgeInbox();
            }
        }

        public void Reset()
        {
            // Also safe when the inbox is already null, for example after a save.
            PurgeInbox();
        }
    }

    public class PushMessage
    {
        public string MessageBody { get; set; }
        public bool IsRead { get; set; }
        public int Index { get; set; }
        public int Id { get; set; }
        public DateTime? ClassStartDate { get; set; }
        public DateTime? AssessmentStartDate { get; set; }
    }
}
