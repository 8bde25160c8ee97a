using System;
using System.Security.Permissions;
using Belravio.SScript.Expressions;

namespace Belravio.SScript.Objects
{
    /// <summary>スクリプト式の左辺値を表します。</summary>
    [Serializable]
    public abstract class Reference : ScriptData
    {
        #region メソッド

        /// <summary>値を取得します</summary>
        /// <param name="context">スクリプトの実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <returns>
        /// 参照しているオブジェクト、
        /// オブジェクトのプロパティなどを参照する場合のプロパティのセマンティクスに
        /// 関してエラーが発生した場合はその結果のエラーで、式が参照しているオブジェクトの値。
        /// 参照がない場合は <c>null</c>。
        /// </returns>
        public abstract Result CheckReferenceValue(ExecutionContext context);

        /// <summary>値を取得します</summary>
        /// <param name="context">スクリプトの実行コンテキスト。<c>null</c> を指定できません。</param>
        /// <returns>
        /// 参照しているオブジェクト、
        /// オブジェクトのプロパティなどを参照する場合のプロパティのセマンティクスに
        /// 関してエラーが発生した場合はその結果のエラーで、式が参照しているオブジェクトの値。
        /// 参照がない場合は <c>null</c>。
        /// </returns>
        public override abstract Result GetReferenceValue(ExecutionContext context);

        /// <summary>
        /// 参照しているオブジェクトの値を書き換えます。
        /// オブジェクトのプロパティなどを参照する場合の
        /// プロパティのセマンティクスに関してエラーが発生した場合はその結果のエラーを返します。
        /// </summary>
        /// <param name="o">
        /// 参照しているオブジェクトの新しい値。
        /// </param>
        /// <param name="context">
        /// スクリプトの実行コンテキスト。<c>null</c> を指定できません。
        /// </param>
        /// <returns>
        /// 書き換えの結果。
        /// </returns>
        /// <remarks>
        /// <note type="caller">値の書き込み可能な参照でない場合、
        /// <see cref="ErrorObject"/>を結果に格納して返します。</note>
        /// </remarks>
        public abstract Result SetReferenceValue(ScriptObject o, ExecutionContext context);

        /// <summary>値を削除します</summary>
        /// <param name="context">
        /// スクリプトの実行コンテキスト。<c>null</c> を指定できません。
        /// </param>
        /// <returns>
        /// オブジェクトのプロパティなどを参照する場合が<c>true</c>なら
        /// オブジェクトを更新した結果の戻り値をそのまま返します。
        /// <c>false</c>ならエラー、
        /// オブジェクトのプロパティなどを参照する場合のプロパティのセマンティクスに
        /// 関してエラーが発生した場合はエラー、
        /// それ以外は参照削除する前の値を返します。
        /// </returns>
        /// <remarks>
        /// <note type="caller">値の書き込み可能な参照でない場合、
        /// <see cref="ErrorObject"/> を結果に格納して返します。</note>
        /// </remarks>
        public abstract Result DeleteReferenceValue(ExecutionContext context);
        #endregion
    }
}
