/*
 * Identifies one student's course offering by subject area, catalog number, course id, term and
 * offer type, with whole-number completion percentages for its NTKs and NTDs.
 */
namespace FenraLix.Model.DTO
{
    public class NeedToSeriesDto
    {
        public string SubjectArea { get; set; }
        public string CatalogNumber { get; set; }
        public string CourseId { get; set; }
        public string TermCode { get; set; }
        public string OfferTypeCode { get; set; }
        public string StudentId { get; set; }
        public int PercentageCompletedNTKs { get; set; }
        public int PercentageCompletedNTDs { get; set; }
    }
}
