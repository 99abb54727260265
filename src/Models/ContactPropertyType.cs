/*
 * The kinds of contact detail a property object can carry.
 */
namespace DrateNor.TaggingContacts.Models
{
    public enum ContactPropertyType
    {
        PhoneNumber,
        Email,
        Website,
        Address,
        Company,
        Birthday,
        Children,
        SignificantOthers,
        Notes
    }
}
