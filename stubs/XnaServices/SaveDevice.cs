// Stand-in for the Xbox save device (a storage device picked through the Guide, with one container
// per game), which MonoGame does not have. The device is a folder on this machine: one folder per
// container under the user's data folder, or under the folder named by the environment variable
// SAVE_DEVICE_ROOT. Choosing it needs no UI, so the prompt selects it on the next update. Loads and
// saves finish before they return.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public class SaveDevice : GameComponent
    {
        private bool _promptPending;

        public SaveDevice(Game game, string gameName)
            : base(game)
        {
            RootDirectory = Environment.GetEnvironmentVariable("SAVE_DEVICE_ROOT");
            if (string.IsNullOrEmpty(RootDirectory))
            {
                RootDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), gameName);
            }
        }

        /// <summary>
        /// Raised once the device has been chosen after PromptForDevice.
        /// </summary>
        public event EventHandler DeviceSelected;

        public string RootDirectory { get; private set; }

        public bool IsReady { get; private set; }

        public void PromptForDevice()
        {
            _promptPending = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (_promptPending)
            {
                _promptPending = false;
                IsReady = true;
                if (DeviceSelected != null)
                {
                    DeviceSelected(this, EventArgs.Empty);
                }
            }
            base.Update(gameTime);
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(GetPath(containerName, fileName));
        }

        public void SaveAsync(string containerName, string fileName, FileAction saveAction)
        {
            string path = GetPath(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                saveAction(stream);
            }
        }

        public void LoadAsync(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(GetPath(containerName, fileName)))
            {
                loadAction(stream);
            }
        }

        private string GetPath(string containerName, string fileName)
        {
            return Path.Combine(RootDirectory, containerName, fileName);
        }
    }
}
