using System;
using System.Data.Linq.Mapping;

namespace DrateNor.TaggingContacts.Models
{
    /// <summary>
    /// One row links one contact (by its Id) to one tag.
    /// </summary>
    [Table]
    public class ContactTags
    {
        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column]
        public int ContactId { get; set; }

        [Column]
        public Guid TagId { get; set; }
    }
}
