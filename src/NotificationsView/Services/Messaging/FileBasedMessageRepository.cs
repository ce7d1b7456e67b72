/*
 * Stores each message as its own serialized file, named from the message Id plus "_msg.xml", in an
 * inbox folder under the current user's local application data, and reads the files back. Adding
 * and updating are the same operation: the file for the Id is written, replacing any existing one.
 * Single-message reads and deletes run inside started tasks and report failures as faulted tasks,
 * while reading all messages logs and skips any file it cannot parse. Every path lookup goes
 * through GetAndCreateMessageFolder, so the first operation of any kind creates the folder.
 */
using Evritra.Modern.CoreTypes.Utilities;
using static NotificationsView.Constants;
using NotificationsView.Model.Messaging;
using NotificationsView.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NotificationsView.Services.Messaging
{
    internal class FileBasedMessageRepository : IMessageRepository
    {
        private static IMessageRepository _instance;
        private FileBasedMessageRepository()
        {
            
        }
        internal static IMessageRepository GetInstance()
        {
            return _instance ?? (_instance = new FileBasedMessageRepository());
        }
        /// <summary>
        /// Adding a message whose Id already has a file overwrites that file, because this is the
        /// update path.
        /// </summary>
        public Task<bool> AddMessageAsync(ExtendedEvritraMessage newMessage)
        {
            return UpdateMessageAsync(newMessage);
        }

        /// <summary>
        /// Messages are written one after another, not in parallel. The result is true only if
        /// every non-null message was written; null entries are skipped without affecting it, and a
        /// null or empty list returns true. If a write throws, the exception propagates and the
        /// remaining messages are not written.
        /// </summary>
        public async Task<bool> AddMultipleMessageAsync(IList<ExtendedEvritraMessage> newMessages)
        {
            bool result = true;
            if (newMessages != null && newMessages.Count > 0)
            {
                foreach (var message in newMessages)
                {
                    if (message != null)
                    {
                        var wasAdded = await UpdateMessageAsync(message);
                        result &= wasAdded;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A missing, empty or unreadable file faults the returned task rather than producing null.
        /// </summary>
        public Task<ExtendedEvritraMessage> GetMessageAsync(Guid id)
        {
            return Task.Factory.StartNew(() =>
            {
                ExtendedEvritraMessage result = null;

                var filePath = PredictPathOfMessage(id);
                result = ExtractMessageFromFile(filePath);

                return result;
            });
        }

        /// <summary>
        /// Returns true when the file is removed. A missing file faults the task with
        /// FileNotFoundException, so the task never completes with false.
        /// </summary>
        public Task<bool> DeleteMessageAsync(Guid id)
        {
            return Task.Factory.StartNew(() =>
            {
                var result = false;

                var filePath = PredictPathOfMessage(id);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    result = true;
                }
                else
                {
                    throw new FileNotFoundException(string.Format("Unable to locate message file <{0}>", filePath));
                }

                return result;
            });
        }

        /// <summary>
        /// Throws as soon as it is called, before any task exists, so the exception appears at the
        /// call itself rather than from a returned task.
        /// </summary>
        public Task<bool> DeleteAllMessagesAsync()
        {
            throw new NotSupportedException("Deleting all messages is not supported");
        }

        public async Task<IEnumerable<ExtendedEvritraMessage>> GetAllAsync()
        {
            var result = await GetAllMessagesAsync();

            return result;
        }

        /// <summary>
        /// A null message completes with false and writes nothing; otherwise the file named after
        /// the message Id is created or overwritten.
        /// </summary>
        public Task<bool> UpdateMessageAsync(ExtendedEvritraMessage messageReplacement)
        {
            return Task.Factory.StartNew(() =>
            {
                var result = false;

                if (messageReplacement != null)
                {
                    var filePath = PredictPathOfMessage(messageReplacement.Id);
                    result = WriteMessageToFile(messageReplacement, filePath);
                }

                return result;
            });
        }

        /// <summary>
        /// A Guid formats in its default hyphenated form, so the Id
        /// 0f8fad5b-d9cb-469f-a165-70867728950e maps to
        /// "0f8fad5b-d9cb-469f-a165-70867728950e_msg.xml" inside the inbox folder.
        /// </summary>
        private static string PredictPathOfMessage(Guid messageId)
        {
            var messageFolder = GetAndCreateMessageFolder();
            var result = Path.Combine(messageFolder, string.Format("{0}{1}", messageId, Constants.MessageFileEnd));

            return result;
        }

        /// <summary>
        /// UpdateMessageAsync passes only non-null messages, so from there the guard fires only for
        /// a blank path. File.WriteAllText replaces any existing file as a whole, so an older
        /// version is never merged with the new one.
        /// </summary>
        private static bool WriteMessageToFile(ExtendedEvritraMessage message, string filePath)
        {
            if (message == null || string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentNullException("Neither the message nor file can be null");
            }

            var messageData = Serializer.Serialize(message);

            File.WriteAllText(filePath, messageData);

            return true;
        }

        /// <summary>
        /// Built from the local app data root, PathToPersistantNotifications and
        /// MessageInboxFolderName. Directory.CreateDirectory also creates any missing parent
        /// folders.
        /// </summary>
        private static string GetAndCreateMessageFolder()
        {
            var storageRoot = SpecialFolderProvider.GetFolder(
                SpecialFolderProvider.SpecialFolder.AppDataLocal,
                SpecialFolderProvider.GetCurrentUserRootFolder());

            var messageFolder = Path.Combine(storageRoot, NotificationsView.Constants.FileStorage.Locations.PathToPersistantNotifications, NotificationsView.Constants.FileStorage.Names.MessageInboxFolderName);
            if (!Directory.Exists(messageFolder))
            {
                Directory.CreateDirectory(messageFolder);
            }

            return messageFolder;
        }

        /// <summary>
        /// Returns null, not an empty list, if the folder cannot be created or listed. A file that
        /// fails to read or parse is logged and left out, so one bad file does not hide the others.
        /// Files matching "*_msg.xml" are the ones read.
        /// </summary>
        private Task<IList<ExtendedEvritraMessage>> GetAllMessagesAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                IList<ExtendedEvritraMessage> result = null;
                try
                {
                    var messageFolder = GetAndCreateMessageFolder();

                    var messageFiles = Directory.GetFiles(messageFolder, "*" + Constants.MessageFileEnd);

                    result = new List<ExtendedEvritraMessage>();
                    ExtendedEvritraMessage message;
                    foreach (var file in messageFiles)
                    {
                        try
                        {
                            message = ExtractMessageFromFile(file);
                            if (message != null)
                            {
                                result.Add(message);
                            }
                        }
                        catch(Exception ex)
                        {
                            Logger.Log(ex, "Unable to extract message from file: <{0}>", file);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, "Unable process message files");
                }

                return result;
            });
        }
        /// <summary>
        /// Throws for a blank or missing path, and when the file is empty or whitespace or
        /// deserializes to null, so callers get either a message or an exception.
        /// </summary>
        private static ExtendedEvritraMessage ExtractMessageFromFile(string filePath)
        {
            ExtendedEvritraMessage result = null;

            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                throw new ArgumentException(string.Format("Invalid file path for message: <{0}>", filePath));
            }

            var messageFileData = File.ReadAllText(filePath);
            if (!string.IsNullOrWhiteSpace(messageFileData))
            {
                result = Serializer.Deserialize<ExtendedEvritraMessage>(messageFileData);
            }

            if (result == null)
            {
                throw new Exception(string.Format("Unable to retrieve message from file: <{0}>", filePath));
            }

            return result;
        }

        /// <summary>
        /// Inside this class the name Constants resolves to this nested class, so the outer
        /// constants need the full NotificationsView.Constants prefix, as in
        /// GetAndCreateMessageFolder.
        /// </summary>
        static class Constants
        {
            public const string MessageFileEnd = "_msg.xml";
        }
    }
}
