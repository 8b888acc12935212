// A replacement for the parts of Gma.QrCodeNet that Wire calls: QrEncoder, handing on to QRCoder.
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public class QrEncoder
    {
        private readonly ErrorCorrectionLevel _level;

        public QrEncoder(ErrorCorrectionLevel errorCorrectionLevel)
        {
            _level = errorCorrectionLevel;
        }

        /// <summary>The QR code of the text, with the smallest version that holds it.</summary>
        public QrCode Encode(string content)
        {
            // The levels are declared in the same order (L, M, Q, H) in both libraries.
            QRCodeGenerator.ECCLevel ecc = (QRCodeGenerator.ECCLevel)(int)_level;
            using (QRCodeData data = QRCodeGenerator.GenerateQrCode(content, ecc))
            {
                return new QrCode(BitMatrix.FromModules(data.ModuleMatrix, 17 + 4 * data.Version));
            }
        }
    }
}
