using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Bookings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_BookingsSearch : Grid
    {
        /// <summary>
        /// Creates the view; XAML content exists only after InitializeComponent runs.
        /// </summary>
        public UC_BookingsSearch()
        {
            // Must run before any named XAML element is accessed.
            InitializeComponent();                 
            // Each search result is drawn by the card built in LoadDataTemplate.
            BindableLayout.SetItemTemplate(searchResultsLayout, new DataTemplate(LoadDataTemplate));
        }

        /// <summary>
        /// OK on the time picker: gives the page model's OK command the picked hour, minute and AM/PM
        /// in the form it reads (the picker's SelectionChangedEventArgs), then closes the picker. A
        /// column left unpicked keeps the value currently selected for it.
        /// </summary>
        void OnTimePickerOkClicked(object sender, System.EventArgs e)
        {
            if (BindingContext is BookingsPageModel model)
            {
                var current = model.AdvSearchSelectedTime as System.Collections.IList;
                var picked = new System.Collections.ObjectModel.ObservableCollection<object>();
                for (int i = 0; i < timePickerColumns.Children.Count; i++)
                {
                    var column = timePickerColumns.Children[i] as Picker;
                    picked.Add(column?.SelectedItem ?? (current != null && i < current.Count ? current[i] : null));
                }
                model.AdvSearchSelectedTime = picked;
                var args = new Syncfusion.SfPicker.XForms.SelectionChangedEventArgs { NewValue = picked };
                if (model.AdvSelectTimeOkButtonCommand != null && model.AdvSelectTimeOkButtonCommand.CanExecute(args))
                {
                    model.AdvSelectTimeOkButtonCommand.Execute(args);
                }
                model.AdvSearchTimePKOpen = false;
            }
        }
    }
}
