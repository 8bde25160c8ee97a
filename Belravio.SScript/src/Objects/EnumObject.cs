/*
 * Creates script enumerator objects and a small repeat helper. CreateNewEnum builds an object on
 * the context's Enum prototype, storing the first argument as toNext and the optional second as
 * "#source".
 */
using System;
using System.Collections.Generic;

namespace Belravio.SScript.Objects {
    public static class EnumObject {
        public const string TypeNameEnum = "Enum";

        public const string MemberNameToNext = "toNext";
        public const string MemberNameItem = "item";
        public const string MemberNameSource = "#source";
        public const string MemberNameMap = "map";
        public const string MemberNameForAll = "forAll";
        public const string MemberNameExists = "exists";
        public const string MemberNameToList = "toList";

        public static Result CreateNewEnum(
            ExecutionContext context,
            ScriptObject @this,
            params ScriptObject[] args) {
            if (context == null) throw new ArgumentNullException("context");
            if (args == null) throw new ArgumentNullException("args");
            // With no arguments the call yields a NumberOfArgumentsError. Arguments after the
            // second are ignored.
            if (args.Length == 0)
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            var ret = new NormalObject(context.BaseContext.EnumPrototype);
            ret[MemberNameToNext] = args[0];
            if (args.Length >= 2) ret[MemberNameSource] = args[1];
            return new Result(ResultType.Normal, ret);
        }

        /// <summary>
        /// Lazily yields obj count times, so 3 gives three items and 0 or a negative count gives
        /// none. Nothing runs until the sequence is enumerated.
        /// </summary>
        public static IEnumerable<ScriptObject> MakeRepeater(ScriptObject obj, int count) {
            while (--count >= 0) yield return obj;
        }
    }
}
