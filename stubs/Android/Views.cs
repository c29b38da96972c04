// Stand-in for Android (Mono.Android; not runnable here): the views, layout parameters and window the 002 renderers call. See README.md.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        CenterVertical = 16,
        Center = 17,
        Start = 8388611
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 1024
    }

    /// <summary>A native view: background, elevation (Z = Elevation + TranslationZ) and layout parameters.</summary>
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable Background { get; set; }

        public float Elevation { get; set; }

        public float TranslationZ { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        public float GetZ()
        {
            return Elevation + TranslationZ;
        }

        /// <summary>Sets Z by moving TranslationZ, as Android does.</summary>
        public void SetZ(float z)
        {
            TranslationZ = z - Elevation;
        }
    }

    /// <summary>A view holding child views.</summary>
    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            _children.Add(child);
        }

        /// <summary>The child at index, or null where there is none.</summary>
        public View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int height)
            {
                Height = height;
            }

            public int Height { get; set; }
        }
    }

    /// <summary>An activity's window; its flags are kept in Attributes.Flags.</summary>
    public class Window
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void AddFlags(WindowManagerFlags flags)
        {
            Attributes.Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Attributes.Flags &= ~flags;
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent)
        {
        }

        public WindowManagerFlags Flags { get; set; }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public GravityFlags Gravity { get; set; }
    }

    /// <summary>A text field as the theme draws it: an underline background, text at the start, centred vertically.</summary>
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Background = new UnderlineDrawable();
            Gravity = GravityFlags.Start | GravityFlags.CenterVertical;
        }

        private sealed class UnderlineDrawable : Drawable
        {
            public override string ToString()
            {
                return "the theme's underline";
            }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }
}
