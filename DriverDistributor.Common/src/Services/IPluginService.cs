using DriverDistributor.Common.Models;
using System.Collections.Generic;

namespace DriverDistributor.Common.Services
{
    /// <summary>
    /// Enables plugins on a print queue if necessary
    /// </summary>
    public interface IPluginService
    {
        /// <summary>
        /// Retrieves the plugins to enable for a specific device
        /// </summary>
        /// <param name="driver">The driver instance</param>
        /// <param name="printer">The printer instance</param>
        /// <param name="isRunner">If it is the runner</param>
        List<Plugin> RetrievePlugins(Driver driver, Printer printer, bool isRunner);

        /// <summary>
        /// Retrieves the plugins to enable for a specific device
        /// </summary>
        /// <param name="datFileLocation">The dat file location</param>
        /// <param name="strFileLocation">The INF file location</param>
        /// <param name="printer">The printer instance</param>
        /// <param name="isRunner">If it is the runner</param>
        List<Plugin> RetrievePlugins(string datFileLocation, string strFileLocation, Printer printer, bool isRunner);

        /// <summary>
        /// Enables the pugin on a printer
        /// </summary>
        /// <param name="deviceName">the name of the printer</param>
        /// <param name="pluginLocation">The location of the .dl3 file</param>
        /// <returns>Succesful operation</returns>
        bool Enable(string deviceName, string pluginLocation);

        /// <summary>
        /// Enables China Red in the printer driver data
        /// </summary>
        /// <param name="sPrinterName">The name of the printer</param>
        /// <returns>True if successful, false if an issue was encountered</returns>
        bool SetChinaRed(string sPrinterName, out string errorMessage);
    }
}
