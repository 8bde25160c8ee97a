/*
 * Abstract base for expressions with three operands. It stores them in read-only fields and
 * exposes them through FirstOperand, SecondOperand and ThirdOperand, leaving the rest of the
 * Expression behavior to subclasses.
 */
using System;
using Belravio.SScript.Objects;

namespace Belravio.SScript.Expressions
{
    /// <summary>
    /// <c>#?#?#</c> 演算子を表現する抽象クラスです。
    /// </summary>
    [Serializable]
    internal abstract class TernaryExpression : Expression
    {
        readonly Expression first;
        readonly Expression second;
        readonly Expression third;

        /// <summary>
        /// 1 番目のオペランドを示す式を取得します。
        /// </summary>
        public Expression FirstOperand { get { return this.first; } }
        /// <summary>
        /// 2 番目のオペランドを示す式を取得します。
        /// </summary>
        public Expression SecondOperand { get { return this.second; } }
        /// <summary>
        /// 3 番目のオペランドを示す式を取得します。
        /// </summary>
        public Expression ThirdOperand { get { return this.third; } }

        /// <summary>
        /// <c>TernaryExpression</c> クラスの新しいインスタンスを初期化します。
        /// </summary>
        protected TernaryExpression(Expression first, Expression second, Expression third)
        {
            // The operands are checked in order, so when several are null the exception names the
            // first one. After this, none of the three fields can be null.
            if (first == null)
                throw new ArgumentNullException("first");
            if (second == null)
                throw new ArgumentNullException("second");
            if (third == null)
                throw new ArgumentNullException("third");
            this.first = first;
            this.second = second;
            this.third = third;
        }
    }
}
