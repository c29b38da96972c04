/*
 * Describes one menu page for the app and turns its Icon name into a Font Awesome glyph by
 * reflecting over FontAwesomeUnicode.
 */
using System;
using System.Reflection;
using FenraLix.Extensions;

namespace FenraLix.Models
{
    public class AppPageModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public string GroupName { get; set; }
        public string PushPageModel { get; set; }
        public int Order { get; set; }
        public bool OnCampusOnly { get; set; }
        
        public string ShortTitle { get; set; }

        public bool CustomizableBtn { get; set; }

        public string DirectUrl { get; set; }

        /// <summary>
        /// A page counts as an external link whenever DirectUrl is non-empty, whatever the other
        /// fields hold.
        /// </summary>
        public bool IsExternalLink
        {
            get
            {
                return !string.IsNullOrEmpty(this.DirectUrl);
            }
        }

        /// <summary>
        /// Looks through the public fields of FontAwesomeUnicode for one whose name equals Icon
        /// exactly, case included, and returns that static field's value as text. If nothing
        /// matches, including when Icon is null, it returns an empty string.
        /// </summary>
        public string UnicodeIcon
        {
            get
            {
                Type unicodeType = typeof(FontAwesomeUnicode);
                foreach (FieldInfo field in unicodeType.GetFields())
                {
                    if (field.Name.Equals(this.Icon))
                    {
                        var unicode = field.GetValue(null);
                        return unicode.ToString();
                    }
                }
                return "";
            }
        }
    }
}
