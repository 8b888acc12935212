/*
 * QR data encoders derive from this base. Each subclass supplies its mode, its data bits and, for
 * each version, the width of the character count field. The base turns these into the mode
 * indicator and the count indicator.
 */
using Gma.QrCodeNet.Encoding.DataEncodation;
using System.Text;

namespace Gma.QrCodeNet.Encoding.DataEncodation
{
    public abstract class EncoderBase
    {

        internal abstract Mode Mode { get; }

        internal abstract BitList GetDataBits(string content);

        internal EncoderBase()
        {
        }

        protected virtual int GetDataLength(string content)
        {
            return content.Length;
        }

        internal BitList GetModeIndicator()
        {
            return new BitList()
                {
                    {(int)Mode, 4}
                };
        }


        internal BitList GetCharCountIndicator(int characterCount, int version)
        {
            var ret = new BitList();
            var numCharCountBits = GetBitCountInCharCountIndicator(version);
            // The bit width comes from the subclass for the given version.
            ret.Add(characterCount, numCharCountBits);

            return ret;
        }

        protected abstract int GetBitCountInCharCountIndicator(int version);
    }

}
