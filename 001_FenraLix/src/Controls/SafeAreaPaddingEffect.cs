/*
 * Routes to the platform effect registered under this identifier.
 */
using Xamarin.Forms;

namespace FenraLix.Controls
{
    public class SafeAreaPaddingEffect : RoutingEffect
    {
        public SafeAreaPaddingEffect() : base("BralaLio.SafeAreaPaddingEffect")
        {
        }
    }
}
