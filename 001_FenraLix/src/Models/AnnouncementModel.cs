/*
 * Carries one announcement and exposes HTML-decoded copies of its heading, subheading and body for
 * display, with the body wrapped in a Xamarin.Forms web view source.
 */
using RestSharp.Extensions;
using System;
using Xamarin.Forms;

namespace FenraLix.Models
{
    public class AnnouncementModel
    {
        public string AnnounceId { get; set; }
        public string Heading { get; set; }
        public string Subheading { get; set; }
        public DateTime AnnouncementStartDate { get; set; }
        public bool IsPriority { get; set; }
        public string Priority { get; set; }
        public string HtmlBody { get; set; }

        /// <summary>
        /// Builds a new HtmlWebViewSource holding the decoded HtmlBody on every read, so no two
        /// bindings get the same instance.
        /// </summary>
        public HtmlWebViewSource HtmlWebViewSource
        {
            get
            {
                HtmlWebViewSource htmlWebViewSource = new HtmlWebViewSource();
                htmlWebViewSource.Html = this.HtmlBody.HtmlDecode();
                return htmlWebViewSource;
            }
        }

        /// <summary>
        /// Decodes on each read; Heading itself keeps the encoded text.
        /// </summary>
        public string HeadingStr
        {
            get
            {
                return this.Heading.HtmlDecode();
            }
        }

        public string SubheadingStr
        {
            get
            {
                return this.Subheading.HtmlDecode();
            }
        }
    }
}
