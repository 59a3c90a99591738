/*
 * Creates or refreshes the start-screen tile that follows one trade's shipping trace. Tile info is
 * matched to the trade by its id. It is created from the trace or the trade, or refreshed from a
 * newer trace. A pinned tile is then matched by its navigation link and either created or updated
 * from that info.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Shell;
using TaoWPCode.Tile;
using System;
using API.Domain;

namespace TaoWPAppCode.Tile
{
    public enum TileKind
    {
        Main, Trace, Price
    }
    public class TileManager : TaoWPCode.Tile.TileManager
    {
        public static void AddOrUpdateTraceTile(Trade trade, Trace trace)
        {
            if (trade != null)
            {
                var traceInfo = TraceTileInfo.TraceTileInfos.FirstOrDefault(x => x.Tid == trade.Tid.ToString());
                // The seller nick and the first order's title become the tile text, so the trade
                // must carry at least one order.
                string[] titles = { trade.SellerNick, trade.Orders[0].Title };
                if (traceInfo == null)
                {
                    if (trace == null)
                    {
                        // With no trace, the info is built from the trade alone.
                        traceInfo = (TraceTileInfo)TraceTileInfo.Add(trade, titles);
                    }
                    else
                    {
                        traceInfo = (TraceTileInfo)TraceTileInfo.Add(trace, titles);
                    }
                }
                else
                {
                    // Existing info changes only when a trace is given and CheckTrace accepts it.
                    if (trace != null && CheckTrace(traceInfo, trace))
                        TraceTileInfo.UpdateTileInfo(traceInfo, trace, titles);
                }

                string uri = "/MyOrderPivotPage.xaml?" + BuildUri(trade);
                var shellTile = TraceTile.FirstOrDefault(x => x.NavigationUri.ToString().Contains(uri));
                if (shellTile == null)
                {
                    var data = TraceTileInfo.GetTileData(traceInfo);
                    if (data != null)
                    {
                        data.BackgroundImage = new Uri(trade.Orders[0].PicPath + "_200x200.jpg", UriKind.Absolute);
                        // A new tile shows the first order's 200x200 picture with a blank title
                        // and no count; updates apply only the info's tile data.
                        data.Title = " ";
                        data.Count = 0;
                        ShellTile.Create(new Uri(uri, UriKind.Relative), data);
                    }
                }
                else
                {
                    var data = TraceTileInfo.GetTileData(traceInfo);
                    if (data != null)
                    {
                        shellTile.Update(data);
                    }
                }
            }
        }
    }
}
