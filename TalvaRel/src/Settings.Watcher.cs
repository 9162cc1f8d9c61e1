/*
 * Holds the file watcher, last loaded write time and change event.
 */
using System;
using System.IO;
namespace TalvaRel
{
    partial class Settings
    {
        FileSystemWatcher watchFile;
        DateTime lastWriteTime;
        public event FileSystemEventHandler Changed;
    }
}
