/*
 * Details for one PC pool: opening hours for weekdays, weekends and public holidays as free text,
 * plus lists of printers, hardware and software.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class PCFinderPoolInfoDataModel
    {
        [JsonProperty(PropertyName = "weekdayopenhours")]
        public string WeekdayOpenHours { get; set; }

        [JsonProperty(PropertyName = "weekendopenhours")]
        public string WeekendOpenHours { get; set; }

        [JsonProperty(PropertyName = "publicholidayopenhours")]
        public string PublicHolidayOpenHours { get; set; }

        /// <summary>
        /// Newtonsoft.Json leaves these lists null when their keys are absent, so check before
        /// enumerating.
        /// </summary>
        [JsonProperty(PropertyName = "printers")]
        public List<PCFinderPoolPrinterDataModel> Printers { get; set; }

        [JsonProperty(PropertyName = "hardware")]
        public List<PCFinderPoolHardwareDataModel> Hardware { get; set; }

        [JsonProperty(PropertyName = "software")]
        public List<PCFinderPoolSoftwareDataModel> Software { get; set; }
    }
}
