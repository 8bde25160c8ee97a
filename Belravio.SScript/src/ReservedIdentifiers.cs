using System;

namespace Belravio.SScript {

    /// <summary>Defines script identifiers reserved by S-Script.</summary>
    public static class ReservedIdentifiers {
        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "+" operator.</summary>
        public const string Plus = "$plus";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "-" operator.</summary>
        public const string Minus = "$minus";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "++" operator.</summary>
        public const string Increment = "$increment";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "--" operator.</summary>
        public const string Decrement = "$decrement";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "~" operator.</summary>
        public const string Reciprocal = "$reciprocal";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "'" operator.</summary>
        public const string Juxtapose = "$juxtapose";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "+" operator.</summary>
        public const string Add = "$add";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "-" operator.</summary>
        public const string Subtract = "$subtract";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "*" operator.</summary>
        public const string Multiply = "$multiply";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "/" operator.</summary>
        public const string Divide = "$divide";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "\" operator.</summary>
        public const string Quotient = "$quotient";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "%" operator.</summary>
        public const string Mod = "$mod";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "^" operator.</summary>
        public const string Power = "$power";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "&lt;" operator.</summary>
        public const string Less = "$less";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "&gt;" operator.</summary>
        public const string Greater = "$greater";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "&lt;=" operator.</summary>
        public const string LessEqual = "$lessEqual";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "&gt;=" operator.</summary>
        public const string GreaterEqual = "$greaterEqual";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "==" operator.</summary>
        public const string Equal = "$equal";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by "!=" operator.</summary>
        public const string Unequal = "$unequal";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by index [] operator.</summary>
        public const string GetPrefix = "$get$";

        /// <summary>The identifier of <see cref="Environment.FunctionDictionary"/> which is called by assigning [] operator.</summary>
        public const string SetPrefix = "$set$";

        /// <summary>The identifier of member of <see cref="ScriptObject"/> which returns the string representation of the object.</summary>
        public const string ToString = "toString";
    }
}
