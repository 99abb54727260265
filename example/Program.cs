// The phone's part: points the stand-in address book at a file, starts the app on the UI thread,
// waits until the contacts are grouped, their photos cached and the tags loaded, and prints what the main page shows.
using System;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using DrateNor.TaggingContacts;
using DrateNor.TaggingContacts.ViewModels;
using Microsoft.Phone.UserData;

Contacts.FilePath = args.Length > 0 ? args[0] : "example/contacts.xml";
var dispatcher = Deployment.Current.Dispatcher;
dispatcher.Invoke(() => new App());

var clock = Stopwatch.StartNew();
while (!dispatcher.Invoke(() => Helper.TagsViewModel.IsReady && Helper.TagsViewModel.FeaturedTags != null
    && Helper.ContactsViewModel.Contacts.Count > 0
    && Helper.ContactsViewModel.Groups.Sum(g => g.Count) == Helper.ContactsViewModel.Contacts.Count
    && IsolatedStorageSettings.ApplicationSettings.Contains("version")))
{
    if (clock.Elapsed > TimeSpan.FromSeconds(30))
    {
        Console.Error.WriteLine("The contacts were not grouped and their photos cached in time.");
        return 1;
    }
    Thread.Sleep(100);
}
// The tags of each contact are loaded by workers that start with the grouping; give them time to end.
Thread.Sleep(500);

dispatcher.Invoke(() =>
{
    foreach (ContactGroup group in Helper.ContactsViewModel.Groups.Where(g => g.HasContacts))
    {
        Console.WriteLine(group.Key);
        foreach (SingleContact contact in group)
        {
            Console.WriteLine("  " + contact.Contact.DisplayName + (contact.TagsText == null ? "" : " [" + contact.TagsText + "]"));
        }
    }
    Console.WriteLine("Featured tags: " + string.Join(", ", Helper.TagsViewModel.FeaturedTags.Select(t => t.Tag.Content + " (" + t.Usage + ")")));
    return 0;
});
return 0;
