using System;
using NotificationsView.Model.Messaging;
using NotificationsView.Utilities.Mvvm;

namespace NotificationsView.ViewModel.Messaging
{
    /// <summary>
    /// The view model of one message in the window's message list
    /// </summary>
    public class EvritraMessageViewModel : ObservableObject
    {
        private bool _isSelected;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvritraMessageViewModel"/> class
        /// </summary>
        /// <param name="model">the message</param>
        /// <param name="text">the text that the list shows</param>
        /// <param name="imageUri">the image that the list shows</param>
        /// <param name="actionLocation">what opening the message launches, or null</param>
        public EvritraMessageViewModel(ExtendedEvritraMessage model, string text, Uri imageUri, Uri actionLocation)
        {
            Model = model;
            Text = text;
            ImageUri = imageUri;
            ActionLocation = actionLocation;
        }

        /// <summary>
        /// Gets the message
        /// </summary>
        public ExtendedEvritraMessage Model { get; private set; }

        /// <summary>
        /// Gets the message's id
        /// </summary>
        public Guid Id
        {
            get { return Model.Id; }
        }

        /// <summary>
        /// Gets the text that the list shows
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the image that the list shows
        /// </summary>
        public Uri ImageUri { get; private set; }

        /// <summary>
        /// Gets what opening the message launches, or null
        /// </summary>
        public Uri ActionLocation { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the message is selected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Gets or sets when the message was added
        /// </summary>
        public DateTime DateAdded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the message was displayed before
        /// </summary>
        public bool HasBeenSeen { get; set; }
    }
}
