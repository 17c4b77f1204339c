using DriverDistributor.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Security.Principal;

namespace DriverDistributor.Common.Services
{
    public class PortManagerService : IPortManagerService
    {
        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool EnumPorts(string printer, uint dwLevel, IntPtr buffer, uint cbBuffer, ref uint pcbNeeded, ref uint pcReturned);

        public bool DoesKcoPortExist()
        {
            return GetKcoPort() != null;
        }

        public bool IsKcoPort(PortInfo port)
        {
            // Both descriptions are accepted for the same port name; GetKcoPort repeats this test
            // and the two must match.
            return port.Name == "KcoPort" && (port.Description == "Job Control Service Port" || port.Description == "Cloud Print and Scan Port");
        }

        public Task<int> AddNetworkPort(PortInfo portInfo)
        {
            // The WMI calls block, so they run on the thread pool; the returned 0 carries no
            // meaning.
            return Task.Run(() =>
            {
                if (portInfo.IsProtocolRAW)
                {
                    CustomAddTcpIpPortRAW(portInfo.Name, portInfo.PortName, portInfo.PortNumber);
                }
                else
                {
                    CustomAddTcpIpPortLPR(portInfo.Name, portInfo.PortName, portInfo.QueueName, portInfo.IsByteCounting);
                }
                return 0;
            });
        }

        public void CustomAddTcpIpPortRAW(string printerName, string portName, int portNumber)
        {
            // Win32_TCPIPPrinterPort: Name is the port name and HostAddress the printer address,
            // which the PortInfo model calls Name.
            using (ManagementClass c = new ManagementClass("Win32_TCPIPPrinterPort"))
            {
                c.Get();
                ManagementObject newPort = c.CreateInstance();
                newPort["Name"] = portName;
                newPort["HostAddress"] = printerName;
                // Protocol 1 is RAW, sent to the given port number; GetInstalledPorts reads 1 back
                // as RAW.
                newPort["Protocol"] = 1;
                newPort["PortNumber"] = portNumber;
                newPort["SNMPEnabled"] = true;
                newPort["SNMPCommunity"] = "public";
                newPort["SNMPDevIndex"] = 1;
                newPort.Put();

            }
        }

        public void CustomAddTcpIpPortLPR(string printerName, string portName, string queueName, bool isByteCounting)
        {
            using (ManagementClass c = new ManagementClass("Win32_TCPIPPrinterPort"))
            {
                c.Get();
                ManagementObject newPort = c.CreateInstance();
                newPort["Name"] = portName;
                newPort["HostAddress"] = printerName;
                // Protocol 2 is LPR, which always uses port 515 and needs a queue name.
                newPort["Protocol"] = 2;
                newPort["Queue"] = queueName;
                newPort["ByteCount"] = isByteCounting;
                newPort["PortNumber"] = 515;
                newPort["SNMPEnabled"] = true;
                newPort["SNMPCommunity"] = "public";
                newPort["SNMPDevIndex"] = 1;
                newPort.Put();

            }
        }

        public IList<PortInfo> GetInstalledPorts()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_TCPIPPrinterPort");
            var results = searcher.Get();
            var ports = new List<PortInfo>();
            // The job-control port is not a TCP/IP port, so it comes from EnumPorts and is added
            // ahead of the WMI results.
            var kcoPort = GetKcoPort();
            if (kcoPort != null)
            {
                ports.Add(kcoPort);
            }
            foreach (var port in results)
            {
                ports.Add(new PortInfo
                {
                    Name = (string)port.Properties["HostAddress"].Value,
                    Description = (string)port.Properties["Description"].Value,
                    PortName = (string)port.Properties["Name"].Value,
                    PortNumber = Convert.ToInt32(port.Properties["PortNumber"].Value),
                    QueueName = (string)port.Properties["Queue"].Value,
                    IsByteCounting = port.Properties["ByteCount"].Value != null ? (bool)port.Properties["ByteCount"].Value : false,
                    IsProtocolRAW = Convert.ToInt32(port.Properties["Protocol"].Value) == 1,
                });
            }
            results.Dispose();
            searcher.Dispose();
            // Sorted by port name so the job-control port is not always first.
            return ports.OrderBy(c => c.PortName).ToList();
        }

        public PortInfo GetKcoPort()
        {
            UInt32 cbNeeded = 0;
            UInt32 cbReturned = 0;
            // A first call with no buffer only asks for the size; success would mean there is
            // nothing to size, so it is treated as an error.
            if (EnumPorts(null, 2, IntPtr.Zero, 0, ref cbNeeded, ref cbReturned))
            {
                throw new System.Exception("EnumPorts should fail!");
            }

            Int32 rc = Marshal.GetLastWin32Error();
            // 122 is ERROR_INSUFFICIENT_BUFFER, the only expected failure; any other code is
            // raised.
            if (rc != 122)
            {
                throw new Win32Exception(rc);
            }

            // Freed after the entries are read, or before the throw when the second call fails.
            IntPtr pPorts = Marshal.AllocHGlobal((int)cbNeeded);
            if (EnumPorts(null, 2, pPorts, cbNeeded, ref cbNeeded, ref cbReturned))
            {
                IntPtr ptr = pPorts;
                PORT_INFO_2[] pi = new PORT_INFO_2[cbReturned];
                for (int i = 0; i < cbReturned; i++)
                {
                    pi[i] = (PORT_INFO_2)Marshal.PtrToStructure(ptr, typeof(PORT_INFO_2));
                    // Each entry is the struct size apart, and the pointer is advanced with the
                    // integer width of the platform.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        ptr = new IntPtr(ptr.ToInt64() + Marshal.SizeOf(typeof(PORT_INFO_2)));

                    }
                    else
                    {
                        ptr = new IntPtr(ptr.ToInt32() + Marshal.SizeOf(typeof(PORT_INFO_2)));
                    }
                }
                Marshal.FreeHGlobal(pPorts);
                return (from p in pi.Select(c => new PortInfo { Name = c.PPortName, PortName = c.PPortName, Description = c.PDescription }).ToList() where p.Name == "KcoPort" && (p.Description == "Job Control Service Port" || p.Description == "Cloud Print and Scan Port") select p).FirstOrDefault();
            }
            else
            {
                int error = Marshal.GetLastWin32Error();
                Marshal.FreeHGlobal(pPorts);
                throw new Win32Exception(error);
            }
        }


        public bool IsPortInstalled(PortInfo port)
        {
            // A port matches only on both host address and port name.
            return GetInstalledPorts().Any(a => a.Name == port.Name && a.PortName == port.PortName);
        }

        public void DeletePort(PortInfo port)
        {
            if (IsPortInstalled(port))
            {
                using (ManagementClass c = new ManagementClass("Win32_TCPIPPrinterPort"))
                {
                    c.Get();
                    // The existing port is bound by its key path, since WMI deletes only an
                    // object that has one.
                    ManagementObject selectedPort = new ManagementObject(c.Scope, new ManagementPath("Win32_TCPIPPrinterPort.Name='" + port.PortName + "'"), null);
                    selectedPort.Delete();
                }
            }
        }

        /// <summary>
        /// Corresponds to the PORT_INFO_2 structure. This structure contains information about a specified port.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PORT_INFO_2
        {
            /// <summary>
            /// The name of the port. An example of a port name is "LPT1:".
            /// </summary>
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PPortName;
            /// <summary>
            /// The name of the language monitor associated with the port. 
            /// For information about language monitors, see the Microsoft Windows SDK documentation.
            /// </summary>
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PMonitorName;
            /// <summary>
            /// The description of the port. An example of a description is "Local Port".
            /// Windows Server 2003 and Windows XP:  For USB ports, this member points to a 
            /// multi-string (REG_MULTI_SZ) buffer containing a description string of the stallation (like "USB (DOT4)")
            /// </summary>
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PDescription;
            /// <summary>
            /// The type of port. Constants that identify the access status (read, write, redirected, and network-attached) 
            /// of a port can be combined in a similar manner.
            /// </summary>
            public PortType FPortType;
            /// <summary>
            /// Reserved; do not use.
            /// </summary>
            internal uint Reserved;
        }

        /// <summary>
        /// Specifies the type of port. Constants that identify the access status (read, write, redirected, 
        /// and network-attached) of a port can be combined in a similar manner.
        /// </summary>
        [Flags]
        public enum PortType
        {
            /// <summary>
            /// The port is an output port to which the application can write data.
            /// </summary>
            Write = 0x0001,
            /// <summary>
            /// The port is an input port from which the application can read data.
            /// </summary>
            Read = 0x0002,
            /// <summary>
            /// The port is a remote printer port that is redirected to a local port.
            /// </summary>
            Redirected = 0x0004,
            /// <summary>
            /// The port is a print device attached directly to the network. 
            /// </summary>
            NetAttached = 0x0008
        }
    }
}
