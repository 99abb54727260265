/*
 * A bindable collection of contacts filed under one character key, which also tells bound views
 * whether it has any members.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DrateNor.TaggingContacts.ViewModels
{
    public class ContactGroup : ObservableCollection<SingleContact>
    {
        public char Key { get; set; }

        public ContactGroup(char key)
        {
            Key = key;
        }

        public bool HasContacts { get { return Count > 0; } }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            // HasContacts is derived from Count, so each collection change must also raise its
            // notification.
            OnPropertyChanged(new PropertyChangedEventArgs("HasContacts"));
        }

        public ContactGroup(char key, IEnumerable<SingleContact> items)
        {
            Key = key;
            foreach (SingleContact item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Equality depends only on Key: two groups keyed 'A' are equal whatever contacts they
        /// hold, and any other type compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ContactGroup g = obj as ContactGroup;
            if (g != null)
            {
                return Key.Equals(g.Key);
            }
            return false;
        }
    }
}
