/*
 * Pairs a log file's name with its first entry time.
 */
using System;

namespace SMSTSLogParser
{
    class LogFileAttributes
    {
        public string FileName { get; set; }
        public DateTime FirstLogEntryTime { get; set; }
    }
}
