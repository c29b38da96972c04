/*
 * Builds, in code, the visual tree for one assessment card in the UC_UpcomingAssessments list, in
 * place of the equivalent markup. LoadDataTemplate nests a frame, border and two-row grid: a dark
 * header with the course name, then a body with the exam flag, the open and due lines, status
 * icons, the assessment name and the Submit and Extension buttons. Most values come from
 * string-path bindings resolved against the card's item. Styles and colours come from
 * FindResource, and the button commands come from an element that FindByName locates; both search
 * the parentValues array, which must be filled before the template is loaded.
 */
namespace FenraLix.Features.Assessments {
    using System.Collections.Generic;
    using Syncfusion.XForms.Border;
    using FenraLix.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    
    
    public partial class UC_UpcomingAssessments : Xamarin.Forms.StackLayout {
        
        private sealed partial class ItemTemplateLoader {
            
            /// <summary>
            /// Objects searched in array order by FindResource and FindByName. The first element
            /// whose Resources or name scope matches wins, so the order of this array decides
            /// precedence.
            /// </summary>
            internal object[] parentValues;
            internal UC_UpcomingAssessments root;

            /// <summary>
            /// Creates a fresh, unbound card on each call. Every binding below uses a path, so the
            /// card shows nothing until the list assigns an item as its BindingContext, which the
            /// child elements inherit. Any FindResource or FindByName lookup that fails throws, and
            /// the card is not built.
            /// </summary>
            internal object LoadDataTemplate() {
                CustomFrame rootFrame = new CustomFrame {
                    CornerRadius = 10F,
                    Padding = new Thickness(0D),
                    Margin = new Thickness(15, 5, 15, 15)
                };
                // Gives each card its own name scope on the root element. The lookups in this
                // class search parentValues, not this scope.
                NameScope.SetNameScope(rootFrame, new NameScope());
                
                SfBorder cardBorder = new SfBorder {
                    BorderWidth = 0D,
                    CornerRadius = new Thickness(10)
                };
                
                Grid cardGrid = new Grid {
                    BackgroundColor = (Color)FindResource("WhiteColor"),
                    ColumnSpacing = 0D
                };
                // Row 0 is the header and row 1 the body. The header row takes the remaining
                // height and the body row sizes to its content.
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                
                StackLayout headerLayout = new StackLayout {
                    Padding = new Thickness(10, 7, 10, 7),
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = (Color)FindResource("DarkBlueColor")
                };
                Grid.SetRow(headerLayout, 0);
                Grid.SetColumn(headerLayout, 0);
                
                Label courseLabel = new Label {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = (Style)FindResource("CarouselTitleRegInvStyle"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Bound to the item's CourseName; tail truncation keeps a long name to one line in
                // the horizontal header.
                courseLabel.SetBinding(Label.TextProperty, "CourseName");
                headerLayout.Children.Add(courseLabel);
                cardGrid.Children.Add(headerLayout);
                
                // The gap between body rows depends on the platform: 6 on Android, 2 on iOS and 0
                // anywhere else.
                StackLayout bodyLayout = new StackLayout {
                    Padding = new Thickness(10, 5, 10, 10),
                    Spacing = Device.RuntimePlatform == Device.Android ? 6D : Device.RuntimePlatform == Device.iOS ? 2D : 0D
                };
                Grid.SetRow(bodyLayout, 1);
                Grid.SetColumn(bodyLayout, 0);
                
                // A single star column holds both detailsLayout and indicatorLayout in column 0,
                // so they overlap. The indicators end up at the right edge because of their
                // EndAndExpand option, not because of a separate column.
                Grid summaryGrid = new Grid { ColumnSpacing = 0D };
                summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                
                StackLayout detailsLayout = new StackLayout {
                    Margin = new Thickness(0D),
                    Spacing = 3D,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(detailsLayout, 0);
                
                Label examLabel = new Label {
                    Text = "EXAM",
                    Style = (Style)FindResource("ExamTitleStyle")
                };
                // Hard-coded text; the item's IsExam value only shows or hides it.
                examLabel.SetBinding(VisualElement.IsVisibleProperty, "IsExam");
                detailsLayout.Children.Add(examLabel);
                
                Grid openGrid = new Grid { ColumnSpacing = 0D };
                // A fixed 50-unit first column keeps the date in column 1 starting at the same x
                // position on the Open and Due lines, whatever width the caption text needs. The
                // time zone in the star column takes whatever width is left.
                openGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                openGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                openGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                
                Label openLabel = new Label {
                    Text = "Open:",
                    Style = (Style)FindResource("CarouselTitleRegStyle"),
                    FontSize = 14D,
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetColumn(openLabel, 0);
                openGrid.Children.Add(openLabel);
                
                // Unlike openLabel, the date labels set their properties after construction. The
                // result is the same: binding, style and alignment are all applied before the
                // label is added.
                Label openDateLabel = new Label();
                Grid.SetColumn(openDateLabel, 1);
                openDateLabel.SetBinding(Label.TextProperty, "AssessmentOpenDateTimeStr");
                openDateLabel.Style = (Style)FindResource("CarouselTitleBoldStyle");
                openDateLabel.VerticalOptions = LayoutOptions.End;
                openGrid.Children.Add(openDateLabel);
                
                Label openTimeZoneLabel = new Label();
                Grid.SetColumn(openTimeZoneLabel, 2);
                // The same item property TimeZoneStr feeds both the open and the due lines, so
                // both dates are shown against one zone.
                openTimeZoneLabel.SetBinding(Label.TextProperty, "TimeZoneStr");
                openTimeZoneLabel.Style = (Style)FindResource("CarouselTitleRegStyle");
                openTimeZoneLabel.Margin = new Thickness(5, 0, 0, 0);
                openTimeZoneLabel.VerticalOptions = LayoutOptions.End;
                openGrid.Children.Add(openTimeZoneLabel);
                detailsLayout.Children.Add(openGrid);
                
                Grid dueGrid = new Grid { ColumnSpacing = 0D };
                dueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                dueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                dueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                
                Label dueLabel = new Label();
                Grid.SetColumn(dueLabel, 0);
                // The caption text comes from the item's DueCloseText rather than a literal like
                // "Open:", so the item chooses the wording. It still sits in the 50-unit column.
                dueLabel.SetBinding(Label.TextProperty, "DueCloseText");
                dueLabel.Style = (Style)FindResource("CarouselTitleRegStyle");
                dueLabel.FontSize = 14D;
                dueLabel.VerticalOptions = LayoutOptions.End;
                dueGrid.Children.Add(dueLabel);
                
                Label dueDateLabel = new Label();
                Grid.SetColumn(dueDateLabel, 1);
                dueDateLabel.SetBinding(Label.TextProperty, "StudentsDueDateAndTimeStr");
                dueDateLabel.Style = (Style)FindResource("CarouselTitleBoldStyle");
                dueDateLabel.VerticalOptions = LayoutOptions.End;
                dueGrid.Children.Add(dueDateLabel);
                
                Label dueTimeZoneLabel = new Label();
                Grid.SetColumn(dueTimeZoneLabel, 2);
                dueTimeZoneLabel.SetBinding(Label.TextProperty, "TimeZoneStr");
                dueTimeZoneLabel.Style = (Style)FindResource("CarouselTitleRegStyle");
                dueTimeZoneLabel.Margin = new Thickness(5, 0, 0, 0);
                dueTimeZoneLabel.VerticalOptions = LayoutOptions.End;
                dueGrid.Children.Add(dueTimeZoneLabel);
                detailsLayout.Children.Add(dueGrid);
                summaryGrid.Children.Add(detailsLayout);
                
                // Icons stack left to right in the order they are added: submission, global
                // extension, then individual extension. Each one is shown or hidden on its own by
                // a boolean on the item.
                StackLayout indicatorLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetColumn(indicatorLayout, 0);
                
                // The glyph comes from the FontAwesomeLight font resource, and green marks this
                // icon apart from the two medium-blue extension icons.
                Label submissionIcon = new Label {
                    Text = "",
                    FontFamily = (string)FindResource("FontAwesomeLight"),
                    TextColor = (Color)FindResource("GreenColor"),
                    FontSize = 18D
                };
                submissionIcon.SetBinding(VisualElement.IsVisibleProperty, "HasSubmission");
                indicatorLayout.Children.Add(submissionIcon);
                
                Label globalExtensionIcon = new Label {
                    Text = "",
                    FontFamily = (string)FindResource("FontAwesomeLight"),
                    TextColor = (Color)FindResource("MediumBlueColor"),
                    FontSize = 18D,
                    HeightRequest = 20D
                };
                globalExtensionIcon.SetBinding(VisualElement.IsVisibleProperty, "HasGlobalExtension");
                indicatorLayout.Children.Add(globalExtensionIcon);
                
                Label individualExtensionIcon = new Label {
                    Text = "",
                    FontFamily = (string)FindResource("FontAwesomeLight"),
                    TextColor = (Color)FindResource("MediumBlueColor"),
                    FontSize = 18D,
                    HeightRequest = 20D
                };
                individualExtensionIcon.SetBinding(VisualElement.IsVisibleProperty, "HasIndividualExtension");
                indicatorLayout.Children.Add(individualExtensionIcon);
                summaryGrid.Children.Add(indicatorLayout);
                bodyLayout.Children.Add(summaryGrid);
                
                // Starts 10 units below the indicator row and truncates at the tail, so a long
                // assessment name stays on one line.
                Label assessmentNameLabel = new Label();
                assessmentNameLabel.SetBinding(Label.TextProperty, "AssessmentName");
                assessmentNameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                assessmentNameLabel.Style = (Style)FindResource("CarouselContentStyle");
                assessmentNameLabel.Margin = new Thickness(0, 10, 0, 0);
                bodyLayout.Children.Add(assessmentNameLabel);
                
                Label submissionOpenLabel = new Label();
                submissionOpenLabel.SetBinding(Label.TextProperty, "SubmissionOpenStr");
                submissionOpenLabel.Style = (Style)FindResource("CarouselContentStyle");
                bodyLayout.Children.Add(submissionOpenLabel);
                
                // Mobile platforms get a 5-unit top margin above the buttons; other platforms get
                // none.
                Grid buttonGrid = new Grid {
                    ColumnSpacing = 10D,
                    Margin = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS ? new Thickness(0, 5, 0, 0) : new Thickness(0D)
                };
                // Two equal star columns split the width evenly, so Submit takes the left half and
                // Extension the right half, with 10 units between them.
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                
                CustomFrame submitFrame = new CustomFrame {
                    CornerRadius = 10F,
                    Padding = new Thickness(0D)
                };
                Grid.SetRow(submitFrame, 0);
                Grid.SetColumn(submitFrame, 0);
                // Only the Submit frame has a visibility binding. When SubmissionOpen is false the
                // Submit frame is hidden, while its column stays defined, and the Extension frame
                // stays in column 1.
                submitFrame.SetBinding(VisualElement.IsVisibleProperty, "SubmissionOpen");
                
                SfBorder submitBorder = new SfBorder {
                    BorderWidth = 0D,
                    CornerRadius = new Thickness(10)
                };
                submitBorder.BackgroundColor = (Color)FindResource("DarkBlueColor");
                
                TapGestureRecognizer submitTap = new TapGestureRecognizer();
                // The command is read from the BindingContext of the element found by the name
                // AssessmentsPagex, not from the card's item. A card therefore sends the tap to
                // that element's context. The lookup happens once, when the template is built.
                submitTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SubmitCommand", source: FindByName("AssessmentsPagex")));
                // The path "." passes the card's own item as the command parameter, so a single
                // command on the shared context can tell which assessment was tapped.
                submitTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                submitTap.NumberOfTapsRequired = 1;
                // The recogniser sits on the border, not the frame or the label, so a tap anywhere
                // on the coloured button area fires it.
                submitBorder.GestureRecognizers.Add(submitTap);
                
                Grid submitGrid = new Grid();
                submitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Icon and text share one cell. The icon is pushed to the right edge with 15 units
                // of right padding, while the text stays centred across the full width.
                submitGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                
                Label submitIcon = new Label {
                    Text = "",
                    Style = (Style)FindResource("ExternalIndicatorStyle"),
                    FontSize = 12D,
                    TextColor = (Color)FindResource("WhiteColor"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    Padding = new Thickness(0, 0, 15, 0)
                };
                Grid.SetRow(submitIcon, 0);
                Grid.SetColumn(submitIcon, 0);
                submitGrid.Children.Add(submitIcon);
                
                Label submitLabel = new Label {
                    Text = "Submit",
                    TextColor = (Color)FindResource("WhiteColor"),
                    FontFamily = (string)FindResource("AltisRegular"),
                    FontSize = 17D,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(submitLabel, 0);
                Grid.SetColumn(submitLabel, 0);
                submitGrid.Children.Add(submitLabel);
                submitBorder.Content = submitGrid;
                submitFrame.Content = submitBorder;
                buttonGrid.Children.Add(submitFrame);
                
                CustomFrame extensionFrame = new CustomFrame {
                    CornerRadius = 10F,
                    Padding = new Thickness(0D)
                };
                Grid.SetRow(extensionFrame, 0);
                Grid.SetColumn(extensionFrame, 1);
                
                SfBorder extensionBorder = new SfBorder {
                    BorderWidth = 0D,
                    CornerRadius = new Thickness(10)
                };
                extensionBorder.BackgroundColor = (Color)FindResource("DarkBlueColor");
                
                TapGestureRecognizer extensionTap = new TapGestureRecognizer();
                // Same pattern as Submit, but it fires ExtensionCommand from the same named
                // element's context, again with the card's item as parameter.
                extensionTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ExtensionCommand", source: FindByName("AssessmentsPagex")));
                extensionTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                extensionTap.NumberOfTapsRequired = 1;
                extensionBorder.GestureRecognizers.Add(extensionTap);
                
                Grid extensionGrid = new Grid();
                extensionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // A fixed 37-unit row sets the Extension button's height. The Submit grid uses a
                // star row, so the two buttons are sized by different rules.
                extensionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(37) });
                
                // Unlike submitIcon, no FontSize is set here, so the size comes from
                // ExternalIndicatorStyle alone.
                Label extensionIcon = new Label {
                    Text = "",
                    Style = (Style)FindResource("ExternalIndicatorStyle"),
                    TextColor = (Color)FindResource("WhiteColor"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    Padding = new Thickness(0, 0, 15, 0)
                };
                Grid.SetRow(extensionIcon, 0);
                Grid.SetColumn(extensionIcon, 0);
                extensionGrid.Children.Add(extensionIcon);
                
                Label extensionLabel = new Label {
                    Text = "Extension",
                    TextColor = (Color)FindResource("WhiteColor"),
                    FontFamily = (string)FindResource("AltisRegular"),
                    FontSize = 17D,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(extensionLabel, 0);
                Grid.SetColumn(extensionLabel, 0);
                extensionGrid.Children.Add(extensionLabel);
                extensionBorder.Content = extensionGrid;
                extensionFrame.Content = extensionBorder;
                buttonGrid.Children.Add(extensionFrame);
                bodyLayout.Children.Add(buttonGrid);
                
                // Assembly runs from the inside out: the body joins the card grid, the grid goes
                // into the border, and the border into the root frame, which is the object
                // returned to the list.
                cardGrid.Children.Add(bodyLayout);
                cardBorder.Content = cardGrid;
                rootFrame.Content = cardBorder;
                return rootFrame;
            }
            
            /// <summary>
            /// Looks a key up in the enclosing elements first, then the application, so the nearest
            /// definition wins. The public Resources of each element and of the application are
            /// read (the resources-provider interface is internal to Xamarin.Forms). A key found nowhere throws
            /// KeyNotFoundException instead of returning null, so a misspelt key fails the template
            /// build rather than crashing later in a cast.
            /// </summary>
            private object FindResource(string key) {
                // Elements that are not VisualElement are skipped. The loop returns at the first
                // match, so with "WhiteColor" defined both on an element in parentValues and on
                // the application, the element's value is used.
                foreach (object parent in parentValues) {
                    if (parent is VisualElement provider && provider.Resources.TryGetValue(key, out object value))
                        return value;
                }
                // The application dictionary is the fallback. If Application.Current is null, this
                // step is skipped and the key counts as not found.
                if (Application.Current is Application application && application.Resources.TryGetValue(key, out object applicationValue))
                    return applicationValue;
                // Callers cast the result straight to Color, Style or string, so a value of the
                // wrong type still throws, but as an invalid cast.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
            
            /// <summary>
            /// Searches the name scope of each BindableObject in parentValues in array order and
            /// returns the first non-null match for the name.
            /// </summary>
            private object FindByName(string name) {
                foreach (object parent in parentValues) {
                    if (parent is BindableObject bindable) {
                        // An element with no name scope returns null here, and the
                        // null-conditional call below then yields null for it, so the search moves
                        // on to the next parent.
                        INameScope scope = NameScope.GetNameScope(bindable);
                        object found = scope?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                // Raised when no parent's scope knows the name, for example if no element named
                // AssessmentsPagex is registered. This aborts LoadDataTemplate before either
                // button is given its command.
                throw new KeyNotFoundException("Can not find the object referenced by " + name);
            }
        }
    }
}
