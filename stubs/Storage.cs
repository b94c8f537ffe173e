// Stand-in for Microsoft.Xna.Framework.Storage, the Xbox storage device, which MonoGame does not have.
// The device is always connected; a container is a real folder under the user's local application
// data folder (MechFish/<container name>), created when missing.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }
    }

    public class StorageContainer : IDisposable
    {
        public string Path;

        public StorageContainer(string titleName)
        {
            Path = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                "MechFish", titleName);
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
        }
    }
}
