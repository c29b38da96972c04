using FreshMvvm;

namespace FenraLix.Features
{
    /// <summary>
    /// Suggestion box PageModel: the menu opens it with no data.
    /// </summary>
    public class SuggestionBoxPageModel : FreshBasePageModel
    {
    }
}
