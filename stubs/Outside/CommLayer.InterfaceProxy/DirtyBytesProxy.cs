// Stand-in for the outside CommLayer.InterfaceProxy.DirtyBytesProxy: sets the memory-bank write
// flags of a node. It records what it was given (per node address), so a test can see it.
using System.Collections.Generic;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;

namespace CommLayer.InterfaceProxy
{
    public class DirtyBytesProxy
    {
        private static readonly Dictionary<int, (List<ushort> Readable, List<ushort> Writable)> _flags =
            new Dictionary<int, (List<ushort>, List<ushort>)>();

        private readonly ICommunicationManager _commManager;

        public DirtyBytesProxy(ICommunicationManager commManager)
        {
            _commManager = commManager;
        }

        /// <summary>What SetMemorybanksToWrite last stored for each node address.</summary>
        public static IReadOnlyDictionary<int, (List<ushort> Readable, List<ushort> Writable)> Flags => _flags;

        public bool DirtyBytesSupported(NetworkNode node)
        {
            return _commManager != null && node?.Address != null;
        }

        public Result SetMemorybanksToWrite(NetworkNode node, List<ushort> readableMemoryBanks, List<ushort> writableMemoryBanks)
        {
            if (_commManager == null || node?.Address == null) return Result.CommunicationLayerFailure;
            lock (_flags)
            {
                _flags[node.Address.Value] = (new List<ushort>(readableMemoryBanks ?? new List<ushort>()),
                    new List<ushort>(writableMemoryBanks ?? new List<ushort>()));
            }
            return Result.Success;
        }
    }
}
