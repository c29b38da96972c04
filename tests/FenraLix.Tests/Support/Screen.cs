using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace FenraLix.Tests.Support
{
    /// <summary>
    /// Reads what a page shows.
    /// </summary>
    public static class Screen
    {
        /// <summary>The element and everything in it.</summary>
        public static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        /// <summary>The texts of the labels the user can see in the element (hidden parents hide them).</summary>
        public static List<string> Shown(Element element) =>
            element is VisualElement view && !view.IsVisible ? new List<string>()
            : (element is Label label ? new List<string> { label.Text } : new List<string>())
                .Concat(((IElementController)element).LogicalChildren.SelectMany(Shown)).ToList();
    }
}
