/*
 * Creates the window's view model, binds it as the data context and turns raw mouse, touch and key
 * input into view model actions. On load, the window is brought to the front. Focus handlers are
 * attached to the popups, the settings and about popups are placed from their buttons' laid-out
 * bounds, and then the view model is initialized. Message list items are either toggled in
 * selection or invoked through the view model's command. Escape, dragging and the close paths hide
 * popups by clearing view model flags, and handlers log exceptions instead of rethrowing them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NotificationsView.Utilities;
using NotificationsView.ViewModel;
using NotificationsView.ViewModel.Messaging;


namespace NotificationsView.View.Windows
{
    /// <summary>
    /// Interaction logic for NotificationsViewWindow.
    /// </summary>
    public partial class NotificationsViewWindow : Window
    {
        /// <summary>
        /// Created once in the constructor and set as DataContext; popup visibility flags and
        /// commands are driven through it.
        /// </summary>
        private NotificationsWindowViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationsViewWindow"/> class.
        /// </summary>
        public NotificationsViewWindow()
        {
            this.InitializeComponent();

            this.Loaded += this.NotificationsViewWindow_Loaded;

            _viewModel = new NotificationsWindowViewModel();
            this.DataContext = _viewModel;

            // Topmost is set here and cleared in ActivateWindow after activation, so the window
            // first appears above other windows and then stops staying on top.
            ShowActivated = true;
            Topmost = true;
        }

        /// <summary>
        /// Runs after layout, so the buttons' ActualWidth and ActualHeight used to place the popups
        /// are known; before layout they are zero.
        /// </summary>
        private void NotificationsViewWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ActivateWindow();
                this.DeleteConfirmationPopup.IsVisibleChanged += this.DeleteConfirmationPopup_IsVisibleChanged;
                this.PrepareSettingsPopup();
                this.PrepareAboutPopup();

                if (_viewModel != null)
                {
                    // The returned task is not awaited, so this handler returns while
                    // initialization continues, and the catch below only sees exceptions raised
                    // before the first asynchronous pause.
                    _viewModel.InitializeAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to properly load window");
            }
        }

        private void ActivateWindow()
        {
            try
            {
                // Restoring Normal state and activating brings a minimized or background window
                // forward before Topmost is released.
                this.WindowState = WindowState.Normal;
                this.Activate();
                this.Topmost = false;
                this.Show();
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "unable to normalize window and stop taskbar from flashing");
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e != null) && (e.Key == Key.Escape))
            {
                this.CloseFlyouts();
            }
        }

        private void DeleteConfirmationPopup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (this.DeleteConfirmationPopup.IsVisible)
                {
                    // Moving keyboard focus into the popup when it becomes visible makes key input
                    // go to the confirmation rather than to the list behind it.
                    System.Windows.Input.Keyboard.Focus(this.DeleteConfirmationPopup);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "UI: Unable to react to DeleteConfirmationPopup_IsVisibleChanged");
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The close event is recorded only when metric collection is enabled, and before
                // Close tears the window down.
                if (this._viewModel.IsMetricCollectionIsEnabled)
                {
                    this._viewModel.LogAppClosed();
                }

                this.Close();
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "UI: Unable to react to CloseButton_Click");
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.WindowState = WindowState.Minimized;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "UI: Unable to react to CloseButton_Click");
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is pressed, so other buttons are ignored;
                // handling the event stops it from routing further.
                if ((e != null) && (e.ChangedButton == MouseButton.Left))
                {
                    // Popups are closed first so they are not left open while the window is
                    // dragged.
                    this.CloseFlyouts();
                    this.DragMove();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "UI: Unable to react to CloseButton_Click");
            }
        }

        /// <summary>
        /// Hides all three popups through view model flags; the bound popups react to the flag
        /// changes.
        /// </summary>
        private void CloseFlyouts()
        {
            try
            {
                this._viewModel.IsAboutPopupOpen = false;
                this._viewModel.IsSettingsPopupOpen = false;
                this._viewModel.IsDeleteConfirmationPopupOpen = false;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "UI: Unable to react to CloseButton_Click");
            }
        }

        /// <summary>
        /// Right-click toggles the item's selection; marking the preview event handled keeps the
        /// ListView's own selection handling from running.
        /// </summary>
        private void MessageList_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListViewItem listViewItem = sender as ListViewItem;
                if (listViewItem != null)
                {
                    e.Handled = this.SelectListViewItem(listViewItem);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "UI: Unable to react to MessageList_PreviewMouseRightButtonDown");
            }
        }

        private void MessageList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListViewItem listViewItem = sender as ListViewItem;
                if (listViewItem != null)
                {
                    // StylusDevice is null for a mouse click and set for stylus or touch input;
                    // both paths invoke the item the same way.
                    if (e.StylusDevice == null)
                    {
                        // left mouse click
                        e.Handled = this.InvokeListViewItem(listViewItem);
                    }
                    else
                    {
                        // touch
                        e.Handled = this.InvokeListViewItem(listViewItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "UI: Unable to react to MessageList_PreviewMouseLeftButtonDown");
            }
        }

        private void MessageList_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                ListViewItem listViewItem = sender as ListViewItem;
                if (listViewItem != null)
                {
                    // Return invokes the item and Space toggles its selection; any other key is
                    // left unhandled and continues routing.
                    switch (e.Key)
                    {
                        case Key.Return:
                            e.Handled = this.InvokeListViewItem(listViewItem);
                            break;
                        case Key.Space:
                            e.Handled = this.SelectListViewItem(listViewItem);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "UI: Unable to react to MessageList_PreviewKeyUp");
            }
        }

        /// <summary>
        /// Marking boundary feedback handled stops the window from shifting when touch scrolling
        /// reaches the end of the list.
        /// </summary>
        private void ListView_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Flips IsSelected on the item's message view model and returns true only when the item
        /// holds one. RemoveSelectedCommand is told to re-check CanExecute in every case, so its
        /// enabled state follows the new selection.
        /// </summary>
        private bool SelectListViewItem(ListViewItem listViewItem)
        {
            bool handled = false;

            if ((listViewItem != null) && (listViewItem.DataContext is EvritraMessageViewModel))
            {
                var msgItem = listViewItem.DataContext as EvritraMessageViewModel;
                if (msgItem != null)
                {
                    msgItem.IsSelected = !msgItem.IsSelected;
                    handled = true;
                }
            }

            if (_viewModel != null)
            {
                _viewModel.RemoveSelectedCommand.RaiseCanExecuteChanged();
            }

            return handled;
        }

        /// <summary>
        /// Returns true only when the item holds a message view model with a non-null Model. Its
        /// selection is cleared first, so invoking an item never leaves it counted by
        /// RemoveSelectedCommand.
        /// </summary>
        private bool InvokeListViewItem(ListViewItem listViewItem)
        {
            bool handled = false;

            if ((listViewItem != null) && (listViewItem.DataContext is EvritraMessageViewModel))
            {
                var msgItem = listViewItem.DataContext as EvritraMessageViewModel;
                if ((msgItem != null) && (msgItem.Model != null))
                {
                    msgItem.IsSelected = false;
                    this._viewModel.InvokeMessageActionCommand.Execute(msgItem);
                    handled = true;
                }
            }

            return handled;
        }

        private void PrepareSettingsPopup()
        {
            this.SettingsDialoguePopup.IsVisibleChanged += (s, e) =>
                {
                    // The condition is true only when NewValue is a boxed true; for false or null,
                    // focus goes back to the settings button.
                    if ((e.NewValue as bool?).GetValueOrDefault() && ((e.NewValue as bool?).HasValue))
                    {
                        System.Windows.Input.Keyboard.Focus(this.SettingsDialoguePopup);
                    }
                    else
                    {
                        System.Windows.Input.Keyboard.Focus(this.SettingsButton);
                    }
                };

            // poopup the settings modal under the settings button and a bit to the left
            // get settings button's area
            var buttonTopLeft = SettingsButton.TranslatePoint(new Point(), LayoutRoot);
            // Right-aligns the popup with the button and places it just below. For example, a
            // button at (300,10) sized 40x30 has its bottom-right at (340,40), so a popup 200 wide
            // is placed at left 140, top 40.
            var buttonBottomRight = new Point(
                buttonTopLeft.X + SettingsButton.ActualWidth,
                buttonTopLeft.Y + SettingsButton.ActualHeight);

            // calculate popup's initial location using the settings button's area
            var popupTopLeft = new Point(
                buttonBottomRight.X - SettingsDialoguePopup.Width,
                buttonBottomRight.Y);

            Canvas.SetLeft(SettingsDialoguePopup, popupTopLeft.X);
            Canvas.SetTop(SettingsDialoguePopup, popupTopLeft.Y);
        }

        private void PrepareAboutPopup()
        {
            this.AboutDialoguePopup.IsVisibleChanged += (s, e) =>
                {
                    // As for the settings popup, focus enters the about popup only when NewValue
                    // is true, otherwise it returns to the about button.
                    if ((e.NewValue as bool?).GetValueOrDefault() && ((e.NewValue as bool?).HasValue))
                    {
                        System.Windows.Input.Keyboard.Focus(this.AboutDialoguePopup);
                    }
                    else
                    {
                        System.Windows.Input.Keyboard.Focus(this.AboutButton);
                    }
                };

            // poopup the about modal under the about button and a bit to the left
            // get about button's area
            var buttonTopLeft = AboutButton.TranslatePoint(new Point(), LayoutRoot);
            // The same placement as the settings popup: the right edges line up and the top sits
            // at the about button's bottom, which needs an explicit popup Width.
            var buttonBottomRight = new Point(
                buttonTopLeft.X + AboutButton.ActualWidth,
                buttonTopLeft.Y + AboutButton.ActualHeight);

            // calculate popup's initial location using the about button's area
            var popupTopLeft = new Point(
                buttonBottomRight.X - AboutDialoguePopup.Width,
                buttonBottomRight.Y);

            Canvas.SetLeft(AboutDialoguePopup, popupTopLeft.X);
            Canvas.SetTop(AboutDialoguePopup, popupTopLeft.Y);
        }
    }
}
