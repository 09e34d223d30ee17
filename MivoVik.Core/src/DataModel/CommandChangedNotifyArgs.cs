/*
 * Event data carrying a serial number together with counts of executed and not yet executed
 * commands.
 */
using System;

namespace MivoVik.Core.DataModel
{
    public class CommandChangedNotifyArgs : EventArgs
    {
        public int SerialNumber { get; set; }
        public int NonExecutedCount { get; set; }
        
        public int ExecutedCount { get; set; }
        
    }
}
