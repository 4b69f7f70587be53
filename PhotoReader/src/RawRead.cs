using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace PhotoReader
{
    public class RawRead
    {
        #region Windows API
        /// <summary>
        /// 0x80000000 does not fit in an int, so unchecked makes the cast compile as the negative
        /// bit pattern.
        /// </summary>
        internal const int GENERIC_READ = unchecked((int)0x80000000);
        internal const int OPEN_EXISTING = 3;
        internal const int FILE_ATTRIBUTE_NORMAL = 0x80;
        private FileStream stream;
        private SafeFileHandle handle;
        private long deviceSize;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(string lpFileName,
            int dwDesiredAccess, int dwShareMode, IntPtr lpSecurityAttributes,
            uint dwCreationDisposition, uint dwFlagsAndAttributes, SafeFileHandle hTemplateFile);
        #endregion

        /// <summary>
        /// Given the name of the device to be read and the size of the device in bytes it will attempt to open the device and return true if the device has successfully opened, otherwise it will fail and return false.
        /// </summary>
        /// <param name="deviceName">Name or location of the device to be read</param>
        /// <param name="devSize">Known size of the device that is going to be read from</param>
        /// <returns>true if initialisation and opening of the device is successful, otherwise false</returns>
        public bool initialiseDevice(string deviceName, long devSize)
        {
            this.deviceSize = devSize;
            // Share mode 0 asks for exclusive access, so the open fails while another handle to
            // the device is open.
            handle = CreateFile(deviceName, GENERIC_READ, 0, IntPtr.Zero, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, new SafeFileHandle(IntPtr.Zero, true));

            if (handle.IsInvalid == false)
            {
                // The stream reads through the device handle.
                stream = new FileStream(handle, FileAccess.Read);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Called from a background worker, this method reads "readSize" bytes from the device stream, checks to make sure we are not exceeding the devices max size and fails should we try to read beyond, otherwise it returns readSize bytes from the device to be analysed/decompressed.
        /// </summary>
        /// <param name="readSize">Amount of bytes to be read from the device</param>
        /// <returns>byte[] containing "readSize" bytes read from the device</returns>
        public byte[] readThread(int readSize)
        {
            byte[] data = new byte[readSize];

            // Null means either the device was never opened or every byte up to deviceSize has
            // been handed out.
            if (stream == null || stream.Position >= deviceSize)
                return null;
            else if (stream.Position + readSize >= deviceSize)
            {
                // Only the remaining bytes are read, but the array keeps readSize length. With
                // deviceSize 1000, Position 900 and readSize 512, 100 bytes are read and indexes
                // 100 to 511 stay zero.
                stream.Read(data, 0, (int)(deviceSize - stream.Position));
            }//if not reaching end of device, read normal
            else
            try
            {
                stream.Read(data, 0, readSize);
            }
            catch (IOException)//be weary of Seek errors when reading from the device
            {
                // A failed read gives the same null as reaching the end of the device.
                return null;
            }

            return data;
        }

        /// <summary>
        /// Closes the SafeFileHandle and the Stream reads from the device before garbage collection
        /// Calls Stream.Close() and SafeFileHandle.Close inside this Dispose function to make sure they are both closed on the thread that opened them
        /// </summary>
        public void Dispose()
        {
            handle.Close();
            stream.Close();
        }
    }
}
