/*
 * Holds the texts and links shown on an About screen. The two Display flags only report whether a
 * link URL is present. The properties marked IgnoreMap are skipped by AutoMapper, so they keep
 * whatever values are assigned to them directly.
 */
using AutoMapper;

namespace FenraLix.Models
{
    public class AboutModel
    {
        public string CopyrightText { get; set; }
        public string CopyrightUrl { get; set; }
        public string AboutText { get; set; }
        public string UsageText { get; set; }
        public string UsageUrl { get; set; }

        [IgnoreMap]
        public bool DisplayCopyrightLink
        {
            get
            {
                return !string.IsNullOrEmpty(this.CopyrightUrl);
            }
        }

        [IgnoreMap]
        public bool DisplayUsageLink
        {
            get
            {
                return !string.IsNullOrEmpty(this.UsageUrl);
            }
        }

        [IgnoreMap]
        public string AppVersion { get; set; }

        [IgnoreMap]
        public string LoggedInAs { get; set; }

        [IgnoreMap]
        public string EndPoint { get; set; }

        [IgnoreMap]
        public bool DisplayEndPoint { get; set; }
    }
}
