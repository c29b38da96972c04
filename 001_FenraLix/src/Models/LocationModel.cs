/*
 * Describes a campus location with its codes, description, coordinates and a list of typed URLs.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using FenraLix.Enums;

namespace FenraLix.Models
{
    public class LocationModel 
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public string CampusCode { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }

        public List<LocationUrlModel> LocationUrls { get; set; }

        /// <summary>
        /// A new Point is built on each read with Latitude as X and Longitude as Y, so readers must
        /// take X as latitude. For example, -34.9 and 138.6 give Point(-34.9, 138.6).
        /// </summary>
        public Xamarin.Forms.Point GpsCoordinates => new Xamarin.Forms.Point(Latitude, Longitude);
    }

    public class LocationUrlModel
    {
        public string UrlTypeCode { get; set; }
        public Uri Url { get; set; }
    }
}
