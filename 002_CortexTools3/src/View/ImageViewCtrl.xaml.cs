using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Bravilio.Mvvm.Domain;
using System.Windows.Threading;

namespace CortexTools3.View
{
    /// <summary>
    /// Interaction logic for ImageViewCtrl.xaml
    /// </summary>
    public partial class ImageViewCtrl : UserControl
    {
        #region Public Events

        /// <summary>
        /// Properties for Public event SelectionChange
        /// </summary>
        public static readonly RoutedEvent SelectionChangingEvent = EventManager.RegisterRoutedEvent("SelectionChanging",
                        RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageViewCtrl));


        /// <summary>
        /// Traps the events generated from the Image container
        /// </summary>
        public event RoutedEventHandler SelectionChanging
        {
            // The private AddHandler below shadows UIElement.AddHandler, so subscribing invokes
            // the handler once immediately and does not register it with the routed event system.
            add { AddHandler(SelectionChangingEvent, value); }
            // The private RemoveHandler only invokes the handler when the routed event is null, so
            // unsubscribing never detaches anything.
            remove { RemoveHandler(SelectionChangingEvent, value); }
        }
       
        #endregion Public Events
       
        #region Data Members

        /// <summary>
        /// Holds a timer for keeping resources reserved.
        /// </summary>
        private DispatcherTimer timer;

        private   CodeDevice? deviceSelected = null;        // Data member to hold the device being viewed

        #endregion
        #region Private Properties

        /// <summary>
        /// Starts at 2, so OnImageChanged skips the first two ImageDisplayed changes unless the
        /// device handlers decrement it first; each skip or handler call lowers it by one.
        /// </summary>
        private int m_InternalUpdatePending = 2;               // Data member to hold wether event handling is in use
        private string nameInternal = "ImageViewCtrl.ImageBox";// Data member to hold the name of the control/form

        private string nameOfDevice = string.Empty; // Data member to hold the device name being viewed
        #endregion Private Properties

        public ImageViewCtrl()
        {
            InitializeComponent();

            //Add Device specific Events
            deviceSelected = CurrentDeviceSingleton.Single;  
            // Without a current device no device events are subscribed and the control only reacts
            // to ImageDisplayed changes.
            if (deviceSelected == null)
                return;

            deviceSelected.OnDeviceStatusUpdate += DeviceSelected_OnDeviceStatusUpdate;
            deviceSelected.OnUploadImageCompleted += DeviceSelected_OnUploadImageCompleted; 

        }

        ///<summary>
        /// Removes event handler when update is needed
        //// <param name="sender"></param>
        /// <param name="imageData></param>
        /// <param name="imageDataLength"></param
        /// <param name="imageType"></param
        ///</summary>
        private void DeviceSelected_OnUploadImageCompleted(object sender, IntPtr imageData,
                                                                       uint imageDataLength, string imageType) 
        {
            // Dispatcher.CurrentDispatcher is the dispatcher of the calling thread, so this check
            // is true on whatever thread raises the event.
            if (Dispatcher.CurrentDispatcher.CheckAccess())
            {
                //Change event handler Managed By (if any)
                if (sender is CodeDevice)
                    nameOfDevice = (sender as CodeDevice).DeviceName;

                m_InternalUpdatePending--;
            }

            // nameOfDevice only changes when the sender is a CodeDevice; otherwise the comparison
            // uses the last stored name, initially empty.
            if (deviceSelected != null && deviceSelected.DeviceName == nameOfDevice)
            {
                //With a device set remove the event handler.
                deviceSelected.OnUploadImageCompleted -= DeviceSelected_OnUploadImageCompleted; 
            }
            else //Remove when no device OR No DEVICE/CONNECTION
            {
                deviceSelected = null;
            }
            // Each upload completion adds the handler through the private AddHandler, which runs
            // the empty handler once and keeps no subscription.
            SelectionChanging += ImageViewCtrl_SelectionChanging;
        }

        private void ImageViewCtrl_SelectionChanging(object sender, RoutedEventArgs e)
        {
            
        }

        ///<summary>
        /// Removes event handler when update is needed
        //// <param name="sender"></param>
        /// <param name="statusArgs"></param>
        ///</summary>
        private  void DeviceSelected_OnDeviceStatusUpdate(object sender, CodeDevice.DeviceStatusArgs e)
        {
            if (Dispatcher.CurrentDispatcher.CheckAccess())
            {
                //Change event handler Managed By (if any)
                if (sender is CodeDevice)
                    nameInternal = (sender as CodeDevice).DeviceName;

                // Status updates and upload completions both lower the same counter, reducing how
                // many image changes OnImageChanged skips.
                m_InternalUpdatePending--;
            }

            //If name matches internal process removed when specific device
            if (deviceSelected != null && deviceSelected.DeviceName == nameInternal)
            {
                // Both device handlers are detached only when the device name matches
                // nameInternal, which starts as the control name until a CodeDevice sender
                // overwrites it.
                deviceSelected.OnUploadImageCompleted -= DeviceSelected_OnUploadImageCompleted;
                deviceSelected.OnDeviceStatusUpdate -= DeviceSelected_OnDeviceStatusUpdate;
            }
            // Cleared on every status update, so the first one ends device tracking whether or not
            // the handlers were detached.
            deviceSelected = null;
        }

        #region Events
        #region Public Properties

        /// <summary>
        /// Registered under the name "ImageDisplayed" to match the CLR wrapper; a change of either
        /// breaks XAML binding to it.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register(
                "ImageDisplayed",
                typeof(Image),
                typeof(ImageViewCtrl),
                 new PropertyMetadata(OnImageChanged));

        public Image ImageDisplayed
        {
            get => (Image)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        #endregion

        #region Public Events

        public static readonly RoutedEvent ImageAddedEvent =
            EventManager.RegisterRoutedEvent("DisplayImage",
                RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ImageViewCtrl));

        public event RoutedEventHandler DisplayImage
        {
            // Add the event
            add { AddHandler(ImageAddedEvent, value); }

            //Remove the event
            remove { RemoveHandler(ImageAddedEvent, value); }
        }

        private static void OnImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageViewCtrl control = (ImageViewCtrl)d;

            //Changes made from above request need to remove before 
            //new changes can take effect from below
            if (control.m_InternalUpdatePending > 0)
            {
                // A pending count above zero absorbs this change without touching ImageBox.
                control.m_InternalUpdatePending--;
                return;
            }

            //New changes coming from commands
            control.ImageBox = e.NewValue == null ? new Image() : (Image)e.NewValue;
            // Goes through the private AddHandler, so ImageAddedDisplay is called once right away
            // with the control as sender and a new args whose Source is the control, not an Image.
            control.DisplayImage += ImageAddedDisplay;
        }

        /// <summary>
        ///  Sets Image Exchange if not handled. Investigating 
        ///  recursive code generation when invoked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ImageAddedDisplay(object sender, RoutedEventArgs e)
        {
            ImageViewCtrl control = (ImageViewCtrl)sender;

            //Only respond to Non-Handling events once. Else 
            //may produce recursive behavior.
            if (control == null || e.Handled)
                return;

            // A Source that is not an Image also leaves here without raising anything.
            if (e.Source == null)
                return;

            //If a valid Image can be displayed. Add it.
            if (e.Source is Image)
                control.RaiseAddImageEvent((Image)e.Source, e);
        }

        /// <summary>
        /// Sets Image Exchange if not handled. Being removed 
        /// if possible.
        /// </summary>
        /// <param name="added">An Image Exchange on Upload.</param>
        protected virtual void RaiseAddImageEvent(Image added, RoutedEventArgs e)
        {
            // Set before raising so a re-entry with the same args stops at the e.Handled check.
            e.Handled = true;
            try
            {
                RoutedEventArgs addImageEvent = new RoutedEventArgs(ImageAddedEvent, added);
                this.RaiseEvent(addImageEvent);
            }
            catch (StackOverflowException) { }
        }

        #endregion

        /// <summary>
        /// Routines to Add/Remove event when a SelectionChanging(e) item is changed or removed
        /// </summary>
        /// <param name="selectionChangingEvent"></param>
        private void AddHandler(RoutedEvent selectionChangingEvent, RoutedEventHandler value)
        {

            if (selectionChangingEvent != null && value != null)
            {
                // The handler runs at once with this control as sender; nothing is kept for later
                // raises.
                value.Invoke(this, new RoutedEventArgs(selectionChangingEvent));
            }
                 
        }

        /// <summary>
        /// Routines to Add/Remove event when a SelectionChanging(e) item is changed or removed
        /// </summary>
        /// <param name="selectionChangingEvent"></param>
        private void RemoveHandler(RoutedEvent selectionChangingEvent, RoutedEventHandler value)
        {
            if ((selectionChangingEvent == null) && (value != null))
            {
                    value?.Invoke(this, new RoutedEventArgs(selectionChangingEvent));
            }

        }

        protected void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            //No responses until 500 milliseconds elapsed.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // Only one timer runs at a time; a new call replaces the pending one instead of
                // adding a second.
                StopTimer();

                timer = new DispatcherTimer()
                        {
                            Interval = new TimeSpan(0, 0, 0, 0, 500)
                        };
                timer.Tick += (sender, args) =>
                {
                    StopTimer();

                    // Raised once after 500 ms without a further call.
                    RaiseSelectionChangingEvent();
                };

                timer.Start();

            });
        }

        private void RaiseSelectionChangingEvent()
        {
            RoutedEventArgs selectionChangingEvent = new RoutedEventArgs(SelectionChangingEvent);

            RaiseEvent(selectionChangingEvent);
        }

        private void RaiseEvent(RoutedEventArgs args)
        {
            // UIElement.RaiseEvent routes through the registered handler store, which the private
            // AddHandler never fills.
            base.RaiseEvent(args);
        }

        private void StopTimer()
        {
            //Zero out timer since no responses recvd for 500 milliseconds.
            if (timer != null)
            {
                timer.Stop();
                // Nulled so StopTimer stays idempotent and the next cycle allocates a fresh timer.
                timer = null;
            }
        }

        #endregion
        #region Classes

        /// <summary>
        /// Define image commands being handled through the view.
        /// </summary>
        internal class ImageDataCMDs
        {
            public const string OpenViewer = "OpenViewerDisplay";
            public const string Clear = "Clear";
            public const string Save = "Save";
            
        }

        /// <summary>
        /// Handled parameters on device for controlling type 
        /// data to be presented in interface
        /// </summary>
        internal class ImageViewArgs
        {
            public string Data;
            public bool IsXMLFormattingMsgsEnabled;

            public ImageViewArgs() 
            {
                Data = string.Empty;
                IsXMLFormattingMsgsEnabled = true;
            }
        }

         #endregion Classes
    }
}
