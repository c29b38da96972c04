// Stand-in for Android (Mono.Android; not runnable here): the context, activity, colour and drawables the 002 renderers call. See README.md.
using Android.Views;

namespace Android.Content
{
    /// <summary>What a view is created in (on a phone, the activity).</summary>
    public class Context
    {
    }
}

namespace Android.App
{
    using Android.Content;

    /// <summary>A screen of the app, with its window.</summary>
    public class Activity : Context
    {
        public Window Window { get; } = new Window();
    }
}

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public static Color Transparent => new Color(0, 0, 0, 0);

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public override string ToString()
        {
            return "Color [A=" + A + ", R=" + R + ", G=" + G + ", B=" + B + "]";
        }
    }
}

namespace Android.Graphics.Drawables
{
    using Android.Graphics;

    /// <summary>Something a view draws, such as its background.</summary>
    public abstract class Drawable
    {
    }

    /// <summary>A shape drawable; its stroke can be read back here (StrokeWidth, StrokeColor).</summary>
    public class GradientDrawable : Drawable
    {
        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public override string ToString()
        {
            return "GradientDrawable (stroke " + StrokeWidth + "px " + StrokeColor + ")";
        }
    }
}
