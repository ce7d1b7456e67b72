using System.IO;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Models.SystemInformation;
using Evritra.Modern.CoreTypes.Utilities;
using static NotificationsView.Constants;

namespace NotificationsView.Services.SystemInformation
{
    /// <summary>
    /// Reads the machine information that the host service writes to the machine-wide shared data folder
    /// </summary>
    public class SystemInformationAgent : ISystemInformationAgent
    {
        private static ISystemInformationAgent _instance;

        private SystemInformationAgent()
        {
        }

        internal static ISystemInformationAgent GetInstance()
        {
            return _instance ?? (_instance = new SystemInformationAgent());
        }

        /// <summary>
        /// Reads MachineInformation.xml from the machine-wide shared data folder.
        /// </summary>
        /// <returns>Instance of <see cref="MachineInformation"/>; throws when the file is missing or unreadable.</returns>
        public Task<MachineInformation> GetSystemInformationAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                var storageRoot = SpecialFolderProvider.GetFolder(
                    SpecialFolderProvider.SpecialFolder.ProgramData,
                    SpecialFolderProvider.GetCurrentUserRootFolder());

                var filePath = Path.Combine(storageRoot, FileStorage.Locations.PathToSystemSharedData, FileStorage.Names.MachineInformationFileName);
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException(string.Format("Missing machine information file: <{0}>", filePath));
                }

                return Serializer.Deserialize<MachineInformation>(File.ReadAllText(filePath));
            });
        }
    }
}
