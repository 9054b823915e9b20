// Stand-in for the CoreAudioApi wrapper of the Windows Core Audio endpoint volume, which cannot be
// had: only the members the program calls, each handed on to NAudio.Wasapi (NAudio.CoreAudioApi).

namespace CoreAudioApi
{
    public enum EDataFlow
    {
        eRender,
        eCapture,
        eAll
    }

    public enum ERole
    {
        eConsole,
        eMultimedia,
        eCommunications
    }

    public delegate void AudioEndpointVolumeNotificationDelegate(AudioVolumeNotificationData data);

    public class AudioVolumeNotificationData
    {
        public AudioVolumeNotificationData(float masterVolume, bool muted)
        {
            MasterVolume = masterVolume;
            Muted = muted;
        }

        public float MasterVolume { get; private set; }

        public bool Muted { get; private set; }
    }

    public class MMDeviceEnumerator
    {
        private NAudio.CoreAudioApi.MMDeviceEnumerator _enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();

        public MMDevice GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role)
        {
            // Both enums list their members in the same order as NAudio's DataFlow and Role.
            return new MMDevice(_enumerator.GetDefaultAudioEndpoint((NAudio.CoreAudioApi.DataFlow)dataFlow, (NAudio.CoreAudioApi.Role)role));
        }
    }

    public class MMDevice
    {
        // Held for as long as this wrapper lives: NAudio's finalizer would release the volume control under it.
        private NAudio.CoreAudioApi.MMDevice _device;
        private AudioEndpointVolume _audioEndpointVolume;

        internal MMDevice(NAudio.CoreAudioApi.MMDevice device)
        {
            _device = device;
            _audioEndpointVolume = new AudioEndpointVolume(_device.AudioEndpointVolume);
        }

        public AudioEndpointVolume AudioEndpointVolume
        {
            get { return _audioEndpointVolume; }
        }
    }

    public class AudioEndpointVolume
    {
        private NAudio.CoreAudioApi.AudioEndpointVolume _volume;

        public event AudioEndpointVolumeNotificationDelegate OnVolumeNotification;

        internal AudioEndpointVolume(NAudio.CoreAudioApi.AudioEndpointVolume volume)
        {
            _volume = volume;
            _volume.OnVolumeNotification += Volume_OnVolumeNotification;
        }

        public bool Mute
        {
            get { return _volume.Mute; }
            set { _volume.Mute = value; }
        }

        public float MasterVolumeLevelScalar
        {
            get { return _volume.MasterVolumeLevelScalar; }
            set { _volume.MasterVolumeLevelScalar = value; }
        }

        private void Volume_OnVolumeNotification(NAudio.CoreAudioApi.AudioVolumeNotificationData data)
        {
            if (OnVolumeNotification != null)
                OnVolumeNotification(new AudioVolumeNotificationData(data.MasterVolume, data.Muted));
        }
    }
}
