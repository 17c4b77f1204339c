/*
 * Holds a model name together with the data file string it belongs to; the constructor sets both,
 * and both stay writable.
 */
namespace DriverDistributor.Common.Models
{
    public class DriverModelInfo
    {
        private string name;
        private string dataFile;

        public string Name { get => name; set => name = value; }
        public string DataFile { get => dataFile; set => dataFile = value; }

        public DriverModelInfo(string name, string dataFile)
        {
            Name = name;
            DataFile = dataFile;
        }
    }

}
