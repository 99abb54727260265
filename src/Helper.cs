/*
 * Keeps the app-wide contact and tag view models, taken from the application resources, and starts
 * both once the database is prepared. It also finds the pinned start tile of a contact.
 * InitializeResources must run before ContactsViewModel or TagsViewModel is read, since both are
 * null until then. A plain field holder for one contact property sits alongside.
 */
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace DrateNor.TaggingContacts.ViewModels
{
    using Utilities;
    using Models;
    using System.Windows.Media;

    public static class Helper
    {
        public static AllContacts ContactsViewModel { get; private set; }

        public static AllTags TagsViewModel { get; private set; }

        public static NavigationService NavigationService { get; set; }

        /// <summary>
        /// The pinned tile of this contact: its address carries "?id=" and exactly this id.
        /// </summary>
        public static ShellTile GetTile(int id)
        {
            // The trailing "&" keeps ids apart: id 1 looks for "?id=1&", which "?id=12&" does not
            // contain. It follows that a tile whose id is the last query parameter is never found.
            // Returns null when no tile matches.
            return ShellTile.ActiveTiles.FirstOrDefault(tile => tile.NavigationUri.ToString().Contains("?id=" + id + "&"));
        }

        public static void InitializeResources()
        {
            // With "as", a resource that is missing or of another type gives null, not an
            // exception.
            ContactsViewModel = Application.Current.Resources["ContactsViewModel"] as AllContacts;
            TagsViewModel = Application.Current.Resources["TagsViewModel"] as AllTags;

            InitializeDataBase();
        }

        private static void InitializeDataBase()
        {
            // Prepare runs first, and both refreshes start only in the second delegate, since the
            // contact refresh goes on to load tags from this database.
            Utilities.Helper.DoAsync(() =>
            {
                using (Database database = Database.DatabaseContext)
                {
                    database.Prepare();
                }
            },
                () =>
                {
                    ContactsViewModel.Refresh();
                    TagsViewModel.Refresh();
                });
        }
    }

    public class SingleContactProperty
    {
        public string ContactDisplayName;
        public ImageSource ContactPhoto;
        public ContactPropertyType PropertyType;
        public int PropertySubType;
        public string PropertyValue;
    }
}
