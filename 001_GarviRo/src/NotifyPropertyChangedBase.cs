/*
 * Lets derived models raise INotifyPropertyChanged events through one shared helper.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GarviRo
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without an argument, name becomes the calling member's name; with no subscribers nothing
        /// is raised.
        /// </summary>
        protected internal void OnPropertyChanged([CallerMemberName] string name = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
