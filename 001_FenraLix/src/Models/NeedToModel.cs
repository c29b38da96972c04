/*
 * Holds a student's course-offering identifiers, two completion percentages and two observable
 * series of NeedToSeriesData points. Each point carries an x label, a y value and a label colour
 * for charting.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenraLix.Models
{
    public class NeedToModel
    {
        #region Properties

        public string SubjectArea { get; set; }
        public string CatalogNumber { get; set; }
        public string CourseId { get; set; }
        public string TermCode { get; set; }
        public string OfferTypeCode { get; set; }
        public string StudentId { get; set; }

        public int PercentageCompletedNTKs { get; set; }
        public int PercentageCompletedNTDs { get; set; }

        /// <summary>
        /// The default label colour is a hex RGB string and applies until another value is
        /// assigned.
        /// </summary>
        public string LabelTextColor { get; set; } = "#FFFFFF";

        public ObservableCollection<NeedToSeriesData> SeriesData1 { get; set; }
        public ObservableCollection<NeedToSeriesData> SeriesData2 { get; set; }

        #endregion
    }

    public class NeedToSeriesData
    {
        #region Properties

        public string XAxis { get; set; }
        public double YAxis { get; set; }

        public string LabelTextColor { get; set; } = "#FFFFFF";

        public NeedToSeriesData(string xAxis, double yAxisValue, string labelColour)
        {
            XAxis = xAxis;
            YAxis = yAxisValue;
            LabelTextColor = labelColour;
        }


        /// <summary>
        /// Appends a percent sign to the raw value with no scaling or rounding, using the current
        /// culture's number format. For example, YAxis 42.5 gives "42.5%".
        /// </summary>
        public string Label => $"{YAxis}%";

        #endregion
    }
}
