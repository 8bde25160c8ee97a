/*
 * Models script booleans as exactly two shared instances, True and False. It also supplies the
 * built-in And, Or, Xor and Not operations and the truthiness rule ToBoolean that they all use.
 * Because only two instances exist, equality is tested by reference. Serialization replaces each
 * instance with a helper type whose GetRealObject hands back the same singleton, which keeps that
 * reference test valid after a round trip.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Belravio.SScript.Properties;

namespace Belravio.SScript.Objects
{
    /// <summary>
    /// 真偽値を表す組み込みオブジェクトです。
    /// このクラスは変更不可能オブジェクトであり、インスタンスは <c>True</c> と
    /// <c>False</c> の 2 つだけです。
    /// </summary>
    [Serializable]
    public sealed class BooleanObject : ImmutableObject, ISerializable
    {
        readonly bool value;
        readonly StringObject stringValue;

        private BooleanObject(bool value)
        {
            this.value = value;
            // The string form is built once per instance, and ToString and AsString reuse it.
            this.stringValue = new StringObject(value ? MemberNameTrue : MemberNameFalse);
        }

        public static readonly BooleanObject True = new BooleanObject(true);

        public static readonly BooleanObject False = new BooleanObject(false);

        public const string TypeNameBoolean = "Boolean";
        public const string MemberNameTrue = "true";
        public const string MemberNameFalse = "false";

        /// <summary>
        /// Returns False at the first falsy argument and True otherwise, so an empty argument list
        /// gives True.
        /// </summary>
        internal static Result And(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            foreach (ScriptObject arg in args) {
                if (ToBoolean(arg) == false) {
                    return new Result(ResultType.Normal, False);
                }
            }
            return new Result(ResultType.Normal, True);
        }
        /// <summary>
        /// Returns True at the first truthy argument, so an empty argument list gives False.
        /// </summary>
        internal static Result Or(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            foreach (ScriptObject arg in args) {
                if (ToBoolean(arg)) {
                    return new Result(ResultType.Normal, True);
                }
            }
            return new Result(ResultType.Normal, False);
        }
        internal static Result Xor(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            Boolean result = false;
            foreach (ScriptObject arg in args) {
                // The result flips on each truthy argument, so it is True for an odd count.
                // Example: (True, True, @null) flips to true, then false, stays false, and ends as
                // False.
                result ^= ToBoolean(arg);
            }
            return new Result(ResultType.Normal, GetInstance(result));
        }
        internal static Result Not(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
        {
            // Unlike And, Or and Xor, Not requires exactly one argument and reports a
            // NumberOfArgumentsError otherwise.
            if (args.Length != 1) {
                return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype,
                        Resources.BoolErrNotNumOfArgs);
            }
            return new Result(ResultType.Normal, GetInstance(ToBoolean(args[0]) == false));
        }
        #region プロパティ
        /// <summary>
        /// プリミティブ値を取得します。
        /// </summary>
        public bool Value { get { return this.value; } }
        /// <summary>
        /// 文字列に変換されたインスタンスを取得します。
        /// </summary>
        public StringObject AsString { get { return this.stringValue; } }
        #endregion
        public override Belravio.SScript.Objects.ScriptObject GetPrototype(ExecutionContext context)
        {
            return context.BaseContext.BooleanPrototype;
        }

        /// <summary>
        /// プリミティブ値に対応するインスタンスを返します。
        /// </summary>
        /// <param name="value">プリミティブ値。</param>
        /// <returns>対応するインスタンス。</returns>
        public static BooleanObject GetInstance(bool value)
        {
            // Always hands back one of the two singletons, so no new BooleanObject is ever created
            // here.
            return value ? True : False;
        }

        /// <summary>
        /// 指定されたオブジェクトをプリミティブ値に変換します。
        /// </summary>
        /// <param name="obj">変換するオブジェクト。
        /// <c>null</c> にすることはできません。</param>
        /// <returns><paramref name="obj"/> のプリミティブ値。
        /// ただし、@void、@null、<c>False</c>、NaN のインスタンスでは <c>False</c>
        /// になり、その他のオブジェクトでは <c>True</c> が返ります。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> が
        /// <c>null</c> です。</exception>
        public static bool ToBoolean(ScriptObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            else {
                // Only these four sentinel instances are falsy, and they are compared by
                // reference. Every other object is true, including a zero integer or an empty
                // string.
                return obj != VoidObject.Void && obj != NullObject.Null &&
                        obj != False && obj != NaNObject.NaN;
            }
        }

        [Serializable]
        private sealed class TrueSerializationHelper : IObjectReference
        {
            public object GetRealObject(StreamingContext context)
            {
                return BooleanObject.True;
            }
        }
        [Serializable]
        private sealed class FalseSerializationHelper : IObjectReference
        {
            public object GetRealObject(StreamingContext context)
            {
                return BooleanObject.False;
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand,
                Flags = SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the helper type is recorded, with no data. Deserializing produces the helper,
            // whose GetRealObject then supplies the matching singleton.
            if (this.value)
                info.SetType(typeof(TrueSerializationHelper));
            else
                info.SetType(typeof(FalseSerializationHelper));
        }

        #region ToString メソッド
        /// <summary>
        /// 文字列表現を取得します。
        /// </summary>
        /// <returns>"true" または "false" を返します。</returns>
        public override string ToString()
        {
            return this.stringValue.Value;
        }
        #endregion
    }
}
