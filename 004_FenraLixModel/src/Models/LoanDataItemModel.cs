/*
 * One loan; DueDate is text, so sorting by it compares characters, not dates.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One library loan.
    /// </summary>
    public class LoanDataItemModel
    {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "dueDate")]
        public string DueDate { get; set; }
    }
}
