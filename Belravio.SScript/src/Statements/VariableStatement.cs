/*
 * Represents an @var statement as a read-only list of Variable entries, such as bare identifiers
 * and initializers with one or more target identifiers. Declaring an identifier creates it in the
 * context's variable domain as @void when it is absent, and yields a MemberReference to it. An
 * initializer evaluates its right side once and stores the value through those references. Execute
 * hands the whole list to the context and dereferences the result, and ToString rebuilds the
 * source text through ExpressionFormatter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Belravio.SScript.Expressions;
using Belravio.SScript.Objects;

namespace Belravio.SScript.Statements
{
    /// <summary>
    /// "@var" ステートメントを表します。
    /// </summary>
    [Serializable]
    sealed internal class VariableStatement : Statement
    {
        readonly IList<Variable> variables;
        /// <summary>
        /// このオブジェクトが表すステートメントが定義している変数を取得します。
        /// </summary>
        public IList<Variable> Variables { get { return this.variables; } }

        internal VariableStatement(IList<Variable> variables)
        {
            // The list is copied into a private array, so later changes to the caller's list do
            // not reach the statement.
            Variable[] array = new Variable[variables.Count];
            variables.CopyTo(array, 0);
            this.variables = Array.AsReadOnly(array);
        }

        /// <summary>
        /// The cast selects the IList constructor; without it, the call would bind back to this
        /// params constructor.
        /// </summary>
        internal VariableStatement(params Variable[] variables) : this((IList<Variable>)variables)
        {
        }

        internal override Result Execute(ExecutionContext context)
        {
            Result r = context.Execute(this.variables);
            // The context's result is dereferenced, so the statement never hands back a
            // MemberReference.
            r = r.GetReferenceValue(context);
            return r;
        }

        /// <summary>
        /// @var ステートメントの文字列表現を取得します。
        /// 返却値の型は <c>String</c> です。
        /// </summary>
        /// <returns>
        /// デバッグ用の文字列表現を取得します。以下のような文字列を取得できます。
        /// <para>"@var x; "</para>
        /// <para>末尾には必ず ";" が含まれます。</para>
        /// </returns>
        public override string ToString()
        {
            // Example: x and an initializer y = 1 print as "@var x, y = 1;".
            return string.Format("@var {0};", ExpressionFormatter.Join(this.Variables));
        }

        /// <summary>
        /// @var ステートメントやオブジェクトリテラルのプロパティリストに出現する
        /// 識別子や代入式を表す抽象クラスです。
        /// </summary>
        [Serializable]
        public abstract class Variable : IEvaluatable
        {
            #region コンストラクタ
            /// <summary>
            /// このクラスを継承する場合に使われます。
            /// </summary>
            protected Variable() { }
            #endregion

            #region IEvaluatable メンバ
            /// <summary>
            /// 指定された実行コンテキストでの評価値を取得します。
            /// </summary>
            /// <param name="context">実行コンテキスト。</param>
            /// <returns>
            /// <see cref="Result"/> オブジェクト。返却値の型は、仮に
            /// このメソッドの中で Exception が発生した場合は
            /// <c>ResultType.Error</c> ですが、それ以外の場合は <c>ResultType.Normal</c> です。
            /// <c>GetReferenceValue</c> メソッドは呼出しません。
            /// </returns>
            protected internal abstract Result Evaluate(ExecutionContext context);
            #endregion

            #region ToString メソッド
            /// <summary>
            /// デバッグ用に文字列表現を取得します。
            /// </summary>
            public abstract override String ToString();
            #endregion

            /// <summary>
            /// Calls made through IEvaluatable reach the subclass's protected internal override.
            /// </summary>
            Result IEvaluatable.Evaluate(ExecutionContext context)
            {
                return this.Evaluate(context);
            }
        }

        /// <summary>
        /// @var ステートメントで定義する識別子を表します。
        /// </summary>
        [Serializable]
        sealed public class VariableIdentifier : Variable, IMemberReferenceExpression
        {
            readonly String identifier;
            /// <summary>
            /// 変数名を取得します。
            /// </summary>
            public String Identifier { get { return this.identifier; } }

            #region コンストラクタ
            internal VariableIdentifier(String identifier)
            {
                this.identifier = identifier;
            }
            #endregion

            /// <summary>
            /// 現在のスコープに変数を作成し、
            /// <see cref="Belravio.SScript.Objects.MemberReference">MemberReference</see>
            /// オブジェクトを作成して、<see cref="Belravio.SScript.Objects.ResultType">Result.Type</see> に
            /// <see cref="Belravio.SScript.Objects.ResultType">ResultType</see> <c>.Normal</c> を、<see cref="Belravio.SScript.Objects.Result">Result.Value</see>
            /// にその <see cref="Belravio.SScript.Objects.MemberReference">MemberReference</see> インスタンスを代入した
            /// <see cref="Belravio.SScript.Objects.Result">Result</see> 構造体インスタンスを返します。
            /// </summary>
            protected internal override Result Evaluate(ExecutionContext context)
            {
                return new Result(ResultType.Normal, this.EvaluateAsReference(context));
            }
            internal MemberReference EvaluateAsReference(ExecutionContext context)
            {
                ScriptObject scope = context.VariableDomain;
                // A null member means the name is absent from this scope. An existing value is
                // kept, so redeclaring x does not reset it.
                if (scope[this.identifier] == null) {
                    scope[this.identifier] = VoidObject.Void;
                }
                // The reference points at the scope member, so callers can read or assign it
                // later.
                return new MemberReference(scope, this.identifier);
            }

            MemberReference IMemberReferenceExpression.Evaluate(ExecutionContext context)
            {
                return this.EvaluateAsReference(context);
            }

            /// <summary>
            /// この識別子の文字列表現を取得します。返却値の型は <c>String</c> です。
            /// </summary>
            /// <returns>
            /// <c>this.Identifier</c> と同じ内容を持つ文字列表現を取得します。
            /// </returns>
            public override string ToString()
            {
                return this.Identifier;
            }
        }

        /// <summary>
        /// @var ステートメントで定義する初期化付き変数定義式を表します。
        /// </summary>
        [Serializable]
        public sealed class VariableInit : Variable
        {
            readonly IList<VariableIdentifier> leftHandSide;
            readonly Expression rightHandSide;

            internal IList<VariableIdentifier> VariableIdentifiers { get { return this.leftHandSide; } }
            /// <summary>
            /// 代入演算子の右側の式を取得します。
            /// </summary>
            public Expression Value { get { return this.rightHandSide; } }

            #region コンストラクタ
            internal VariableInit(Expression rhs, IList<VariableIdentifier> lhs)
            {
                // ReadOnlyCollection wraps the given list without copying it, so later changes to
                // that list show through.
                this.leftHandSide =
                        new System.Collections.ObjectModel.ReadOnlyCollection<VariableIdentifier>(lhs);
                this.rightHandSide = rhs;
            }
            /// <summary>
            /// The cast routes this params form to the list constructor.
            /// </summary>
            internal VariableInit(Expression rhs, params VariableIdentifier[] lhs) : this(rhs, lhs as IList<VariableIdentifier>)
            {
            }
            #endregion

            #region IEvaluatable メンバ
            /// <summary>
            /// 指定された <c>ExecutionContext</c> でのこのオブジェクトを評価します。
            /// </summary>
            /// <remarks>
            /// 右辺の式を指定された <paramref name="context"/> で評価し、
            /// その値を左辺の各変数に右から順に代入します。
            /// </remarks>
            protected internal override Result Evaluate(ExecutionContext context)
            {
                // The right side is evaluated and dereferenced once, before any target is touched.
                // On error it returns with no variable created.
                Result r = this.rightHandSide.Evaluate(context);
                r = r.GetReferenceValue(context);
                if (r.Type != ResultType.Normal) {
                    return r;
                }

                ScriptObject v = (ScriptObject)r.Value;
                // Reset so that an empty target list returns default(Result) rather than the right
                // side's result.
                r = default(Result);
                // Targets are assigned from right to left, each created as @void first if absent.
                // Example: a = b = 5 declares and sets b, then a, and stops at the first failed
                // assignment.
                for (Int32 i = this.leftHandSide.Count - 1; i >= 0; i--) {
                    MemberReference left = this.leftHandSide[i].EvaluateAsReference(context);
                    r = left.SetReferenceValue(v, context);
                    if (r.Type != ResultType.Normal) {
                        return r;
                    }
                }
                // The result of the leftmost assignment is returned.
                return r;
            }
            #endregion

            #region ToString メソッド
            /// <summary>
            /// 文字列表現を提供します。返却値は <c>String</c> です。
            /// </summary>
            /// <returns>
            /// デバッグ用の文字列表現を取得します。以下のような文字列を取得できます。
            /// <para>"x = y"</para>
            /// </returns>
            /// <remarks>
            /// <para>右辺の式を <c>ExpressionFormatter.FormatLE</c> で出力します。</para>
            /// <para>また、
            /// 左辺の各識別子は "x = " の形で順に並べて表示されます。</para>
            /// </remarks>
            public override String ToString()
            {
                StringBuilder sb = new StringBuilder();
                foreach (VariableIdentifier identifier in this.VariableIdentifiers) {
                    sb.AppendFormat("{0} = ", identifier);
                }
                // A right side whose priority is at or below Assignment is parenthesized. Targets
                // x and y with the value 1 print as "x = y = 1".
                sb.Append(ExpressionFormatter.FormatLE(this.Value, Priority.Assignment));
                return sb.ToString();
            }
            #endregion
        }
    }
}
