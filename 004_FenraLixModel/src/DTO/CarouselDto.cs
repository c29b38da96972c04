/*
 * Holds a carousel item's title and raises PropertyChanged when it changes so bound views can
 * refresh; assigning a value ordinally equal to the current one raises nothing.
 */
using System;
using System.ComponentModel;

namespace FenraLix.Model.DTO
{
    public class CarouselDto : INotifyPropertyChanged
    {
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the delegate to a local first keeps a subscriber removed on another thread
            // from causing a null call.
            var handler = PropertyChanged;
            handler?.Invoke(this, eventArgs);
        }

    }
}
