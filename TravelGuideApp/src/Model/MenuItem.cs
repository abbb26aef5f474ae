/*
 * Holds the data for one menu entry: its icon, title, command with a parameter, enabled flag and
 * colours. Only BackgroundColor raises PropertyChanged, so a bound view updates only for that
 * property after binding.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TravelGuideApp.Model
{
    public class MenuItem : INotifyPropertyChanged
    {
        public string       Icon             { get; set; }
        public string       Title            { get; set; }
        public MenuCommand  Command          { get; set; }
        /// <summary>
        /// New items are enabled by default, with black text.
        /// </summary>
        public bool         Enabled          { get; set; } = true;
        public object       CommandParameter { get; set; }
        public Color TextColor { get; set; } = Color.Black;

        private Color backgroundColor = Color.Transparent;

        public Color BackgroundColor
        {
            get => backgroundColor;
            set
            {
                // There is no equality check, so every assignment raises a change event, even when
                // the colour is the same.
                backgroundColor = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
