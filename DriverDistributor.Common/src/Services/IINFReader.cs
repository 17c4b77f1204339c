using DriverDistributor.Common.Models;
using DriverDistributor.Common.Models.DriverSettings;
using System.Collections.Generic;
using System.Threading.Tasks;
using static IniParser.FileIniDataParser;

namespace DriverDistributor.Common.Services
{
    /// <summary>
    /// Reads data from and INF file
    /// </summary>
    public interface IINFReader
    {
        /// <summary>
        /// The nameof which all data will be parsed
        /// </summary>
        IniParser.FileIniDataParser IniParser { get; set; }

        /// <summary>
        /// Gets the file name that contains PDL and other settings 
        /// </summary>
        /// <param name="modelName">Name of the model to search</param>
        /// <returns>The name of the dat file</returns>
        string GetDataFile(string infFile, string modelName);

        /// <summary>
        /// Gets the file name that contains PDL and other settings 
        /// </summary>
        /// <param name="modelName">Name of the model to search</param>
        /// <returns>The full path of the dat file</returns>
        string GetDataFileFullPath(string infFile, string modelName);

        /// <summary>
        /// Retrieve a list of models from a driver
        /// </summary>
        /// <returns>List of models</returns>
        IEnumerable<DriverModelInfo> GetModels(string infFile, bool dontClearOEM = false);

        /// <summary>
        /// Retrieve the name from a driver
        /// </summary>
        /// <returns>Name</returns>
        string GetName(string infFile);

        /// <summary>
        /// Retrieve the version from a driver
        /// </summary>
        /// <returns>Version</returns>
        string GetVersion(string infFile);

        /// <summary>
        /// Retrieve the model from a driver
        /// </summary>
        /// <returns>Model</returns>
        Task<string> GetFullModelNameViaPNF(Printer device, string pnfLocation, bool isUnique = false);

        /// <summary>
        /// Asynchronous, unlike most reader members; the result must be awaited before the name is
        /// used.
        /// </summary>
        Task<string> GetUniquePrinterName(string printerName);

        /// <summary>
        /// Takes a PNF location, not an INF file path like the other reader methods, and returns an
        /// INF location string.
        /// </summary>
        string GetInfLocation(string pnfLocation);

        /// <summary>
        /// Works from a Driver object rather than an INF path like most members.
        /// </summary>
        string GetEntryPoint(Driver driver);

        /// <summary>
        /// Also keyed by PNF location; returns a plain bool, so no separate "unknown" result can be
        /// expressed.
        /// </summary>
        bool GetEnableDuplex(string pnfLocation);
    }
}
