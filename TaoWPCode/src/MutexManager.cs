/*
 * Holds named mutexes, each created without initial ownership. Every holder of the same name, in
 * this process or another, waits on one lock per resource.
 */
using System.Threading;

namespace TaoWPCode
{
    public class MutexManager
    {
        public static Mutex MainTileInfoMutex = new Mutex(false, "MainTileInfoMutex");
        public static Mutex TraceTileInfoMutex = new Mutex(false, "TraceTileInfoMutex");
        public static Mutex PriceTileInfoMutex = new Mutex(false, "PriceTileInfoMutex");
        public static Mutex BackgroundLogMutex = new Mutex(false, "BackgroundLogMutex");
    }
}
