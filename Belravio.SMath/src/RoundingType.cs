using System;

namespace Belravio.SMath
{
    /// <summary>
    /// 四捨五入の方法を表します。
    /// </summary>
    [Serializable]
    public enum RoundingType : int
    {
        /// <summary>
        /// 端数なし。例外発生。
        /// </summary>
        Unnecessary = 0,

        /// <summary>
        /// 0 方向に丸め。
        /// </summary>
        Down = 1,

        /// <summary>
        /// 0 の反対方向に丸め。
        /// </summary>
        Up = 2,

        /// <summary>
        /// 値の小さくなる方向に丸め。
        /// </summary>
        Floor = 3,

        /// <summary>
        /// 値の大きくなる方向に丸め。
        /// </summary>
        Ceiling = 4,

        /// <summary>
        /// 0 方向に四捨五入。
        /// </summary>
        HalfDown = 5,

        /// <summary>
        /// 0 の反対方向に四捨五入。
        /// </summary>
        HalfUp = 6,

        /// <summary>
        /// 値の小さくなる方向に四捨五入。
        /// </summary>
        HalfFloor = 7,

        /// <summary>
        /// 値の大きくなる方向に四捨五入。
        /// </summary>
        HalfCeiling = 8,

        /// <summary>
        /// 偶数になる方向に四捨五入。
        /// </summary>
        HalfToEven = 9,

        /// <summary>
        /// 奇数になる方向に四捨五入。
        /// </summary>
        HalfToOdd = 10,

        /// <summary>
        /// 端数がちょうど 0.5 のとき例外発生。
        /// </summary>
        HalfError = 11
    }
}
