/*
 * Decides how order-tracking updates reach the phone's live tiles and keeps pinned tiles in step
 * with the stored tile data. The primary-tile and trace-tile stores are loaded once as static
 * fields. Each update first checks the background setting. It then picks the primary tile when
 * that is the only active tile, or otherwise the matching pinned trace tile. Foreground calls
 * refresh only the stored data; background calls also raise badges, push data to the tile and show
 * a toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;

using API.Domain;

namespace TaoWPCode.Tile
{
    public class TileManager
    {
        public static IEnumerable<ShellTile> ShellTiles
        {
            get { return ShellTile.ActiveTiles; }
        }
        public static ShellTile MainTile
        {
            // ActiveTiles lists the app's primary tile first, so this is the primary tile.
            get { return ShellTiles.First(); }
        }
        public static List<ShellTile> TraceTile
        {
            get
            {
                List<ShellTile> stl = new List<ShellTile>() { };
                foreach (ShellTile st in ShellTiles)
                {
                    // Trace tiles are recognised by the TileKind=Trace text that BuildUri places
                    // in their navigation URI.
                    if (st.NavigationUri.ToString().Contains("TileKind=Trace")) stl.Add(st);
                }
                return stl;
            }
        }
        public static List<ShellTile> PriceTile
        {
            get
            {
                List<ShellTile> stl = new List<ShellTile>() { };
                foreach (ShellTile st in ShellTiles)
                {
                    if (st.NavigationUri.ToString().Contains("TileKind=Price")) stl.Add(st);
                }
                return stl;
            }
        }

        /// <summary>
        /// Loaded once during static initialisation, so every caller shares these instances.
        /// </summary>
        public static MainTileInfoManager MainTileInfo = MainTileInfoManager.Get();
        public static TraceTileInfoManager TraceTileInfo = TraceTileInfoManager.Get();
        public static PriceTileInfo PriceTileInfo = new PriceTileInfo();

        /// <summary>
        /// Nothing happens while the background setting is off. With only the primary tile active,
        /// a foreground call records the Trace and returns false, and a background call also
        /// updates the tile. With secondary tiles present, only a Trace is handled, and it never
        /// falls back to the primary tile.
        /// </summary>
        public static bool UpdateTile(object obj, bool isBackground, string[] args)
        {
            if (Setting.GetSetting().IsBackground)
            {
                if (ShellTiles.Count() == 1)
                {
                    if (!isBackground)
                    {
                        UpdateMainTileInfo(obj, args);
                        return false;
                    }
                    return UpdateMainTile(obj, args);
                }
                else if (obj.GetType() == typeof(Trace))
                {
                    if (!isBackground)
                    {
                        UpdateAppTraceTile((Trace)obj, args);
                        return false;
                    }
                    return UpdateBackgroundTraceTile((Trace)obj, args);
                }
            }
            return false;
        }

        private static bool UpdateMainTileInfo(object obj, string[] args)
        {
            if (obj.GetType() == typeof(Trace))
            {
                foreach (TraceTileInfo tti in MainTileInfo.TraceTileInfos)
                {
                    // Entries are matched on the "Trace"+Tid ID. An unchanged status, or one
                    // carrying the marker text, returns false, and an unknown order is added and
                    // made current.
                    if (tti.ID == IDFormat(obj))
                    {
                        if (CheckTrace(tti, (Trace)obj))
                        {
                            MainTileInfo.UpdateTileInfo(tti, obj, args);
                            // Making the entry current decides what the primary tile shows next.
                            MainTileInfo.CurrentTileInfo = tti;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                MainTileInfo.Add(obj, args);
                return true;
            }
            else return false;
        }

        private static bool UpdateMainTile(object obj, string[] args)
        {
            if (UpdateMainTileInfo(obj, args))
            {
                // GetTileData shows the manager's own Count, so the badge counts the updates there.
                MainTileInfo.Count += 1;
                StandardTileData std = MainTileInfo.GetTileData();
                if (std != null)
                {
                    MainTile.Update(std);
                    ShowTraceToast(MainTile.NavigationUri);
                    MainTileInfo.Save();
                    return true;
                }
            }
            
            return false;
        }

        private static bool UpdateTraceTile(Trace trace, string[] args, bool isBackground)
        {
            if (TraceTileInfo!=null)
            {
                foreach (TraceTileInfo tti in TraceTileInfo.TraceTileInfos)
                {
                    // When no entry or no pinned tile matches, the call falls through and returns
                    // false.
                    if (tti.ID == IDFormat(trace))
                    {
                        if (CheckTrace(tti, trace))
                        {
                            TraceTileInfo.UpdateTileInfo(tti, trace, args);
                            // The pinned tile is found by its navigation URI containing the
                            // order's Tid.
                            ShellTile st = TraceTile.FirstOrDefault(x => x.NavigationUri.ToString().Contains(trace.Tid.ToString()));
                            if (st != null)
                            {
                                // Only background updates raise the badge; foreground ones redraw
                                // the tile without a toast.
                                if (isBackground)
                                {
                                    tti.Count += 1;
                                }
                                StandardTileData std = TraceTileInfo.GetTileData(tti);
                                if (std != null)
                                {
                                    st.Update(std);
                                    if (isBackground)
                                    {
                                        ShowTraceToast(st.NavigationUri);
                                        // UpdateTileInfo saved before Count was raised, so this
                                        // Save is what stores the new badge.
                                        TraceTileInfo.Save();
                                    }
                                    return true;
                                }
                            }
                        }
                    }
                }
            } 
            return false;
        }

        private static bool UpdateAppTraceTile(Trace trace, string[] args)
        {
            return UpdateTraceTile(trace, args, false);
        }

        private static bool UpdateBackgroundTraceTile(Trace trace, string[] args)
        {
            return UpdateTraceTile(trace, args, true);
        }

        private static bool UpdateAppPriceTile() { return true; }
        private static bool UpdateBackgroundPriceTile() { return true; }

        protected static bool CheckTrace(TileInfo ti, Trace tr)
        {
            // True only when the newest step's description lacks the fixed marker text and differs
            // from the stored back content. For example, stored "B" with newest "C" gives true,
            // while newest "B" again gives false, so a repeated poll produces no second toast.
            return 
                !tr.TraceList[tr.TraceList.Count - 1].StatusDesc.Contains("该订单无流转信息")
                && (ti.BackContent != tr.TraceList[tr.TraceList.Count - 1].StatusDesc);
        }

        /// <summary>
        /// Deletes every tile whose URI differs from the primary tile's and blanks the primary
        /// tile, then empties both stores. Any exception stops the sequence partway and returns
        /// false.
        /// </summary>
        public static bool Clear()
        {
            try
            {
                foreach (ShellTile st in ShellTiles)
                {
                    if (st.NavigationUri != ShellTiles.First().NavigationUri)
                    {
                        st.Delete();
                    }
                    else
                    {
                        ResetMainTile();
                    }
                }
                MainTileInfo.Clear();
                TraceTileInfo.Clear();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Turning the background setting off clears all tiles and stored tile data at the next
        /// Check.
        /// </summary>
        public static void Check()
        {
            if (!Setting.GetSetting().IsBackground)
            {
                Clear();
            }
        }

        public static void ResetMainTile()
        {
            ShellTile st = MainTile;
            // Empty strings clear the old text, whereas null fields in StandardTileData leave the
            // current text in place.
            StandardTileData std = new StandardTileData() { Count = 0, Title = "", BackTitle = "", BackContent = "" };
            st.Update(std);
        }

        /// <summary>
        /// Reconciles in both directions: first it deletes pinned trace tiles that have no stored
        /// entry, then it removes stored entries whose tile is no longer pinned.
        /// </summary>
        public static void CheckTileAndInfo()
        {
            foreach (ShellTile st in TraceTile)
            {
                TraceTileInfo ti = TraceTileInfo.TraceTileInfos.FirstOrDefault(a => st.NavigationUri.ToString().Contains(a.Tid));
                if (ti == null)
                {
                    st.Delete();
                }
            }
            // Entries are collected first and deleted afterwards, because removing from
            // TraceTileInfos while enumerating it would throw.
            List<TraceTileInfo> delInfoList = new List<TraceTileInfo>() { };
            foreach (TraceTileInfo tti in TraceTileInfo.TraceTileInfos)
            {
                ShellTile st = TraceTile.FirstOrDefault(a => a.NavigationUri.ToString().Contains(tti.Tid));
                if (st == null)
                {
                    delInfoList.Add(tti);
                }
            }
            foreach (TraceTileInfo ti in delInfoList)
            {
                TraceTileInfo.Delete(ti);
            }
        }

        public static void ClearMainTileCount()
        {
            MainTileInfo.ClearTileInfoCount();
            // Only Count is set, so the rest of the primary tile stays as it is.
            MainTile.Update(new StandardTileData() { Count = 0 });
        }

        public static void ClearTraceTileCount(string tid)
        {
            TraceTileInfo.ClearTileInfoCount(tid);
            ShellTile st = TraceTile.FirstOrDefault(x => x.NavigationUri.ToString().Contains(tid));
            if (st != null)
            {
                st.Update(new StandardTileData() { Count = 0 });
            }
        }

        public static void ClearAllTraceTileCount()
        {
            foreach (TraceTileInfo tti in TraceTileInfo.TraceTileInfos)
            {
                ClearTraceTileCount(tti.Tid);
            }
        }

        /// <summary>
        /// Produces the query text that TraceTile and the Tid lookups match against.
        /// </summary>
        protected static string BuildUri(Trade trade)
        {
            return "TileKind=Trace&TraceTid=" + trade.Tid.ToString();
        }

        /// <summary>
        /// A Trade and a Trace of the same order both map to "Trace"+Tid, so an entry created from
        /// a Trade is found again when its Trace arrives. For example, Tid 42 gives "Trace42". Any
        /// other object falls back to ToString.
        /// </summary>
        public static string IDFormat(object obj)
        {
            if (obj.GetType() == typeof(Trace))
            {
                return "Trace" + ((Trace)obj).Tid.ToString();
            }
            if (obj.GetType() == typeof(Trade))
            {
                return "Trace" + ((Trade)obj).Tid.ToString();
            }
            return obj.ToString();
        }

        private static void ShowToast(string content, Uri uri)
        {
            new ShellToast()
            {
                Content = content,
                NavigationUri = uri,
                Title = "TaoWP"
            }.Show();
        }

        private static void ShowTraceToast(Uri uri)
        {
            // Every trace toast carries the same content and opens the given tile's URI.
            ShowToast("您有一条物流更新", uri);
        }
    }
}
