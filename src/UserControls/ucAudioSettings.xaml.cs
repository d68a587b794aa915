/*
 * Lets the user adjust speaker and microphone volume and pick playback, recording and video
 * devices through Satelite.Proxy. OnOpen reads both volumes, subscribes one handler to the change
 * events of all three device lists, and fills the combo boxes through UpdateUi; OnClose removes
 * those subscriptions, so the two calls must be made in pairs. Any device-list event re-runs
 * UpdateUi, which rebuilds all three combos at once. The sliders and combos write the user's
 * choices straight back to the proxy.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Interfaces;
using Welsarex.Lync.CI.Manager;

namespace Welsarex.Lync.CI.Manager.UserControls
{
    public partial class ucAudioSettings : UserControl
    {
        /// <summary>
        /// Set while UpdateUi refills the combos, so that SelectionChanged events raised by
        /// replacing ItemsSource and SelectedValue are not sent back to the device lists as user
        /// choices.
        /// </summary>
        bool disableUpdates;

        public ucAudioSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calling this twice without an OnClose in between subscribes the handler twice, and every
        /// device event would then refresh the combos twice. Setting the slider values here can
        /// raise their ValueChanged handlers, which write the truncated values back to the proxy.
        /// </summary>
        public void OnOpen()
        {
            microphoneVolume.Value = Satelite.Proxy.GetMicrophoneVolume();
            playbackVolume.Value = Satelite.Proxy.GetSpeakerVolume();
            IDeviceDetectionService deds = Satelite.Proxy.GetDeviceDetectionService();
            if (deds != null)
            {
                deds.GetPlaybackDevicesList().CanSetDeviceChanged += UcAudioSettings_DeviceChanges;
                deds.GetPlaybackDevicesList().DeviceChanged += UcAudioSettings_DeviceChanges;
                deds.GetRecordingDevicesList().CanSetDeviceChanged += UcAudioSettings_DeviceChanges;
                deds.GetRecordingDevicesList().DeviceChanged += UcAudioSettings_DeviceChanges;
                deds.GetVideoDevicesList().CanSetDeviceChanged += UcAudioSettings_DeviceChanges;
                deds.GetVideoDevicesList().DeviceChanged += UcAudioSettings_DeviceChanges;
            }
            UpdateUi();
        }

        /// <summary>
        /// The refresh is passed to this.Queue as a lambda, and the detection service is fetched
        /// inside it. If the service is null, the combos keep whatever they last showed.
        /// </summary>
        private void UpdateUi()
        {
            this.Queue(() =>
            {
                IDeviceDetectionService deds = Satelite.Proxy.GetDeviceDetectionService();
                if (deds != null)
                {
                    // This stays true across all three SetupCombo calls and is cleared only after
                    // the video combo is filled.
                    disableUpdates = true;
                    cmbPlaybackDevice.ItemsSource = null;
                    cmbRecordingDevice.ItemsSource = null;
                    cmbVideoDevice.ItemsSource = null;
                    SetupCombo(cmbPlaybackDevice, deds.GetPlaybackDevicesList());
                    SetupCombo(cmbRecordingDevice, deds.GetRecordingDevicesList());
                    SetupCombo(cmbVideoDevice, deds.GetVideoDevicesList());
                    disableUpdates = false;
                }
            });
        }

        void UcAudioSettings_DeviceChanges(object sender, EventArgs e)
        {
            UpdateUi();
        }

        internal void OnClose()
        {
            IDeviceDetectionService deds = Satelite.Proxy.GetDeviceDetectionService();
            if (deds != null)
            {
                deds.GetPlaybackDevicesList().CanSetDeviceChanged -= UcAudioSettings_DeviceChanges;
                deds.GetPlaybackDevicesList().DeviceChanged -= UcAudioSettings_DeviceChanges;
                deds.GetRecordingDevicesList().CanSetDeviceChanged -= UcAudioSettings_DeviceChanges;
                deds.GetRecordingDevicesList().DeviceChanged -= UcAudioSettings_DeviceChanges;
                deds.GetVideoDevicesList().CanSetDeviceChanged -= UcAudioSettings_DeviceChanges;
                deds.GetVideoDevicesList().DeviceChanged -= UcAudioSettings_DeviceChanges;
            }
        }

        /// <summary>
        /// The combo is enabled only when the list reports CanSetDevice, which is why
        /// CanSetDeviceChanged is also subscribed in OnOpen.
        /// </summary>
        void SetupCombo(ComboBox comboBox, IDeviceList deviceList)
        {
            comboBox.ItemsSource = deviceList.GetCurrentList();
            comboBox.SelectedValue = deviceList.GetCurrentDevice();
            comboBox.IsEnabled = deviceList.CanSetDevice;
        }

        /// <summary>
        /// The double slider value is cut down to an int, not rounded, so 57.8 is sent as 57.
        /// </summary>
        private void playbackVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Satelite.Proxy.SetSpeakerVolume((int)playbackVolume.Value);
        }

        private void microphoneVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Satelite.Proxy.SetMicrophoneVolume((int)microphoneVolume.Value);
        }

        /// <summary>
        /// Only a selection made while no refresh is running reaches UseDevice, and the selected
        /// value is cast to string as the device identifier.
        /// </summary>
        private void cmbPlaybackDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!disableUpdates)
            {
                Satelite.Proxy.GetDeviceDetectionService()?.GetPlaybackDevicesList().UseDevice((string)cmbPlaybackDevice.SelectedValue);
            }
        }

        private void cmbRecordingDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!disableUpdates)
            {
                Satelite.Proxy.GetDeviceDetectionService()?.GetRecordingDevicesList().UseDevice((string)cmbRecordingDevice.SelectedValue);
            }
        }

        private void cmbVideoDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!disableUpdates)
            {
                Satelite.Proxy.GetDeviceDetectionService()?.GetVideoDevicesList().UseDevice((string)cmbVideoDevice.SelectedValue);
            }
        }
    }
}
