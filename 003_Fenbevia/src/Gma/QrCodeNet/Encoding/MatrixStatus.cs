/*
 * Names three matrix cell states, with None as the default value 0.
 */
namespace Gma.QrCodeNet.Encoding
{
    public enum MatrixStatus
    {
        None,
        NoMask,
        Data,
    }
}
