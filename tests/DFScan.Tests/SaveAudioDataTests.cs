using System;
using System.IO;
using DFScan;
using NAudio.Wave;
using Xunit;

namespace DFScan.Tests
{
    public class SaveAudioDataTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Pcm_WritesAWavFileOfTheFramesThatAreNotSilent()
        {
            var save = new SaveAudioData("PCM", 8000, 16, 1, Path.Combine(_folder, "a"));
            save.ComitData(new byte[] { 0, 0, 0, 0 });
            save.ComitData(new byte[] { 1, 0, 2, 0 });
            save.Stop();

            using (var reader = new WaveFileReader(Path.Combine(_folder, "a.wav")))
            {
                Assert.Equal(new WaveFormat(8000, 16, 1), reader.WaveFormat);
                byte[] data = new byte[8];
                Assert.Equal(4, reader.Read(data, 0, data.Length));
                Assert.Equal(new byte[] { 1, 0, 2, 0, 0, 0, 0, 0 }, data);
            }
        }

        [Fact]
        public void Mp3_WritesTheBytesToAnMp3File()
        {
            var save = new SaveAudioData("MP3", 44100, 16, 2, Path.Combine(_folder, "a"));
            save.ComitData(new byte[] { 0xFF, 0xFB, 0x90 });
            save.Stop();

            Assert.Equal(new byte[] { 0xFF, 0xFB, 0x90 }, File.ReadAllBytes(Path.Combine(_folder, "a.mp3")));
        }

        [Fact]
        public void UnknownFormat_Throws()
        {
            var e = Assert.Throws<Exception>(() => new SaveAudioData("OGG", 44100, 16, 2, Path.Combine(_folder, "a")));

            Assert.Contains("音频格式无效", e.Message);
            Assert.Empty(Directory.GetFiles(_folder));
        }
    }
}
