// Plain stand-in for the host framework's measure result (named values from the receiver)
// and the small helpers around it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TrueCredit.Client.Framework
{
    public enum ScpiBinaryDataType
    {
        FloatBigEndian,
    }

    public class MeasureResult
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public T Get<T>(string key)
        {
            return (T)Convert.ChangeType(_values[key], typeof(T), CultureInfo.InvariantCulture);
        }

        public void Set<T>(string key, T value)
        {
            _values[key] = value;
        }

        /// <summary>The bytes kept under key, read as big-endian 32-bit floats.</summary>
        public float[] GetBinaryData(string key, ScpiBinaryDataType type)
        {
            byte[] data = (byte[])_values[key];
            float[] values = new float[data.Length / 4];
            byte[] one = new byte[4];
            for (int i = 0; i < values.Length; i++)
            {
                Array.Copy(data, i * 4, one, 0, 4);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(one);
                }
                values[i] = BitConverter.ToSingle(one, 0);
            }
            return values;
        }
    }

    public static class ParamTags
    {
        /// <summary>Spectrum points for a bandwidth in kHz: one every 0.25 kHz, both edges included.</summary>
        public static int GetSpectrumPoints(float bandwidth)
        {
            return (int)(bandwidth / 0.25f) + 1;
        }
    }

    public static class ValueConvertHelper
    {
        public static float dBuV_dBm(float dBuV)
        {
            return dBuV - 107;
        }
    }
}
