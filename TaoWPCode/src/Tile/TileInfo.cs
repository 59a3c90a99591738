/*
 * Describes one live tile's front and back text, images and badge count as plain settable
 * properties that XmlSerializer can store. GetTileData copies the non-null fields into
 * StandardTileData and treats a missing ID as an empty tile. XmlInclude tags the subclass, so a
 * TraceTileInfo can be serialised where a TileInfo is declared. PriceTileInfo adds nothing to the
 * base.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;
using System.Xml.Serialization;

namespace TaoWPCode.Tile
{
    /// <summary>
    /// Without this attribute, XmlSerializer rejects a TraceTileInfo held in a TileInfo-typed
    /// property such as MainTileInfoManager.CurrentTileInfo.
    /// </summary>
    [XmlInclude(typeof(TraceTileInfo))]
    public class TileInfo
    {
        public string ID
        {
            get; 
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public int Count
        {
            get;
            set;
        }

        public string BackgroundImage
        {
            get;
            set;
        }

        public string BackTitle
        {
            get;
            set;
        }

        public string BackBackgroundImage
        {
            get;
            set;
        }

        public string BackContent
        {
            get;
            set;
        }

        public TileInfo() { }

        public virtual StandardTileData GetTileData()
        {
            StandardTileData std = new StandardTileData();
            // With no ID the data stays empty, so count, text and images are all left unset.
            if (ID == null) return std;
            if (Title != null)
                std.Title = Title;
            std.Count = Count;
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
    }

    public class PriceTileInfo : TileInfo
    {
        public PriceTileInfo() { }
    }
}
