using System.Windows;
using System.Windows.Navigation;
using DrateNor.TaggingContacts.ViewModels;

namespace DrateNor.TaggingContacts
{
    /// <summary>
    /// The start: the class the phone creates when the app launches.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            Resources.Add("ContactsViewModel", new AllContacts());
            Resources.Add("TagsViewModel", new AllTags());
            Helper.NavigationService = new NavigationService();
            Helper.InitializeResources();
        }
    }
}
