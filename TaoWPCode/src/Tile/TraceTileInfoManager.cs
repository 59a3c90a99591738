/*
 * Stores one TraceTileInfo per pinned order tile and persists the list as XML in
 * "TraceTileInfo.txt". Get loads the saved list or starts empty. Add creates an entry from a Trace
 * or a Trade, and UpdateTileInfo refreshes it. Lookups by index, entry or Tid turn an entry into
 * StandardTileData for TileManager to push to the tile. Each change saves the whole list under the
 * trace-tile mutex.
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
using System.Xml.Serialization;
using API.Domain;

namespace TaoWPCode.Tile
{
    public class TraceTileInfoManager : ITileInfoManager
    {
        [XmlElement]
        public List<TraceTileInfo> TraceTileInfos { get; set; }

        public TraceTileInfoManager()
        {
            TraceTileInfos = new List<TraceTileInfo>() { };
        }

        public static TraceTileInfoManager Get()
        {
            // Any result that is not a TraceTileInfoManager, null included, falls back to an empty
            // list.
            TraceTileInfoManager ttim = IsolatedStorageHelper.Read("TraceTileInfo.txt", typeof(TraceTileInfoManager)) as TraceTileInfoManager;
            if (ttim != null)
            {
                return ttim;
            }
            else
            {
                return new TraceTileInfoManager();
            }
        }

        public StandardTileData GetTileData(int i)
        {
            StandardTileData std = new StandardTileData();
            // The index must lie inside the list, or the indexer throws; a null ID returns empty
            // tile data.
            if (TraceTileInfos[i].ID == null) return std;
            // Each entry carries its own badge, unlike the primary tile, whose count lives on its
            // manager.
            std.Count = TraceTileInfos[i].Count;
            if (TraceTileInfos[i].Title != null)
                std.Title = TraceTileInfos[i].Title;
            if (TraceTileInfos[i].BackgroundImage != null)
                std.BackgroundImage = new Uri(TraceTileInfos[i].BackgroundImage, UriKind.Relative);
            if (TraceTileInfos[i].BackTitle != null)
                std.BackTitle = TraceTileInfos[i].BackTitle;
            if (TraceTileInfos[i].BackBackgroundImage != null)
                std.BackBackgroundImage = new Uri(TraceTileInfos[i].BackBackgroundImage, UriKind.Relative);
            if (TraceTileInfos[i].BackContent != null)
                std.BackContent = TraceTileInfos[i].BackContent;
            return std;
        }

        public StandardTileData GetTileData(TraceTileInfo info)
        {
            // An entry not in the list gives null, which TileManager treats as nothing to update.
            if (TraceTileInfos.Contains(info))
            {
                return GetTileData(TraceTileInfos.IndexOf(info));
            }
            else
            {
                return null;
            }
        }

        public StandardTileData GetTileData(string tid)
        {
            // Uses the first entry with this Tid and returns null when none matches.
            TraceTileInfo info = TraceTileInfos.FirstOrDefault(x => x.Tid == tid);
            if (info != null)
            {
                return GetTileData(info);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// args[0] must be present. The Trace and Trade branches differ only in how UpdateTileInfo
        /// fills the new entry, and any other type returns null.
        /// </summary>
        public TileInfo Add(object obj, string[] args)
        {
            if (obj.GetType() == typeof(Trace))
            {
                Trace trc = (Trace)obj;
                TraceTileInfo tti = new TraceTileInfo();
                tti.SellerNick = args[0];
                tti.Tid = trc.Tid.ToString();
                // The entry is not yet in the list here, so UpdateTileInfo does not save; the Save
                // below writes it.
                UpdateTileInfo(tti, trc, args);
                TraceTileInfos.Add(tti);
                Save();
                return tti;
            }
            else if (obj.GetType() == typeof(Trade))
            {
                Trade trd = (Trade)obj;
                TraceTileInfo tti = new TraceTileInfo();
                tti.SellerNick = args[0];
                tti.Tid = trd.Tid.ToString();
                UpdateTileInfo(tti, trd, args);
                TraceTileInfos.Add(tti);
                Save();
                return tti;
            }
            return null;
        }

        public void UpdateTileInfo(TileInfo ti, object obj, string[] args)
        {
            if (obj.GetType() == typeof(Trace))
            {
                List<TransitStepInfo> trl = ((Trace)obj).TraceList;
                ti.ID = TileManager.IDFormat(obj);
                ti.BackContent = trl[trl.Count - 1].StatusDesc;
                // The back title is the newest step's StatusTime without its first five
                // characters. A string shorter than five throws, and one of exactly five gives an
                // empty title.
                ti.BackTitle = trl[trl.Count - 1].StatusTime.Substring(5);
            }
            if (obj.GetType() == typeof(Trade))
            {
                ti.ID = TileManager.IDFormat(obj);
                // A Trade has no transit steps, so the back side starts blank while the ID already
                // matches later Trace updates.
                ti.BackContent = "";
                ti.BackTitle = "";
            }
            // Only entries already in the list are saved; a detached entry is changed in memory
            // only.
            if (ti.GetType() == typeof(TraceTileInfo) && TraceTileInfos.Contains((TraceTileInfo)ti))
            {
                Save();
            }
        }

        public void ClearTileInfoCount(string tid)
        {
            // An unknown Tid does nothing and writes nothing.
            TraceTileInfo info = TraceTileInfos.FirstOrDefault(x => x.Tid == tid);
            if (info != null)
            {
                info.Count = 0;
                Save();
            }
        }

        /// <summary>
        /// The named mutex serialises writes to the file with any other holder of the same name,
        /// such as the background agent. It is released even when the helper throws.
        /// </summary>
        public void Save()
        {
            MutexManager.TraceTileInfoMutex.WaitOne();
            try
            {
                IsolatedStorageHelper.Save(this, "TraceTileInfo.txt");
            }
            finally
            {
                MutexManager.TraceTileInfoMutex.ReleaseMutex();
            }
        }

        public void Clear()
        {
            TraceTileInfos = new List<TraceTileInfo>() { };
            Save();
        }

        public void Delete(TraceTileInfo tti)
        {
            // The list is saved even when the entry was absent.
            if (TraceTileInfos.Contains(tti))
            {
                TraceTileInfos.Remove(tti);
            }
            Save();
        }
    }
}
