/*
 * Watches one existing file for deletion or renaming and forwards each event to a caller-supplied
 * callback as old path, new path and change type. Run must be given the path of an existing file;
 * otherwise no watcher is created and nothing is reported. Dispose and the finalizer both stop
 * events and release the watcher.
 */
using System;
using System.IO;

namespace PDFConverter.Helper
{
    public class FileListenerServer : IDisposable
    {
        FileSystemWatcher watcher;

        public Action<string, string, WatcherChangeTypes> FileStatusChange;
        ~FileListenerServer()
        {
            if (watcher != null)
            { 
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }            
        }

        public void Run(string path, Action<string, string,WatcherChangeTypes> fileStatusChange)
        {
            FileStatusChange = fileStatusChange;
            if (File.Exists(path))
            {
                var directoryPath = Path.GetDirectoryName(path);
                var fileName = Path.GetFileName(path);
                watcher = new FileSystemWatcher();
                watcher.Path = directoryPath;
                // The filter is the bare file name, and because subdirectories are included, files
                // with the same name in nested folders also raise events.
                watcher.Filter = fileName;
                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size;
                watcher.IncludeSubdirectories = true;

                watcher.Deleted += FileSystemWatcher_Deleted;
                watcher.Renamed += FileSystemWatcher_Renamed;

                watcher.EnableRaisingEvents = true;

                Console.WriteLine("开始监控文件变化");
            }
        }


        void FileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            Console.WriteLine("重命名: OldPath:{0} NewPath:{1} OldFileName{2} NewFileName:{3}", e.OldFullPath,e.FullPath,e.OldName, e.Name);
            // Renames pass the previous and current full paths, which lets the caller follow the
            // file to its new name.
            FileStatusChange?.Invoke(e.OldFullPath, e.FullPath, e.ChangeType);
        }

        void FileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            Console.WriteLine("删除:" + e.ChangeType.ToString() +";"+ e.FullPath+";"+e.Name);
            // For deletions the full path is passed as both old and new path, so one callback
            // signature serves both events.
            FileStatusChange?.Invoke(e.FullPath, e.FullPath, e.ChangeType);
        }

        void FileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            Console.WriteLine("变更:" + e.ChangeType.ToString() + ";" + e.FullPath + ";" + e.Name);
            FileStatusChange?.Invoke(e.FullPath, e.FullPath,e.ChangeType);
        }

        void FileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            Console.WriteLine("新增:" + e.ChangeType.ToString() + ";" + e.FullPath + ";" + e.Name);
        }

        public void Dispose()
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
        }
    }
}
