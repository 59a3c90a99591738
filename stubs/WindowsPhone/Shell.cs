// Stand-in for the phone's Microsoft.Phone.Shell tiles and toasts: the start screen is a list in
// memory that the host prints, and a toast is handed to the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Phone.Shell
{
    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public int? Count { get; set; }

        public Uri BackgroundImage { get; set; }

        public string BackTitle { get; set; }

        public Uri BackBackgroundImage { get; set; }

        public string BackContent { get; set; }
    }

    /// <summary>
    /// A tile on the start screen. The first is always the app's own tile ("/"), which can't be
    /// deleted; the fields are what the tile shows.
    /// </summary>
    public sealed class ShellTile
    {
        private static readonly List<ShellTile> tiles = new List<ShellTile>() { new ShellTile(new Uri("/", UriKind.Relative)) };

        private ShellTile(Uri navigationUri)
        {
            NavigationUri = navigationUri;
        }

        public Uri NavigationUri { get; private set; }

        public string Title { get; private set; }

        public int Count { get; private set; }

        public Uri BackgroundImage { get; private set; }

        public string BackTitle { get; private set; }

        public Uri BackBackgroundImage { get; private set; }

        public string BackContent { get; private set; }

        /// <summary>
        /// A fresh list on each read, like the phone's.
        /// </summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { lock (tiles) { return tiles.ToList(); } }
        }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            ShellTile tile = new ShellTile(navigationUri);
            lock (tiles)
            {
                if (tiles.Any(x => x.NavigationUri.ToString() == navigationUri.ToString()))
                {
                    throw new InvalidOperationException("Tiles can only be created once for a navigation URI");
                }
                tiles.Add(tile);
            }
            tile.Update(initialData);
        }

        /// <summary>
        /// Sets the fields that are not null.
        /// </summary>
        public void Update(ShellTileData data)
        {
            StandardTileData standard = data as StandardTileData;
            if (data.Title != null) Title = data.Title;
            if (standard == null) return;
            if (standard.Count != null) Count = standard.Count.Value;
            if (standard.BackgroundImage != null) BackgroundImage = standard.BackgroundImage;
            if (standard.BackTitle != null) BackTitle = standard.BackTitle;
            if (standard.BackBackgroundImage != null) BackBackgroundImage = standard.BackBackgroundImage;
            if (standard.BackContent != null) BackContent = standard.BackContent;
        }

        public void Delete()
        {
            lock (tiles)
            {
                if (this == tiles[0])
                {
                    throw new InvalidOperationException("The application's own tile can't be deleted");
                }
                tiles.Remove(this);
            }
        }
    }

    /// <summary>
    /// Show hands the toast to the host (the phone host or a test), which reports it; with no host
    /// it is written out.
    /// </summary>
    public class ShellToast
    {
        public static Action<ShellToast> Host;

        public string Title { get; set; }

        public string Content { get; set; }

        public Uri NavigationUri { get; set; }

        public void Show()
        {
            if (Host != null)
            {
                Host(this);
            }
            else
            {
                Console.WriteLine("Toast: " + Title + " " + Content + " " + NavigationUri);
            }
        }
    }
}
