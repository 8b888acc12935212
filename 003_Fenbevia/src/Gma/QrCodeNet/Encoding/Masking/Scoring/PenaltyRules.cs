/*
 * Names four penalty rules, numbered 1 to 4 rather than from 0.
 */
namespace Gma.QrCodeNet.Encoding.Masking.Scoring
{
    public enum PenaltyRules
    {
        Rule01 = 1,
        Rule02,
        Rule03,
        Rule04,
    }
}
