/*
 * Gives every platform TimePicker a background drawable with a zero-width transparent stroke in
 * place of the native one, so no border is drawn; unlike the date picker, the text alignment is
 * left unchanged.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using FenraLix.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TimePicker), typeof(TimePickerCustomRenderer))]
namespace FenraLix.Droid.CustomRenderers
{
    public class TimePickerCustomRenderer : TimePickerRenderer
    {
        public TimePickerCustomRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);
            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetStroke(0, Android.Graphics.Color.Transparent);
            // The null check skips restyling when no native control exists.
            Control?.SetBackground(gradientDrawable);
        }
    }
}
