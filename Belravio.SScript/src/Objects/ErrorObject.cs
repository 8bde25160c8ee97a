/*
 * Script errors are ordinary objects whose prototype marks the error kind. ThrowNew builds one and
 * returns it inside an Error result instead of throwing a .NET exception. Callers propagate it by
 * returning any result that is not Normal.
 */
using System;

namespace Belravio.SScript.Objects {
    [Serializable]
    public static class ErrorObject {
        /// <summary>
        /// Type names for the error kinds, one per error prototype.
        /// </summary>
        public const string TypeNameError = "Error";
        public const string TypeNameTypeError = "TypeError";
        public const string TypeNameNotExistsError = "NotExistsError";
        public const string TypeNameNotAssignableError = "NotAssignableError";
        public const string TypeNameNotDeletableError = "NotDeletableError";
        public const string TypeNameNotCallableError = "NotCallableError";
        public const string TypeNameOutOfRangeError = "OutOfRangeError";
        public const string TypeNameArgumentError = "ArgumentError";
        public const string TypeNameNumberOfArgumentsError = "NumberOfArgumentsError";
        public const string TypeNameUnsupportedOperationError = "UnsupportedOperationError";
        public const string TypeNameReadOnlyError = "ReadOnlyError";
        public const string TypeNameDimensionError = "DimensionError";
        public const string TypeNameCalculationError = "CalculationError";
        public const string TypeNameOverflowError = "OverflowError";
        public const string TypeNameSyntaxError = "SyntaxError";

        public const string MemberNameDescription = "description";

        public static Result ThrowNew(ScriptObject prototype, string description) {
            // Each call creates a new object, so separate errors never share state.
            var ret = new NormalObject(prototype);
            // A null description leaves the description member unset rather than setting an empty
            // string.
            if (description != null)
                ret[MemberNameDescription] = new StringObject(description);
            return new Result(ResultType.Error, ret);
        }
        public static Result ThrowNew(ScriptObject prototype) {
            return ThrowNew(prototype, null);
        }
    }
}
