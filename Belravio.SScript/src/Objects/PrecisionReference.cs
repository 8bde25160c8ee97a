/*
 * A single shared reference exposes the context's DefaultPrecision as a script value. Reading
 * returns it as a FloatObject, writing accepts only positive reals, and deleting always yields an
 * UnsupportedOperationError.
 */
using System;

namespace Belravio.SScript.Objects {
    [Serializable]
    public sealed class PrecisionReference : Reference {
        public static readonly PrecisionReference Instance = new PrecisionReference();
        private PrecisionReference() {
        }
        public override Result CheckReferenceValue(ExecutionContext context) {
            // Always reports the precision as present, since every context has one.
            return new Result(ResultType.Normal, BooleanObject.True);
        }
        public override Result GetReferenceValue(ExecutionContext context) {
            if (context == null) throw new ArgumentNullException("context");
            return new Result(ResultType.Normal, new FloatObject(context.DefaultPrecision));
        }
        public override Result SetReferenceValue(ScriptObject o, ExecutionContext context) {
            if (o == null) throw new ArgumentNullException("o");
            if (context == null) throw new ArgumentNullException("context");
            // A value that is not real gives a TypeError, and zero or a negative value gives an
            // OutOfRangeError. Both use the same message.
            var so = o as RealObject;
            if (so == null)
                return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype,
                                           Properties.Resources.PrecRefErrInvalidVal);
            if (so.InternalSign <= 0)
                return ErrorObject.ThrowNew(context.BaseContext.OutOfRangeErrorPrototype,
                                           Properties.Resources.PrecRefErrInvalidVal);
            // An ArgumentOutOfRangeException from the conversion or the assignment becomes an
            // OverflowError result.
            try {
                context.DefaultPrecision = so.ToDouble();
            }
            catch (ArgumentOutOfRangeException) {
                return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype,
                                           Properties.Resources.PrecRefErrOverflow);
            }
            // Returns the assigned object so the assignment itself evaluates to it.
            return new Result(ResultType.Normal, so);
        }
        public override Result DeleteReferenceValue(ExecutionContext context) {
            return ErrorObject.ThrowNew(context.BaseContext.UnsupportedOperationErrorPrototype);
        }
    }
}
