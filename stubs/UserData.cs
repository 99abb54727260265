// Stand-in for the phone's address book (Microsoft.Phone.UserData): the contacts are read from an
// XML file (a list of Contact written by XmlSerializer) whose path the host sets in Contacts.FilePath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace Microsoft.Phone.UserData
{
    /// <summary>
    /// Only two kinds here; the phone's FilterKind can also filter by phone number, by email
    /// address or by being pinned to start.
    /// </summary>
    public enum FilterKind { None, DisplayName }

    public enum PhoneNumberKind { Mobile, Home, Work, Company, Pager, HomeFax, WorkFax }

    public enum EmailAddressKind { Personal, Work, Other }

    public enum AddressKind { Home, Work, Other }

    public class ContactPhoneNumber
    {
        [XmlAttribute] public PhoneNumberKind Kind { get; set; }
        [XmlText] public string PhoneNumber { get; set; }
    }

    public class ContactEmailAddress
    {
        [XmlAttribute] public EmailAddressKind Kind { get; set; }
        [XmlText] public string EmailAddress { get; set; }
    }

    public class CivicAddress
    {
        public string CountryRegion { get; set; }
        public string StateProvince { get; set; }
        public string City { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Building { get; set; }
        public string FloorLevel { get; set; }
        public string PostalCode { get; set; }
    }

    public class ContactAddress
    {
        [XmlAttribute] public AddressKind Kind { get; set; }
        public CivicAddress PhysicalAddress { get; set; }
    }

    public class ContactCompanyInformation
    {
        public string JobTitle { get; set; }
        public string CompanyName { get; set; }
        public string OfficeLocation { get; set; }
    }

    public class Contact
    {
        /// <summary>The contact's record id in the address book file.</summary>
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string DisplayName { get; set; }
        /// <summary>The photo file, relative to the address book file.</summary>
        [XmlAttribute] public string Picture { get; set; }
        /// <summary>
        /// Settable lists here, so XmlSerializer can fill them; the phone's Contact gives these
        /// details as read-only IEnumerable sequences.
        /// </summary>
        public List<ContactPhoneNumber> PhoneNumbers { get; set; } = new List<ContactPhoneNumber>();
        public List<ContactEmailAddress> EmailAddresses { get; set; } = new List<ContactEmailAddress>();
        public List<string> Websites { get; set; } = new List<string>();
        public List<ContactAddress> Addresses { get; set; } = new List<ContactAddress>();
        public List<ContactCompanyInformation> Companies { get; set; } = new List<ContactCompanyInformation>();
        public List<DateTime> Birthdays { get; set; } = new List<DateTime>();
        public List<string> Children { get; set; } = new List<string>();
        public List<string> SignificantOthers { get; set; } = new List<string>();
        public List<string> Notes { get; set; } = new List<string>();

        public Stream GetPicture()
        {
            if (string.IsNullOrEmpty(Picture))
            {
                return null;
            }
            return File.OpenRead(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Contacts.FilePath)), Picture));
        }

        public override int GetHashCode()
        {
            return Id;
        }
    }

    public class ContactsSearchEventArgs : EventArgs
    {
        public IEnumerable<Contact> Results { get; internal set; }
        public object State { get; internal set; }
    }

    public class Contacts
    {
        /// <summary>Set by the host: the address book file.</summary>
        public static string FilePath { get; set; }

        public event EventHandler<ContactsSearchEventArgs> SearchCompleted;

        public void SearchAsync(string filter, FilterKind filterKind, object state)
        {
            List<Contact> all;
            using (var stream = File.OpenRead(FilePath))
            {
                all = (List<Contact>)new XmlSerializer(typeof(List<Contact>), new XmlRootAttribute("Contacts")).Deserialize(stream);
            }
            var results = filterKind == FilterKind.None
                ? all
                : all.Where(c => c.DisplayName.StartsWith(filter, StringComparison.CurrentCultureIgnoreCase)).ToList();
            var args = new ContactsSearchEventArgs { Results = results, State = state };
            Deployment.Current.Dispatcher.BeginInvoke(() => SearchCompleted?.Invoke(this, args));
        }
    }
}
