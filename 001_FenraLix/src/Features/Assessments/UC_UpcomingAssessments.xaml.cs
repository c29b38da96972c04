/*
 * Builds the layout in code: a label showing AssessmentsError whenever AssessmentsAvail is false,
 * above a multi-select list bound to Assessments that uses a card template and a locally derived
 * title style.
 */
using Syncfusion.ListView.XForms;
using FenraLix.Converters;
using FenraLix.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Assessments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_UpcomingAssessments : StackLayout
    {
        private StackLayout AssessmentsPagex;
        private SfListView assessListView;

        public UC_UpcomingAssessments()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AssessmentsPagex = this;
            if (StyleId == null)
            {
                StyleId = "AssessmentsPagex";
            }
            // The card template finds this control by name (FindByName), so the name is registered.
            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("AssessmentsPagex", this);

            var resources = new ResourceDictionary();
            Resources = resources;

            var examTitleStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)FindResource("CarouselTitleBoldStyle")
            };
            examTitleStyle.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = FindResource("DarkBlueColor")
            });
            resources.Add("ExamTitleStyle", examTitleStyle);

            var itemTemplateLoader = new ItemTemplateLoader();
            itemTemplateLoader.root = this;
            itemTemplateLoader.parentValues = new object[] { this };
            resources.Add("AssessmentItemTemplate", new DataTemplate(itemTemplateLoader.LoadDataTemplate));

            var errorLabel = new Label();
            errorLabel.SetBinding(IsVisibleProperty, new Binding("AssessmentsAvail", converter: new InverseBoolenaConverter()));
            errorLabel.SetBinding(Label.TextProperty, "AssessmentsError");
            errorLabel.Style = (Style)FindResource("CarouselCapitalFontStyle");
            errorLabel.TextColor = (Color)FindResource("BlackColor");
            errorLabel.HorizontalOptions = LayoutOptions.Center;
            errorLabel.Padding = new Thickness(0, 20, 0, 0);
            Children.Add(errorLabel);

            assessListView = new SfListView();
            if (assessListView.StyleId == null)
            {
                assessListView.StyleId = "assessListView";
            }
            assessListView.SetBinding(SfListView.ItemsSourceProperty, "Assessments");
            assessListView.ItemTemplate = (DataTemplate)resources["AssessmentItemTemplate"];
            assessListView.ItemSpacing = new Thickness(0);
            assessListView.AutoFitMode = AutoFitMode.DynamicHeight;
            assessListView.Margin = new Thickness(0, 10, 0, 10);
            assessListView.VerticalOptions = LayoutOptions.FillAndExpand;
            assessListView.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple;
            Children.Add(assessListView);
        }

        /// <summary>
        /// Checks this control's own dictionary first, then the application's, whose indexer throws
        /// if the key is missing.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
