using Microsoft.Phone.Shell;

namespace TaoWPCode.Tile
{
    /// <summary>
    /// 保存当前磁贴的信息，用来构建是否需要更新。
    /// </summary>
    internal interface ITileInfoManager
    {
        /// <summary>
        /// 获取第i个磁贴数据。
        /// </summary>
        StandardTileData GetTileData(int i);

        /// <summary>
        /// 添加一个tr到此管理器，如果找到可以创建磁贴的对象，则返回此对象。
        /// </summary>
        TileInfo Add(object tr, string[] args);

        /// <summary>
        /// 向该管理器添加对象，并构建磁贴信息。
        /// </summary>
        void UpdateTileInfo(TileInfo ti, object obj, string[] args);

        /// <summary>
        /// 持久化管理器的数据，并更新近期商品磁贴。
        /// </summary>
        void Save();

        /// <summary>
        /// 清集当前管理器。
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// Kinds of start-screen tile.
    /// </summary>
    public enum TileKind
    {
        Main,
        Trace,
        Price,
    }
}
