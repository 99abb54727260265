/*
 * Tests startup wiring and the grouping of contacts by first letter. One test checks that App
 * exposes its view models both as application resources and through Helper, and that it creates
 * the database. Another checks the group keys, the order of members, the small photo cache and the
 * saved version. The theory calls PinYinLibrary.GetFirstChar directly.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using DrateNor.TaggingContacts.Models;
using PinYinLibrary = DrateNor.TaggingContacts.Utilities.PinYinLibrary;
using DrateNor.TaggingContacts.ViewModels;
using Xunit;

namespace DrateNor.TaggingContacts.Tests
{
    public class ContactListTests : AppTest
    {
        [Fact]
        public void Start_PutsViewModelsInResourcesAndPreparesDatabase()
        {
            Start(Person(1, "Ann"));

            Assert.Same(Application.Current.Resources["ContactsViewModel"], Helper.ContactsViewModel);
            Assert.Same(Application.Current.Resources["TagsViewModel"], Helper.TagsViewModel);
            Assert.NotNull(Helper.NavigationService);
            Assert.True(new Database().DatabaseExists());
        }

        [Fact]
        public void Refresh_GroupsContactsByFirstLetterAndCachesSmallPhotos()
        {
            // The names mix lower and upper case Latin, Chinese, a leading digit and Cyrillic, so
            // each kind of key is exercised.
            Start(Person(1, "bob"), Person(2, "Ann", photo: true), Person(3, "张伟"), Person(4, "李娜"), Person(5, "9 Lives"), Person(6, "Ольга"));

            var groups = Ui.Invoke(() => Helper.ContactsViewModel.Groups.ToList());
            // All keys from # through z plus ◎ are present, in that order, even though most of the
            // groups are empty.
            Assert.Equal("#abcdefghijklmnopqrstuvwxyz◎", new string(groups.Select(g => g.Key).ToArray()));
            // Chinese names file under their pinyin initial alongside Latin names, and lowercase
            // bob still lands in b.
            Assert.Equal(new[] { "#:9 Lives", "a:Ann", "b:bob", "l:李娜", "z:张伟", "◎:Ольга" },
                groups.SelectMany(g => g.Select(c => g.Key + ":" + c.Contact.DisplayName)));
            // Only Ann has a photo, and her cached small copy is 99 pixels wide although the
            // source is 40 wide.
            Assert.Equal(99, PixelWidth(Find(2).SmallPhotoPath));
            Assert.NotNull(Find(2).SmallPhoto);
            Assert.Equal("1.0.0.0", IsolatedStorageSettings.ApplicationSettings["version"]);
        }

        [Theory]
        [InlineData("Zoe", 'z')]
        [InlineData("王", 'w')]
        [InlineData("座", 'z')] // the last of the common characters
        [InlineData("亍", '◎')] // the first of the rare ones, which are not in pinyin order
        [InlineData("", '#')]
        [InlineData("@home", '#')]
        [InlineData("Ольга", '◎')]
        [InlineData("한", '◎')] // not in GB2312 at all
        public void GetFirstChar_GivesOneOfTheGroupKeys(string name, char key)
        {
            // This runs without starting App, so the library is initialised here before lookup.
            PinYinLibrary.Init();
            Assert.Equal(key, PinYinLibrary.GetFirstChar(name));
        }
    }
}
