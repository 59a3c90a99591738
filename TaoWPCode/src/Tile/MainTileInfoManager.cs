/*
 * Holds the data behind the app's primary tile and stores it as XML in "MainTileInfo.txt". It
 * keeps one TraceTileInfo per tracked order, the entry currently shown and a badge count. Title,
 * the image properties and the back-side properties simply forward to the current entry. Get loads
 * the saved state or starts empty, and Add and UpdateTileInfo fill entries from a Trace. Each
 * method that changes state ends by saving the whole object under the main-tile mutex.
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
using System.IO.IsolatedStorage;

namespace TaoWPCode.Tile
{
    public class MainTileInfoManager : ITileInfoManager
    {
        /// <summary>
        /// XmlSerializer writes these public settable properties and rebuilds the object through
        /// the parameterless constructor.
        /// </summary>
        [XmlElement]
        public List<TraceTileInfo> TraceTileInfos
        {
            get; 
            set;
        }

        /// <summary>
        /// Declared as TileInfo but usually holds a TraceTileInfo, which TileInfo's XmlInclude lets
        /// the serializer write here.
        /// </summary>
        [XmlElement]
        public TileInfo CurrentTileInfo
        {
            get;
            set;
        }
        
        public string ID
        {
            get { return "MainTile"; }
        }

        [XmlElement]
        public int Count
        {
            get;
            set;
        }

        public string Title
        {
            get { return CurrentTileInfo.Title; }
        }

        public string BackgroundImage
        {
            get { return CurrentTileInfo.BackgroundImage; }
        }

        public string BackTitle
        {
            get { return CurrentTileInfo.BackTitle; }
        }

        public string BackBackgroundImage
        {
            get { return CurrentTileInfo.BackBackgroundImage; }
        }

        public string BackContent
        {
            get { return CurrentTileInfo.BackContent; }
        }

        public MainTileInfoManager()
        {
            TraceTileInfos = new List<TraceTileInfo>() { };
            CurrentTileInfo = new TileInfo();
            Count = 0;
        }
        public static MainTileInfoManager Get()
        {
            // Any result that is not a MainTileInfoManager, null included, falls back to an empty
            // manager.
            MainTileInfoManager ttim = IsolatedStorageHelper.Read("MainTileInfo.txt", typeof(MainTileInfoManager)) as MainTileInfoManager;
            if (ttim != null)
            {
                return ttim;
            }
            else
            {
                return new MainTileInfoManager();
            }
        }

        public StandardTileData GetTileData(int i)
        {
            StandardTileData std = new StandardTileData();
            if (ID == null) return std;
            // The badge comes from the manager's Count, not from the current entry's own Count.
            std.Count = Count;
            if (Title != null)
                std.Title = Title;
            if (BackgroundImage != null)
                std.BackgroundImage = new Uri(BackgroundImage, UriKind.Relative);
            if (BackTitle != null)
                std.BackTitle = BackTitle;
            if (BackBackgroundImage != null)
                std.BackBackgroundImage = new Uri(BackBackgroundImage, UriKind.Relative);
            if (BackContent != null)
                std.BackContent = BackContent;
            return std;
        }

        public StandardTileData GetTileData()
        {
            return GetTileData(1);
        }

        /// <summary>
        /// Only a Trace is accepted; any other object returns null and changes nothing. args[0]
        /// becomes the seller nick and args[1] the back title.
        /// </summary>
        public TileInfo Add(object obj, string[] args)
        {
            if (obj.GetType() == typeof(Trace))
            {
                Trace trc = (Trace)obj;
                TraceTileInfo tti = new TraceTileInfo();
                tti.SellerNick = args[0];
                tti.Tid = trc.Tid.ToString();
                // The entry is not yet in the list at this point, so UpdateTileInfo does not save.
                // The Save below stores the entry and CurrentTileInfo together.
                UpdateTileInfo(tti, trc, args);
                TraceTileInfos.Add(tti);
                CurrentTileInfo = tti;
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
                // The back content is the description of the last transit step, and an empty
                // TraceList throws here.
                ti.BackContent = trl[trl.Count - 1].StatusDesc;
                ti.BackTitle = args[1];
            }
            // Only entries already in the list are saved, so updating a detached entry changes
            // memory only.
            if (ti.GetType() == typeof(TraceTileInfo) && TraceTileInfos.Contains((TraceTileInfo)ti))
            {
                Save();
            }
        }

        /// <summary>
        /// Keeps only the entries whose Tid appears in tid, in the order of tid. For example,
        /// entries A, B, C with tid {C, A} become C, A. A Tid listed twice keeps its entry twice,
        /// and an empty tid drops every entry.
        /// </summary>
        public void CheckTrace(List<string> tid)
        {
            List<TraceTileInfo> ttil = new List<TraceTileInfo>() { };
            foreach (string id in tid)
            {
                foreach (TraceTileInfo tti in TraceTileInfos)
                {
                    if (tti.Tid == id)
                    {
                        ttil.Add(tti);
                    }
                }
            }
            // CurrentTileInfo is left unchanged even if its entry was dropped.
            TraceTileInfos = ttil;
            Save();
        }

        public void ClearTileInfoCount()
        {
            Count = 0;
            Save();
        }
        
        /// <summary>
        /// Same pattern as the trace store, under its own named mutex, which an exception while
        /// saving releases too.
        /// </summary>
        public void Save()
        {
            MutexManager.MainTileInfoMutex.WaitOne();
            try
            {
                IsolatedStorageHelper.Save(this, "MainTileInfo.txt");
            }
            finally
            {
                MutexManager.MainTileInfoMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns the manager to its constructor state and persists that.
        /// </summary>
        public void Clear()
        {
            TraceTileInfos = new List<TraceTileInfo>() { };
            CurrentTileInfo = new TileInfo();
            Count = 0;

            Save();
        }
    }
}
