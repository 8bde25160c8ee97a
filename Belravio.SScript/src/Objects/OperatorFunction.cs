/*
 * Exposes the script operators as plain functions. Each method checks its context and argument
 * count, then forwards to FunctionCallExpression.EvaluateOperator with a fixed operator name such
 * as "$add" or "$less". Too few arguments give the NumberOfArguments script error rather than an
 * exception, while a null context throws. One-operand forms pass args[0] with a null second
 * operand. Two-operand forms use args[0] and args[1] and ignore the rest, and Sum, Prod and
 * Juxtapose fold over every argument from left to right.
 */
using System;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// Holds only static methods sharing the (context, object, args) shape that TypeObject.IsTypeOf
    /// also uses; each returns the operator's Result, so script errors reach the caller as results.
    /// </summary>
    public sealed class OperatorFunction
    {
        /// <summary>
        /// Unary plus: needs at least one argument; args[0] goes to "$plus" and any others are
        /// ignored.
        /// </summary>
        public static Result Plus(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            // A null args array is treated like an empty one, so it gets the script error rather
            // than an exception.
            if (args == null || args.Length == 0)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                (ScriptObject)null,
                "$plus",
                context);
        }

        /// <summary>
        /// Left fold of "$add": Sum(a, b, c) computes (a $add b) $add c, and a single argument is
        /// returned unchanged without calling the operator.
        /// </summary>
        public static Result Sum(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length == 0)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            // The running Result starts as args[0], and each step feeds the previous Result back
            // in as the left operand.
            Result result = new Result(ResultType.Normal, args[0]);
            for (int i = 1; i < args.Length; ++i)
            {
                result = Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                    result,
                    args[i],
                    "$add",
                    context);
                // Stops at the first abnormal step, so later arguments are never combined.
                if (result.Type != ResultType.Normal)
                {
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// "$increment" on args[0]; the value is returned and nothing is stored, unlike the update
        /// expressions, which call SetReferenceValue.
        /// </summary>
        public static Result Increment(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length == 0)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                (ScriptObject)null,
                "$increment",
                context);
        }

        /// <summary>
        /// Unary minus through "$minus" on args[0] alone; it does not go through Subtract.
        /// </summary>
        public static Result Minus(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length == 0)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                (ScriptObject)null,
                "$minus",
                context);
        }

        /// <summary>
        /// Needs at least two arguments, but only args[0] and args[1] are used, so Subtract(10, 3,
        /// 2) passes 10 and 3 to "$subtract" and drops 2.
        /// </summary>
        public static Result Subtract(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$subtract",
                context);
        }

        /// <summary>
        /// Same one-argument shape as Increment, with "$decrement".
        /// </summary>
        public static Result Decrement(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length == 0)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                (ScriptObject)null,
                "$decrement",
                context);
        }

        /// <summary>
        /// Left fold of "$multiply" with the same rules as Sum: Prod(a, b, c) is (a $multiply b)
        /// $multiply c, and Prod(a) returns a.
        /// </summary>
        public static Result Prod(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length == 0)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            Result result = new Result(ResultType.Normal, args[0]);
            for (int i = 1; i < args.Length; ++i)
            {
                result = Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                    result,
                    args[i],
                    "$multiply",
                    context);
                if (result.Type != ResultType.Normal)
                {
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// "$reciprocal" on args[0] alone; further arguments are ignored.
        /// </summary>
        public static Result Reciprocal(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length == 0)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                (ScriptObject)null,
                "$reciprocal",
                context);
        }

        /// <summary>
        /// "$divide" on args[0] and args[1]; fewer than two arguments is a script error, and extra
        /// ones are dropped.
        /// </summary>
        public static Result Divide(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$divide",
                context);
        }

        /// <summary>
        /// Dispatched under "$quotient", a separate operator name from the "$divide" used by
        /// Divide.
        /// </summary>
        public static Result Quotient(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$quotient",
                context);
        }

        /// <summary>
        /// "$mod" on the first two arguments, in the order given.
        /// </summary>
        public static Result Mod(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$mod",
                context);
        }

        /// <summary>
        /// "$power" with args[0] as the left operand and args[1] as the right.
        /// </summary>
        public static Result Power(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$power",
                context);
        }


        /// <summary>
        /// Comparisons take only the first two arguments and do not chain: Less(1, 2, 3) compares 1
        /// with 2 and ignores 3.
        /// </summary>
        public static Result Less(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$less",
                context);
        }

        /// <summary>
        /// "$greater" keeps the arguments in the order given; they are not swapped into a "$less"
        /// call.
        /// </summary>
        public static Result Greater(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$greater",
                context);
        }

        /// <summary>
        /// "$lessEqual" on args[0] and args[1], under the same two-argument rule.
        /// </summary>
        public static Result LessEqual(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$lessEqual",
                context);
        }

        /// <summary>
        /// "$greaterEqual" on args[0] and args[1], under the same two-argument rule.
        /// </summary>
        public static Result GreaterEqual(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$greaterEqual",
                context);
        }

        /// <summary>
        /// Equality goes through the "$equal" operator, unlike the === test in SamenessExpression,
        /// which only compares instances.
        /// </summary>
        public static Result Equal(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$equal",
                context);
        }

        /// <summary>
        /// "$unequal" is its own operator name; the result is not made by negating Equal.
        /// </summary>
        public static Result Unequal(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length < 2)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            return Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                new Result(ResultType.Normal, args[0]),
                args[1],
                "$unequal",
                context);
        }


        /// <summary>
        /// Left fold of "$juxtapose" like Sum: Juxtapose(a, b, c) is (a $juxtapose b) $juxtapose c,
        /// stopping at the first abnormal step.
        /// </summary>
        public static Result Juxtapose(ExecutionContext context, ScriptObject dummy, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");

            if (args == null || args.Length == 0)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            Result result = new Result(ResultType.Normal, args[0]);
            for (int i = 1; i < args.Length; ++i)
            {
                result = Belravio.SScript.Expressions.FunctionCallExpression.EvaluateOperator(
                    result,
                    args[i],
                    "$juxtapose",
                    context);
                if (result.Type != ResultType.Normal)
                {
                    return result;
                }
            }

            return result;
        }
    }
}
