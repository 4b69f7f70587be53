/*
 * Checks RawRead against a temporary file read as a device: it must hand back fixed-size blocks in
 * order and then null, and refuse a path that doesn't exist.
 */
using System.IO;
using System.Linq;
using PhotoReader;
using PhotoRecoverVars;
using Xunit;

public class RawReadTests
{
    [Fact]
    public void ReadsAFileInBlocksOfReadSizeUntilNull()
    {
        string file = Path.GetTempFileName();
        byte[] content = new byte[1300];
        // Bytes run from 1 to 251 and are never 0, so the zero padding of the final block can't be
        // confused with file data.
        for (int i = 0; i < content.Length; i++)
            content[i] = (byte)(i % 251 + 1);
        File.WriteAllBytes(file, content);
        int readSize = new PhotoRecoverVariables().readSize;
        RawRead reader = new RawRead();

        // Three blocks, the last holding the file's final 276 bytes then zeros.
        byte[] expected = new byte[3 * readSize];
        content.CopyTo(expected, 0);
        Assert.True(reader.initialiseDevice(file, content.Length));
        for (int block = 0; block < 3; block++)
            Assert.Equal(expected.Skip(block * readSize).Take(readSize), reader.readThread(readSize));
        // Null after the third block marks the end of the device.
        Assert.Null(reader.readThread(readSize));
        reader.Dispose();
        File.Delete(file);
    }

    [Fact]
    public void InitialiseFailsForAMissingDevice()
    {
        Assert.False(new RawRead().initialiseDevice(Path.Combine(Path.GetTempPath(), "no-such-card.img"), 1000));
    }
}
