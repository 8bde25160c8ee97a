namespace Belravio.SMath
{
    /// <summary>
    /// 数値の文字列表現に使う基数を表します。
    /// </summary>
    public static class Base
    {
        /// <summary>
        /// 2 進数。
        /// </summary>
        public const int Binary = 2;

        /// <summary>
        /// 8 進数。
        /// </summary>
        public const int Octal = 8;

        /// <summary>
        /// 10 進数。
        /// </summary>
        public const int Decimal = Math.DefaultRadix;

        /// <summary>
        /// 16 進数。
        /// </summary>
        public const int Hexadecimal = 16;
    }
}
