// Stand-in for Microsoft.Xna.Framework.Storage, which MonoGame does not have.
// A container is a real folder under the user's local application data (on Linux,
// $XDG_DATA_HOME or ~/.local/share), so saves survive a restart. The Begin calls complete at once.
using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDeviceNotConnectedException : Exception
    {
    }

    public sealed class StorageDevice
    {
        /// <summary>
        /// Always true in this stub, whereas in XNA it reports whether the storage device is still
        /// attached.
        /// </summary>
        public bool IsConnected { get { return true; } }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return new CompletedResult(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return new CompletedResult(new StorageContainer(Path.Combine(root, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }

        private sealed class CompletedResult : IAsyncResult
        {
            public CompletedResult(object value, AsyncCallback callback, object state)
            {
                Value = value;
                AsyncState = state;
                if (callback != null) callback(this);
            }

            public object Value { get; }
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(folder, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(folder, file), mode);
        }

        /// <summary>
        /// Does nothing in this stub; in XNA, disposing a container closes it and commits its
        /// changes.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
