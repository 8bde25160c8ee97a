/*
 * Evaluates call expressions of the form operand[args] and provides the shared logic for operator
 * evaluation. A call evaluates the callee and, if the callee came from a member reference, keeps
 * the owning object as `this`. It then dereferences the callee, evaluates and dereferences the
 * arguments left to right, and calls the callee if it is callable. Any result that is not Normal
 * at any step is returned unchanged. Operators are calls of a named member on the left operand.
 * MakeOperatorExpression builds an OperatorExpression when the formatter knows a symbol of the
 * matching arity, and a plain call over a MemberAccessExpression otherwise. Both evaluate the same
 * way and differ only in ToString.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Belravio.SScript.Objects;

namespace Belravio.SScript.Expressions {
    [Serializable]
    internal sealed class FunctionCallExpression : UnaryExpression {
        private readonly IList<Expression> arguments;

        public IList<Expression> ArgumentExpressions { get { return arguments; } }

        internal override Priority Priority { get { return Priority.LeftHandSide; } }

        internal FunctionCallExpression(Expression leftHandSide, IList<Expression> arguments)
            : base(leftHandSide) {
            // A null list becomes the shared Expression.EmptyList. Otherwise the list is wrapped
            // read-only, so callers cannot change it through this property, but later changes to
            // the original list show through the wrapper.
            this.arguments = arguments == null
                             ? Expression.EmptyList
                             : new ReadOnlyCollection<Expression>(arguments);
        }
        /// <summary>
        /// The cast picks the IList overload. Without it this call would bind to the params
        /// overload itself.
        /// </summary>
        internal FunctionCallExpression(Expression leftHandSide, params Expression[] arguments)
            : this(leftHandSide, (IList<Expression>) arguments) {
        }

        /// <summary>
        /// The callee is evaluated before any argument.
        /// </summary>
        internal override Result Evaluate(ExecutionContext context) {
            return EvaluateFunctionCall(Operand.Evaluate(context), context, arguments);
        }

        public override string ToString() {
            // Renders the call with square brackets around the joined arguments.
            return string.Format("{0}[{1}]",
                                 ExpressionFormatter.FormatLT(Operand, Priority),
                                 ExpressionFormatter.Join(ArgumentExpressions));
        }

        internal static Result EvaluateFunctionCall(
            Result lhsResult,
            ExecutionContext context,
            params Expression[] arguments) {
            // The cast again avoids binding back to this params overload.
            return EvaluateFunctionCall(lhsResult, context, (IList<Expression>) arguments);
        }
        internal static Result EvaluateFunctionCall(
            Result lhsResult,
            ExecutionContext context,
            IList<Expression> arguments) {
            if (context == null) throw new ArgumentNullException("context");
            if (arguments == null) throw new ArgumentNullException("arguments");
            // An error or exit from evaluating the callee passes straight through.
            if (lhsResult.Type != ResultType.Normal) return lhsResult;

            // The owner is captured before GetReferenceValue replaces the reference with its
            // value. For a.f[1], thisObj is a. A callee that is not a member reference gets Void
            // as `this`.
            var lhsReference = lhsResult.Value;
            var mref = lhsReference as MemberReference;
            var thisObj = mref != null ? mref.Object : VoidObject.Void;

            lhsResult = lhsResult.GetReferenceValue(context);
            if (lhsResult.Type != ResultType.Normal) return lhsResult;

            // Arguments are evaluated left to right. The first argument that is not Normal skips
            // the remaining arguments and the call.
            var evaledArgs = new ScriptObject[arguments.Count];
            for (int i = 0; i < evaledArgs.Length; i++) {
                var r = arguments[i].Evaluate(context);
                r = r.GetReferenceValue(context);
                if (r.Type != ResultType.Normal) return r;
                evaledArgs[i] = (ScriptObject) r.Value;
            }

            var lhsValue = (ScriptObject) lhsResult.Value;
            // A value that is not callable yields a NotCallableError result rather than a .NET
            // exception.
            if (!lhsValue.IsCallable)
                return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype);
            return lhsValue.CallAsFunction(context, thisObj, evaledArgs);
        }

        /// <summary>
        /// Looks up the member named by operation on the left value and calls it with the right
        /// operand as its only argument. A null right side means a call with no arguments.
        /// </summary>
        internal static Result EvaluateOperator(
            Result lhsResult,
            Expression rightHandSide,
            string operation,
            ExecutionContext context) {
            Expression[] arg = rightHandSide == null
                               ? Expression.EmptyArray
                               : new[] {rightHandSide};
            return EvaluateFunctionCall(
                MemberAccessExpression.EvaluateMemberAccess(lhsResult, operation, context),
                context, arg);
        }
        /// <summary>
        /// Used when the right operand is already a value. It repeats the lookup, `this` capture
        /// and callability check inline instead of evaluating argument expressions.
        /// </summary>
        internal static Result EvaluateOperator(
            Result lhsResult,
            ScriptObject rhsValue,
            string operation,
            ExecutionContext context) {
            if (context == null) throw new ArgumentNullException("context");
            lhsResult = MemberAccessExpression.EvaluateMemberAccess(lhsResult, operation, context);
            if (lhsResult.Type != ResultType.Normal) return lhsResult;

            var lhsReference = lhsResult.Value;
            var mref = lhsReference as MemberReference;
            var thisObj = mref != null ? mref.Object : VoidObject.Void;

            lhsResult = lhsResult.GetReferenceValue(context);
            if (lhsResult.Type != ResultType.Normal) return lhsResult;

            var lhsValue = (ScriptObject) lhsResult.Value;
            if (!lhsValue.IsCallable)
                return ErrorObject.ThrowNew(context.BaseContext.NotCallableErrorPrototype);
            return rhsValue == null
                   ? lhsValue.CallAsFunction(context, thisObj, new ScriptObject[0])
                   : lhsValue.CallAsFunction(context, thisObj, new[] {rhsValue});
        }

        /// <summary>
        /// Binary form: arity 1 means one argument besides the left operand. An operation without a
        /// known symbol of that arity falls back to an ordinary call expression, which prints as a
        /// member call.
        /// </summary>
        internal static Expression MakeOperatorExpression(
            Expression leftHandSide,
            Expression rightHandSide,
            string operation) {
            string ope = ExpressionFormatter.GetOperator(operation);
            if (ope != null && ExpressionFormatter.GetArity(operation) == 1)
                return new OperatorExpression(leftHandSide, rightHandSide, operation, ope);
            Expression[] arg = rightHandSide == null
                               ? Expression.EmptyArray
                               : new[] {rightHandSide};
            return new FunctionCallExpression(
                new MemberAccessExpression(leftHandSide, operation), arg);
        }
        /// <summary>
        /// Unary form: an arity of 0 means no arguments, so the right side is null.
        /// </summary>
        internal static Expression MakeOperatorExpression(Expression operand, string operation) {
            string ope = ExpressionFormatter.GetOperator(operation);
            if (ope != null && ExpressionFormatter.GetArity(operation) == 0)
                return new OperatorExpression(operand, null, operation, ope);
            return new FunctionCallExpression(
                new MemberAccessExpression(operand, operation), new Expression[0]);
        }

        /// <summary>
        /// Stores the operation name used for member lookup and the operator symbol used for
        /// printing. Its priority comes from the formatter for that operation.
        /// </summary>
        [Serializable]
        private sealed class OperatorExpression : UnaryExpression {
            private readonly Expression rhs;
            private readonly Priority priority;
            private readonly string operation;
            private readonly string @operator;

            public Expression RightHandSide { get { return rhs; } }
            internal override Priority Priority { get { return priority; } }
            public string Operation { get { return operation; } }
            public string Operator { get { return @operator; } }

            internal OperatorExpression(Expression lhs, Expression rhs, string operation,
                                        string @operator)
                : base(lhs) {
                this.rhs = rhs;
                this.operation = operation;
                this.@operator = @operator;
                priority = ExpressionFormatter.GetPriority(operation);
            }

            internal override Result Evaluate(ExecutionContext context) {
                return EvaluateOperator(Operand.Evaluate(context), rhs, operation, context);
            }

            public override string ToString() {
                // A missing right side means a unary operator, printed with the symbol before its
                // operand.
                if (RightHandSide == null)
                    return string.Format("{0}{1}",
                                         Operator,
                                         ExpressionFormatter.FormatLT(Operand, Priority));
                switch (Operator) {
                    // For ^ the operands use the opposite formatting helpers from the default
                    // case, and the right side is measured against Prefix priority rather than the
                    // operator's own.
                    case "^":
                        return string.Format("{0} ^ {1}",
                                             ExpressionFormatter.FormatLE(Operand, Priority),
                                             ExpressionFormatter.FormatLT(
                                                 RightHandSide, Expressions.Priority.Prefix));
                    // A space symbol denotes juxtaposition: the two operands are printed separated
                    // by one space, with no symbol.
                    case "\x20":
                        return string.Format("{0} {1}",
                                             ExpressionFormatter.FormatLT(Operand, Priority),
                                             ExpressionFormatter.FormatLE(RightHandSide, Priority));
                    default:
                        // The argument order {0} {2} {1} places the operator symbol between the
                        // two operands.
                        return string.Format("{0} {2} {1}",
                                             ExpressionFormatter.FormatLT(Operand, Priority),
                                             ExpressionFormatter.FormatLE(RightHandSide, Priority),
                                             Operator);
                }
            }
        }
    }
}
