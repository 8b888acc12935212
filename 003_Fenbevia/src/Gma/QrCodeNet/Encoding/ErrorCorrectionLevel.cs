/*
 * Names four error correction levels, numbered 0 through 3 in order.
 */
namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }
}
