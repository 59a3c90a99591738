// Stand-in for the Taobao gateway, sign-in service and picture server: starts Server on 127.0.0.1.
using System;
using System.IO;
using System.Threading;

namespace TaobaoServer
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the port (8090 unless given) and the data file (data.xml beside the program unless given).
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.xml");
            using (Server server = new Server(port, data))
            {
                server.Start();
                Console.WriteLine("Taobao stand-in server on http://127.0.0.1:" + port + "/ answering from " + data);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
