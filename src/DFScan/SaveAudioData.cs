/*
 * Saves raw audio buffers to a file whose type comes from a format string. WAV goes through
 * NAudio's WaveFileWriter with a header built from rate, bits and channels. MP3 bytes go unchanged
 * into a plain FileStream. Callers construct the object, call ComitData per buffer, then call Stop
 * once.
 */
using System;
using System.IO;
using System.Linq;
using NAudio.Wave;
using TrueCredit.Client.Framework;

namespace DFScan
{
    public class SaveAudioData
    {
        private readonly string _fileName;

        private Stream _outStream;

        public SaveAudioData(string formatString, int rate, int bits, int channels, string fileNameWithoutExtension)
        {
            APAudioFormat format = AudioManager.ParseFormatString(formatString);
            switch (format)
            {
                case APAudioFormat.Wav:
                    _fileName = fileNameWithoutExtension + ".wav";
                    _outStream = new WaveFileWriter(_fileName, new WaveFormat(rate, bits, channels));
                    break;
                case APAudioFormat.MP3:
                    _fileName = fileNameWithoutExtension + ".mp3";
                    _outStream = new FileStream(_fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                    break;
                default:
                    throw new Exception("音频格式无效，无法保存文件。");
            }
        }

        public void ComitData(byte[] data)
        {
            // The buffer is skipped when every byte is zero. LINQ's Max throws on an empty array.
            if (data.Max() > 0 && _outStream != null)
            {
                _outStream.Write(data, 0, data.Length);
            }
        }

        public void Stop()
        {
            _outStream.Flush();
            _outStream.Close();
            // Clearing the stream makes later ComitData calls do nothing.
            _outStream = null;
            LogHelper.Info("音频成功保存到文件：" + Path.GetFullPath(_fileName), true, false);
        }
    }
}
