/*
 * Wraps contact details for display: ContactProperty fills the inherited SingleContactProperty
 * fields with one typed value and the contact's name, while ContactMultiValueProperty pairs one
 * type with several values.
 */
using System.Collections.Generic;
using DrateNor.TaggingContacts.Models;

namespace DrateNor.TaggingContacts.ViewModels
{
    public class ContactProperty : SingleContactProperty
    {
        public ContactProperty(ContactPropertyType type, int subType, string value, string displayName)
        {
            PropertyType = type;
            PropertySubType = subType;
            PropertyValue = value;
            ContactDisplayName = displayName;
        }
    }

    public class ContactMultiValueProperty
    {
        public ContactPropertyType PropertyType;
        /// <summary>
        /// The sequence is stored as given, so a lazy query is evaluated again each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<string> PropertyValues;

        public ContactMultiValueProperty(ContactPropertyType type, IEnumerable<string> values)
        {
            PropertyType = type;
            PropertyValues = values;
        }
    }
}
