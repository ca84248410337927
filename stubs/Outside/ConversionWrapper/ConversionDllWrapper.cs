// Stand-in for the outside project-file decryption (ConversionWrapper.ConversionDllWrapper). The
// maker's cipher can't be had, so Convert gives its input back unchanged: an "encrypted" project
// file is read as the plain XML it holds.
namespace ConversionWrapper
{
    public static class ConversionDllWrapper
    {
        public static string Convert(string content, bool encrypt)
        {
            return content;
        }
    }
}
