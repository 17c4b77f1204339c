/*
 * Plain holder for one port's settings, with no JSON attributes and no validation.
 */
using Newtonsoft.Json;

namespace DriverDistributor.Common.Models
{
    public class PortInfo
    {
        private string name;
        private string description;
        private string portName;
        /// <summary>
        /// The RAW protocol flag, port number, queue name and byte counting flag are kept side by
        /// side. Nothing here links them, so callers decide which ones apply.
        /// </summary>
        private bool isProtocolRAW;
        private int portNumber;
        private string queueName;
        private bool isByteCounting;

        public string Name { get => name; set => name = value; }
        public string Description { get => description; set => description = value; }

        public string PortName { get => portName; set => portName = value; }
        public bool IsProtocolRAW { get => isProtocolRAW; set => isProtocolRAW = value; }
        public int PortNumber { get => portNumber; set => portNumber = value; }

        public string QueueName { get => queueName; set => queueName = value; }

        public bool IsByteCounting { get => isByteCounting; set => isByteCounting = value; }

    }
}
