/*
 * Tests of SingleContact. They cover loading full details under two cultures, loading the large
 * photo, pinning and re-pinning tiles, and opening a contact from a tile. Each test starts App
 * with a small address book, reaches contacts through Find on the UI thread, and waits with
 * WaitFor for results that arrive asynchronously.
 */
using System;
using System.Globalization;
using System.Linq;
using DrateNor.TaggingContacts.ViewModels;
using Microsoft.Phone.Shell;
using Microsoft.Phone.UserData;
using Xunit;

namespace DrateNor.TaggingContacts.Tests
{
    public class ContactTests : AppTest
    {
        [Fact]
        public void LoadAllInfo_SplitsNumbersAndOrdersAddressByCulture()
        {
            var ann = Person(1, "Ann");
            // Mobile ends up in PhoneNumbers, while fax, pager, email and the address go to
            // OtherCommunicationInfo in the order added.
            ann.PhoneNumbers.Add(new ContactPhoneNumber { Kind = PhoneNumberKind.Mobile, PhoneNumber = "100" });
            ann.PhoneNumbers.Add(new ContactPhoneNumber { Kind = PhoneNumberKind.HomeFax, PhoneNumber = "200" });
            ann.PhoneNumbers.Add(new ContactPhoneNumber { Kind = PhoneNumberKind.Pager, PhoneNumber = "300" });
            ann.EmailAddresses.Add(new ContactEmailAddress { Kind = EmailAddressKind.Work, EmailAddress = "ann@example.com" });
            ann.Addresses.Add(new ContactAddress { PhysicalAddress = new CivicAddress { CountryRegion = "China", City = "Shenzhen", AddressLine1 = "1 Shennan Rd", PostalCode = "518000" } });
            ann.Companies.Add(new ContactCompanyInformation { JobTitle = "Manager", CompanyName = "Shop", OfficeLocation = "North" });
            // A company with only a job title shows as "Chief, " with nothing after the comma.
            ann.Companies.Add(new ContactCompanyInformation { JobTitle = "Chief" });
            ann.Notes.Add("Likes tea");
            Start(ann);
            Ui.Invoke(() => { Find(1).AddTag("Friend"); return 0; });

            var chinese = Find(1);
            // A second wrapper over the same Contact lets both cultures load without one result
            // overwriting the other.
            var other = new SingleContact(chinese.Contact);
            Ui.Invoke(() =>
            {
                // The culture is set just before each call, and the asserts show that each load
                // formats with the culture current at that moment, even though the results arrive
                // later.
                CultureInfo.CurrentCulture = new CultureInfo("zh-CN");
                chinese.LoadAllInfoAsync();
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                other.LoadAllInfoAsync();
                return 0;
            });

            WaitFor(() => chinese.OtherCommunicationInfo != null && other.OtherCommunicationInfo != null && chinese.OtherInfo != null && chinese.PhoneNumbers != null && chinese.Tags.Count == 1);
            Assert.Equal(new[] { "100" }, chinese.PhoneNumbers.Select(p => p.PropertyValue));
            // Under zh-CN the address runs country and city, then the street line, then the postal
            // code in parentheses. Under en-US, in the next assert, the street line comes first
            // and the country last.
            Assert.Equal(new[] { "200", "300", "ann@example.com", "China Shenzhen\r\n1 Shennan Rd \r\n(518000)" },
                chinese.OtherCommunicationInfo.Select(p => p.PropertyValue));
            Assert.Equal("1 Shennan Rd \r\nShenzhen 518000 \r\nChina", other.OtherCommunicationInfo.Last().PropertyValue);
            Assert.Equal(new[] { "Company: Manager, Shop (North) | Chief, ", "Notes: Likes tea" },
                chinese.OtherInfo.Select(p => p.PropertyType + ": " + string.Join(" | ", p.PropertyValues)));
        }

        [Fact]
        public void LoadLargePhoto_SavesBothSizesAndAlwaysRaisesLoaded()
        {
            Start(Person(1, "Ann", photo: true), Person(2, "Bob"));
            var ann = Find(1);
            var bob = Find(2);
            int loaded = 0;
            Ui.Invoke(() =>
            {
                ann.LargePhotoLoaded += (s, e) => loaded++;
                bob.LargePhotoLoaded += (s, e) => loaded++;
                ann.LoadLargePhoto();
                bob.LoadLargePhoto();
                return 0;
            });

            // Bob has no photo yet still raises LargePhotoLoaded, so loaded reaches 2 only after
            // both handlers have fired.
            WaitFor(() => loaded == 2 && ann.LargePhoto != null);
            // From the 40×30 source, the large copy comes out 173 wide and the small one 99 wide.
            Assert.Equal(173, PixelWidth(ann.LargePhotoPath));
            Assert.Equal(99, PixelWidth(ann.SmallPhotoPath));
        }

        [Fact]
        public void Pin_UpdatesTheTileInPlaceAndRecreatesItAfterRename()
        {
            Start(Person(1, "Ann"), Person(11, "Eve"));
            var ann = Find(1);

            // Id 11 is chosen so that its tile URI begins like Ann's, and Ann's Tile must still
            // stay null after Eve is pinned.
            Ui.Invoke(() => { Find(11).Pin(); return 0; });
            Assert.Null(ann.Tile);

            Ui.Invoke(() => { ann.Pin(); return 0; });
            var tile = ann.Tile;
            Assert.Equal("/Views;component/Pages/Contact.xaml?id=1&name=Ann", tile.NavigationUri.ToString());
            // Pinning again with the same name keeps the same tile object.
            Ui.Invoke(() => { ann.Pin(); return 0; });
            Assert.Same(tile, ann.Tile);

            // Renaming changes the name parameter in the URI, so Pin creates a new tile. A count
            // of two means Eve's tile plus Ann's new one.
            Ui.Invoke(() => { ann.Contact.DisplayName = "Ann Lee"; ann.Pin(); return 0; });
            WaitFor(() => ShellTile.ActiveTiles.Count() == 2);
            // The space in the new name is escaped as %20.
            Assert.Equal("/Views;component/Pages/Contact.xaml?id=1&name=Ann%20Lee", ann.Tile.NavigationUri.ToString());
        }

        [Fact]
        public void OpenFromTile_FindsRenamedContactAndDropsTileOfDeletedOne()
        {
            Start(Person(1, "Ann"), Person(2, "Bob"));
            Ui.Invoke(() => { Find(1).AddTag("Friend"); Find(2).Pin(); return 0; });

            // Mimics opening a tile whose stored name is out of date: the contact is found by id 1
            // and comes back with its current name and its tag.
            var opened = Ui.Invoke(() => new SingleContact(1, "Old Name"));
            WaitFor(() => opened.Contact != null && opened.Tags.Count == 1 && opened.PhoneNumbers != null);
            Assert.Equal("Ann", opened.Contact.DisplayName);

            // Rewriting the book without Bob removes him while App is still running.
            WriteAddressBook(Person(1, "Ann"));
            var gone = Ui.Invoke(() => new SingleContact(2, "Bob"));
            // Opening a contact that no longer exists navigates to the main page and deletes its
            // tile, and Contact stays null.
            WaitFor(() => Helper.NavigationService.CurrentSource != null && !ShellTile.ActiveTiles.Any());
            Assert.Equal("/MainPage.xaml", Helper.NavigationService.CurrentSource.ToString());
            Assert.Null(gone.Contact);
        }
    }
}
