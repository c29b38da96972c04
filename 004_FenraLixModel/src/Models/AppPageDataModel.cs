/*
 * CustomizeButtonHelper maps lists of these to AppPageModel, then keeps only entries with
 * CustomizableBtn true and a GroupName other than "Hidden", and sorts them by Order.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One app page of the menu and the home buttons.
    /// </summary>
    public class AppPageDataModel
    {
        /// <summary>
        /// Stored home buttons are matched to available pages by Id; "AS" is dropped for cohorts
        /// other than U, and "XX" marks filler buttons.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "icon")]
        public string Icon { get; set; }

        [JsonProperty(PropertyName = "groupName")]
        public string GroupName { get; set; }

        /// <summary>
        /// The page model to open, named as text, such as the fillers' "CustomizationPageModel".
        /// </summary>
        [JsonProperty(PropertyName = "pushPageModel")]
        public string PushPageModel { get; set; }

        /// <summary>
        /// This is the sort key, ascending, for the customisable button list.
        /// </summary>
        [JsonProperty(PropertyName = "order")]
        public int Order { get; set; }

        [JsonProperty(PropertyName = "onCampusOnly")]
        public bool OnCampusOnly { get; set; }

        [JsonProperty(PropertyName = "shortTitle")]
        public string ShortTitle { get; set; }

        [JsonProperty(PropertyName = "customizableBtn")]
        public bool CustomizableBtn { get; set; }

        [JsonProperty(PropertyName = "directUrl")]
        public string DirectUrl { get; set; }
    }
}
