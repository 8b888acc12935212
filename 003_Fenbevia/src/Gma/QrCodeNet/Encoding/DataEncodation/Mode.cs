/*
 * Lists four data modes, each given its own single bit value.
 */
namespace Gma.QrCodeNet.Encoding.DataEncodation
{
    public enum Mode
    {
        Numeric = 1 << 0,      // 0001
        Alphanumeric = 1 << 1,
        EightBitByte = 1 << 2,
        Kanji = 1 << 3,
    }
}
