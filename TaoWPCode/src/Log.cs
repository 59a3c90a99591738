/*
 * A plain record that pairs a time stamp with a string and has no behaviour of its own.
 */
using System;

namespace TaoWPCode
{
    public class Log
    {
        public DateTime Time;
        public string Dec;
    }
}
