using Android.Content;
using Android.Views;
using FenraLix.Droid.CustomRenderers;
using FenraLix.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(CustomFrame), typeof(FrameCustomShadowRenderer))]
namespace FenraLix.Droid.CustomRenderers
{
    /// <summary>
    /// Custome frame class to give real shadow to the Xamarin.Forms Frame.
    /// </summary>
    public class FrameCustomShadowRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public FrameCustomShadowRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Make the shadow effect for the Frame control in Xamarin.Forms.
        /// </summary>
        /// <param name="e">This parameter contains the Frame control properties. This parameter can not be NULL.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
            // Only CustomFrame elements get the elevation; other frames keep the base rendering.
            if (e.NewElement is CustomFrame frameElement == false)
                return;
            // When HasShadow is false nothing is changed, so the frame keeps the base renderer's
            // elevation.
            if (frameElement.HasShadow)
            {
                // Elevation and Z are both set to 30 with TranslationZ at 0, so the native shadow
                // comes from a fixed height of 30.
                Elevation = 30;
                TranslationZ = 0;
                SetZ(30);
            }
        }
    }
}
