/*
 * Holds a link's key, title, icon name and URL, and turns the icon name into a glyph string taken
 * from FontAwesomeUnicode's public fields.
 */
using System;
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Realms;
using FenraLix.Extensions;

namespace FenraLix.Models
{
    public class LinkModel
    {
        public string Key { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// IgnoreMap keeps AutoMapper from mapping this computed value. The value comes from a
        /// case-sensitive match of Icon against field names; no match or a null Icon gives an empty
        /// string.
        /// </summary>
        [IgnoreMap]
        public string UnicodeIcon
        {
            get {

                var unicodeClass = typeof(FontAwesomeUnicode);

                foreach (var field in unicodeClass.GetFields())
                {
                    if (field.Name.Equals(Icon))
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
