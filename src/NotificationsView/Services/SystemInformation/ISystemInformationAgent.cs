using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Models.SystemInformation;

namespace NotificationsView.Services.SystemInformation
{
    /// <summary>
    /// Defines the System Info API service interface which is used for getting latest server side Machine Information
    /// </summary>
    public interface ISystemInformationAgent
    {
        /// <summary>
        /// Gets the machine information.
        /// </summary>
        /// <returns>Instance of <see cref="MachineInformation"/> if exists else throws exception.</returns>
        Task<MachineInformation> GetSystemInformationAsync();
    }
}
