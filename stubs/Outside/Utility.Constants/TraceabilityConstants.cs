// Stand-in for the outside Utility.Constants.TraceabilityConstants: the traceability bank layout.
namespace Utility.Constants
{
    public static class TraceabilityConstants
    {
        public const int USER_ID_LENGTH = 5;
        public const int RECORD1_PROGRAMMER_ID_ADDRESS = 0x09;
        public const int RECORD2_PROGRAMMER_ID_ADDRESS = 0x15;
        public const int RECORD3_PROGRAMMER_ID_ADDRESS = 0x21;
        public const int MAX_TIMESTAMP = 0xFFFFFF;
    }
}
