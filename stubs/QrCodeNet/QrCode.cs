// A replacement for the parts of Gma.QrCodeNet that Wire calls: the encoded QR code.
namespace Gma.QrCodeNet.Encoding
{
    public class QrCode
    {
        internal QrCode(BitMatrix matrix)
        {
            Matrix = matrix;
        }

        /// <summary>The modules, without the quiet zone.</summary>
        public BitMatrix Matrix { get; private set; }
    }
}
