/*
 * Tests MainTileInfoManager and TraceTileInfoManager, which save tile infos to isolated storage
 * and read them back through Get. Tests TileManager, which turns traces into updates of the main
 * tile and of per-order ShellTiles, with toasts. NewTrace builds trails of a given length; a trail
 * with more steps than the saved info counts as an update. The periodic task registration and a
 * save that fails while its file is locked are checked last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using API.Domain;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using TaoWPAppCode;
using TaoWPCode;
using TaoWPCode.Tile;
using Xunit;

namespace TaoWP.Tests
{
    /// <summary>
    /// The tile info managers, the tile manager that keeps the start screen in step with them, and
    /// the periodic task registration.
    /// </summary>
    public class TileTests : PhoneTest
    {
        /// <summary>
        /// A trail of the given number of steps; step i is "第i站" on May i.
        /// </summary>
        private static Trace NewTrace(long tid, int steps)
        {
            // With three steps the last step's description is "第3站", which the tests expect as
            // back content.
            return new Trace()
            {
                Tid = tid,
                TraceList = Enumerable.Range(1, steps).Select(i => new TransitStepInfo() { StatusTime = "2012-05-0" + i + " 10:00:00", StatusDesc = "第" + i + "站" }).ToList()
            };
        }

        private static Trade NewTrade(long tid)
        {
            // One order whose picture path the pinned tile uses as its background, with
            // "_200x200.jpg" appended.
            return new Trade() { Tid = tid, SellerNick = "数码专营店", Orders = new List<Order>() { new Order() { Title = "手机", PicPath = "http://127.0.0.1:18090/pic/phone.jpg" } } };
        }

        [Fact]
        public void MainTileInfoKeepsTheTrackedOrdersAndReadsThemBack()
        {
            MainTileInfoManager main = new MainTileInfoManager();
            // Two traces are added, the first is updated to three steps, and CheckTrace is given
            // the tids to keep. The unknown 309 is ignored, and the kept infos follow the list's
            // order.
            main.Add(NewTrace(195470347301, 2), new[] { "数码专营店", "手机" });
            main.Add(NewTrace(195470347302, 1), new[] { "家居生活馆", "四件套" });
            main.UpdateTileInfo(main.TraceTileInfos[0], NewTrace(195470347301, 3), new[] { "数码专营店", "手机" });
            main.CheckTrace(new List<string>() { "195470347302", "195470347301", "195470347309" });

            // Get reads from storage, so each change must have been saved.
            MainTileInfoManager read = MainTileInfoManager.Get();
            Assert.Equal(new[] { "195470347302", "195470347301" }, read.TraceTileInfos.Select(x => x.Tid));
            // ID is "Trace" plus the tid. Back content is the newest step's description, and the
            // back title is the last title given.
            Assert.Equal("Trace195470347301", read.TraceTileInfos[1].ID);
            Assert.Equal("第3站", read.TraceTileInfos[1].BackContent);
            Assert.Equal("手机", read.TraceTileInfos[1].BackTitle);
            // CurrentTileInfo is the first kept info, 302.
            Assert.Equal("195470347302", Assert.IsType<TraceTileInfo>(read.CurrentTileInfo).Tid);

            // A tid left out of the list is dropped.
            main.CheckTrace(new List<string>() { "195470347301" });
            Assert.Equal("195470347301", MainTileInfoManager.Get().TraceTileInfos.Single().Tid);
        }

        [Fact]
        public void TraceTileInfoKeepsPinnedOrdersAndReadsThemBack()
        {
            TraceTileInfoManager infos = new TraceTileInfoManager();
            TileInfo fromTrade = infos.Add(NewTrade(195470347301), new[] { "数码专营店", "手机" });
            TileInfo fromTrace = infos.Add(NewTrace(195470347302, 2), new[] { "家居生活馆" });
            // An info added from a trade has no trail yet, so its back content is empty.
            Assert.Equal("", fromTrade.BackContent);
            infos.UpdateTileInfo(fromTrade, NewTrace(195470347301, 1), new[] { "数码专营店" });
            fromTrace.Count = 3;
            // ClearTileInfoCount zeroes the count of the matching info, and that is what storage
            // holds afterwards.
            infos.ClearTileInfoCount("195470347302");

            TraceTileInfoManager read = TraceTileInfoManager.Get();
            Assert.Equal("第1站", read.GetTileData("195470347301").BackContent);
            StandardTileData trace = read.GetTileData("195470347302");
            // The trace info's back title is the newest step's time without its leading year.
            Assert.Equal("05-02 10:00:00", trace.BackTitle);
            Assert.Equal(0, trace.Count);
            // GetTileData returns null for a tid that has no info.
            Assert.Null(read.GetTileData("195470347309"));

            infos.Delete((TraceTileInfo)fromTrade);
            Assert.Equal("195470347302", TraceTileInfoManager.Get().TraceTileInfos.Single().Tid);
        }

        [Fact]
        public void UpdateTileInTheBackgroundCountsOnTheMainTileAndShowsAToast()
        {
            Setting.GetSetting().IsBackground = true;
            string[] titles = { "数码专营店", "手机" };
            // The first call, with false, returns false. Repeating two steps with true gives no
            // update. Three and then four steps each return true, so the main tile counts 2.
            Assert.False(TileManager.UpdateTile(NewTrace(195470347301, 2), false, titles));
            Assert.False(TileManager.UpdateTile(NewTrace(195470347301, 2), true, titles));
            Assert.True(TileManager.UpdateTile(NewTrace(195470347301, 3), true, titles));
            Assert.True(TileManager.UpdateTile(NewTrace(195470347301, 4), true, titles));

            ShellTile main = TileManager.MainTile;
            Assert.Equal(2, main.Count);
            Assert.Equal("第4站", main.BackContent);
            Assert.Equal("手机", main.BackTitle);
            // Each counted update records a toast, and the main tile's toasts navigate to "/".
            Assert.Equal(new[] { "/", "/" }, Toasts.Select(x => x.NavigationUri.ToString()));
            Assert.Equal("您有一条物流更新", Toasts[0].Content);

            TileManager.ClearMainTileCount();
            Assert.Equal(0, main.Count);

            // With background updates off, UpdateTile returns false and leaves the tile and the
            // toasts as they were.
            Setting.GetSetting().IsBackground = false;
            Assert.False(TileManager.UpdateTile(NewTrace(195470347301, 5), true, titles));
            Assert.Equal("第4站", main.BackContent);
            Assert.Equal(2, Toasts.Count);
        }

        [Fact]
        public void APinnedOrderHasItsOwnTileThatTheBackgroundUpdates()
        {
            Setting.GetSetting().IsBackground = true;
            // Pinning creates a trace tile whose URI names the order page and tid, and whose
            // background is the order's picture at 200x200.
            TaoWPAppCode.Tile.TileManager.AddOrUpdateTraceTile(NewTrade(195470347301), NewTrace(195470347301, 1));
            ShellTile tile = TileManager.TraceTile.Single();
            Assert.Equal("/MyOrderPivotPage.xaml?TileKind=Trace&TraceTid=195470347301", tile.NavigationUri.ToString());
            Assert.Equal("http://127.0.0.1:18090/pic/phone.jpg_200x200.jpg", tile.BackgroundImage.ToString());
            Assert.Equal("第1站", tile.BackContent);

            // A counted update on a pinned order raises that tile's count and sets its back title
            // to the newest step's time. Its one toast opens the tile's URI rather than "/".
            Assert.True(TileManager.UpdateTile(NewTrace(195470347301, 2), true, new[] { "数码专营店" }));
            Assert.Equal(1, tile.Count);
            Assert.Equal("05-02 10:00:00", tile.BackTitle);
            Assert.Equal(tile.NavigationUri, Toasts.Single().NavigationUri);

            // Pinning again updates the same tile.
            TaoWPAppCode.Tile.TileManager.AddOrUpdateTraceTile(NewTrade(195470347301), NewTrace(195470347301, 3));
            // Pinning again finds the existing tile by its URI and updates it instead of adding
            // another.
            Assert.Same(tile, TileManager.TraceTile.Single());
            Assert.Equal("第3站", tile.BackContent);

            // Clearing by tid resets only that pinned tile's count.
            TileManager.ClearTraceTileCount("195470347301");
            Assert.Equal(0, tile.Count);
        }

        [Fact]
        public void CheckTileAndInfoDropsWhatHasNoPartnerAndClearRemovesAll()
        {
            // Three cases are set up: an info without a tile (301), a tile without an info (302),
            // and 303 pinned with both.
            TileManager.TraceTileInfo.Add(NewTrade(195470347301), new[] { "数码专营店", "手机" });
            ShellTile.Create(new Uri("/MyOrderPivotPage.xaml?TileKind=Trace&TraceTid=195470347302", UriKind.Relative), new StandardTileData());
            TaoWPAppCode.Tile.TileManager.AddOrUpdateTraceTile(NewTrade(195470347303), null);

            // CheckTileAndInfo removes the unpaired info and tile, so only 303 remains on both
            // sides.
            TileManager.CheckTileAndInfo();
            Assert.Equal("195470347303", TileManager.TraceTileInfo.TraceTileInfos.Single().Tid);
            Assert.EndsWith("TraceTid=195470347303", TileManager.TraceTile.Single().NavigationUri.ToString());

            // Clear leaves only the main tile, with its back content emptied, and no infos.
            Assert.True(TileManager.Clear());
            Assert.Single(ShellTile.ActiveTiles);
            Assert.Empty(TileManager.TraceTileInfo.TraceTileInfos);
            Assert.Equal("", TileManager.MainTile.BackContent);
        }

        [Fact]
        public void StartRegistersThePeriodicTaskOnlyWhileBackgroundUpdatesAreOn()
        {
            // With background updates off, Start returns false and registers nothing.
            Assert.False(new BackgroundTask().Start(null));
            Assert.Null(ScheduledActionService.Find("TaoWPPeriodic"));

            Setting.GetSetting().IsBackground = true;
            // Starting twice with background updates on still leaves a single TaoWPPeriodic task,
            // whose expiry lies more than nine days ahead.
            Assert.True(new BackgroundTask().Start(null));
            Assert.True(new BackgroundTask().Start(null));
            PeriodicTask task = Assert.IsType<PeriodicTask>(ScheduledActionService.Find("TaoWPPeriodic"));
            Assert.True(task.ExpirationTime > DateTime.Now.AddDays(9));

            Setting.GetSetting().IsBackground = false;
            // Turning updates off and starting again removes the task.
            Assert.False(new BackgroundTask().Start(null));
            Assert.Null(ScheduledActionService.Find("TaoWPPeriodic"));

            // One instance, made before any task exists, switched on twice, off and on again.
            BackgroundTask kept = new BackgroundTask();
            Setting.GetSetting().IsBackground = true;
            Assert.True(kept.Start(null));
            Assert.True(kept.Start(null));
            Setting.GetSetting().IsBackground = false;
            Assert.False(kept.Start(null));
            Setting.GetSetting().IsBackground = true;
            Assert.True(kept.Start(null));
            // After the off and on cycle the kept instance has the task registered again.
            Assert.NotNull(ScheduledActionService.Find("TaoWPPeriodic"));
        }

        [Fact]
        public void ASaveThatFailsLeavesTheFileFreeForTheNextSave()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // Each manager's save is tried while its file is held open exclusively.
            foreach (KeyValuePair<string, Action> save in new Dictionary<string, Action>() { { "MainTileInfo.txt", TileManager.MainTileInfo.Save }, { "TraceTileInfo.txt", TileManager.TraceTileInfo.Save } })
            {
                // While the file is in use the save fails; the next save, on the app's UI thread as
                // in the agent, goes through.
                using (store.OpenFile(save.Key, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    // The exclusive handle makes the save throw. Disposing it before the retry
                    // shows whether the failed save left the file free.
                    Assert.ThrowsAny<Exception>(save.Value);
                }
                // The retry runs through OnUi, which fails the test if the save throws there.
                OnUi(save.Value);
            }
        }
    }
}
