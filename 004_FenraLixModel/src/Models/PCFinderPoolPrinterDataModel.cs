/*
 * One printer in a pool's details: the room it is in and its name.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class PCFinderPoolPrinterDataModel
    {
        [JsonProperty(PropertyName = "printerroom")]
        public string PrinterRoom { get; set; }

        [JsonProperty(PropertyName = "printername")]
        public string PrinterName { get; set; }
    }
}
