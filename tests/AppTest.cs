/*
 * Base class for the app's integration tests. Its constructor empties the isolated store and
 * deletes every active tile, so no saved file or pin carries over from an earlier test. Start
 * writes an address book to a temp folder through WriteAddressBook and constructs App on the UI
 * dispatcher. It then blocks in WaitFor until the view models report their loaded state. View
 * model state is read through Ui.Invoke, on the thread that created App. Parallel runs are
 * disabled for the whole assembly because the store, the tiles and Helper's view models are shared
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using DrateNor.TaggingContacts.ViewModels;
using Microsoft.Phone.Shell;
using Microsoft.Phone.UserData;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrateNor.TaggingContacts.Tests
{
    /// <summary>
    /// Each test starts from an empty isolated store and no tiles, and plays the phone: it writes
    /// the address book and starts App on the UI thread.
    /// </summary>
    public abstract class AppTest
    {
        protected static readonly Dispatcher Ui = Deployment.Current.Dispatcher;
        /// <summary>
        /// One temp folder serves the whole test run, and each WriteAddressBook call overwrites the
        /// same photo.jpg and contacts.xml inside it.
        /// </summary>
        private static readonly string folder = Directory.CreateTempSubdirectory("contacts").FullName;

        protected AppTest()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var name in store.GetFileNames("*"))
                {
                    store.DeleteFile(name);
                }
            }
            // Tiles pinned by an earlier test would otherwise skew the tile counts and Tile
            // lookups asserted later.
            foreach (var tile in ShellTile.ActiveTiles)
            {
                tile.Delete();
            }
        }

        protected static Contact Person(int id, string name, bool photo = false)
        {
            // Every contact with a photo shares the single photo.jpg written by WriteAddressBook,
            // and the others get a null Picture.
            return new Contact { Id = id, DisplayName = name, Picture = photo ? "photo.jpg" : null };
        }

        protected static void WriteAddressBook(params Contact[] contacts)
        {
            // The only source image is a solid 40×30 JPEG, and the tests compare the widths of the
            // cached copies against it.
            using (var image = new Image<Rgba32>(40, 30, new Rgba32(200, 100, 50)))
            {
                image.SaveAsJpeg(Path.Combine(folder, "photo.jpg"));
            }
            // Repointing FilePath and rewriting the file lets a test replace the book while App
            // keeps running, as the tile test does when it removes Bob.
            Contacts.FilePath = Path.Combine(folder, "contacts.xml");
            using (var stream = File.Create(Contacts.FilePath))
            {
                // The list is serialized with a root element named Contacts.
                new XmlSerializer(typeof(List<Contact>), new XmlRootAttribute("Contacts")).Serialize(stream, contacts.ToList());
            }
        }

        /// <summary>Starts the app and waits until every contact is grouped, the photos are cached and the tags are ready.</summary>
        protected static void Start(params Contact[] contacts)
        {
            WriteAddressBook(contacts);
            Ui.Invoke(() => new App());
            // Each clause waits on a separate part of async startup: the tags are ready, the
            // featured list exists, every contact is in the flat list, the group sizes add up to
            // the total, and the version setting has been saved.
            WaitFor(() => Helper.TagsViewModel.IsReady && Helper.TagsViewModel.FeaturedTags != null
                && Helper.ContactsViewModel.Contacts.Count == contacts.Length
                && Helper.ContactsViewModel.Groups.Sum(g => g.Count) == contacts.Length
                && IsolatedStorageSettings.ApplicationSettings.Contains("version"));
        }

        protected static SingleContact Find(int id)
        {
            return Ui.Invoke(() => Helper.ContactsViewModel.FindContact(id));
        }

        /// <summary>Polls the condition on the UI thread until it holds, failing after 30 seconds.</summary>
        protected static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            // Invoke runs the condition on the dispatcher and returns its result, so a condition
            // that already holds returns at once without touching the timeout.
            while (!Ui.Invoke(condition))
            {
                // Fails through an xUnit assertion instead of looping forever, and the 50 ms sleep
                // leaves the dispatcher free between polls.
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "timed out waiting");
                Thread.Sleep(50);
            }
        }

        protected static int PixelWidth(string path)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(path, FileMode.Open, FileAccess.Read))
            {
                // Identify reads the image header to get the width without decoding the pixels.
                return Image.Identify(stream).Width;
            }
        }
    }
}
