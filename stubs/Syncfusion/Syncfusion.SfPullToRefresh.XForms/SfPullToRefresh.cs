// Stand-in for Syncfusion's SfPullToRefresh (assembly Syncfusion.SfPullToRefresh.XForms, not served here): the
// members FenraLix uses. See README.md.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public enum TransitionType
    {
        SlideOnTop,
        Push
    }

    /// <summary>
    /// A ContentView whose Content is PullableContent (also the XAML content). IsRefreshing (two-way) is the
    /// refreshing state; StartRefreshing is the user's pull.
    /// </summary>
    [ContentProperty(nameof(PullableContent))]
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty PullableContentProperty = BindableProperty.Create(nameof(PullableContent), typeof(View), typeof(SfPullToRefresh), null,
            propertyChanged: (b, o, n) => ((SfPullToRefresh)b).Content = (View)n);

        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(SfPullToRefresh), false, BindingMode.TwoWay);

        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(SfPullToRefresh), null);

        public static readonly BindableProperty ProgressStrokeColorProperty = BindableProperty.Create(nameof(ProgressStrokeColor), typeof(Color), typeof(SfPullToRefresh), Color.Default);

        public static readonly BindableProperty TransitionModeProperty = BindableProperty.Create(nameof(TransitionMode), typeof(TransitionType), typeof(SfPullToRefresh), TransitionType.SlideOnTop);

        public View PullableContent
        {
            get => (View)GetValue(PullableContentProperty);
            set => SetValue(PullableContentProperty, value);
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        public Color ProgressStrokeColor
        {
            get => (Color)GetValue(ProgressStrokeColorProperty);
            set => SetValue(ProgressStrokeColorProperty, value);
        }

        public TransitionType TransitionMode
        {
            get => (TransitionType)GetValue(TransitionModeProperty);
            set => SetValue(TransitionModeProperty, value);
        }

        /// <summary>
        /// Stands in for the user pulling the content down: unless a refresh is already
        /// running (IsRefreshing), runs RefreshCommand if it can execute. The command's owner reports the
        /// refresh through IsRefreshing (FenraLix binds it to its busy flag, and its refresh commands do nothing
        /// while busy, so the command runs before IsRefreshing is touched).
        /// </summary>
        public void StartRefreshing()
        {
            if (IsRefreshing)
            {
                return;
            }
            var command = RefreshCommand;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
