namespace Gma.QrCodeNet.Encoding
{
    /// <summary>
    /// - 参考：https://www.thonky.com/qr-code-tutorial/module-placement-matrix
    /// - 将所有字符编码成数据后，会从左上角开始放置数据码字和纠错码字，放置过程如下图所示。每列模块自右向左放置，每列模块由下到上放置直到达到该设计的结尾。放置完第一列后，将移至向左的两列，并按相同的模式继续放置数据，不同的是这次每列将会从下到上放置。
    /// - 关于如何放置信息码字和纠错码字，可以参看这篇文章：https://www.thonky.com/qr-code-tutorial/error-correction-coding#increase-split-und-interleave
    /// - Reference: https://www.thonky.com/qr-code-tutorial/module-placement-matrix
    /// - After encoding all characters into data, the data code word and the error correction code word will be placed from the upper left corner. The placement process is shown in the picture below. Each column of modules is placed from right to left, and each column of modules is placed from bottom up until it reaches the bottom of the design. After placing the first column, you will move to the two left columns and continue to place data in the same pattern. The difference is that each column will be placed from bottom to top.
    /// - For information on how to place information code words and error correction code words, you can refer to this article: https://www.thonky.com/qr-code-tutorial/error-correction-coding#increase-split-und-interleave
    /// </summary>
    public enum MatrixStatus
    {
        /// <summary>
        /// 此区域尚未添加任何内容。
        /// Nothing has been added to this area yet.
        /// </summary>
        None,

        /// <summary>
        /// NoMask and Data follow None, which means nothing has been placed yet; their order sets
        /// their underlying values 1 and 2.
        /// </summary>
        NoMask,
        Data
    }
}
