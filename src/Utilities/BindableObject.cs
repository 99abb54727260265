using System.ComponentModel;

namespace DrateNor.TaggingContacts.Utilities
{
    /// <summary>
    /// Base of every view model: raises PropertyChanged for the named property.
    /// </summary>
    public class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
