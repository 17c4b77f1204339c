using DriverDistributor.Common.Models;
using System.Collections.Generic;
using System.Threading;

namespace DriverDistributor.Common.Services
{
    /// <summary>
    /// Lists and manipulates profiles
    /// </summary>
    public interface IProfilesService
    {
        /// <summary>
        /// List all profiles for a specific printer
        /// </summary>
        /// <param name="driver">The driver</param>
        /// <param name="printerName">The name of the printer</param>
        /// <returns>A list of all profiles</returns>
        IEnumerable<Profile> ListProfiles(Driver driver, string printerName);

        /// <summary>
        /// List all profiles for a specific printer
        /// </summary>
        /// <param name="kxpLocation">The location of the KXP file</param>
        /// <param name="printerName">The name of the printer</param>
        /// <returns>A list of all profiles</returns>
        IEnumerable<Profile> ListProfiles(string kxpLocation, string printerName);

        /// <summary>
        /// Imports the provided profile.
        /// Creates a folder that is named the same as the profile inside InstalledPrinterProfiles folder located in \%LOCALAPPDATA\Jalrovik\
        /// Copies both files and folders inside the profile inside the created folder
        /// Creates a KxpProfile file based on the file inside the profiles folder (with *.ini extension if no extension (*.) found) and adds some additional values
        /// </summary>
        /// <param name="profile">The profile to import</param>
        /// <param name="printerName">The name of the printer to assign the profile to</param>
        /// <returns>Whether the action succeded or not</returns>
        bool ImportProfile(Profile profile, string printerName);

        /// <summary>
        /// Gets a collection of Profiles from the KXP file specified
        /// </summary>
        /// <param name="fileLocation">The location of the KXP file</param>
        /// <returns>An Enumerable collection of the extracted profiles</returns>
        IEnumerable<Profile> ExtractProfilesFromCustomKXPFile(string fileLocation, System.Threading.CancellationToken cancellationToken);
    }
}
