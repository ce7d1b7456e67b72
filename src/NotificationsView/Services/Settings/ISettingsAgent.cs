using System.Collections.Generic;

namespace NotificationsView.Services.Settings
{
    /// <summary>
    /// Hierarchical settings store addressed by a container path plus a key name.
    /// DeleteSubContainer fails while the target still holds values or sub-containers, so removing
    /// a subtree means clearing its values and children bottom-up first. Reading an undefined key
    /// yields null, and listing a null container name yields an empty result.
    /// </summary>
    public interface ISettingsAgent
    {
        /// <summary>
        /// Deletes the container value.
        /// </summary>
        /// <param name="containerPath">The container path.</param>
        /// <param name="keyName">Name of the key.</param>
        /// <returns>Success</returns>
        bool DeleteContainerValue(string containerPath, string keyName);

        /// <summary>
        /// Deletes the sub container but will fail if current container still contains values or sub-containers.
        /// </summary>
        /// <param name="parentContainerPath">The parent container path.</param>
        /// <param name="nameOfContainerToDelete">The name of container to delete.</param>
        /// <returns>Success</returns>
        bool DeleteSubContainer(string parentContainerPath, string nameOfContainerToDelete);

        /// <summary>
        /// Gets the container value.
        /// </summary>
        /// <param name="containerPath">The container path.</param>
        /// <param name="keyName">Name of the key.</param>
        /// <returns>Value (null if undefined)</returns>
        object GetContainerValue(string containerPath, string keyName);

        /// <summary>
        /// Gets the container values.
        /// </summary>
        /// <param name="containerPath">The container path.</param>
        /// <returns>Values (empty if null name)</returns>
        IReadOnlyDictionary<string, object> GetContainerValues(string containerPath);

        /// <summary>
        /// Gets the sub containers.
        /// </summary>
        /// <param name="containerPath">The container path.</param>
        /// <returns>Sub containers (Empty if null name)</returns>
        IEnumerable<string> GetSubContainers(string containerPath);

        /// <summary>
        /// Sets the container value.
        /// </summary>
        /// <param name="containerPath">The container path.</param>
        /// <param name="keyName">Name of the key.</param>
        /// <param name="value">The value.</param>
        /// <returns>Success</returns>
        bool SetContainerValue(string containerPath, string keyName, object value);
    }
}
