/*
 * Carries a selected course and the page model that opened it, as navigation data.
 */
using FreshMvvm;
using FenraLix.Models;

namespace FenraLix.Features.InitData
{
    public class CoursePopUpInitData
    {
        public CourseModel SelectedCourse { get; set; }
        public FreshBasePageModel PreviousPageModel { get; set; }
    }
}
