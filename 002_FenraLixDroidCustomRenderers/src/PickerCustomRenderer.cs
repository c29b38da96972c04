using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using FenraLix.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Picker), typeof(PickerCustomRenderer))]
namespace FenraLix.Droid.CustomRenderers
{
    /// <summary>
    /// Renders every Xamarin.Forms Picker without the native underline or border.
    /// </summary>
    public class PickerCustomRenderer : PickerRenderer
    {
        public PickerCustomRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Remove the border arround the Xamarin Picker Control.
        /// </summary>
        /// <param name="e">This parameter contains the picker control properties. This parameter can not be NULL.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            // A new GradientDrawable with a zero-width transparent stroke replaces the native
            // background; Control can be null, hence the conditional call.
            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetStroke(0, Android.Graphics.Color.Transparent);
            Control?.SetBackground(gradientDrawable);

        }
    }
}
