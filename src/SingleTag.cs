using DrateNor.TaggingContacts.Models;
using DrateNor.TaggingContacts.Utilities;

namespace DrateNor.TaggingContacts.ViewModels
{
    public class SingleTag : BindableObject
    {
        private Tag tag;
        private string indexedText;
        private int usage;

        public Tag Tag { get { return tag; } set { tag = value; NotifyPropertyChanged("Tag"); } }
        public string IndexedText { get { return indexedText; } set { indexedText = value; NotifyPropertyChanged("IndexedText"); } }

        /// <summary>
        /// How many contacts carry this tag.
        /// </summary>
        public int Usage { get { return usage; } set { usage = value; NotifyPropertyChanged("Usage"); } }

        public SingleTag(Tag tag)
        {
            Tag = tag;
            // A new tag has no content yet; AllTags.AddTag sets its IndexedText itself.
            if (tag.Content != null)
            {
                IndexedText = tag.Content.ToLower();
            }
        }
    }
}
