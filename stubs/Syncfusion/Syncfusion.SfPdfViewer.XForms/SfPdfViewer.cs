// Stand-in for Syncfusion's SfPdfViewer (assembly Syncfusion.SfPdfViewer.XForms, not served here): the members
// FenraLix uses. See README.md.
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public enum PageViewMode
    {
        Continuous,
        PageByPage
    }

    /// <summary>Holds the PDF document (InputFileStream) and view settings for the platform; draws nothing.</summary>
    public class SfPdfViewer : View
    {
        /// <summary>
        /// Setting InputFileStream only stores the stream here, while Syncfusion's viewer loads and
        /// renders the PDF from it.
        /// </summary>
        public static readonly BindableProperty InputFileStreamProperty = BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null);

        public static readonly BindableProperty PageViewModeProperty = BindableProperty.Create(nameof(PageViewMode), typeof(PageViewMode), typeof(SfPdfViewer), PageViewMode.Continuous);

        public static readonly BindableProperty IsToolbarVisibleProperty = BindableProperty.Create(nameof(IsToolbarVisible), typeof(bool), typeof(SfPdfViewer), true);

        public static readonly BindableProperty ShowPageNumberProperty = BindableProperty.Create(nameof(ShowPageNumber), typeof(bool), typeof(SfPdfViewer), true);

        /// <summary>The document shown.</summary>
        public Stream InputFileStream
        {
            get => (Stream)GetValue(InputFileStreamProperty);
            set => SetValue(InputFileStreamProperty, value);
        }

        public PageViewMode PageViewMode
        {
            get => (PageViewMode)GetValue(PageViewModeProperty);
            set => SetValue(PageViewModeProperty, value);
        }

        public bool IsToolbarVisible
        {
            get => (bool)GetValue(IsToolbarVisibleProperty);
            set => SetValue(IsToolbarVisibleProperty, value);
        }

        public bool ShowPageNumber
        {
            get => (bool)GetValue(ShowPageNumberProperty);
            set => SetValue(ShowPageNumberProperty, value);
        }
    }
}
