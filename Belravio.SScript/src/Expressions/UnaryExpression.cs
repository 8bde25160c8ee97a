/*
 * Models the one-operand nodes of the script expression tree: member access, prefix and postfix
 * update, boolean conversion and negation, and the @exists, @delete and @bind forms. Each node
 * evaluates its non-null Operand against an ExecutionContext and returns early on any Result whose
 * Type is not Normal. Some nodes use the operand's unresolved Result as a Reference and call
 * SetReferenceValue, CheckReferenceValue or DeleteReferenceValue on it. Others resolve it with
 * GetReferenceValue first. MemberAccessExpression yields MemberReference values, the kind that
 * BindExpression tests for.
 */
using System;
using Belravio.SScript.Objects;

namespace Belravio.SScript.Expressions
{
    [Serializable]
    abstract class UnaryExpression : Expression
    {
        readonly Expression operand;

        public Expression Operand
        {
            get { return operand; }
        }

        protected UnaryExpression(Expression operand)
        {
            if (operand == null)
            {
                throw new ArgumentNullException("operand");
            }
            this.operand = operand;
        }
    }

    [Serializable]
    sealed class MemberAccessExpression : UnaryExpression
    {
        readonly string id;

        public string Identifier
        {
            get { return id; }
        }

        internal override Priority Priority
        {
            get { return Priority.LeftHandSide; }
        }

        internal MemberAccessExpression(Expression operand, string id)
            : base(operand)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            this.id = id;
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            return EvaluateMemberAccess(Operand.Evaluate(context), this.id, context);
        }

        /// <summary>
        /// The operand is resolved to an object first and then paired with the name. No property is
        /// read here, so reading, assigning, checking or deleting the member is left to whatever
        /// uses the returned MemberReference. Being static, it can take a Result evaluated
        /// elsewhere.
        /// </summary>
        internal static Result EvaluateMemberAccess(Result operand, string memberName, ExecutionContext context)
        {
            operand = operand.GetReferenceValue(context);
            if (operand.Type != ResultType.Normal)
            {
                return operand;
            }
            return new Result(ResultType.Normal, new MemberReference((ScriptObject)operand.Value, memberName));
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}",
                ExpressionFormatter.FormatLT(Operand, this.Priority),
                this.Identifier);
        }
    }

    [Serializable]
    sealed class PostfixUpdateExpression : UnaryExpression
    {
        readonly string operation;

        public string Operation
        {
            get { return operation; }
        }

        internal override Priority Priority
        {
            get { return Priority.Postfix; }
        }

        internal PostfixUpdateExpression(Expression operand, string operation)
            : base(operand)
        {
            this.operation = operation;
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            // operand の呼び出し. -> goperand
            Result goperandReference = Operand.Evaluate(context);
            // goperand の取得
            Result goperand = goperandReference.GetReferenceValue(context);
            if (goperand.Type != ResultType.Normal)
            {
                return goperand;
            }
            // 演算の実行.
            Result value = FunctionCallExpression.EvaluateOperator(goperand, (ScriptObject)null, operation, context);
            value = value.GetReferenceValue(context);
            if (value.Type != ResultType.Normal)
            {
                return value;
            }
            // goperand への代入
            Reference reference = goperandReference.Value as Reference;
            // The Reference check comes after the operator has run, so a non-assignable operand
            // still triggers the operation before failing with the postfix-specific message.
            if (reference == null)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NotAssignableErrorPrototype, Properties.Resources.PostfixUpdErrEvalNotAssignable);
            }
            Result referenceResult = reference.SetReferenceValue((ScriptObject)value.Value, context);
            // An abnormal store result is returned; otherwise the pre-update goperand is, e.g.
            // with x holding 5, x receives whatever the operator returns while the expression
            // yields 5.
            if (referenceResult.Type != ResultType.Normal)
            {
                return referenceResult;
            }
            // 結果の出力
            return goperand;
        }

        public override string ToString()
        {
            return string.Format("{0}{1}",
                ExpressionFormatter.FormatLT(Operand, this.Priority),
                ExpressionFormatter.GetOperator(this.Operation));
        }
    }

    [Serializable]
    sealed class PrefixUpdateExpression : UnaryExpression
    {
        readonly string operation;

        public string Operation
        {
            get { return operation; }
        }

        internal override Priority Priority
        {
            get { return Priority.Prefix; }
        }

        internal PrefixUpdateExpression(Expression operand, string operation)
            : base(operand)
        {
            this.operation = operation;
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            // operand の呼び出し. -> goperand
            Result goperandReference = Operand.Evaluate(context);
            // goperand の取得
            Result goperand = goperandReference.GetReferenceValue(context);
            if (goperand.Type != ResultType.Normal)
            {
                return goperand;
            }
            // 演算の実行.
            Result value = FunctionCallExpression.EvaluateOperator(goperand, (ScriptObject)null, operation, context);
            value = value.GetReferenceValue(context);
            if (value.Type != ResultType.Normal)
            {
                return value;
            }
            // operand への代入
            Reference reference = goperandReference.Value as Reference;
            if (reference == null)
            {
                // Uses a prefix-specific message resource for the same not-assignable case.
                return ErrorObject.ThrowNew(context.BaseContext.NotAssignableErrorPrototype, Properties.Resources.PrefixUpdErrEvalNotAssignable);
            }
            return reference.SetReferenceValue((ScriptObject)value.Value, context);
        }

        public override string ToString()
        {
            return string.Format("{1}{0}",
                ExpressionFormatter.FormatLT(Operand, this.Priority),
                ExpressionFormatter.GetOperator(this.Operation));
        }
    }

    [Serializable]
    sealed class ToBooleanExpression : UnaryExpression
    {
        bool reverse;

        public bool Reverse
        {
            get { return reverse; }
        }

        internal override Priority Priority
        {
            get { return Priority.Prefix; }
        }

        internal ToBooleanExpression(Expression operand, bool reverse)
            : base(operand)
        {
            this.reverse = reverse;
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            Result operandValue = Operand.Evaluate(context);
            operandValue = operandValue.GetReferenceValue(context);
            if (operandValue.Type != ResultType.Normal)
            {
                return operandValue;
            }

            // Acts as exclusive-or with reverse: a value converting to true gives false under "!"
            // and true under "!!".
            return new Result(ResultType.Normal,
                BooleanObject.GetInstance(BooleanObject.ToBoolean((ScriptObject)operandValue.Value) != reverse));
        }

        public override string ToString()
        {
            // A nested ToBooleanExpression operand is formatted with FormatLE and any other
            // operand with FormatLT, both against Prefix priority.
            return string.Format(Reverse ? "!{0}" : "!!{0}",
                (Operand is ToBooleanExpression) ? ExpressionFormatter.FormatLE(Operand, this.Priority) : ExpressionFormatter.FormatLT(Operand, this.Priority));
        }
    }

    [Serializable]
    sealed class ExistsExpression : UnaryExpression
    {
        internal override Priority Priority
        {
            get { return Priority.Prefix; }
        }

        internal ExistsExpression(Expression operand)
            : base(operand)
        {
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            Result operandValue = Operand.Evaluate(context);
            if (operandValue.Type != ResultType.Normal)
            {
                return operandValue;
            }

            // The operand must evaluate to a Reference; a plain value raises a TypeError with the
            // exists-specific message.
            Reference operandReference = operandValue.Value as Reference;
            if (operandReference == null)
            {
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, Properties.Resources.ExistsExpErrEvalNotRef);
            }

            return operandReference.CheckReferenceValue(context);
        }

        public override string ToString()
        {
            return string.Format("@exists {0}",
                ExpressionFormatter.FormatLT(Operand, this.Priority));
        }
    }

    [Serializable]
    sealed class DeleteExpression : UnaryExpression
    {
        internal override Priority Priority
        {
            get { return Priority.Prefix; }
        }

        internal DeleteExpression(Expression operand)
            : base(operand)
        {
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            Result operandValue = Operand.Evaluate(context);
            if (operandValue.Type != ResultType.Normal)
            {
                return operandValue;
            }

            Reference operandReference = operandValue.Value as Reference;
            if (operandReference == null)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NotDeletableErrorPrototype, Properties.Resources.DeleteExpErrEvalNotRef);
            }

            return operandReference.DeleteReferenceValue(context);
        }

        public override string ToString()
        {
            return string.Format("@delete {0}",
                ExpressionFormatter.FormatLT(Operand, this.Priority));
        }
    }

    [Serializable]
    sealed class BindExpression : UnaryExpression
    {
        internal override Priority Priority
        {
            get { return Priority.Prefix; }
        }

        internal BindExpression(Expression operand)
            : base(operand)
        {
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            return Bind(Operand.Evaluate(context), context);
        }

        /// <summary>
        /// Static so it can take a Result evaluated elsewhere. A Result that is not a
        /// MemberReference is returned untouched and still unresolved, and a member whose value is
        /// not callable yields that resolved value.
        /// </summary>
        internal static Result Bind(Result r, ExecutionContext context)
        {
            if (r.Type != ResultType.Normal)
            {
                return r;
            }
            MemberReference mref = r.Value as MemberReference;
            if (mref == null)
            {
                return r;
            }

            // The owner object is captured before the reference is resolved, because r is then
            // reused for the member's value.
            ScriptObject obj = mref.Object;
            r = mref.GetReferenceValue(context);
            if (r.Type != ResultType.Normal)
            {
                return r;
            }

            ScriptObject f = (ScriptObject)r.Value;
            if (!f.IsCallable)
            {
                return r;
            }

            return new Result(ResultType.Normal, new FunctionBinderObject(obj, f));
        }

        public override string ToString()
        {
            return string.Format("@bind {0}",
                ExpressionFormatter.FormatLT(Operand, this.Priority));
        }
    }
}
