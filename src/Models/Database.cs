/*
 * The app's local LINQ to SQL database: a context over the isolated-storage file
 * TaggingContacts.sdf, holding tags and the links between contacts and tags.
 */
using System.Data.Linq;

namespace DrateNor.TaggingContacts.Models
{
    public class Database : DataContext
    {
        public const string ConnectionString = "Data Source=isostore:/TaggingContacts.sdf";

        public Table<Tag> Tags;
        public Table<ContactTags> ContactTags;

        /// <summary>
        /// A new context on each read; callers dispose it.
        /// </summary>
        public static Database DatabaseContext { get { return new Database(); } }

        public Database() : base(ConnectionString) { }

        /// <summary>
        /// Call before first use, so that later contexts find the file and its tables.
        /// </summary>
        public void Prepare()
        {
            if (!DatabaseExists())
            {
                CreateDatabase();
            }
        }
    }
}
