// Stand-in for the phone's start screen (Microsoft.Phone.Shell): the pinned tiles, held in memory.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
    }

    public class ShellTile
    {
        private static readonly List<ShellTile> tiles = new List<ShellTile>();

        /// <summary>The pinned tiles, oldest first.</summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { lock (tiles) { return tiles.ToArray(); } }
        }

        public Uri NavigationUri { get; private set; }

        private ShellTileData data;

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            lock (tiles)
            {
                // No duplicate check here; on the phone, Create throws when a tile with that
                // NavigationUri is already pinned.
                tiles.Add(new ShellTile { NavigationUri = navigationUri, data = initialData });
            }
        }

        public void Update(ShellTileData data)
        {
            this.data = data;
        }

        public void Delete()
        {
            lock (tiles)
            {
                tiles.Remove(this);
            }
        }
    }
}
