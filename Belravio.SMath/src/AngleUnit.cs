namespace Belravio.SMath
{
    /// <summary>
    /// 角度の単位を表します。
    /// </summary>
    public enum AngleUnit
    {
        /// <summary>
        /// 角度。
        /// </summary>
        Degree,

        /// <summary>
        /// 弧度。
        /// </summary>
        Radian,

        /// <summary>
        /// グラード。
        /// </summary>
        Grad
    }
}
