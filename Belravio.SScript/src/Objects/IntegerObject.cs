using System;
using System.Globalization;
using Belravio.SMath;
using Belravio.SScript.Properties;

namespace Belravio.SScript.Objects
{
	/// <summary>
	/// 整数を表すオブジェクトです。
	/// </summary>
	/// <remarks>
	/// このクラスは任意精度整数を扱います。
	/// それ自体の暈下、オーバーフローは発生しません。
	/// </remarks>
	[Serializable]
	public sealed class IntegerObject : RealObject, IEquatable<IntegerObject>, IComparable<IntegerObject>
	{
		#region 定数

		/// <summary>
		/// <c>Integer</c> プロトタイプオブジェクトのフィールドに設定される型名を表す文字列定数です。
		/// </summary>
		public const string TypeNameInteger = "Integer";

		/// <summary>
		/// <c>Integer</c> プロトタイプオブジェクトのメンバで、左シフト関数を表します。
		/// </summary>
		public const string MemberNameShiftLeft = "shiftLeft";

		/// <summary>
		/// <c>Integer</c> プロトタイプオブジェクトのメンバで、右シフト関数を表します。
		/// </summary>
		public const string MemberNameShiftRight = "shiftRight";

		/// <summary>
		/// <see cref="PositiveValues"/> 配列の要素数です。正数のキャッシュ数に等しいです。
		/// </summary>
		private const int positiveCacheSize = 200;

		/// <summary>
		/// <see cref="NegativeValues"/> 配列の要素数です。負数のキャッシュ数に等しいです。
		/// 負数は、絶対値がこの値から 1 を減じた値以下の値をキャッシュにもちます。
		/// </summary>
		private const int negativeCacheSize = 100;

		#endregion

		/// <summary>
		/// 値 0 の <see cref="IntegerObject"/> を取得します。
		/// 同じ値を参照する、<c>0</c> に対する参照です。
		/// </summary>
		public static readonly IntegerObject Zero;
		/// <summary>
		/// 値 1 の <see cref="IntegerObject"/> を取得します。
		/// 同じ値を参照する、<c>1</c> に対する参照です。
		/// </summary>
		public static readonly IntegerObject One;
		/// <summary>
		/// 値 2 の <see cref="IntegerObject"/> を取得します。
		/// 同じ値を参照する、<c>2</c> に対する参照です。
		/// </summary>
		public static readonly IntegerObject Two;
		/// <summary>
		/// 値 3 の <see cref="IntegerObject"/> を取得します。
		/// 同じ値を参照する、<c>3</c> に対する参照です。
		/// </summary>
		public static readonly IntegerObject Three;
		/// <summary>
		/// 値 4 の <see cref="IntegerObject"/> を取得します。
		/// 同じ値を参照する、<c>4</c> に対する参照です。
		/// </summary>
		public static readonly IntegerObject Four;
		/// <summary>
		/// 値 10 の <see cref="IntegerObject"/> を取得します。
		/// 同じ値を参照する、<c>10</c> に対する参照です。
		/// </summary>
		public static readonly IntegerObject Ten;
		/// <summary>
		/// 値 -1 の <see cref="IntegerObject"/> を取得します。
		/// 同じ値を参照する、<c>-1</c> に対する参照です。
		/// </summary>
		public static readonly IntegerObject MinusOne;

		#region フィールド

		/// <summary>
		/// 値 200 未満の <see cref="IntegerObject"/> を値の小さい順にキャッシュした配列です。
		/// </summary>
		internal static readonly IntegerObject[] PositiveValues;
		/// <summary>
		/// 値 -100 より大きい <see cref="IntegerObject"/> を値の絶対値が小さい順にキャッシュした配列です。
		/// </summary>
		internal static readonly IntegerObject[] NegativeValues;

		/// <summary>
		/// このオブジェクトの整数値です。
		/// </summary>
		private readonly BigInt value;
		/// <summary>
		/// この値から 1 を減じた値を表すオブジェクトです。
		/// </summary>
		private IntegerObject pred;
		/// <summary>
		/// この値に 1 を加えた値を表すオブジェクトです。
		/// </summary>
		private IntegerObject succ;

		#endregion

		static IntegerObject()
		{
			// 値をキャッシュする
			PositiveValues = new IntegerObject[positiveCacheSize];
			NegativeValues = new IntegerObject[negativeCacheSize];
			// ゼロだけは共有
			PositiveValues[0] = new IntegerObject(BigInt.Zero);
			// 正数をキャッシュしながら作る
			PositiveValues[1] = new IntegerObject(BigInt.One);
			// The loop starts at 2 because 0 and 1 were created from the BigInt constants above.
			for (int i = 2; i < positiveCacheSize; i++)
				PositiveValues[i] = new IntegerObject(i);
			// 負数も同様に
			NegativeValues[0] = PositiveValues[0];
			NegativeValues[1] = new IntegerObject(BigInt.MinusOne);
			// The loop starts at 2 because 0 is shared and -1 was created from BigInt.MinusOne
			// above.
			for (int i = 2; i < negativeCacheSize; i++)
				NegativeValues[i] = new IntegerObject(-i);
			// 一つだけの連結リストを作る
			for (int i = 0; i < positiveCacheSize - 1; i++)
			{
				// Successor and Predecessor are linked only between cached entries, so stepping by
				// one from any cached value returns the shared instance, with no allocation, until
				// the cache edge is passed.
				PositiveValues[i].Successor = PositiveValues[i + 1];
				PositiveValues[i + 1].Predecessor = PositiveValues[i];
			}
			for (int i = 0; i < negativeCacheSize - 1; i++)
			{
				// The negative array is ordered by absolute value, so index i + 1 is one less than
				// index i. Predecessor therefore points to the higher index and Successor to the
				// lower one. Example: NegativeValues[3] is -3, and its Predecessor is
				// NegativeValues[4], which is -4.
				NegativeValues[i].Predecessor = NegativeValues[i + 1];
				NegativeValues[i + 1].Successor = NegativeValues[i];
			}
			// 静的フィールドを初期化
			Zero = PositiveValues[0];
			One = PositiveValues[1];
			Two = PositiveValues[2];
			Three = PositiveValues[3];
			Four = PositiveValues[4];
			Ten = PositiveValues[10];
			MinusOne = NegativeValues[1];
		}

		/// <summary>
		/// <see cref="IntegerObject"/> を初期化します。
		/// </summary>
		/// <param name="value">整数値。</param>
		public IntegerObject(BigInt value)
		{
			// Every instance holds a non-null value, so members can use value without checking it.
			if (value == null)
				throw new ArgumentNullException("value");
			this.value = value;
		}

		/// <summary>
		/// 整数値を取得します。
		/// </summary>
		public BigInt Value { get { return value; } }
		/// <summary>
		/// この値に 1 を加えた値を表す <see cref="IntegerObject"/> を返します。
		/// 値がメソッド経由で頻繁に変わる場合、メソッドを呼ぶ度に
		/// キャッシュから新しい <see cref="IntegerObject"/> への参照を取得するよりも
		/// この参照を記憶単位に保持しておいた方が効率的です。
		/// </summary>
		public IntegerObject Successor
		{
			get
			{
				// The field is read once into a local so that the null check and the return use
				// the same reference.
				IntegerObject result = succ;
				// キャッシュとの境界値だったら急いでキャッシュを探す。
				if (result == null)
				{
					// -100
					if (value == -negativeCacheSize)
						result = succ = NegativeValues[negativeCacheSize - 1];
					// それ以外の数
					else
						return new IntegerObject(value + 1);
				}
				return result;
			}
			internal set { succ = value; }
		}
		/// <summary>
		/// この値から 1 を減じた値を表す <see cref="IntegerObject"/> を返します。
		/// 値がメソッド経由で頻繁に変わる場合、メソッドを呼ぶ度に
		/// キャッシュから新しい <see cref="IntegerObject"/> への参照を取得するよりも
		/// この参照を記憶単位に保持しておいた方が効率的です。
		/// </summary>
		public IntegerObject Predecessor
		{
			get
			{
				IntegerObject result = pred;
				// キャッシュとの境界値だったら急いでキャッシュを探す。
				if (result == null)
				{
					// 200
					if (value == positiveCacheSize)
						result = pred = PositiveValues[positiveCacheSize - 1];
					// それ以外の数
					else
						return new IntegerObject(value - 1);
				}
				return result;
			}
			internal set { pred = value; }
		}

		public override int InternalSign { get { return value.Sign; } }

		public override int NormalizedSign { get { return value.Sign; } }

		/// <summary>
		/// このオブジェクトの値の絶対値を表す <see cref="IntegerObject"/> を返します。
		/// 値が変わらない場合、新しいオブジェクトを生成せず、このオブジェクト自身を返します。
		/// </summary>
		/// <returns>このオブジェクトの絶対値を持つ <see cref="IntegerObject"/>。</returns>
		public IntegerObject Abs()
		{
			// Non-negative values are returned as they are. Negative values go through Negate so
			// that the existing rules for reusing instances apply.
			if (value.IsNegative)
				return Negate();	// キャッシュに負数もあるため
			else
				return this;
		}
		/// <summary>
		/// このオブジェクトの値の符号を反転した値を表す <see cref="IntegerObject"/> を返します。
		/// 値が変わらない場合、新しいオブジェクトを生成せず、このオブジェクト自身を返します。
		/// </summary>
		/// <returns>このオブジェクトの符号を反転した値を持つ <see cref="IntegerObject"/>。</returns>
		public IntegerObject Negate()
		{
			BigInt result = -value;
			// If the negated BigInt is the same reference as the stored one, the value is
			// unchanged and this instance is returned instead of a new one.
			if (Object.ReferenceEquals(result, value))
				return this;
			else
				return new IntegerObject(result);
		}

		internal override RealObject NegateImpl()
		{
			return Negate();
		}

		#region IEquatable<IntegerObject> メンバ

		/// <summary>
		/// このオブジェクトと指定したオブジェクトを比較して等しいかどうかを判断します。
		/// </summary>
		/// <remarks>
		/// <paramref name="other"/> が <c>null</c> であるか、
		/// 参照先に設定されている値が異なる場合、等しくないと判断します。
		/// </remarks>
		/// <param name="other">このインスタンスと比較するオブジェクト。</param>
		/// <returns>
		/// <paramref name="other"/> パラメーターの値がこのオブジェクトの値に等しい場合は <c>true</c>。
		/// それ以外の場合は <c>false</c>。
		/// </returns>
		public bool Equals(IntegerObject other)
		{
			return other != null && value == other.value;
		}

		#endregion

		#region IComparable<IntegerObject> メンバ

		/// <summary>
		/// オブジェクトの大小関係を比較します。
		/// </summary>
		/// <param name="other">比較する相手。</param>
		/// <returns>
		/// このオブジェクトの値が少ないとき負の整数、
		/// 多いとき正の整数、等しいときゼロを返します。
		/// <paramref name="other"/> が <c>null</c> のとき正の整数を返します。
		/// </returns>
		public int CompareTo(IntegerObject other)
		{
			// A null argument sorts before every value, so the result is 1.
			return other == null ? 1 : value.CompareTo(other.value);
		}

		#endregion

		/// <summary>
		/// 値に対応するプロトタイプオブジェクトを取得します。
		/// </summary>
		/// <returns>
		/// 常に組み込みの整数プロトタイプオブジェクト。
		/// </returns>
		public override ScriptObject GetPrototype(ExecutionContext context)
		{
			// Every integer, whatever its value, shares the context's single Integer prototype.
			return context.BaseContext.IntegerPrototype;
		}

		/// <summary>
		/// 10 進数で表した数の文字列表現を取得します。
		/// </summary>
		/// <returns>
		/// 10 進数で表した数を表す文字列。
		/// </returns>
		public override string ToString()
		{
			// Invariant formatting keeps the output independent of the current culture.
			return value.ToString(NumberFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// 整数値を表す <see cref="BigInt"/> 値を取得します。
		/// </summary>
		/// <returns>
		/// 整数値。常に <see cref="Value"/>。
		/// </returns>
		public override BigInt ToBigInt()
		{
			return value;
		}
		/// <summary>
		/// 有理数で表現したこのオブジェクトの値を取得します。
		/// </summary>
		/// <returns>
		/// 有理数値 <c>(<see cref="Value"/> / 1)</c>。
		/// </returns>
		public override RationalObject.Rational ToRational()
		{
			return new RationalObject.Rational(value, BigInt.One);
		}
		/// <summary>
		/// このオブジェクトと同じ値をもつ浮動小数点数を取得します。
		/// </summary>
		/// <returns>
		/// このオブジェクトと同じ値をもつ浮動小数点数。
		/// </returns>
		public FloatObject ToFloat()
		{
			return new FloatObject(value);
		}
		/// <summary>
		/// このオブジェクトと同じ値をもつ浮動小数点数を取得します。
		/// </summary>
		/// <param name="defaultPrecision">
		/// 浮動小数点数の精度が指定されなかった場合に使用する精度値。
		/// </param>
		/// <param name="precision">
		/// 取得する値の精度。
		/// </param>
		/// <returns>
		/// このオブジェクトと同じ値をもつ浮動小数点数。
		/// </returns>
		public override FloatObject ToFloat(double defaultPrecision, FloatObject.Precision precision)
		{
			// The precision arguments are not used, because the float is always built directly
			// from the BigInt.
			return new FloatObject(value);
		}
		/// <summary>
		/// このオブジェクトの値を表す <see cref="BigInt"/> を取得します。
		/// </summary>
		/// <returns>
		/// 常に <see cref="Value"/>。
		/// </returns>
		public override BigInt RealToInt()
		{
			return value;
		}

		/// <summary>
		/// 倍精度浮動小数点型の値 ([-∞, ∞] ∪ [-max, max] ∪ {NaN})
		/// に変換します。
		/// </summary>
		/// <returns>
		/// 倍精度浮動小数点型の値。
		/// </returns>
		/// <exception cref="OverflowException">
		/// 値が範囲外の場合。
		/// </exception>
		public override double ToDouble()
		{
			// This conversion can throw OverflowException for magnitudes that are too large for
			// double.
			return (double)value;
		}

		#region 演算子

		/// <summary>
		/// ネイピア数の値乗を求めます。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// </returns>
		public override NumberObject Exp(ExecutionContext context)
		{
			// e^0 is exactly 1, so the integer 1 is returned instead of a floating-point result.
			if (this.Value == 0)
				return One;	// 1
			return this.ToFloat().Exp(context);
		}
		/// <summary>
		/// 自然対数を求めます。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// </returns>
		public override NumberObject Log(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			// ln 1 is exactly 0, so the integer 0 is returned without converting to float.
			if (this.Value == 1)
				return Zero;
			return this.ToFloat().Log(context);
		}
		/// <summary>
		/// 正弦を求めます。
		/// なお、対象の値はラジアン単位であるとみなします。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// </returns>
		public override NumberObject Sin(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			// sin 0 is exactly 0. Nonzero integers go through FloatObject.
			if (this.Value == 0)
				return Zero;
			return this.ToFloat().Sin(context);
		}
		/// <summary>
		/// 余弦を求めます。
		/// なお、対象の値はラジアン単位であるとみなします。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// </returns>
		public override NumberObject Cos(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			// cos 0 is exactly 1, so the integer result is returned.
			if (this.Value == 0)
				return One;
			return this.ToFloat().Cos(context);
		}
		/// <summary>
		/// 正接を求めます。
		/// なお、対象の値はラジアン単位であるとみなします。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// </returns>
		public override NumberObject Tan(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			if (this.Value == 0)
				return Zero;
			return this.ToFloat().Tan(context);
		}
		/// <summary>
		/// 逆正弦を求めます。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// ラジアン単位です。
		/// </returns>
		public override NumberObject Asin(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			if (this.Value == 0)
				return Zero;
			// asin is defined only for |x| <= 1, so any integer with absolute value above 1 gives
			// NaN without converting to float.
			int cmp = BigInt.CompareAbs(this.Value, 1);
			if (cmp > 0)
				return NaNObject.NaN;
			return this.ToFloat().Asin(context);
		}
		/// <summary>
		/// 逆余弦を求めます。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// ラジアン単位です。
		/// </returns>
		public override NumberObject Acos(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			if (this.Value == 1)
				return Zero;
			// acos is defined only for |x| <= 1. The value 1 was already handled above with an
			// exact 0, and -1 and 0 go to the float path.
			int cmp = BigInt.CompareAbs(this.Value, 1);
			if (cmp > 0)
				return NaNObject.NaN;
			return this.ToFloat().Acos(context);
		}
		/// <summary>
		/// 逆正接を求めます。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// ラジアン単位です。
		/// </returns>
		public override NumberObject Atan(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			if (this.Value == 0)
				return Zero;
			return this.ToFloat().Atan(context);
		}
		/// <summary>
		/// 双曲線正弦を求めます。
		/// なお、対象の値はラジアン単位であるとみなします。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// </returns>
		public override NumberObject Sinh(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			if (this.Value == 0)
				return Zero;
			return this.ToFloat().Sinh(context);
		}
		/// <summary>
		/// 双曲線余弦を求めます。
		/// なお、対象の値はラジアン単位であるとみなします。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// </returns>
		public override NumberObject Cosh(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			// cosh 0 is exactly 1, so the integer result is returned.
			if (this.Value == 0)
				return One;
			return this.ToFloat().Cosh(context);
		}
		/// <summary>
		/// 双曲線正接を求めます。
		/// なお、対象の値はラジアン単位であるとみなします。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// </returns>
		public override NumberObject Tanh(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			if (this.Value == 0)
				return Zero;
			return this.ToFloat().Tanh(context);
		}
		/// <summary>
		/// 逆双曲線正弦を求めます。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// ラジアン単位です。
		/// </returns>
		public override NumberObject Asinh(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			if (this.Value == 0)
				return Zero;
			return this.ToFloat().Asinh(context);
		}
		/// <summary>
		/// 逆双曲線余弦を求めます。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// ラジアン単位です。
		/// </returns>
		public override NumberObject Acosh(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			// Acosh is real only for x >= 1. Values below 1 give NaN, exactly 1 gives an exact 0,
			// and larger values are computed in floating point.
			switch (this.Value.CompareTo(1))
			{
				case -1:
					return NaNObject.NaN;
				case 0:
					return Zero;
				default:
					return this.ToFloat().Acosh(context);
			}
		}
		/// <summary>
		/// 逆双曲線正接を求めます。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// 計算結果。
		/// ラジアン単位です。
		/// </returns>
		public override NumberObject Atanh(ExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException();
			if (this.Value == 0)
				return Zero;
			// For an integer input, only 0 and ±1 are inside or on the domain of atanh. Zero was
			// handled above, ±1 diverges to a signed infinity, and every other integer is outside
			// (-1, 1).
			int cmp = BigInt.CompareAbs(this.Value, 1);
			// 正無限大 or 負無限大に発散
			if (cmp == 0)
			{
				if (!this.Value.IsNegative)
					return SignedInfinityObject.PositiveInfinity;
				else
					return SignedInfinityObject.NegativeInfinity;
			}
			// -1 ～ +1 の範囲を超えている場合、定義しないので NaN
			else
				return NaNObject.NaN;
		}
		/// <summary>
		/// 切り捨て除算により、値以下の最大の整数を取得します。
		/// このオブジェクト自身はあらゆる正負の整数を含みます。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// このオブジェクト自身。
		/// </returns>
		public override NumberObject Floor(ExecutionContext context)
		{
			// An integer is already its own floor, so the same instance is returned.
			return this;
		}
		/// <summary>
		/// 切り捨て除算により、値以上の最小の整数を取得します。
		/// このオブジェクト自身はあらゆる正負の整数を含みます。
		/// </summary>
		/// <param name="context">真値の計算に使用する実行コンテキスト。</param>
		/// <returns>
		/// このオブジェクト自身。
		/// </returns>
		public override NumberObject Ceil(ExecutionContext context)
		{
			// An integer is already its own ceiling, so the same instance is returned.
			return this;
		}

		#endregion

		#region 静的メソッド

		/// <summary>
		/// 32 ビット符号付き整数値を表現する <see cref="IntegerObject"/> への参照を取得します。
		/// </summary>
		/// <param name="value">表現する数値。</param>
		/// <returns>
		/// <paramref name="value"/> を表現する <see cref="IntegerObject"/> に対する参照。
		/// キャッシュを生かすため、同じ値に対しては同じ <see cref="IntegerObject"/>
		/// への参照が返ります。
		/// </returns>
		public static IntegerObject GetInstance(int value)
		{
			// The cached range is -99 to 199. Example: 5 gives PositiveValues[5], -7 gives
			// NegativeValues[7], and 200 or -100 gives a new object.
			if (0 <= value)
			{
				if (value < positiveCacheSize)
					return PositiveValues[value];
			}
			else if (-negativeCacheSize < value)
				return NegativeValues[-value];
			return new IntegerObject(value);
		}
		/// <summary>
		/// 任意の符号付き整数値を表現する <see cref="IntegerObject"/> への参照を取得します。
		/// </summary>
		/// <param name="value">表現する数値。</param>
		/// <returns>
		/// <paramref name="value"/> を表現する <see cref="IntegerObject"/> に対する参照。
		/// キャッシュを生かすため、同じ値に対しては同じ <see cref="IntegerObject"/>
		/// への参照が返ります。
		/// </returns>
		public static IntegerObject GetInstance(BigInt value)
		{
			// A null BigInt gives null rather than an exception, unlike the constructor.
			if (Object.ReferenceEquals(value, null))
				return null;
			
			// Values in (-100, 200) fit in an int, so the cast cannot overflow and the lookup
			// returns the shared cached instance. Values outside that range always get a new
			// object.
			if (-negativeCacheSize < value && value < positiveCacheSize)
				return GetInstance((int)value);
			return new IntegerObject(value);
		}

		#endregion

		#region プロトタイプメソッド

		/// <summary>
		/// 指定した値を生成元とする整数オブジェクトへの参照を取得します。
		/// </summary>
		/// <param name="context">実行コンテキスト。</param>
		/// <param name="this">コンストラクタ呼び出しでないため、未設定。</param>
		/// <param name="args">
		/// [整数], ([実数] | [数字列])
		/// </param>
		/// <returns>
		/// 正常終了の場合、新しい <see cref="IntegerObject"/>。
		/// 実数を渡した場合、小数部は切り捨てられます。
		/// 数字列を渡した場合はそれが整数として解釈できる必要があります。
		/// </returns>
		public static Result IntegerAsFunction(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			if (args == null)
				throw new ArgumentNullException("args");

			// Exactly one argument is accepted. Zero arguments or more than one raise an argument
			// count error.
			if (args.Length != 1)
				return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype, Resources.IntErrAsFuncNotSingleArgs);
			
			// 整数
			if (args[0] is IntegerObject)
				return new Result(ResultType.Normal, args[0]);	// 整数なのでそのまま

			// 実数
			RealObject realObj = args[0] as RealObject;
			if (realObj != null)
				return new Result(ResultType.Normal, IntegerObject.GetInstance(realObj.ToBigInt()));


			// 文字列
			StringObject strObj = args[0] as StringObject;
			if (strObj != null)
			{
				// 数字として完全解析できた場合
				BigInt bi = BigInt.TryParse(strObj.Value, NumberFormatInfo.InvariantInfo);
				// TryParse signals failure with null rather than an exception, and the string must
				// parse completely as an integer.
				if (bi != null)
					return new Result(ResultType.Normal, IntegerObject.GetInstance(bi));
				// 出来なかったらおかしい
				else
					return ErrorObject.ThrowNew(context.BaseContext.ArgumentErrorPrototype, Resources.IntErrAsFuncInvalidFmt);
			}

			// それ以外
			return ErrorObject.ThrowNew(context.BaseContext.ArgumentErrorPrototype, Resources.IntErrAsFuncInvalidArg);
		}
		/// <summary>
		/// 各整数値に対する AND 演算を実行した値を取得します。
		/// </summary>
		/// <param name="context">実行コンテキスト。</param>
		/// <param name="this">実行時の this。</param>
		/// <param name="args">整数の並び。</param>
		/// <returns>
		/// すべての引数の論理積。引数がない場合は <c>-1</c>。
		/// </returns>
		internal static Result And(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			// 要素がなかったら -1
			if (args.Length == 0)
				return new Result(ResultType.Normal, MinusOne);
			
			// -1 has every bit set, so it is the identity for AND. This is also why an empty
			// argument list returns -1.
			BigInt result = BigInt.MinusOne;
			foreach (ScriptObject obj in args)
			{
				IntegerObject intObj = obj as IntegerObject;
				// The first argument that is not an integer stops the fold and raises a type
				// error. Partial results are discarded.
				if (intObj == null)
					return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, Resources.IntErrAndArgType);
				result &= intObj.value;
			}
			return new Result(ResultType.Normal, GetInstance(result));
		}
		/// <summary>
		/// 各整数値に対する OR 演算を実行した値を取得します。
		/// </summary>
		/// <param name="context">実行コンテキスト。</param>
		/// <param name="this">実行時の this。</param>
		/// <param name="args">整数の並び。</param>
		/// <returns>
		/// すべての引数の論理和。引数がない場合は <c>0</c>。
		/// </returns>
		internal static Result Or(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			// 要素がなかったら 0
			if (args.Length == 0)
				return new Result(ResultType.Normal, Zero);
			
			// 0 is the identity for OR, matching the result for an empty argument list.
			BigInt result = BigInt.Zero;
			foreach (ScriptObject obj in args)
			{
				IntegerObject intObj = obj as IntegerObject;
				if (intObj == null)
					return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, Resources.IntErrOrArgType);
				result |= intObj.value;
			}
			return new Result(ResultType.Normal, GetInstance(result));
		}
		/// <summary>
		/// 各整数値に対する XOR 演算を実行した値を取得します。
		/// </summary>
		/// <param name="context">実行コンテキスト。</param>
		/// <param name="this">実行時の this。</param>
		/// <param name="args">整数の並び。</param>
		/// <returns>
		/// すべての引数の排他的論理和。引数がない場合は <c>0</c>。
		/// </returns>
		internal static Result Xor(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			// 要素がなかったら 0
			if (args.Length == 0)
				return new Result(ResultType.Normal, Zero);
			
			// 0 is the identity for XOR, matching the result for an empty argument list.
			BigInt result = BigInt.Zero;
			foreach (ScriptObject obj in args)
			{
				IntegerObject intObj = obj as IntegerObject;
				if (intObj == null)
					return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, Resources.IntErrXorArgType);
				result ^= intObj.value;
			}
			return new Result(ResultType.Normal, GetInstance(result));
		}
		/// <summary>
		/// 整数値に対する NOT 演算を実行した値を取得します。
		/// </summary>
		/// <param name="context">実行コンテキスト。</param>
		/// <param name="this">実行時の this。</param>
		/// <param name="args">[整数]</param>
		/// <returns>
		/// 引数のビットを反転した値。
		/// </returns>
		internal static Result Not(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			if (args.Length != 1)
				return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype, Resources.IntErrNotNonSingleArgs);
			
			IntegerObject iObj = args[0] as IntegerObject;
			if (iObj == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, Resources.IntErrNotArgType);

			// Bitwise NOT on a signed integer equals -x - 1. Example: ~5 is -6, which comes from
			// the cache.
			return new Result(ResultType.Normal, IntegerObject.GetInstance(~iObj.value));
		}
		/// <summary>
		/// 整数値に対して、ビットを左にシフトした値を取得します。
		/// </summary>
		/// <param name="context">実行コンテキスト。</param>
		/// <param name="this">実行時の this。</param>
		/// <param name="args">[整数], [シフト量]</param>
		/// <returns>
		/// 左にシフトした値。シフト量が範囲外の場合はオーバーフローエラー。
		/// </returns>
		internal static Result ShiftLeft(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			if (args.Length != 2)
				return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype,
					Resources.IntErrShiftLNumOfArgs);
			
			IntegerObject oldObj = args[0] as IntegerObject;
			IntegerObject offsetObj = args[1] as IntegerObject;
			if (oldObj == null || offsetObj == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, Resources.IntErrShiftLArgType);
			
			try
			{
				// The cast to int throws OverflowException when the shift count does not fit in 32
				// bits. That exception is reported to the script as an overflow error rather than
				// left to escape.
				int offset = (int)offsetObj.value;
				return new Result(ResultType.Normal, IntegerObject.GetInstance(oldObj.value << offset));
			}
			catch (OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}
		/// <summary>
		/// 整数値に対して、ビットを右にシフトした値を取得します。
		/// </summary>
		/// <param name="context">実行コンテキスト。</param>
		/// <param name="this">実行時の this。</param>
		/// <param name="args">[整数], [シフト量]</param>
		/// <returns>
		/// 右にシフトした値。シフト量が範囲外の場合はオーバーフローエラー。
		/// </returns>
		internal static Result ShiftRight(ExecutionContext context, ScriptObject @this, params ScriptObject[] args)
		{
			if (args.Length != 2)
				return ErrorObject.ThrowNew(context.BaseContext.NumberOfArgumentsErrorPrototype,
					Resources.IntErrShiftRNumOfArgs);
			
			IntegerObject oldObj = args[0] as IntegerObject;
			IntegerObject offsetObj = args[1] as IntegerObject;
			if (oldObj == null || offsetObj == null)
				return ErrorObject.ThrowNew(context.BaseContext.TypeErrorPrototype, Resources.IntErrShiftRArgType);
			
			try
			{
				// As in ShiftLeft, a shift count outside the int range becomes a script overflow
				// error through the catch below.
				int offset = (int)offsetObj.value;
				return new Result(ResultType.Normal, IntegerObject.GetInstance(oldObj.value >> offset));
			}
			catch (OverflowException)
			{
				return ErrorObject.ThrowNew(context.BaseContext.OverflowErrorPrototype);
			}
		}

		#endregion
	}
}
