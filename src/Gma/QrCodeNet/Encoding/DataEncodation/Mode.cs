/*
 * Lists the QR data modes; each value equals that mode's standard four-bit indicator.
 */
namespace Gma.QrCodeNet.Encoding.DataEncodation
{
    public enum Mode
    {
        Numeric = 1,
        Alphanumeric = 2,
        EightBitByte = 4,
        Kanji = 8
    }
}
