/*
 * Command-line entry point that either reads a file block by block through RawRead and reports the
 * counts, or runs one update check and shows the pop-up. Exit codes are 0 for success, 1 for a
 * failed read or check, and 2 for bad arguments.
 */
using System;
using System.IO;
using MivaDex.Updater;
using PhotoReader;
using PhotoRecoverVars;

namespace Example
{
    /// <summary>
    /// Example.exe read FILE: reads FILE block by block as a device.
    /// Example.exe update URL APPLICATION MAJOR MINOR PATCH: asks the update server for a newer version.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The update pop-up is a Windows Forms window holding a WebBrowser, which needs a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "read")
                return Read(args[1]);
            if (args.Length == 6 && args[0] == "update")
                return Update(args[1], args[2], int.Parse(args[3]), int.Parse(args[4]), int.Parse(args[5]));
            Console.WriteLine("usage: Example.exe read FILE | update URL APPLICATION MAJOR MINOR PATCH");
            return 2;
        }

        static int Read(string file)
        {
            PhotoRecoverVariables vars = new PhotoRecoverVariables();
            DiskGeometry disk = new DiskGeometry();
            disk.device = file;
            disk.volume = Path.GetFileName(file);
            // A missing file gets size 0; initialiseDevice is then expected to fail, and Read
            // returns 1.
            disk.size = File.Exists(file) ? new FileInfo(file).Length : 0;

            RawRead reader = new RawRead();
            if (!reader.initialiseDevice(disk.device, disk.size))
            {
                Console.WriteLine(vars.ERROR_rawInitTitle + ": " + vars.ERROR_rawInit);
                return 1;
            }
            long blocks = 0, bytes = 0;
            for (byte[] block = reader.readThread(vars.readSize); block != null; block = reader.readThread(vars.readSize))
            {
                blocks++;
                // The last block is padded with zeros to readSize.
                bytes += Math.Min(block.Length, disk.size - bytes);
            }
            reader.Dispose();
            Console.WriteLine(disk.volume + ": " + blocks + " blocks, " + bytes + " bytes read");
            return 0;
        }

        static int Update(string url, string application, int major, int minor, int patch)
        {
            Updater updater = new Updater(application, url, major, minor, patch);
            updater.SetGuid(Guid.NewGuid().ToString());
            if (!updater.CheckUpdatePost())
            {
                Console.WriteLine("The update check failed.");
                return 1;
            }
            if (!updater.ValidateUpdate())
                Console.WriteLine("No update.");
            else if (updater.DisplayUpdatePopUp())
                Console.WriteLine(updater.GetUpdate());
            // Declining the update in the pop-up prints nothing and still returns 0.
            return 0;
        }
    }
}
