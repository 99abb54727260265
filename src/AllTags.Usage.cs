using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrateNor.TaggingContacts.Models;

namespace DrateNor.TaggingContacts.ViewModels
{
    public partial class AllTags
    {
        private readonly object featuredLock = new object();

        /// <summary>
        /// In the background, each tag's Usage becomes the number of contacts linked to it, and
        /// FeaturedTags the tags in use, most used first.
        /// </summary>
        public void RefreshFeaturedTagsAsync()
        {
            Utilities.Helper.DoAsync(() =>
            {
                // One refresh at a time, so the last to run reads the newest links.
                lock (featuredLock)
                {
                    // A copy, since AddTag may add to Tags meanwhile.
                    List<SingleTag> all = Tags.ToList();
                    using (Database db = Database.DatabaseContext)
                    {
                        foreach (SingleTag tag in all)
                        {
                            tag.Usage = db.ContactTags.Count(ct => ct.TagId == tag.Tag.Id);
                        }
                    }
                    FeaturedTags = new ObservableCollection<SingleTag>(all.Where(t => t.Usage > 0).OrderByDescending(t => t.Usage));
                }
            });
        }

        /// <summary>
        /// The ids of the tags that no contact is linked to.
        /// </summary>
        public List<Guid> GetLonelyTags()
        {
            using (Database db = Database.DatabaseContext)
            {
                List<Guid> linked = (from ct in db.ContactTags select ct.TagId).ToList();
                return (from t in db.Tags where !linked.Contains(t.Id) select t.Id).ToList();
            }
        }

        public void DeleteTags(List<Guid> ids)
        {
            using (Database db = Database.DatabaseContext)
            {
                db.Tags.DeleteAllOnSubmit(from t in db.Tags where ids.Contains(t.Id) select t);
                db.SubmitChanges();
            }

            foreach (SingleTag tag in Tags.Where(t => ids.Contains(t.Tag.Id)).ToList())
            {
                Tags.Remove(tag);
                if (FeaturedTags != null)
                {
                    FeaturedTags.Remove(tag);
                }
            }
        }
    }
}
