// Stand-in for Syncfusion's SfPicker event arguments (Syncfusion.SfPicker.XForms, not served here; no XAML
// names that assembly, so the one type FenraLix uses lives here). See README.md.
using System;

namespace Syncfusion.SfPicker.XForms
{
    public class SelectionChangedEventArgs : EventArgs
    {
        /// <summary>The picked value: for a multi-column picker, a collection with one entry per column.</summary>
        public object NewValue { get; set; }
    }
}
