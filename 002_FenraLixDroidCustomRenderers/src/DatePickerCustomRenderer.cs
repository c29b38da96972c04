/*
 * Gives every platform DatePicker a native background drawable with a zero-width transparent
 * stroke, so no border is drawn, and centres the field's text.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using FenraLix.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DatePicker), typeof(DatePickerCustomRenderer))]
namespace FenraLix.Droid.CustomRenderers
{
    public class DatePickerCustomRenderer : DatePickerRenderer
    {
        public DatePickerCustomRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            // The base call creates the native control that the next lines restyle, so it must
            // come first.
            base.OnElementChanged(e);
            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetStroke(0, Android.Graphics.Color.Transparent);
            // Control may be null, so both uses are guarded.
            Control?.SetBackground(gradientDrawable);
            if (Control != null)
                Control.Gravity = GravityFlags.Center;
        }
    }
}
