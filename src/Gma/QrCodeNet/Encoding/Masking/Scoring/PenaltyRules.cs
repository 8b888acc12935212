namespace Gma.QrCodeNet.Encoding.Masking.Scoring
{
    /// <summary>
    /// QR 数据模块掩码至关重要。使用适当的掩码模式可减少检测干扰并改善阅读器的符号特征提取。
    /// QR data module masking is essential. Using the appropriate masking pattern reduces detection interference and improves the reader's symbol feature extraction.
    /// </summary>
    public enum PenaltyRules
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is not a named rule.
        /// </summary>
        Rule01 = 1,
        Rule02 = 2,
        Rule03 = 3,
        Rule04 = 4
    }
}
