/*
 * Wraps one phone contact as a bindable view model: its photos, phone numbers, other contact
 * details, address text and tags, each published through a property that raises change
 * notification. It can be built from a contact already in hand, or from an id and display name. In
 * that case it searches the phone's contacts and, once a match is found, starts LoadAllInfoAsync
 * and LoadLargePhoto. The contact's hash code serves as the shared key for photo file names, start
 * tile lookup and the ContactTags rows in the database. Tags come from the shared
 * Helper.TagsViewModel, so tag loading waits until that model reports IsReady.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using Microsoft.Phone.UserData;
using DrateNor.TaggingContacts.Models;
using DrateNor.TaggingContacts.Utilities;
using System.Threading;
using DrateNor.TaggingContacts.Resources;

namespace DrateNor.TaggingContacts.ViewModels
{
    /// <summary>
    /// Bindable wrapper around one Contact; every public setter raises PropertyChanged with its own
    /// name so bound views refresh.
    /// </summary>
    public class SingleContact : BindableObject
    {
        /// <summary>
        /// Backing contact; Id, the photo paths and every loader read it, so they need it set
        /// before use.
        /// </summary>
        private Contact contact;
        private ImageSource smallPhoto;
        private ImageSource largePhoto;
        /// <summary>
        /// Starts as an empty collection so AddTag and RefreshTagsTextAsync can enumerate it before
        /// LoadTags replaces it.
        /// </summary>
        private ObservableCollection<SingleTag> tags = new ObservableCollection<SingleTag>();
        private string tagsText;
        private List<ContactProperty> phoneNumbers;
        private List<ContactProperty> otherCommunicationInfo;
        private List<ContactMultiValueProperty> otherInfo;

        /// <summary>
        /// Key for this contact across tiles, photo files and ContactTags rows, taken from the
        /// contact's hash code; reading it needs a contact to be set.
        /// </summary>
        public int Id { get { return contact.GetHashCode(); } }
        public Contact Contact { get { return contact; } set { contact = value; NotifyPropertyChanged("Contact"); } }
        public ImageSource SmallPhoto { get { return smallPhoto; } set { smallPhoto = value; NotifyPropertyChanged("SmallPhoto"); } }
        public ImageSource LargePhoto { get { return largePhoto; } set { largePhoto = value; NotifyPropertyChanged("LargePhoto"); } }
        public ObservableCollection<SingleTag> Tags { get { return tags; } set { tags = value; NotifyPropertyChanged("Tags"); } }
        public string TagsText { get { return tagsText; } set { tagsText = value; NotifyPropertyChanged("TagsText"); } }
        public List<ContactProperty> PhoneNumbers { get { return phoneNumbers; } set { phoneNumbers = value; NotifyPropertyChanged("PhoneNumbers"); } }
        public List<ContactProperty> OtherCommunicationInfo { get { return otherCommunicationInfo; } set { otherCommunicationInfo = value; NotifyPropertyChanged("OtherCommunicationInfo"); } }
        public List<ContactMultiValueProperty> OtherInfo { get { return otherInfo; } set { otherInfo = value; NotifyPropertyChanged("OtherInfo"); } }

        /// <summary>
        /// Raised when the large photo is settled: at once if already loaded, at once if the
        /// contact has no picture, or after the photo is saved and reloaded from storage.
        /// </summary>
        public event EventHandler LargePhotoLoaded;
        /// <summary>
        /// Each read calls Helper.GetTile again with the current Id, so repeated reads do repeated
        /// lookups.
        /// </summary>
        public ShellTile Tile { get { return Helper.GetTile(Id); } }

        public SingleContact(Contact contact)
        {
            Contact = contact;
        }

        /// <summary>
        /// Starts a search on the display name and passes the id as the search state, so the
        /// completion handler can pick the matching contact. In the designer no search runs and
        /// Contact stays null.
        /// </summary>
        public SingleContact(int id, string displayName)
        {
            if (!DesignerProperties.IsInDesignTool)
            {
                var contacts = new Contacts();
                contacts.SearchCompleted += contacts_SearchCompleted;
                contacts.SearchAsync(displayName, FilterKind.DisplayName, id);
            }
        }

        /// <summary>
        /// Picks the result whose hash code equals the id carried in e.State; SingleOrDefault gives
        /// null when none match and throws if more than one does.
        /// </summary>
        void contacts_SearchCompleted(object sender, ContactsSearchEventArgs e)
        {
            var id = (int)e.State;
            Utilities.Helper.DoAsync(() =>
                Contact = e.Results.SingleOrDefault(c => c.GetHashCode() == id),
                () =>
                {
                    // A match loads all details and the large photo; with no match the search is
                    // widened, because a name-only search can miss the contact.
                    if (Contact != null)
                    {
                        LoadAllInfoAsync();
                        LoadLargePhoto();
                    }
                    else
                    {
                        var contacts = new Contacts();
                        contacts.SearchCompleted += contacts_SearchAllCompleted;
                        // An empty string with FilterKind.None lists every contact, and the id is
                        // again passed as state for the next handler.
                        contacts.SearchAsync(string.Empty, FilterKind.None, id);
                    }
                });
        }

        /// <summary>
        /// Second and final lookup over all contacts, matched by the same hash-code rule as the
        /// name search.
        /// </summary>
        void contacts_SearchAllCompleted(object sender, ContactsSearchEventArgs e)
        {
            var id = (int)e.State;
            Utilities.Helper.DoAsync(() =>
                Contact = e.Results.SingleOrDefault(c => c.GetHashCode() == id),
                () =>
                {
                    if (Contact != null)
                    {
                        LoadAllInfoAsync();
                        LoadLargePhoto();
                    }
                    else
                    {
                        // With no matching contact anywhere, the tile pinned for this id is
                        // removed, the user is told, and the app goes back to the main page.
                        Utilities.Helper.DoAsync(() =>
                        {
                            var tile = Helper.GetTile(id);
                            if (tile != null)
                            {
                                tile.Delete();
                            }
                        });
                        MessageBox.Show(Strings.NoContactDeleteTile);
                        Helper.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                    }
                });
        }

        /// <summary>
        /// Each loader starts its own background work. Tags are loaded once the shared
        /// TagsViewModel reports IsReady, and the handler then removes itself.
        /// </summary>
        public void LoadAllInfoAsync()
        {
            Utilities.Helper.DoAsync(() =>
                {
                    LoadPhoneNumbersAsync();
                    Thread.Sleep(20);
                    LoadOtherCommunicationInfoAsync();
                    Thread.Sleep(20);
                    LoadOtherInfoAsync();
                    Thread.Sleep(20);
                    // The handler is declared as null first so the lambda can refer to itself and
                    // unsubscribe after it fires once.
                    PropertyChangedEventHandler handler = null;
                    handler = (s1, e1) =>
                        {
                            if (e1.PropertyName == "IsReady" && Helper.TagsViewModel.IsReady)
                            {
                                Helper.TagsViewModel.PropertyChanged -= handler;
                                LoadTagsAsync();
                            }
                        };
                    Helper.TagsViewModel.PropertyChanged += handler;
                    // Calling the handler directly covers the case where the tags model is already
                    // ready, because then no later IsReady change would arrive. If it is not
                    // ready, the handler stays subscribed until it is.
                    handler(Helper.TagsViewModel, new PropertyChangedEventArgs("IsReady"));
                    Thread.Sleep(20);
                });
        }

        /// <summary>
        /// Decodes the contact picture at 173 by 173 and shows it at once. After a one-second wait
        /// it writes a 173 JPEG and a 99 JPEG copy to storage, then swaps both properties to the
        /// stored versions.
        /// </summary>
        public void LoadLargePhoto()
        {
            if (LargePhoto == null)
            {
                // The bitmap work is queued on the dispatcher, since WriteableBitmap and SetSource
                // need the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        using (var stream = contact.GetPicture())
                        {
                            if (stream != null)
                            {
                                var bmp = new WriteableBitmap(173, 173);
                                bmp.SetSource(stream);
                                LargePhoto = bmp;
                                Utilities.Helper.DoAsync(() =>
                                {
                                    Thread.Sleep(1000);
                                },
                                () =>
                                {
                                    using (var file = IsolatedStorageFile.GetUserStoreForApplication())
                                    {
                                        // The bitmap is saved here, on the UI thread that owns it.
                                        SavePhoto(file, bmp, LargePhotoPath, 173);
                                        SavePhoto(file, bmp, SmallPhotoPath, 99);
                                        // LargePhoto is replaced by the stored JPEG, so later tile
                                        // pinning and the view show the same image.
                                        // LargePhotoLoaded fires only after that file exists.
                                        LargePhoto = LoadPhotoFromIsolatedStorage(file, LargePhotoPath);
                                        if (LargePhotoLoaded != null)
                                        {
                                            LargePhotoLoaded(this, EventArgs.Empty);
                                        }
                                        SmallPhoto = LoadPhotoFromIsolatedStorage(file, SmallPhotoPath);

                                    }
                                });
                            }
                            else if (LargePhotoLoaded != null)
                            {
                                LargePhotoLoaded(this, EventArgs.Empty);
                            }
                        }
                    });
            }
            else if (LargePhotoLoaded != null)
            {
                LargePhotoLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opening the file is outside the try, so a missing file throws to the caller; only a
        /// decode failure returns null. BackgroundCreation with DelayCreation lets decoding happen
        /// off the UI thread when the image is first needed.
        /// </summary>
        private ImageSource LoadPhotoFromIsolatedStorage(IsolatedStorageFile file, string path)
        {
            using (var fs = file.OpenFile(path, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    var img = new BitmapImage();
                    img.CreateOptions = BitmapCreateOptions.BackgroundCreation | BitmapCreateOptions.DelayCreation;
                    img.SetSource(fs);
                    return img;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Writes a square JPEG of the given size with orientation 0 and quality 90.
        /// FileMode.Create overwrites an existing file, and any exception is caught and dropped, so
        /// the caller carries on.
        /// </summary>
        private void SavePhoto(IsolatedStorageFile file, WriteableBitmap bmp, string path, int size)
        {
            try
            {
                using (var fs = new IsolatedStorageFileStream(path, FileMode.Create, file))
                {
                    bmp.SaveJpeg(fs, size, size, 0, 90);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Uses the cached 99-pixel JPEG when it exists. Otherwise it decodes the contact picture
        /// at 99 by 99, saves it and reloads it. The queued action uses the passed store later, so
        /// the store must still be open when the dispatcher runs it.
        /// </summary>
        public void LoadSmallPhoto(IsolatedStorageFile file)
        {
            if (SmallPhoto == null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (file.FileExists(SmallPhotoPath))
                    {
                        SmallPhoto = LoadPhotoFromIsolatedStorage(file, SmallPhotoPath);
                    }
                    else
                    {
                        using (var stream = Contact.GetPicture())
                        {
                            if (stream != null)
                            {
                                var bmp = new WriteableBitmap(99, 99);
                                bmp.SetSource(stream);
                                SavePhoto(file, bmp, SmallPhotoPath, 99);
                                SmallPhoto = LoadPhotoFromIsolatedStorage(file, SmallPhotoPath);
                            }
                        }
                    }
                });
            }
        }

        private void LoadTagsAsync()
        {
            // Returns early without loading when the shared tags model is not ready yet;
            // LoadAllInfoAsync's handler calls this again once it is.
            if (!Helper.TagsViewModel.IsReady)
            {
                return;
            }
            Utilities.Helper.DoAsync(() =>
                {
                    using (var db = new Database())
                    {
                        LoadTags(db);
                    }
                });
        }

        /// <summary>
        /// Joins Tags to ContactTags to collect the ids of tags linked to this contact. It then
        /// keeps the matching SingleTag instances from the shared model, so both lists share
        /// objects. A linked tag missing from the shared model is left out.
        /// </summary>
        public void LoadTags(Database db)
        {
            List<Guid> ids = (from tag in db.Tags
                              join ct in db.ContactTags
                                  on tag.Id equals ct.TagId
                              where ct.ContactId == Id
                              select tag.Id).ToList();

            Tags = new ObservableCollection<SingleTag>(Helper.TagsViewModel.Tags.Where(tag => ids.Contains(tag.Tag.Id)));
            RefreshTagsTextAsync();
        }

        /// <summary>
        /// Keeps every phone number except home fax, work fax and pager; those three kinds go to
        /// OtherCommunicationInfo. The kind is stored as its int value.
        /// </summary>
        private void LoadPhoneNumbersAsync()
        {
            Utilities.Helper.DoAsync(() =>
                {
                    var list = new List<ContactProperty>();
                    foreach (var item in contact.PhoneNumbers)
                    {
                        if (item.Kind != PhoneNumberKind.HomeFax && item.Kind != PhoneNumberKind.WorkFax && item.Kind != PhoneNumberKind.Pager)
                        {
                            list.Add(new ContactProperty(ContactPropertyType.PhoneNumber, (int)item.Kind, item.PhoneNumber, contact.DisplayName));
                        }
                    }
                    PhoneNumbers = list;
                });
        }

        /// <summary>
        /// Builds one entry per non-empty category, in this order: companies, birthdays, children,
        /// significant others, notes. A category with no values adds nothing, so the list can be
        /// empty.
        /// </summary>
        private void LoadOtherInfoAsync()
        {
            Utilities.Helper.DoAsync(() =>
                {
                    var list = new List<ContactMultiValueProperty>();
                    var companies = new List<string>();
                    foreach (var item in contact.Companies)
                    {
                        // Job title "Engineer", company "Dept" and office "B2" give "Engineer,
                        // Dept (B2)". A job title with no company leaves the trailing ", " before
                        // the office part, and an entry with all three empty is skipped.
                        var jobInfo = string.Empty;
                        if (!string.IsNullOrEmpty(item.JobTitle))
                        {
                            jobInfo += item.JobTitle + ", ";
                        }
                        if (!string.IsNullOrEmpty(item.CompanyName))
                        {
                            jobInfo += item.CompanyName;
                        }
                        if (!string.IsNullOrEmpty(item.OfficeLocation))
                        {
                            jobInfo += " (" + item.OfficeLocation + ")";
                        }
                        if (!string.IsNullOrEmpty(jobInfo))
                        {
                            companies.Add(jobInfo);
                        }
                    }
                    if (companies.Count > 0)
                    {
                        list.Add(new ContactMultiValueProperty(ContactPropertyType.Company, companies.AsEnumerable()));
                    }

                    var birthdays = new List<string>();
                    foreach (var item in contact.Birthdays)
                    {
                        // ToShortDateString formats with the current culture, so the same birthday
                        // can read differently across locales.
                        birthdays.Add(item.ToShortDateString());
                    }
                    if (birthdays.Count > 0)
                    {
                        list.Add(new ContactMultiValueProperty(ContactPropertyType.Birthday, birthdays.AsEnumerable()));
                    }

                    var children = new List<string>();
                    foreach (var item in contact.Children)
                    {
                        children.Add(item);
                    }
                    if (children.Count > 0)
                    {
                        list.Add(new ContactMultiValueProperty(ContactPropertyType.Children, children.AsEnumerable()));
                    }

                    var significantOthers = new List<string>();
                    foreach (var item in contact.SignificantOthers)
                    {
                        significantOthers.Add(item);
                    }
                    if (significantOthers.Count > 0)
                    {
                        list.Add(new ContactMultiValueProperty(ContactPropertyType.SignificantOthers, significantOthers.AsEnumerable()));
                    }

                    var notes = new List<string>();
                    foreach (var item in contact.Notes)
                    {
                        notes.Add(item);
                    }
                    if (notes.Count > 0)
                    {
                        list.Add(new ContactMultiValueProperty(ContactPropertyType.Notes, notes.AsEnumerable()));
                    }

                    OtherInfo = list;
                });
        }
        
        /// <summary>
        /// Gathers fax and pager numbers, then email addresses, then websites, then postal
        /// addresses into one list, in that order. Websites have no kind, so they store -1.
        /// </summary>
        private void LoadOtherCommunicationInfoAsync()
        {
            Utilities.Helper.DoAsync(() =>
            {
                var list = new List<ContactProperty>();
                foreach (var item in contact.PhoneNumbers)
                {
                    if (item.Kind == PhoneNumberKind.HomeFax || item.Kind == PhoneNumberKind.WorkFax || item.Kind == PhoneNumberKind.Pager)
                    {
                        list.Add(new ContactProperty(ContactPropertyType.PhoneNumber, (int)item.Kind, item.PhoneNumber, contact.DisplayName));
                    }
                }
                foreach (var item in contact.EmailAddresses)
                {
                    list.Add(new ContactProperty(ContactPropertyType.Email, (int)item.Kind, item.EmailAddress, contact.DisplayName));
                }
                foreach (var item in contact.Websites)
                {
                    list.Add(new ContactProperty(ContactPropertyType.Website, -1, item, contact.DisplayName));
                }
                foreach (var item in contact.Addresses)
                {
                    var lines = new List<string>(); // address lines
                    // Cultures whose name starts with "zh-" list the address from largest to
                    // smallest unit: country, state, city; then street lines; then building and
                    // floor; then the postal code in brackets. Other cultures go floor and
                    // building, street, city/state/postal, country.
                    if (System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("zh-"))
                    {                        
                        var tmp = string.Empty;
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.CountryRegion))
                        {
                            tmp += item.PhysicalAddress.CountryRegion + " ";
                        }
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.StateProvince))
                        {
                            tmp += item.PhysicalAddress.StateProvince + " ";
                        }
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.City))
                        {
                            tmp += item.PhysicalAddress.City;
                        }
                        lines.Add(tmp);                        
                        tmp = string.Empty;
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.AddressLine1))
                        {
                            tmp += item.PhysicalAddress.AddressLine1 + " ";
                        }                        
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.AddressLine2))
                        {
                            tmp += item.PhysicalAddress.AddressLine2;
                        }
                        lines.Add(tmp);                        
                        tmp = string.Empty;
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.Building))
                        {
                            tmp += item.PhysicalAddress.Building + " ";
                        }
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.FloorLevel))
                        {
                            tmp += item.PhysicalAddress.FloorLevel + " ";
                        }                        
                        lines.Add(tmp);                                               
                        tmp = string.Empty;
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.PostalCode))
                        {
                            tmp += "(" + item.PhysicalAddress.PostalCode + ")";
                        }
                        lines.Add(tmp);                        
                    }
                    else
                    {
                        var tmp = string.Empty;
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.FloorLevel))
                        {
                            tmp += item.PhysicalAddress.FloorLevel + " ";
                        }
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.Building))
                        {
                            tmp += item.PhysicalAddress.Building + " ";
                        }                        
                        lines.Add(tmp);                        
                        tmp = string.Empty;
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.AddressLine1))
                        {
                            tmp += item.PhysicalAddress.AddressLine1 + " ";
                        }                        
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.AddressLine2))
                        {
                            tmp += item.PhysicalAddress.AddressLine2 + " ";
                        }                        
                        lines.Add(tmp);                        
                        tmp = string.Empty;
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.City))
                        {
                            tmp += item.PhysicalAddress.City + " ";
                        }
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.StateProvince))
                        {
                            tmp += item.PhysicalAddress.StateProvince + " ";
                        }
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.PostalCode))
                        {
                            tmp += item.PhysicalAddress.PostalCode + " ";
                        }                        
                        lines.Add(tmp);                        
                        tmp = string.Empty;
                        if (!string.IsNullOrEmpty(item.PhysicalAddress.CountryRegion))
                        {
                            tmp += item.PhysicalAddress.CountryRegion + " ";
                        }
                        lines.Add(tmp);                        
                    }
                    // Empty lines are skipped and the rest are joined with CRLF, then trimmed. For
                    // example, a non-zh address with only City "Springfield" and PostalCode
                    // "12345" builds "Springfield 12345 " and ends as "Springfield 12345".
                    var address = string.Empty; // address text
                    foreach (var line in lines)

                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            address += line + "\r\n";
                        }
                    }
                    list.Add(new ContactProperty(ContactPropertyType.Address, (int)item.Kind, address.Trim(), contact.DisplayName));
                }
                OtherCommunicationInfo = list;
            });
        }

        /// <summary>
        /// Content must not be null, since it is trimmed first. The shared model returns the
        /// SingleTag for the text. A link row is written and the tag added to Tags only when this
        /// contact has no link to that tag yet, so adding a duplicate changes nothing but the
        /// refreshes.
        /// </summary>
        public void AddTag(string content)
        {
            content = content.Trim();
            var tag = Helper.TagsViewModel.AddTag(content);
            using (var db = Database.DatabaseContext)
            {
                var contactTag = (from ct in db.ContactTags
                                  where ct.ContactId == Id && ct.TagId == tag.Tag.Id
                                  select ct).FirstOrDefault();
                if (contactTag == null)
                {
                    contactTag = new ContactTags();
                    contactTag.Id = Guid.NewGuid();
                    contactTag.ContactId = Id;
                    contactTag.TagId = tag.Tag.Id;
                    // The insert goes through its own context, separate from the one used for the
                    // existence query.
                    using (var inlineDb = Database.DatabaseContext)
                    {
                        inlineDb.ContactTags.InsertOnSubmit(contactTag);
                        inlineDb.SubmitChanges();
                    }
                    Tags.Add(tag);
                }
            }
            RefreshTagsTextAsync();
            Helper.TagsViewModel.RefreshFeaturedTagsAsync();
        }

        /// <summary>
        /// Relative path of the 99-pixel JPEG, keyed by Id; Id 42 gives "photo\42.jpg", and a
        /// negative hash gives a name such as "photo\-7.jpg".
        /// </summary>
        public string SmallPhotoPath
        {
            get
            {
                return "photo\\" + Id + ".jpg";
            }
        }

        /// <summary>
        /// Start tile background images from isolated storage must sit under Shared\ShellContent,
        /// which is why the large photo is stored there and Pin points at it.
        /// </summary>
        public string LargePhotoPath
        {
            get
            {
                return "Shared\\ShellContent\\" + Id + ".jpg";
            }
        }

        /// <summary>
        /// Builds tile data from the display name and the large photo, using an isostore URI with
        /// forward slashes.
        /// </summary>
        public void Pin()
        {
            var tileData = new StandardTileData
            {
                Title = Contact.DisplayName,
                BackgroundImage = new Uri("isostore:/" + LargePhotoPath.Replace("\\", "/"), UriKind.Absolute)
            };

            // A tile whose URI carries the same escaped name is only updated. A tile with another
            // name, such as after the contact was renamed, is deleted and a new one is created
            // with the current name.
            if (Tile != null)
            {
                if (Tile.NavigationUri.ToString().Contains("name=" + Uri.EscapeDataString(Contact.DisplayName)))
                {
                    Tile.Update(tileData);
                    return;
                }
                else
                {
                    Utilities.Helper.DoAsync(() => Tile.Delete());
                    MessageBox.Show(Strings.RecreateTile);
                }
            }

            // Id 42 with display name "A B" gives
            // "/Views;component/Pages/Contact.xaml?id=42&name=A%20B". The id and name are the
            // values the id-and-name constructor is later fed with.
            var uri = new Uri("/Views;component/Pages/Contact.xaml?id=" + Id + "&name=" + Uri.EscapeDataString(Contact.DisplayName), UriKind.Relative);


            ShellTile.Create(uri, tileData);
        }

        /// <summary>
        /// Joins tag contents with ", " and cuts the final separator: "work" and "gym" give "work,
        /// gym, ", then "work, gym". With no tags the text is "", so TagsText is left at its
        /// previous value.
        /// </summary>
        private void RefreshTagsTextAsync()
        {
            Utilities.Helper.DoAsync(() =>
                {
                    string tagsText = string.Empty;
                    foreach (var tag in Tags)
                    {
                        tagsText += tag.Tag.Content;
                        tagsText += ", ";
                    }
                    if (tagsText.Length > 2)
                    {
                        TagsText = tagsText.Substring(0, tagsText.Length - 2);
                    }
                });
        }

        /// <summary>
        /// Asks the shared tags model for the tags it reports as lonely, deletes them, then
        /// refreshes its featured tags.
        /// </summary>
        private static void RemoveLonelyTags()
        {
            var ids = Helper.TagsViewModel.GetLonelyTags();
            Helper.TagsViewModel.DeleteTags(ids);
            Helper.TagsViewModel.RefreshFeaturedTagsAsync();
        }
    }
}
