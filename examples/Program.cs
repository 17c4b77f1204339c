using DriverDistributor.Common.Models;
using DriverDistributor.Common.Services;
using System;
using System.IO;
using System.Linq;

namespace DriverDistributor.Example
{
    /// <summary>
    /// Prints what the library reads from a driver package folder: the driver and its models from
    /// the INF, the PNF entry point, and each model's plug-ins and profiles.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("Usage: mono DriverDistributor.Example.exe <driver package folder>");
                return 1;
            }

            var localizationService = new LocalizationService();
            var systemUtility = new SystemUtility();
            var infReader = new INFReader(localizationService, systemUtility);
            var pluginService = new PluginService(localizationService, systemUtility);
            var profilesService = new ProfilesService();

            // Job 1: the driver, its version and its models, from the package's INF.
            var infFile = Directory.GetFiles(args[0], "*.inf", SearchOption.AllDirectories).First();
            var driver = new Driver()
            {
                Name = infReader.GetName(infFile),
                Version = infReader.GetVersion(infFile),
                ActualLocation = args[0]
            };
            var models = infReader.GetModels(infFile).ToList();
            Console.WriteLine($"Driver:      {driver.NameVersion}");
            foreach (var model in models)
            {
                Console.WriteLine($"Model:       {model.Name} (data file {model.DataFile})");
            }

            // Job 2: the PNF entry point, the INF it names and its duplex default.
            var entryPoint = infReader.GetEntryPoint(driver);
            Console.WriteLine($"Entry point: {entryPoint}");
            Console.WriteLine($"INF:         {infReader.GetInfLocation(entryPoint)}");
            Console.WriteLine($"Duplex:      {(infReader.GetEnableDuplex(entryPoint) ? "on" : "off")}");

            // Jobs 8 and 9: each model's plug-ins and profiles.
            foreach (var model in models)
            {
                var printer = new Printer() { Name = model.Name };
                foreach (var plugin in pluginService.RetrievePlugins(driver, printer, false))
                {
                    Console.WriteLine($"{model.Name}: plug-in {plugin.Name} - {plugin.Description} ({string.Join(", ", plugin.File)})");
                }
                foreach (var profile in profilesService.ListProfiles(driver, model.Name))
                {
                    Console.WriteLine($"{model.Name}: profile {profile.Name} - {profile.Description}");
                }
            }
            return 0;
        }
    }
}
