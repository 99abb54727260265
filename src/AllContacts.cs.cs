/*
 * Reads every contact from the phone's address book into Contacts, then fills 28 character groups,
 * small photos and tags for those contacts in slow background passes. Refresh rebuilds the empty
 * groups and starts the contact search. When the search completes, the results replace Contacts
 * and three loaders start, and each of them walks that shared collection. Tag loading waits until
 * the tags view model reports IsReady. Lookups by contact id or tag id run over the loaded list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Collections.ObjectModel;
using System.Threading;

namespace DrateNor.TaggingContacts.ViewModels
{
    using Utilities;
    using Models;

    /// <summary>
    /// Helper.InitializeResources takes the instance from the application resources and calls
    /// Refresh once the database is prepared.
    /// </summary>
    public class AllContacts : BindableObject
    {
        private ObservableCollection<ContactGroup> groups = new ObservableCollection<ContactGroup>();
        public ObservableCollection<ContactGroup> Groups
        {
            get { return groups; }
            set
            {
                // Refresh and the search swap in whole new collections instead of editing these
                // ones, so this notification is what lets bound views follow the swap.
                groups = value;
                NotifyPropertyChanged("Groups");
            }
        }

        private ObservableCollection<SingleContact> contacts = new ObservableCollection<SingleContact>();
        public ObservableCollection<SingleContact> Contacts
        {
            get { return contacts; }
            set
            {
                contacts = value;
                NotifyPropertyChanged("Contacts");
            }
        }

        public AllContacts() { }

        /// <summary>
        /// Group building and the contact search start separately, and GenerateGroupsAsync, which
        /// runs after the search, looks up keys in Groups.
        /// </summary>
        public void Refresh()
        {
            Utilities.Helper.DoAsync(() =>
            {
                List<ContactGroup> newGroups = new List<ContactGroup>();
                // The keys are '#', then 'a' to 'z' (codes 97 to 122, 26 passes), then '◎', for 1
                // + 26 + 1 = 28 empty groups.
                newGroups.Add(new ContactGroup('#'));
                for (int i = 'a'; i <= 'z'; i++)
                {
                    newGroups.Add(new ContactGroup((char)i));
                }
                newGroups.Add(new ContactGroup('◎'));
                Groups = new ObservableCollection<ContactGroup>(newGroups);
            });

            // In the designer only the empty groups are built.
            if (!DesignerProperties.IsInDesignTool)
            {
                Microsoft.Phone.UserData.Contacts contactManager = new Microsoft.Phone.UserData.Contacts();
                contactManager.SearchCompleted += contacts_SearchCompleted;
                // An empty filter with FilterKind.None asks for all contacts, and the results
                // arrive in contacts_SearchCompleted.
                contactManager.SearchAsync(string.Empty, Microsoft.Phone.UserData.FilterKind.None, null);
            }
        }

        void contacts_SearchCompleted(object sender, Microsoft.Phone.UserData.ContactsSearchEventArgs e)
        {
            Utilities.Helper.DoAsync(() =>
            {
                // Init runs before any SingleContact is built or grouped.
                PinYinLibrary.Init();
                Contacts = new ObservableCollection<SingleContact>(e.Results.Select((Microsoft.Phone.UserData.Contact contact) => new SingleContact(contact)));
            }, () =>
            {
                // These start only in the second delegate, after Contacts holds the new list they
                // all walk.
                GenerateGroupsAsync();
                LoadPhotoForContactsAsync();
                LoadTagsForContactsAsync();
            });
        }

        /// <summary>
        /// If tags are not ready yet, loading waits for IsReady to turn true. The handler then
        /// removes itself, so it runs once.
        /// </summary>
        private void LoadTagsForContactsAsync()
        {
            if (Helper.TagsViewModel.IsReady)
            {
                // 25 is the batch size for the two interleaved tag passes.
                LoadTagsForContactsAsync(25);
            }
            else
            {
                PropertyChangedEventHandler handler = null;
                handler = (object s1, PropertyChangedEventArgs e1) =>
                {
                    if (e1.PropertyName == "IsReady" && Helper.TagsViewModel.IsReady)
                    {
                        Helper.TagsViewModel.PropertyChanged -= handler;
                        LoadTagsForContactsAsync(25);
                    }
                };
                Helper.TagsViewModel.PropertyChanged += handler;
                // IsReady may have turned true between the check above and the subscription.
                handler(Helper.TagsViewModel, new PropertyChangedEventArgs("IsReady"));
            }
        }

        private void GenerateGroupsAsync()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (object sender1, DoWorkEventArgs e1) =>
            {
                foreach (SingleContact c in Contacts)
                {
                    // Each contact travels as the user state, and the percentage stays 0. The
                    // insert is done in ProgressChanged, which a worker started on the UI thread
                    // raises back on that thread, so bound groups change only there.
                    bw.ReportProgress(0, c);
                    // The pause spreads the inserts out, so 500 contacts take at least 10 seconds.
                    Thread.Sleep(20);
                }
            };
            bw.ProgressChanged += (object sender1, ProgressChangedEventArgs e1) =>
            {
                SingleContact contact = e1.UserState as SingleContact;
                // The key must be one of the 28 keys built in Refresh, because First throws
                // InvalidOperationException when no group matches.
                char key = PinYinLibrary.GetFirstChar(contact.Contact.DisplayName);
                ContactGroup group = Groups.First((ContactGroup g) => g.Key == key);
                group.Add(contact);                
            };
            bw.RunWorkerCompleted += (object sender1, RunWorkerCompletedEventArgs e1) =>
            {
            };
            // This must be set before RunWorkerAsync, or ReportProgress throws
            // InvalidOperationException.
            bw.WorkerReportsProgress = true;
            bw.RunWorkerAsync();
        }

        private void LoadPhotoForContactsAsync()
        {
            Utilities.Helper.DoAsync(() =>
            {
                int mill = 20;
                if (!IsolatedStorageSettings.ApplicationSettings.Contains("version") ||
                    IsolatedStorageSettings.ApplicationSettings["version"] == null ||
                    IsolatedStorageSettings.ApplicationSettings["version"].ToString() != "1.0.0.0")
                {
                    mill = 200;
                }

                IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
                for (int i = 0; i < Contacts.Count; i++)
                {
                    Contacts[i].LoadSmallPhoto(isf);
                    Thread.Sleep(mill);
                }
                // The version is written only after every photo has loaded, so the next run uses
                // 20 ms. Add is used only when the key is absent, because it throws on an existing
                // key.
                if (!IsolatedStorageSettings.ApplicationSettings.Contains("version"))
                {
                    IsolatedStorageSettings.ApplicationSettings.Add("version", "1.0.0.0");
                }
                else
                {
                    IsolatedStorageSettings.ApplicationSettings["version"] = "1.0.0.0";
                }
            });
        }

        /// <summary>
        /// Two passes split Contacts into alternating batches: the first takes batches 0, 2, 4 and
        /// so on, the second takes 1, 3, 5 and so on. Each pass opens its own database context and
        /// disposes it when done. batchCount must be positive, since the modulo by zero throws
        /// DivideByZeroException.
        /// </summary>
        private void LoadTagsForContactsAsync(int batchCount)
        {
            Utilities.Helper.DoAsync(() =>
            {
                using (Database database = Database.DatabaseContext)
                {
                    int count = 0;
                    while (true)
                    {
                        // At each batch start, an odd batch index jumps ahead one batch. With 25,
                        // reaching 25 (index 1) sets count to 50, so this pass loads 0–24, 50–74,
                        // and so on.
                        if (count % batchCount == 0)
                        {
                            if ((count / batchCount) % 2 == 1)
                            {
                                count = batchCount * (count / batchCount + 1);
                            }
                        }
                        // Contacts.Count is read on every step, and the pass ends at the first
                        // index past the end.
                        if (count < 0 || count >= Contacts.Count)
                        {
                            break;
                        }

                        Contacts[count].LoadTags(database);
                        Thread.Sleep(20);

                        count++;
                    }
                }
            });
            Utilities.Helper.DoAsync(() =>
            {
                using (Database database = Database.DatabaseContext)
                {
                    // Starting at batchCount skips batch 0. Even batch indexes jump ahead, so with
                    // 25, reaching 50 moves to 75, and this pass loads 25–49, 75–99, and so on.
                    int count = batchCount;
                    while (true)
                    {
                        if (count % batchCount == 0)
                        {
                            if ((count / batchCount) % 2 == 0)
                            {
                                count = batchCount * (count / batchCount + 1);
                            }
                        }
                        if (count < 0 || count >= Contacts.Count)
                        {
                            break;
                        }

                        Contacts[count].LoadTags(database);
                        Thread.Sleep(20);

                        count++;
                    }
                }
            });
        }

        /// <summary>
        /// Loads tags for each contact in order with one context, pausing 20 ms between contacts.
        /// </summary>
        private void LoadTagsForContacts()
        {
            Utilities.Helper.DoAsync(() =>
            {
                using (Database database = Database.DatabaseContext)
                {
                    foreach (SingleContact contact in Contacts)
                    {
                        contact.LoadTags(database);
                        Thread.Sleep(20);
                    }
                }
            });
        }

        public SingleContact FindContact(int id)
        {
            // Returns null when no contact has this id, and the first match when several do.
            return Contacts.FirstOrDefault(contact => contact.Id == id);
        }

        public List<SingleContact> FindContactByTagId(Guid tagId)
        {
            using (Database database = Database.DatabaseContext)
            {
                // ToList runs the query while the context is still open, and the id filter below
                // then works in memory.
                var contactIds = (from ct in database.ContactTags
                                  where ct.TagId == tagId
                                  select ct.ContactId).ToList();
                // Keeps the order of Contacts and returns an empty list when no contact has the
                // tag.
                return Contacts.Where(contact => contactIds.Contains(contact.Id)).ToList();
            }
        }
    }
}
