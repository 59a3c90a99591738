/*
 * Tile data that adds a seller nick and a Tid.
 */
namespace TaoWPCode.Tile
{
    public class TraceTileInfo : TileInfo
    {
        public string SellerNick { get; set; }
        public string Tid { get; set; }
    }
}
