using System;

namespace Belravio.SMath
{
    /// <summary>
    /// 有効数字の標準を表します。
    /// </summary>
    [Serializable]
    public enum PrecisionStandard
    {
        /// <summary>
        /// 指定しない (常に末尾がゼロになるまで削減)。
        /// </summary>
        Auto = 0,

        /// <summary>
        /// 有効桁数で指定。
        /// </summary>
        DigitCount = 2,

        /// <summary>
        /// 一定以上の絶対値を切り捨てるという指定。
        /// </summary>
        Point = 1
    }
}
