/*
 * Adds nothing to the base context builder; the constructor discards its script-thread argument.
 */
using Belravio.SScript;

namespace Belravio.SCalc
{
    class SCalcContextBuilder : BaseExecutionContextBuilder
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="scriptThread">所属するスクリプトスレッド。</param>
        internal SCalcContextBuilder(ScriptThread scriptThread) { }
    }
}
