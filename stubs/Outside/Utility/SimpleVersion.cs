// Stand-in for the outside Utility.SimpleVersion: a four-part version number.
namespace Utility
{
    public class SimpleVersion
    {
        public SimpleVersion(int major, int minor, int micro, int update)
        {
            Major = major;
            Minor = minor;
            Micro = micro;
            Update = update;
        }

        public int Major { get; set; }
        public int Minor { get; set; }
        public int Micro { get; set; }
        public int Update { get; set; }

        public override string ToString()
        {
            return Major + "." + Minor + "." + Micro + "." + Update;
        }
    }
}
