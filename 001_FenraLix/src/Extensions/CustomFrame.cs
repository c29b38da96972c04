using Xamarin.Forms;

namespace FenraLix.Extensions
{
    /// <summary>
    /// A Frame that the platform renderer draws with a shadow.
    /// </summary>
    public class CustomFrame : Frame
    {
    }
}
