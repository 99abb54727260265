/*
 * Tests of tags: adding them to contacts, the featured list with usage counts, persistence across
 * a restart, lookups by tag and contact id, and removal of tags that no contact uses. Featured
 * turns FeaturedTags into a single string, so most checks come down to one string comparison
 * polled with WaitFor.
 */
using System;
using System.Linq;
using DrateNor.TaggingContacts.Models;
using DrateNor.TaggingContacts.ViewModels;
using Xunit;

namespace DrateNor.TaggingContacts.Tests
{
    public class TagTests : AppTest
    {
        private static string Featured()
        {
            // The format is content and usage joined by commas, for example "Work 2, Home 1".
            return string.Join(", ", Helper.TagsViewModel.FeaturedTags.Select(t => t.Tag.Content + " " + t.Usage));
        }

        [Fact]
        public void AddTag_TrimsAndLinksOnceAndKeepsCaseApart()
        {
            Start(Person(1, "Ann"));
            var ann = Find(1);

            // " Work " is trimmed, so it and "Work" become one tag linked once, while "work" stays
            // a separate tag.
            Ui.Invoke(() => { ann.AddTag(" Work "); ann.AddTag("Work"); ann.AddTag("work"); return 0; });

            WaitFor(() => ann.TagsText == "Work, work" && Featured() == "Work 1, work 1");
            Assert.Equal(new[] { "Work", "work" }, Helper.TagsViewModel.Tags.Select(t => t.Tag.Content));
            // Two link rows, not three, confirm that the repeated tag was not stored twice.
            Assert.Equal(2, new Database().ContactTags.Count(ct => ct.ContactId == 1));
        }

        [Fact]
        public void FeaturedTags_ListTagsInUseMostUsedFirst()
        {
            Start(Person(1, "Ann"), Person(2, "Bob"));

            Ui.Invoke(() =>
            {
                Find(1).AddTag("Home");
                Find(1).AddTag("Work");
                Find(2).AddTag("Work");
                // A tag created directly, without a contact, exists in Tags but is left out of the
                // featured list.
                return Helper.TagsViewModel.AddTag("Unused");
            });

            // Work, with 2 uses, comes before Home, with 1, and Unused does not appear.
            WaitFor(() => Featured() == "Work 2, Home 1");
        }

        [Fact]
        public void Restart_ReadsSavedTagsAndTwoWorkersLoadEveryContactsTags()
        {
            // 30 contacts cross the 25-contact batch between the two workers.
            var people = Enumerable.Range(1, 30).Select(i => Person(i, "Person " + i)).ToArray();
            Start(people);
            Ui.Invoke(() =>
            {
                Find(1).AddTag("Boss");
                foreach (var contact in Helper.ContactsViewModel.Contacts)
                {
                    contact.AddTag("Friend");
                }
                return 0;
            });

            // A second Start builds a new App over the same store, so the tags must come from the
            // database rather than from memory.
            Start(people);

            Assert.Equal(new[] { "Boss", "Friend" }, Helper.TagsViewModel.Tags.Select(t => t.Tag.Content));
            WaitFor(() => Featured() == "Friend 30, Boss 1");
            // Contact 1 got Boss first and then Friend from the loop, so its text is "Boss,
            // Friend". Contacts 2 to 30 only have "Friend".
            WaitFor(() => Helper.ContactsViewModel.Contacts.All(c => c.TagsText == (c.Id == 1 ? "Boss, Friend" : "Friend")));
        }

        [Fact]
        public void Lookups_FindContactsUnderTagInListOrderAndById()
        {
            Start(Person(1, "Ann"), Person(2, "Bob"), Person(3, "Cat"));
            // Cat is tagged before Ann, yet the lookup below returns Ann first, so results follow
            // the contact list order rather than the order of tagging.
            var tag = Ui.Invoke(() => { Find(3).AddTag("Pal"); Find(1).AddTag("Pal"); return Helper.TagsViewModel.Tags.Single(); });

            Assert.Equal(new[] { "Ann", "Cat" }, Ui.Invoke(() => Helper.ContactsViewModel.FindContactByTagId(tag.Tag.Id)).Select(c => c.Contact.DisplayName));
            Assert.Equal("Bob", Find(2).Contact.DisplayName);
            // Unknown ids give null, for contacts and for tags alike.
            Assert.Null(Find(99));
            Assert.Same(tag, Helper.TagsViewModel.FindTag(tag.Tag.Id));
            Assert.Null(Helper.TagsViewModel.FindTag(Guid.NewGuid()));
        }

        [Fact]
        public void LonelyTags_AreFoundAndDeleted()
        {
            Start(Person(1, "Ann"));
            var lonely = Ui.Invoke(() => { Find(1).AddTag("Used"); return Helper.TagsViewModel.AddTag("Lonely"); });

            // Only the tag created through TagsViewModel.AddTag has no contact linked, so it is
            // the only lonely one.
            var ids = Helper.TagsViewModel.GetLonelyTags();
            Assert.Equal(new[] { lonely.Tag.Id }, ids);

            Ui.Invoke(() => { Helper.TagsViewModel.DeleteTags(ids); return 0; });
            Assert.Equal(new[] { "Used" }, Helper.TagsViewModel.Tags.Select(t => t.Tag.Content));
            // The deletion reaches the database as well as the view model list.
            Assert.Equal(new[] { "Used" }, new Database().Tags.Select(t => t.Content));
        }
    }
}
