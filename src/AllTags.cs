/*
 * Keeps the tag list and the featured tag list as bindable collections, and adds new tags on
 * demand. Refresh passes its work to Helper.DoAsync, which fills Tags from the database, calls
 * RefreshFeaturedTagsAsync and then sets IsReady. Every property setter raises a change
 * notification, so bound views update whenever a collection is replaced. FindTag and AddTag query
 * Tags, which starts out null, so they can only run once Tags has been assigned, as Refresh does.
 */
using System;
using System.Collections.ObjectModel;
using DrateNor.TaggingContacts.Models;
using System.Linq;
using System.ComponentModel;
using DrateNor.TaggingContacts.Utilities;
using System.Data.Linq;

namespace DrateNor.TaggingContacts.ViewModels
{
    /// <summary>
    /// To a some sense, this ViewModel is a kind of singleton since we will only
    /// present one instance in the entire application
    /// </summary>
    public partial class AllTags : BindableObject
    {
        private ObservableCollection<SingleTag> tags = null;
        public ObservableCollection<SingleTag> Tags
        {
            get { return tags; }
            set
            {
                tags = value;
                NotifyPropertyChanged("Tags");
            }
        }

        private ObservableCollection<SingleTag> featuredTags = null;
        public ObservableCollection<SingleTag> FeaturedTags
        {
            get { return featuredTags; }
            set
            {
                featuredTags = value;
                NotifyPropertyChanged("FeaturedTags");
            }
        }

        private bool isReady = false;
        public bool IsReady
        {
            get { return isReady; }
            set
            {
                isReady = value;
                NotifyPropertyChanged("IsReady");
            }
        }

        public void Refresh()
        {
            // do it asynchronously
            Utilities.Helper.DoAsync(delegate()
            {
                // refresh both
                if (DesignerProperties.IsInDesignTool == false)
                {
                    // The context is disposed at the end of this block, and the
                    // ObservableCollection constructor enumerates the query before that happens.
                    using (Database db = Database.DatabaseContext)
                    {
                        Tags = new ObservableCollection<SingleTag>(from t in db.Tags select new SingleTag(t));

                        // the following two steps must be asynchronously since the featured tags
                        // rely on the contacts having all been loaded
                        RefreshFeaturedTagsAsync();

                        // IsReady becomes true only after Tags has been assigned, so anything
                        // watching it can rely on Tags being set.
                        IsReady = true;
                    }
                }
            });
        }

        public SingleTag FindTag(Guid id)
        {
            return (from t in Tags where t.Tag.Id == id select t).FirstOrDefault();
        }

        public SingleTag AddTag(string content)
        {
            // The match is on exact, case-sensitive content, so "Work" and "work" become two tags
            // even though both get the IndexedText "work".
            var tag = (from t in Tags where t.Tag.Content == content select t).FirstOrDefault();
            if (tag == null)
            {
                tag = new SingleTag(new Tag());
                tag.Tag.Id = Guid.NewGuid();
                tag.Tag.Content = content;
                tag.IndexedText = content.ToLower();
                tag.Usage = 1;

                using (Database db = Database.DatabaseContext)
                {
                    db.Tags.InsertOnSubmit(tag.Tag);
                    db.SubmitChanges();
                }

                // The tag is added to Tags only after SubmitChanges returns, so a failed save
                // leaves the in-memory list unchanged.
                Tags.Add(tag);
            }

            return tag;
        }
    }
}
