// Stand-in for the outside CommLayer communication manager. No device is rebuilt: per node address
// it keeps a set of memory banks (bank number -> bytes, growing as needed). A read answers the
// stored bytes of the range asked, a write stores them, a command stores its parameter bytes and
// command byte in the bank; writes and commands are then handed to the MemoryWritten /
// CommandExecuted listeners (a stand-in device acts on them there). Script steps wait in a job
// queue and run, in order, when ProcessQueue is called (as replies from a device would arrive
// later); memory-bank calls themselves are immediate.
using System;
using System.Collections.Generic;
using CommLayerInterface;
using NetworkLayout;

namespace CommLayer
{
    public enum CommType
    {
        StandardCommType = 0,
    }

    public interface ICommunicationLayer
    {
    }

    public interface ICommunicationManager
    {
        CommType CurrentCommType { get; }

        /// <summary>Reads len bytes from addr of a bank of the node.</summary>
        CommunicationMessage ReadMemoryBank(ushort memoryBank, byte addr, byte len, NetworkNode node);

        /// <summary>Writes the bytes at addr of a bank of the node; false when the node does not answer.</summary>
        bool WriteMemoryBank(ushort memoryBank, byte addr, byte[] data, NetworkNode node);

        /// <summary>Sends a command with its parameter bytes to a bank of the node.</summary>
        bool WriteCommandEntry(ushort memoryBank, byte command, byte[] parameters, NetworkNode node);

        bool UnlockMemoryBank(ushort memoryBank, NetworkNode node);

        bool LockMemoryBank(ushort memoryBank, NetworkNode node);

        /// <summary>Queues a job (a script step); it runs when the queue is processed.</summary>
        void QueueJob(Action job);
    }

    /// <summary>A command a node received: its bank, command byte and parameter bytes.</summary>
    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(NetworkNode node, ushort memoryBank, byte command, byte[] parameters)
        {
            Node = node;
            MemoryBank = memoryBank;
            Command = command;
            Parameters = parameters;
        }

        public NetworkNode Node { get; }
        public ushort MemoryBank { get; }
        public byte Command { get; }
        public byte[] Parameters { get; }
    }

    /// <summary>A write a node received: its bank and start address.</summary>
    public class MemoryWrittenEventArgs : EventArgs
    {
        public MemoryWrittenEventArgs(NetworkNode node, ushort memoryBank, byte addr)
        {
            Node = node;
            MemoryBank = memoryBank;
            Addr = addr;
        }

        public NetworkNode Node { get; }
        public ushort MemoryBank { get; }
        public byte Addr { get; }
    }

    public class CommunicationManager : ICommunicationManager, ICommunicationLayer
    {
        /// <summary>Where a command's parameter bytes start in its bank.</summary>
        public const byte COMMAND_PARAMETERS_ADDRESS = 0x04;

        /// <summary>Where a command's byte goes in its bank; its checksum follows.</summary>
        public const byte COMMAND_ADDRESS = 0x0C;

        private static readonly CommunicationManager _instance = new CommunicationManager();

        private readonly Dictionary<int, Dictionary<ushort, byte[]>> _nodes = new Dictionary<int, Dictionary<ushort, byte[]>>();
        private readonly object _lock = new object();
        private readonly Queue<Action> _jobs = new Queue<Action>();

        public static CommunicationManager Instance => _instance;

        public CommType CurrentCommType { get; set; } = CommType.StandardCommType;

        /// <summary>Addresses of nodes that do not answer: their reads and writes fail.</summary>
        public HashSet<int> MissingNodes { get; } = new HashSet<int>();

        /// <summary>Raised after a command was stored in its bank; a stand-in device acts on it here.</summary>
        public event EventHandler<CommandEventArgs> CommandExecuted;

        /// <summary>Raised after a script's write was stored in its bank; a stand-in device acts on it here.</summary>
        public event EventHandler<MemoryWrittenEventArgs> MemoryWritten;

        public void QueueJob(Action job)
        {
            lock (_jobs) _jobs.Enqueue(job);
        }

        /// <summary>
        /// Runs the queued jobs in order on the calling thread, including jobs queued while it runs
        /// (a completion that starts the next read), until the queue is empty. Returns how many ran.
        /// </summary>
        public int ProcessQueue()
        {
            int count = 0;
            while (true)
            {
                Action job;
                lock (_jobs)
                {
                    if (_jobs.Count == 0) return count;
                    job = _jobs.Dequeue();
                }
                job();
                count++;
            }
        }

        /// <summary>
        /// Processes the queue on the calling thread until done() is true (checked after each pass)
        /// or the time is up; between passes it waits briefly for jobs queued by other threads.
        /// Returns done().
        /// </summary>
        public bool ProcessUntil(Func<bool> done, int timeoutMilliseconds = 10000)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                ProcessQueue();
                if (done()) return true;
                if (clock.ElapsedMilliseconds >= timeoutMilliseconds) return done();
                System.Threading.Thread.Sleep(5);
            }
        }

        /// <summary>Forgets all banks of all nodes and the missing nodes.</summary>
        public void Clear()
        {
            lock (_lock)
            {
                _nodes.Clear();
                MissingNodes.Clear();
                lock (_jobs) _jobs.Clear();
            }
        }

        /// <summary>Stores bytes at addr of a bank of the node at this address (for seeding a test).</summary>
        public void SetBytes(int nodeAddress, ushort memoryBank, int addr, params byte[] data)
        {
            lock (_lock)
            {
                byte[] bank = GetBank(nodeAddress, memoryBank, addr + data.Length);
                Array.Copy(data, 0, bank, addr, data.Length);
            }
        }

        /// <summary>The bytes stored at addr of a bank of the node (zero where nothing was written).</summary>
        public byte[] GetBytes(int nodeAddress, ushort memoryBank, int addr, int len)
        {
            lock (_lock)
            {
                byte[] bank = GetBank(nodeAddress, memoryBank, addr + len);
                byte[] result = new byte[len];
                Array.Copy(bank, addr, result, 0, len);
                return result;
            }
        }

        public CommunicationMessage ReadMemoryBank(ushort memoryBank, byte addr, byte len, NetworkNode node)
        {
            var message = new CommunicationMessage { Addr = addr, Node = node };
            if (IsMissing(node))
            {
                message.Success = false;
                message.Data = new byte[0];
                return message;
            }
            message.Data = GetBytes(node.Address.Value, memoryBank, addr, len);
            return message;
        }

        public bool WriteMemoryBank(ushort memoryBank, byte addr, byte[] data, NetworkNode node)
        {
            if (IsMissing(node)) return false;
            SetBytes(node.Address.Value, memoryBank, addr, data);
            MemoryWritten?.Invoke(this, new MemoryWrittenEventArgs(node, memoryBank, addr));
            return true;
        }

        public bool WriteCommandEntry(ushort memoryBank, byte command, byte[] parameters, NetworkNode node)
        {
            if (IsMissing(node)) return false;
            byte[] parameterBytes = parameters ?? new byte[0];
            SetBytes(node.Address.Value, memoryBank, COMMAND_PARAMETERS_ADDRESS, parameterBytes);
            SetBytes(node.Address.Value, memoryBank, COMMAND_ADDRESS, command,
                Utility.Calculation.CalculateCheckSum(parameterBytes, new[] { command }));
            CommandExecuted?.Invoke(this, new CommandEventArgs(node, memoryBank, command, parameterBytes));
            return true;
        }

        public bool UnlockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            return !IsMissing(node);
        }

        public bool LockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            return !IsMissing(node);
        }

        private bool IsMissing(NetworkNode node)
        {
            lock (_lock)
            {
                return node == null || node.Address == null || MissingNodes.Contains(node.Address.Value);
            }
        }

        private byte[] GetBank(int nodeAddress, ushort memoryBank, int minimumLength)
        {
            if (!_nodes.TryGetValue(nodeAddress, out Dictionary<ushort, byte[]> banks))
            {
                banks = new Dictionary<ushort, byte[]>();
                _nodes[nodeAddress] = banks;
            }
            if (!banks.TryGetValue(memoryBank, out byte[] bank) || bank.Length < minimumLength)
            {
                byte[] grown = new byte[Math.Max(minimumLength, bank == null ? 0 : bank.Length)];
                if (bank != null) Array.Copy(bank, grown, bank.Length);
                banks[memoryBank] = grown;
                bank = grown;
            }
            return bank;
        }
    }
}
