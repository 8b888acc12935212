// A replacement for the parts of Gma.QrCodeNet that Wire calls: the bit list that the project's
// EncoderBase builds its mode and character-count indicators in.
using System.Collections;
using System.Collections.Generic;

namespace Gma.QrCodeNet.Encoding
{
    public sealed class BitList : IEnumerable<bool>
    {
        private readonly List<bool> _bits = new List<bool>();

        public int Count { get { return _bits.Count; } }

        /// <summary>Appends the low bitCount bits of value, the most significant first.</summary>
        public void Add(int value, int bitCount)
        {
            for (int i = bitCount - 1; i >= 0; i--)
                _bits.Add(((value >> i) & 1) == 1);
        }

        public IEnumerator<bool> GetEnumerator() { return _bits.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
