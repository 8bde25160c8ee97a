/*
 * Defines the member names used by type objects and the isTypeOf check, which asks a type's
 * "prototype" member whether it is a quasi-prototype of the one argument given.
 */
using System;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// 型オブジェクトに関する静的メソッドやフィールドを定義します。
    /// </summary>
    public static class TypeObject
    {
        public const string TypeNameType = "Type";

        public const string MemberNamePrototype = "prototype";
        public const string MemberNameName = "name";
        public const string MemberNameIsTypeOf = "isTypeOf";

        /// <summary>
        /// A null args array throws, but any count other than one is a script error; a type with no
        /// prototype member answers false.
        /// </summary>
        public static Result IsTypeOf(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (args == null) throw new ArgumentNullException("args");

            if (args.Length != 1)
            {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype);
            }

            ScriptObject prototype = @this[MemberNamePrototype];
            if (prototype != null)
            {
                return new Result(ResultType.Normal, BooleanObject.GetInstance(prototype.IsQuasiPrototypeOf(args[0], context)));
            }
            else
            {
                return new Result(ResultType.Normal, BooleanObject.False);
            }
        }
    }
}
