/*
 * Names eight mask patterns, whose underlying values run from 0 to 7.
 */
namespace Gma.QrCodeNet.Encoding.Masking
{
    public enum MaskPatternType
    {
        Type0,
        Type1,
        Type2,
        Type3,
        Type4,
        Type5,
        Type6,
        Type7,
    }
}
