/*
 * Picks a view template for each inline event shown in a Syncfusion calendar by matching the
 * event's color against the application's "Class", "Assessment" and "Exam" color resources. The
 * constructor builds the three templates, and the properties let callers replace them. Items
 * outside an SfCalendar, items that are not inline events, and colors that match none of the three
 * get null.
 */
using Syncfusion.SfCalendar.XForms;
using FenraLix.Features.Calendar;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class CalendarDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AssessmentTemplate { get; set; }
        public DataTemplate ClassTemplate { get; set; }
        public DataTemplate ExamTemplate { get; set; }

        public CalendarDataTemplateSelector()
        {
            AssessmentTemplate = new DataTemplate(typeof(AssessmentTemplate));
            ClassTemplate = new DataTemplate(typeof(ClassTemplate));
            ExamTemplate = new DataTemplate(typeof(ExamTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var specialDatesView = container as SfCalendar;

            if (specialDatesView == null)
                return null;

            if (item is CalendarInlineEvent)
            {
                var meeting = item as CalendarInlineEvent;
                // Colors are compared in the order Class, Assessment, Exam, so if two resources
                // hold the same color, the earlier match wins.
                if (meeting.Color == (Color)Application.Current.Resources["Class"])
                    return ClassTemplate;
                else if (meeting.Color == (Color)Application.Current.Resources["Assessment"])
                    return AssessmentTemplate;
                else if (meeting.Color == (Color)Application.Current.Resources["Exam"])
                    return ExamTemplate;
            }
            // Reached for non-event items and for events whose color matches none of the three
            // resources.
            return null;
        }
    }
}
