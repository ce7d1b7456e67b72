/*
 * A single, lazily created in-memory message store that serves a fixed set of eight seeded
 * messages. Every read, update and delete awaits GetAllMessagesAsync, which builds the seed list
 * on first use under a semaphore. Those methods then work on that same shared list in place, so
 * changes last for the life of the instance. GetAllAsync hands out a copy, while the other methods
 * change the live list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NotificationsView.Model.Messaging;

namespace NotificationsView.Services.Messaging
{
    /// <summary>
    /// Reads messages from HardCoded memory only
    /// </summary>
    public class MemoryOnlyMessageRepository : IMessageRepository
    {
        /// <summary>
        /// Static, so GetInstance hands every caller the same repository and therefore the same
        /// message list.
        /// </summary>
        private static IMessageRepository _instance;
        /// <summary>
        /// Null until the first GetAllMessagesAsync call; after that it holds the seed list, which
        /// delete and update change in place.
        /// </summary>
        private List<ExtendedEvritraMessage> _allMessages;

        /// <summary>
        /// Private constructor, use GetInstance()
        /// </summary>
        MemoryOnlyMessageRepository()
        {
        }

        /// <summary>
        /// Gets the single instance of the data store
        /// </summary>
        internal static IMessageRepository GetInstance()
        {
            // The first call creates the instance and stores it; later calls return that stored
            // object.
            return _instance ?? (_instance = new MemoryOnlyMessageRepository());
        }

        public Task<bool> AddMessageAsync(ExtendedEvritraMessage newMessage)
        {
            throw new NotImplementedException();
        }

        public Task<bool> AddMultipleMessageAsync(IList<ExtendedEvritraMessage> newMessages)
        {
            throw new NotImplementedException();
        }

        public Task<ExtendedEvritraMessage> GetMessageAsync(Guid id)
        {
            throw new NotImplementedException();
        }

        public async Task<bool> DeleteMessageAsync(Guid id)
        {
            bool didRemove = false;
            var mList = await  GetAllMessagesAsync();
            if (mList != null)
            {
                // When no message has the id, FirstOrDefault yields null, List.Remove finds no
                // null entry and returns false. When ids repeat, only the first match is removed.
                didRemove = mList.Remove(mList.Where(m => m.Id == id).FirstOrDefault());
            }
            return didRemove;
        }

        public async Task<bool> DeleteAllMessagesAsync()
        {
            var mList = await GetAllMessagesAsync();
            if(mList != null)
            {
                // Clears the shared list but leaves the field non-null, so later reads return an
                // empty list rather than a fresh seed.
                mList.Clear();
                return true;
            }
            return false;
        }

        public async Task<IEnumerable<ExtendedEvritraMessage>> GetAllAsync()
        {
            var mList = await GetAllMessagesAsync();
            // ToList returns a snapshot, so callers that change the result do not change the
            // store.
            return mList.ToList();
        }

        public async Task<bool> UpdateMessageAsync(ExtendedEvritraMessage messageReplacement)
        {
            var mList = await GetAllMessagesAsync();
            if (mList != null && messageReplacement != null)
            {
                var target = mList.Where(m => m.Id == messageReplacement.Id).FirstOrDefault();
                if (target != null)
                {
                    // Writes at the found index so list order is kept; replacing the message with
                    // the fourth seeded id keeps it at index 3.
                    mList[mList.IndexOf(target)] = messageReplacement;
                    return true;
                }
            }
            return false;
        }

        #region Simulated/Test

        /// <summary>
        /// An initial count of 1 makes this an async lock that lets one caller build the seed list
        /// at a time.
        /// </summary>
        private SemaphoreSlim _getAllMessageSemaphore = new SemaphoreSlim(1);

        async Task<IList<ExtendedEvritraMessage>> GetAllMessagesAsync()
        {
            // Once the list exists, this check skips the semaphore entirely.
            if (_allMessages == null)
            {
                await _getAllMessageSemaphore.WaitAsync();
                try
                {
                    // Checked again after the wait, because another caller may have built the list
                    // while this one waited; rebuilding would throw away that caller's edits.
                    if (_allMessages == null)
                    {
                        _allMessages = new List<ExtendedEvritraMessage>
                        {
                            new ExtendedEvritraMessage("One. Lorem ipsum dolor sit amet, consectetur adipiscing elit. Donec sollicitudin, dui id imperdiet congue.", new Guid("42e73c6d-abac-42c1-8e07-c5209dcfdf2c")),
                            new ExtendedEvritraMessage("Two. Ut blandit adipiscing sollicitudin. Suspendisse vitae eros ac erat vulputate auctor. ", new Guid("4b95a261-c3fe-4a87-8d0c-f928188db5ec")),
                            new ExtendedEvritraMessage("Three. Aenean id erat vehicula, bibendum dolor ac, blandit ante. Nunc rhoncus eros sed nisi tincidunt, a posuere dui porta. ", new Guid("50ae2c89-3526-4a22-a078-7f58587788a6")),
                            new ExtendedEvritraMessage("Four. Etiam molestie dui ut pharetra facilisis. Mauris in est quis sem gravida vehicula.", new Guid("5a0b2fc7-59c8-4156-a79f-a75d833ad108")),
                            new ExtendedEvritraMessage("Five. Donec quis risus lacinia, suscipit elit ac, volutpat elit.", new Guid("9455eec2-f46d-422f-962e-59a26a1bfca8")),
                            new ExtendedEvritraMessage("Six. In gravida aliquet dignissim. Aenean lacus nisl, laoreet scelerisque diam vitae, porta dignissim eros.", new Guid("a6669041-1abb-45b5-9439-14566a93dde5")),
                            new ExtendedEvritraMessage("Seven. Etiam faucibus, leo et pellentesque ultricies, magna urna imperdiet erat, eget hendrerit erat lectus quis enim.", new Guid("b370309c-6f0d-4cc5-8ab5-2f14c7d4501c")),
                            new ExtendedEvritraMessage("Eight. Maecenas vel ultrices nunc. Ut vehicula pulvinar tempus. Aenean nec gravida velit. Curabitur tortor risus.", new Guid("d98b1fc6-e088-4f13-ac2c-8e09ebcdae38")),
                        };
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    // Released in finally so later callers are not left waiting if building the
                    // list throws.
                    _getAllMessageSemaphore.Release();
                }
            }
            // Returns the live list, not a copy, which is why the delete and update methods can
            // change it directly.
            return _allMessages;
        }

        #endregion
    }
}
