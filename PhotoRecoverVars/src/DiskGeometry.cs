/*
 * Holds a device's name, its volume and its size as a long.
 */
namespace PhotoRecoverVars
{
    public class DiskGeometry
    {
        public string device { get; set; }
        public string volume { get; set; }
        public long size { get; set; }
    }
}
