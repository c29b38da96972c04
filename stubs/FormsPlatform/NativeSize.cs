// Stand-in for Xamarin.Forms' platform layer (Xamarin.Forms.Platform.Android needs a device): native view sizes. See README.md.
using System;
using Xamarin.Forms;

namespace FenraLix.Stubs.FormsPlatform
{
    /// <summary>
    /// A plain estimate of what a native view would measure: text is fontSize * 0.55 wide a character and
    /// fontSize * 1.2 high a line, wrapped at the width constraint; controls get Android's usual sizes.
    /// </summary>
    internal static class NativeSize
    {
        /// <summary>
        /// Sizes come only from text length and fixed numbers. The Android renderers measure the
        /// native view, so its fonts, theme and image content count there.
        /// </summary>
        public static SizeRequest Estimate(VisualElement view, double widthConstraint, double heightConstraint)
        {
            Size size;
            switch (view)
            {
                case Label label:
                    bool wrap = label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap;
                    string text = label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                    size = Text(text, label.FontSize, widthConstraint, wrap, label.MaxLines);
                    break;
                case Button button:
                    size = Pad(Text(button.Text, button.FontSize, widthConstraint - 32, false, 1), 32, 24, 88, 48);
                    break;
                case Entry entry:
                    size = Pad(Text(Either(entry.Text, entry.Placeholder), entry.FontSize, widthConstraint, false, 1), 8, 26, 0, 48);
                    break;
                case Editor editor:
                    size = Pad(Text(Either(editor.Text, editor.Placeholder), editor.FontSize, widthConstraint - 8, true, -1), 8, 26, 0, 48);
                    break;
                case SearchBar search:
                    size = Pad(Text(Either(search.Text, search.Placeholder), search.FontSize, widthConstraint, false, 1), 56, 26, 0, 48);
                    break;
                case Picker picker:
                    size = Pad(Text(Either(picker.SelectedItem?.ToString(), picker.Title), picker.FontSize, widthConstraint, false, 1), 8, 26, 0, 48);
                    break;
                case DatePicker date:
                    size = Pad(Text(date.Date.ToString(date.Format), date.FontSize, widthConstraint, false, 1), 8, 26, 0, 48);
                    break;
                case TimePicker time:
                    size = Pad(Text(DateTime.Today.Add(time.Time).ToString(time.Format), time.FontSize, widthConstraint, false, 1), 8, 26, 0, 48);
                    break;
                case Switch _:
                    size = new Size(52, 48);
                    break;
                case CheckBox _:
                case ActivityIndicator _:
                    size = new Size(48, 48);
                    break;
                case Slider _:
                    size = new Size(Finite(widthConstraint, 100), 48);
                    break;
                case ProgressBar _:
                    size = new Size(Finite(widthConstraint, 100), 16);
                    break;
                default:
                    // Images, web views, maps and the like: nothing to show without their content.
                    size = new Size(0, 0);
                    break;
            }
            return new SizeRequest(size, new Size(Math.Min(size.Width, 40), Math.Min(size.Height, 40)));
        }

        static string Either(string text, string fallback)
        {
            return string.IsNullOrEmpty(text) ? fallback : text;
        }

        static double Finite(double constraint, double fallback)
        {
            return double.IsInfinity(constraint) || double.IsNaN(constraint) || constraint < 0 ? fallback : constraint;
        }

        static Size Pad(Size content, double width, double height, double minWidth, double minHeight)
        {
            return new Size(Math.Max(content.Width + width, minWidth), Math.Max(content.Height + height, minHeight));
        }

        static Size Text(string text, double fontSize, double widthConstraint, bool wrap, int maxLines)
        {
            if (fontSize <= 0)
            {
                fontSize = 14;
            }
            double charWidth = fontSize * 0.55;
            double lineHeight = Math.Ceiling(fontSize * 1.2);
            double limit = Finite(widthConstraint, double.PositiveInfinity);
            double width = 0;
            int lines = 0;
            foreach (string line in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                double w = line.Length * charWidth;
                if (w > limit)
                {
                    lines += wrap ? (int)Math.Ceiling(w / limit) : 1;
                    width = limit;
                }
                else
                {
                    lines++;
                    width = Math.Max(width, w);
                }
            }
            if (maxLines > 0 && lines > maxLines)
            {
                lines = maxLines;
            }
            return new Size(Math.Ceiling(width), lines * lineHeight);
        }
    }
}
