namespace Gma.QrCodeNet.Encoding
{
    /*
     * QR 码具有纠错功能，因此即使区域被覆盖，它们仍然可以工作
     * <p>
     * QR codes feature error correction, so they still work even if an area is obscured.
     * <p>
     */
    public enum ErrorCorrectionLevel
    {
        // 最低级别纠错能力，数据恢复能力为可恢复代码的7％作为灾难。 Lowest level of error correction capability, data recovery capability is 7% of the recoverable code as disaster.
        L, 

        // 有限级纠错能力，数据恢复能力为可恢复代码的15％作为灾难。  Limited level of error correction capability, data recovery capability is 15% of the recoverable code as disaster.
        M, 

        // 相当的纠错能力，数据恢复能力为可恢复代码的25％作为灾难。   Considerable error correction capability, data recovery capability is 25% of the recoverable code as disaster.
        Q, 

        // 最大级别的纠错能力，数据恢复能力为可恢复代码的30％作为灾难。Maximum level of error correction, data recovery capability is 30% of the recoverable code as disaster.
        H
    }
}
