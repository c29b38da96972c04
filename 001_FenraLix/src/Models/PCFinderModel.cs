/*
 * Shapes a PC finder result as a list of campuses, a list of computer pools and one pool-detail
 * record with opening hours, printers, hardware and software. Pool counts and coordinates stay as
 * strings. StatusImage, HasRestrictedAccess and PrinterDisplay work out display values from the
 * stored strings on each read.
 */
using System;
using System.Collections.Generic;
using FenraLix.Enums;

namespace FenraLix.Models
{
    public class PCFinderModel
    {
        public List<PCFinderCampusModel> Campuses { get; set; }
        public List<PCFinderPoolModel> Pools { get; set; }
        public PCFinderPoolInfoModel PoolInfo { get; set; }
    }

    public class PCFinderCampusModel
    {
        public string Code { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
    }

    public class PCFinderPoolModel
    {
        public string CampusImage { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string Campus { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Case-insensitive check: "open", "OPEN" or "Open" gives the green image, and any other
        /// status gives the red one. Status must be set before this is read, because ToUpper is
        /// called on it.
        /// </summary>
        public string StatusImage 
        { 
            get 
            {
                if (Status.ToUpper() == "OPEN")
                {
                    return "circle_green.png";
                }
                return "circle_red.png"; 
            } 
        }
        public string Access { get; set; }
        /// <summary>
        /// True only when Access is "R" or "r". Access must be non-null when this is read.
        /// </summary>
        public bool HasRestrictedAccess { get 
            { 
                return (Access.ToUpper() == "R"); 
            }
        }
        public string Total { get; set; }
        public string Free { get; set; }
        public string InUse { get; set; }
        public string Lat { get; set; }
        public string Long { get; set; }
    }

    public class PCFinderPoolInfoModel
    {
        public string WeekdayOpenHours { get; set; }
        public string WeekendOpenHours { get; set; }
        public string PublicHolidayOpenHours { get; set; }
        public List<PCFinderPoolPrinterModel> Printers { get; set; }
        public List<PCFinderPoolHardwareModel> Hardware { get; set; }
        public List<PCFinderPoolSoftwareModel> Software { get; set; }
    }

    public class PCFinderPoolPrinterModel
    {
        public string PrinterRoom { get; set; }
        public string PrinterName { get; set; }
        /// <summary>
        /// Joins the name and the room for display. For example, "P1" and "G12" give "P1 -
        /// Location: G12".
        /// </summary>
        public string PrinterDisplay { get { return $"{PrinterName} - Location: {PrinterRoom}"; } }
    }

    public class PCFinderPoolHardwareModel
    {
        public string HardwareName { get; set; }
    }

    public class PCFinderPoolSoftwareModel
    {
        public string SoftwareName { get; set; }
    }
}
