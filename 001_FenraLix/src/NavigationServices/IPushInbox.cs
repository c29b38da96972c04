/*
 * Push message inbox contract: add, save, load and reset stored messages.
 */
namespace FenraLix.NavigationServices
{
    public interface IPushInbox
    {
        void AddNewPushMessage(PushMessage pushMessage);

        void SaveInboxMessages();

        void LoadMessages();

        void Reset();
    }
}
