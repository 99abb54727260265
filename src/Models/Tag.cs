/*
 * One row of the Tags table: a Guid key and its text.
 */
using System;
using System.Data.Linq.Mapping;

namespace DrateNor.TaggingContacts.Models
{
    [Table]
    public class Tag
    {
        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column]
        public string Content { get; set; }
    }
}
