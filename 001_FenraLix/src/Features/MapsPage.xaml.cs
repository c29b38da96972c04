/*
 * Builds a Xamarin.Forms page from its compiled XAML layout, then reads the device's current
 * network access state through Xamarin.Essentials.
 */
using Microsoft.AppCenter.Analytics;
using System;
using FenraLix.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapsPage : ContentPage
    {
        public MapsPage()
        {
            try
            {
                // Loads the XAML-defined elements before the network check runs.
                InitializeComponent();

                IsConnectedToNetwork();
            }
            catch (Exception ex)
            {
            }
        }

        private void IsConnectedToNetwork()
        {
            var current = Xamarin.Essentials.Connectivity.NetworkAccess;
        }
    }
}
