using DriverDistributor.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DriverDistributor.Common.Services
{
    /// <summary>
    /// Adds and removes printer ports
    /// </summary>
    public interface IPortManagerService
    {
        #region Add Port

        /// <summary>
        /// Adds a network port
        /// </summary>
        /// <param name="portInfo">The port to add</param>
        Task<int> AddNetworkPort(PortInfo portInfo);

        #endregion

        #region Get Installed Port

        /// <summary>
        /// Returns the installed ports as PortInfo entries, the same type that IsKcoPort,
        /// IsPortInstalled and DeletePort accept.
        /// </summary>
        IList<PortInfo> GetInstalledPorts();

        #endregion

        #region Get Kcoport

        /// <summary>
        /// Returns the KCoPort as a PortInfo; DoesKcoPortExist checks for its presence as a bool.
        /// </summary>
        PortInfo GetKcoPort();

        /// <summary>
        /// Checks if the port KCoPort exists
        /// </summary>
        bool DoesKcoPortExist();

        #endregion

        #region Check if Kcoport Installed

        /// <summary>
        /// Tests one given port, unlike DoesKcoPortExist, which takes no argument.
        /// </summary>
        bool IsKcoPort(PortInfo port);

        #endregion

        #region Check Port Installed
        /// <summary>
        /// Checks a single PortInfo; unlike AddNetworkPort, which returns an int, this returns a
        /// bool.
        /// </summary>
        bool IsPortInstalled(PortInfo port);

        #endregion

        #region Delete Port

        /// <summary>
        /// Delete printer port
        /// </summary>
        /// <param name="port"></param>
        void DeletePort(PortInfo port);
        #endregion
    }
}
