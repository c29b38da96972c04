/*
 * Exposes one parameterless void call that reports no result back.
 */
namespace FenraLix.SharedServices
{
    public interface IAppStorePage
    {
        void OpenStorePage();
    }
}
