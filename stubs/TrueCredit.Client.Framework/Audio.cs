// Plain stand-in for the host framework's audio manager: the audio parameters of a module, the
// audio formats, and which module holds the receiver's audio. Playing sound (a device) is not rebuilt.

namespace TrueCredit.Client.Framework
{
    public enum APAudioFormat
    {
        Unknown,
        Wav,
        MP3,
    }

    public interface IAudioDataReceiver
    {
        void AudioDataIncoming(object audioData);

        void AudioDataInterrupted();
    }

    public class AudioManager
    {
        private readonly LongLivedConnect _connect;

        public AudioManager(LongLivedConnect connect)
        {
            _connect = connect;
        }

        public bool IsBusy
        {
            get { return _connect.Receiver.AudioHolder != null; }
        }

        /// <summary>Adds playaudio, audioformat and, where saving is offered, saveaudiodata to the table.</summary>
        public static void MakeInputParams(PropertyTable table, string category, bool canSave)
        {
            table.AddItem(new PropertyItemBoolean("playaudio", "播放音频", category, "是否播放音频。", false));
            if (canSave)
            {
                table.AddItem(new PropertyItemBoolean("saveaudiodata", "保存音频", category, "是否把音频保存到文件。", false));
            }
            table.AddItem(new PropertyItem
            {
                Name = "audioformat",
                Value = "PCM",
                Description = "音频格式：PCM 或 MP3。",
                Type = PropertyItemType.EditBox,
                ValueTypeName = "String",
                Category = category,
            });
        }

        public static APAudioFormat ParseFormatString(string format)
        {
            switch ((format ?? string.Empty).ToUpperInvariant())
            {
                case "PCM":
                case "WAV":
                    return APAudioFormat.Wav;
                case "MP3":
                    return APAudioFormat.MP3;
                default:
                    return APAudioFormat.Unknown;
            }
        }

        public void ChangeAudioFormat(string format)
        {
            _connect.SingleCallOK("AUDio:FORMat " + format);
        }

        /// <summary>Hands the receiver's audio to receiver, interrupting the module that held it.</summary>
        public void Takeover(IAudioDataReceiver receiver, string format, bool tcp)
        {
            IAudioDataReceiver holder = _connect.Receiver.AudioHolder;
            if (holder != null && holder != receiver)
            {
                holder.AudioDataInterrupted();
            }
            _connect.Receiver.AudioHolder = receiver;
        }

        public void Release(IAudioDataReceiver receiver, StopReason reason)
        {
            if (_connect.Receiver.AudioHolder == receiver)
            {
                _connect.Receiver.AudioHolder = null;
            }
        }
    }
}
