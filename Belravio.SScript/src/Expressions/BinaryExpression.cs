/*
 * Models the two-operand nodes of the script expression tree: interval literals, identity
 * comparisons, short-circuit && and ||, and plain, conditional and compound assignment. Each node
 * holds two non-null operand subtrees from BinaryExpression and evaluates them against an
 * ExecutionContext. It returns the first Result whose Type is not Normal, so errors and other
 * abrupt outcomes pass straight up. Assignment forms keep the left operand's Result unresolved, so
 * its Reference can be written after the right side is computed. ToString rebuilds source text,
 * passing each node's Priority to ExpressionFormatter when formatting the operands.
 */
using System;
using Belravio.SScript.Objects;

namespace Belravio.SScript.Expressions
{
    [Serializable]
    abstract class BinaryExpression : Expression
    {
        readonly Expression leftHandSide;
        readonly Expression rightHandSide;

        public Expression LeftHandSide
        {
            get { return leftHandSide; }
        }

        public Expression RightHandSide
        {
            get { return rightHandSide; }
        }

        protected BinaryExpression(Expression leftHandSide, Expression rightHandSide)
        {
            if (leftHandSide == null)
            {
                throw new ArgumentNullException("leftHandSide");
            }
            if (rightHandSide == null)
            {
                throw new ArgumentNullException("rightHandSide");
            }
            this.leftHandSide = leftHandSide;
            this.rightHandSide = rightHandSide;
        }

    }

    [Serializable]
    sealed class IntervalExpression : BinaryExpression
    {
        /// <summary>
        /// Shared literal nodes passed as the flag arguments, so every interval reuses the same two
        /// boolean expression instances.
        /// </summary>
        private static readonly BooleanExpression True = new TrueExpression();
        private static readonly BooleanExpression False = new FalseExpression();

        /// <summary>
        /// Prebuilt call expression, made once in the constructor from the same operand nodes, so
        /// Evaluate only delegates to it.
        /// </summary>
        readonly FunctionCallExpression intern;
        readonly bool containsInf, containsSup;

        public FunctionCallExpression InternalExpression
        {
            get { return intern; }
        }

        public bool ContainsInfimum
        {
            get { return containsInf; }
        }

        public bool ContainsSupremum
        {
            get { return containsSup; }
        }

        internal override Priority Priority
        {
            get { return Priority.Interval; }
        }

        internal IntervalExpression(Expression leftHandSide, Expression rightHandSide, bool containsInf, bool containsSup)
            : base(leftHandSide, rightHandSide)
        {
            this.containsInf = containsInf;
            this.containsSup = containsSup;
            // Arguments are the bounds followed by a True or False literal for each flag; e.g.
            // containsInf true and containsSup false gives Interval(lhs, rhs, true, false).
            this.intern = new FunctionCallExpression(
                new IdentifierExpression("Interval"),
                new Expression[] { leftHandSide, rightHandSide, containsInf ? True : False, containsSup ? True : False });
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            return intern.Evaluate(context);
        }

        public override string ToString()
        {
            string left = ExpressionFormatter.FormatLE(LeftHandSide, this.Priority);
            string right = ExpressionFormatter.FormatLE(RightHandSide, this.Priority);
            // Intervals closed at both ends print as "a ~ b"; otherwise each side gets "<=" when
            // included and "<" when not, e.g. an included lower bound and an excluded upper bound
            // give "a <=~< b".
            if (ContainsInfimum && ContainsSupremum)
            {
                return string.Format("{0} ~ {1}", left, right);
            }
            else
            {
                string infSym = ContainsInfimum ? "<=" : "<";
                string supSym = ContainsSupremum ? "<=" : "<";
                return string.Format("{0} {2}~{3} {1}", left, right, infSym, supSym);
            }
        }
    }

    [Serializable]
    sealed class SamenessExpression : BinaryExpression
    {
        /// <summary>
        /// True for ===, false for !==.
        /// </summary>
        readonly bool condition;

        public bool Condition
        {
            get { return condition; }
        }
        
        internal override Priority Priority
        {
            get { return Priority.BinaryRelation; }
        }

        internal SamenessExpression(Expression leftHandSide, Expression rightHandSide, bool condition)
            : base(leftHandSide, rightHandSide)
        {
            this.condition = condition;
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            // 左辺の値を取得
            Result lhs = LeftHandSide.Evaluate(context);
            lhs = lhs.GetReferenceValue(context);
            // The left side is evaluated and resolved completely before the right side is touched;
            // an abnormal left result is returned and the right side is never evaluated.
            if (lhs.Type != ResultType.Normal)
            {
                return lhs;
            }
            // 右辺の値を取得
            Result rhs = RightHandSide.Evaluate(context);
            rhs = rhs.GetReferenceValue(context);
            if (rhs.Type != ResultType.Normal)
            {
                return rhs;
            }

            ScriptObject lobj = (ScriptObject)lhs.Value;
            ScriptObject robj = (ScriptObject)rhs.Value;
            // Comparing the ReferenceEquals outcome to condition gives both operators: the same
            // instance under !== (condition false) yields false, and different instances yield
            // true.
            return new Result(ResultType.Normal,
                BooleanObject.GetInstance(object.ReferenceEquals(lobj, robj) == condition));
        }

        public override string ToString()
        {
            return string.Format(Condition ? "{0} === {1}" : "{0} !== {1}",
                ExpressionFormatter.FormatLE(LeftHandSide, this.Priority),
                ExpressionFormatter.FormatLE(RightHandSide, this.Priority));
        }
    }

    [Serializable]
    sealed class BinaryConditionalExpression : BinaryExpression
    {
        readonly bool condition;

        public bool Condition
        {
            get { return condition; }
        }

        internal override Priority Priority
        {
            // && takes ConditionalAnd and || takes ConditionalOr, so this one class carries two
            // precedence levels.
            get { return Condition ? Priority.ConditionalAnd : Priority.ConditionalOr; }
        }

        internal BinaryConditionalExpression(Expression leftHandSide, Expression rightHandSide, bool condition)
            : base(leftHandSide, rightHandSide)
        {
            this.condition = condition;
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            // 左辺の値を取得
            Result lhs = LeftHandSide.Evaluate(context);
            if (lhs.Type != ResultType.Normal)
            {
                return lhs;
            }
            MemberReference lmbr = lhs.Value as MemberReference;
            // A member reference is read through GetProperty directly; a null value from that
            // lookup becomes Void, so a missing member acts as a void operand instead of going
            // through GetReferenceValue.
            if (lmbr != null)
            {
                lhs = lmbr.Object.GetProperty(lmbr.MemberName, context);
                if (lhs.Value == null)
                {
                    lhs = new Result(ResultType.Normal, VoidObject.Void);
                }
            }
            else
            {
                lhs = lhs.GetReferenceValue(context);
            }
            if (lhs.Type != ResultType.Normal)
            {
                return lhs;
            }

            ScriptObject lobj = (ScriptObject)lhs.Value;
            // For &&, a left value whose ToBoolean is false is returned as is; for ||, a true one
            // is. Only otherwise is the right side evaluated, and its resolved result becomes the
            // whole result; e.g. for a || b with a converting to true, the result is a's value and
            // b never runs.
            if (BooleanObject.ToBoolean(lobj) != condition)
            {
                return lhs;
            }
            else
            {
                return RightHandSide.Evaluate(context).GetReferenceValue(context);
            }
        }

        public override string ToString()
        {
            return string.Format(Condition ? "{0} && {1}" : "{0} || {1}",
                ExpressionFormatter.FormatLE(LeftHandSide, this.Priority),
                ExpressionFormatter.FormatLT(RightHandSide, this.Priority));
        }
    }

    [Serializable]
    abstract class AssignmentExpressionBase : BinaryExpression
    {
        internal override Priority Priority
        {
            get { return Priority.Assignment; }
        }

        protected AssignmentExpressionBase(Expression leftHandSide, Expression rightHandSide)
            : base(leftHandSide, rightHandSide)
        {
        }
    }

    [Serializable]
    sealed class AssignmentExpression : AssignmentExpressionBase
    {
        internal AssignmentExpression(Expression leftHandSide, Expression rightHandSide)
            : base(leftHandSide, rightHandSide)
        {
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            // 左辺の値を取得
            Result lhs = LeftHandSide.Evaluate(context);
            // The left side is evaluated but not resolved, because its Result must still hold the
            // Reference to write to.
            if (lhs.Type != ResultType.Normal)
            {
                return lhs;
            }
            // 右辺の値を取得
            Result rhs = RightHandSide.Evaluate(context);
            rhs = rhs.GetReferenceValue(context);
            // The right side is evaluated before the left is checked for being a Reference, so its
            // side effects happen even when the assignment then fails with the NotAssignable
            // error.
            if (rhs.Type != ResultType.Normal)
            {
                return rhs;
            }

            // lhs を代入先として取得
            Reference lref = lhs.Value as Reference;
            if (lref == null)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NotAssignableErrorPrototype);
            }
            // The result of the store itself is returned, so any error it reports becomes the
            // assignment's result.
            return lref.SetReferenceValue((ScriptObject)rhs.Value, context);
        }

        public override string ToString()
        {
            return string.Format("{0} = {1}",
                ExpressionFormatter.FormatLE(LeftHandSide, this.Priority),
                ExpressionFormatter.FormatLT(RightHandSide, Priority.Expression));
        }
    }

    [Serializable]
    sealed class ConditionalAssignmentExpression : AssignmentExpressionBase
    {
        readonly bool condition;

        public bool Condition
        {
            get { return condition; }
        }

        internal override Priority Priority
        {
            get { return Priority.Assignment; }
        }

        internal ConditionalAssignmentExpression(Expression leftHandSide, Expression rightHandSide, bool condition)
            : base(leftHandSide, rightHandSide)
        {
            this.condition = condition;
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            // 左辺の値を取得
            Result lhs = LeftHandSide.Evaluate(context);
            if (lhs.Type != ResultType.Normal)
            {
                return lhs;
            }
            // Keeps the unresolved left Result, because lhs is overwritten with the current value
            // below and the Reference is still needed for the write.
            Result lhsReference = lhs;
            MemberReference lmbr = lhs.Value as MemberReference;
            // Same member read as in BinaryConditionalExpression: a missing property reads as
            // Void.
            if (lmbr != null)
            {
                lhs = lmbr.Object.GetProperty(lmbr.MemberName, context);
                if (lhs.Value == null)
                {
                    lhs = new Result(ResultType.Normal, VoidObject.Void);
                }
            }
            else
            {
                lhs = lhs.GetReferenceValue(context);
            }
            if (lhs.Type != ResultType.Normal)
            {
                return lhs;
            }
            ScriptObject lobj = (ScriptObject)lhs.Value;

            // lhs を左辺値として代入
            if (BooleanObject.ToBoolean(lobj) != condition)
            {
                return lhs;
            }
            else
            {
                // 右辺の値を取得
                Result rhs = RightHandSide.Evaluate(context);
                rhs = rhs.GetReferenceValue(context);
                if (rhs.Type != ResultType.Normal)
                {
                    return rhs;
                }

                // Only here must the left side be a Reference, so a non-assignable left side fails
                // only when an assignment would actually happen.
                Reference lref = lhsReference.Value as Reference;
                if (lref == null)
                {
                    return ErrorObject.ThrowNew(context.BaseContext.NotAssignableErrorPrototype);
                }
                return lref.SetReferenceValue((ScriptObject)rhs.Value, context);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} {2} {1}",
                ExpressionFormatter.FormatLE(LeftHandSide, this.Priority),
                ExpressionFormatter.FormatLT(RightHandSide, Priority.Expression),
                Condition ? "&&=" : "||=");
        }
    }

    [Serializable]
    sealed class CompoundAssignmentExpression : AssignmentExpressionBase
    {
        readonly string operation;

        public string Operation
        {
            get { return operation; }
        }

        internal override Priority Priority
        {
            get { return Priority.Assignment; }
        }

        internal CompoundAssignmentExpression(Expression leftHandSide, Expression rightHandSide, string operation)
            : base(leftHandSide, rightHandSide)
        {
            // A null operation is rejected because Evaluate passes it to EvaluateOperator and
            // ToString looks it up by name.
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }
            this.operation = operation;
        }

        internal override Result Evaluate(ExecutionContext context)
        {
            Result lhsReference = LeftHandSide.Evaluate(context);
            if (lhsReference.Type != ResultType.Normal)
            {
                return lhsReference;
            }
            // The unresolved left Result and the unevaluated right-side node both go to
            // EvaluateOperator; only its returned value is resolved and checked here.
            Result value = FunctionCallExpression.EvaluateOperator(lhsReference, RightHandSide, operation, context);
            value = value.GetReferenceValue(context);
            if (value.Type != ResultType.Normal)
            {
                return value;
            }

            // The Reference check follows the operator call, so the operator runs even when its
            // result cannot be stored.
            Reference reference = lhsReference.Value as Reference;
            if (reference == null)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NotAssignableErrorPrototype);
            }
            return reference.SetReferenceValue((ScriptObject)value.Value, context);
        }

        public override string ToString()
        {
            string normalOp = ExpressionFormatter.GetOperator(Operation);
            // Operator names that ExpressionFormatter maps to a symbol with arity 1 print as "a
            // op= b"; any other name prints in hash form, e.g. operation "foo" gives "a #foo#= b".
            if (normalOp != null && ExpressionFormatter.GetArity(Operation) == 1)
            {
                return string.Format("{0} {2}= {1}",
                    ExpressionFormatter.FormatLE(LeftHandSide, this.Priority),
                    ExpressionFormatter.FormatLT(RightHandSide, Priority.Expression),
                    normalOp);
            }
            else
            {
                return string.Format("{0} #{2}#= {1}",
                    ExpressionFormatter.FormatLE(LeftHandSide, this.Priority),
                    ExpressionFormatter.FormatLT(RightHandSide, Priority.Expression),
                    this.Operation);
            }
        }
    }
}
