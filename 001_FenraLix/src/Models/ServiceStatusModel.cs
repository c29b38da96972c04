/*
 * Carries an overall service status with per-system entries and a summary, and maps numeric levels
 * to display colours and icon glyphs. A detail at level 3, or a system at incident level 5, gets
 * "#82c91e", and such a system also gets the check-circle glyph. Every other value falls back to
 * "#e9a01a" and the warning glyph.
 */
using System.Collections.Generic;
using System.Reflection;
using FenraLix.Extensions;
using Xamarin.Forms;

namespace FenraLix.Models
{
    public class ServiceStatusDetailModel
    {
        public string StatusText { get; set; }
        public int StatusLevel { get; set; }
        public List<ServiceStatusSystemModel> Systems { get; set; }

        public string ServiceStatusPublicPage { get; set; }

        public string StatusLevelColor 
        { 
            get 
            {
                // Only exactly 3 matches, so any higher or lower level gets the second colour.
                if(StatusLevel == 3)
                {
                    return "#82c91e";
                }
                return "#e9a01a";
            }
        }
    }

    public class ServiceStatusSystemModel
    {
        public string Name { get; set; }
        public string Status { get; set; }
        public int IncidentLevel { get; set; }

        public string LevelColor 
        { 
            get 
            {
                if(IncidentLevel == 5)
                {
                    return "#82c91e";
                }
                return "#e9a01a";
            }
        }

        public string LevelIcon
        {
            get
            {

                // The glyph is looked up by field name through GetField. If the named field is
                // absent, the result is an empty string instead of an exception.
                var unicodeClass = typeof(FontAwesomeUnicode);
            
                string faField = "CheckCircle";
            
                if (IncidentLevel != 5)
                {
                    faField = "ExclamationTriangle";
                }
            
                FieldInfo field = unicodeClass.GetField(faField);
            
                if (field != null)
                {
                    var unicode = field.GetValue(null);
                    return unicode.ToString();
                }
            
                return "";
            }
        }
    }

    public class ServiceStatusSummaryModel
    {
        public int Status { get; set; }

        public string ServiceStatusUrl { get; set; }
    }
}
