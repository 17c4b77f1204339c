using DriverDistributor.Common.Models;
using System.Collections.Generic;

namespace DriverDistributor.Common.Services
{
    /// <summary>
    /// Saves and loads driver task files
    /// </summary>
    public interface ITasksService
    {
        /// <summary>
        /// Saves the passed driver tasks to a json file
        /// </summary>
        /// <param name="driverTasks">The driver tasks to save</param>
        /// <param name="location">The location to save the driver tasks to</param>
        /// <returns>Filename to be used for grabbing the item. </returns>
        string SaveDriverTaskFile(List<DriverTask> driverTasks, string location);

        /// <summary>
        /// Saves the passed driver tasks to a json file
        /// </summary>
        /// <param name="driverTasksHolder">The driver tasks to save</param>
        /// <param name="location">The location to save the driver tasks to</param>
        /// <returns>Filename to be used for grabbing the item. </returns>
        string SaveDriverTaskFile(DriverTaskHolder driverTasksHolder, string location);

        /// <summary>
        /// Loads the passed driver tasks from a json file
        /// </summary>
        /// <param name="location">The location to load the driver tasks from</param>
        /// <returns>Driver task file deserialized to c# list</returns>
        List<DriverTask> LoadDriverTaskFile(string location);

        /// <summary>
        /// Counterpart to the DriverTaskHolder overload of SaveDriverTaskFile. It returns the whole
        /// holder, whereas LoadDriverTaskFile gives only a List&lt;DriverTask&gt;. Use this
        /// overload when holder data beyond the task list is needed.
        /// </summary>
        DriverTaskHolder ParseJSON(string location);
    }
}
