/*
 * Holds one parsed log entry's text and timestamp.
 */
using System;

namespace SMSTSLogParser
{
    class LineText
    {
        public DateTime LogEntryTime { get; set; }
        public string LogEntry { get; set; }
    }
}
