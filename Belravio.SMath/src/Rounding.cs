using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using R = Belravio.SMath.Properties.Resources;

namespace Belravio.SMath {
	/// <summary>
	/// 丸め方、精度の基準、精度の組み合わせで数値の丸めを指定します。
	/// </summary>
	[Serializable]
	public struct Rounding : IEquatable<Rounding> {

		/// <summary>
		/// 既定値の<see cref="Rounding"/>です。
		/// </summary>
		public static readonly Rounding Strict;
		
		/// <summary>
		/// Roundingを、<see cref="PrecisionStandard.DigitCount"/>で精度0、<see cref="RoundingType.Unnecessary"/>として初期化します。
		/// </summary>
		public static readonly Rounding Loose = new Rounding(
			RoundingType.Unnecessary, PrecisionStandard.DigitCount, 0);
		
		/// <summary>
		/// 丸め方を取得します。
		/// </summary>
		public RoundingType RoundingType { get { return this.type; } }
		readonly RoundingType type;
		
		/// <summary>
		/// 精度の基準を取得します。
		/// </summary>
		public PrecisionStandard PrecisionStandard { get { return this.precisionStandard; } }
		readonly PrecisionStandard precisionStandard;
		
		/// <summary>
		/// 精度を取得します。
		/// </summary>
		public int Precision { get { return this.precision; } }
		readonly int precision;
		
		
		/// <summary>
		/// 指定した値でインスタンスを初期化します。
		/// </summary>
		/// <param name="type">設定する<see cref="RoundingType"/>の値。</param>
		/// <param name="standard">設定する<see cref="PrecisionStandard"/>の値。</param>
		/// <param name="precision">設定する<see cref="Precision"/>の値。
		/// <paramref name="standard"/>が<see cref="PrecisionStandard.DigitCount"/>なら0以上の値でなければならない。</param>
		/// <exception cref="InvalidEnumArgumentException">
		/// <paramref name="type"/>または<paramref name="standard"/>が未定義の値である。</exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="standard"/>が<see cref="PrecisionStandard.DigitCount"/>で
		/// <paramref name="precision"/>が負の値である。</exception>
		public Rounding(RoundingType type, PrecisionStandard standard, int precision) {
			// Undefined values of either enum throw before any field is assigned. The default
			// label comes first here, but switch order has no effect on which case matches.
			switch (type) {
				default:
					throw new InvalidEnumArgumentException("type", (int)type, typeof(RoundingType));
				case RoundingType.Unnecessary:
				case RoundingType.Down:
				case RoundingType.Up:
				case RoundingType.Floor:
				case RoundingType.Ceiling:
				case RoundingType.HalfDown:
				case RoundingType.HalfUp:
				case RoundingType.HalfFloor:
				case RoundingType.HalfCeiling:
				case RoundingType.HalfToEven:
				case RoundingType.HalfToOdd:
				case RoundingType.HalfError:
					switch (standard) {
						case PrecisionStandard.Auto:
							// Auto always stores precision 0, whatever was passed. So Auto
							// instances that differ only in the given precision compare equal and
							// hash equal.
							precision = 0;
							goto case PrecisionStandard.Point;
						case PrecisionStandard.DigitCount:
							if (precision < 0) {
								throw new ArgumentOutOfRangeException(
									"precision", precision, R.RndErrPrecNeg);
							} else if (precision == 0) {
								// A digit count of zero is normalized to Unnecessary. For example,
								// (HalfUp, DigitCount, 0) equals Loose, and so does any other type
								// with that standard and precision.
								type = RoundingType.Unnecessary;
							}
							// This falls through to the shared assignment, so the normalized type
							// and precision are what get stored.
							goto case PrecisionStandard.Point;
						default:
							throw new InvalidEnumArgumentException(
								"standard", (int)standard, typeof(PrecisionStandard));
						// Point accepts any precision, negative included. Only DigitCount rejects
						// negatives.
						case PrecisionStandard.Point:
							this.type = type;
							this.precisionStandard = standard;
							this.precision = precision;
							break;
					}
					break;
			}
		}
		
		/// <summary>
		/// このインスタンスが指定した<see cref="Rounding"/>と等しいかどうかを調べます。
		/// </summary>
		/// <param name="rounding">比較する<see cref="Rounding"/>。</param>
		/// <returns>それぞれのプロパティが等しければ<c>true</c>。そうでないなら<c>false</c>。</returns>
		public bool Equals(Rounding rounding) {
			// This compares the stored fields, which the constructor has already normalized.
			// Instances built from different arguments can therefore be equal.
			return
				this.type == rounding.type
				&& this.precisionStandard == rounding.precisionStandard
				&& this.precision == rounding.precision;
		}
		
		/// <summary>
		/// このインスタンスが指定したオブジェクトと等しいかどうかを調べます。
		/// </summary>
		/// <param name="obj">比較するオブジェクト。</param>
		/// <returns><paramref name="obj"/>が<see cref="Rounding"/>で、
		/// それぞれのプロパティが等しければ<c>true</c>。そうでないなら<c>false</c>。</returns>
		public override bool Equals(object obj) {
			// Unboxing happens only after the type test, so a null or foreign object returns false
			// instead of throwing.
			return obj is Rounding && this.Equals((Rounding)obj);
		}
		
		/// <summary>
		/// 2つの<see cref="Rounding"/>インスタンスが等しいかどうかを調べます。
		/// </summary>
		/// <param name="r1">比較する第1のインスタンス。</param>
		/// <param name="r2">比較する第2のインスタンス。</param>
		/// <returns>それぞれのプロパティが等しければ<c>true</c>。そうでないなら<c>false</c>。</returns>
		public static bool operator ==(Rounding r1, Rounding r2) {
			return r1.Equals(r2);
		}
		
		/// <summary>
		/// 2つの<see cref="Rounding"/>インスタンスが等しくないかどうかを調べます。
		/// </summary>
		/// <param name="r1">比較する第1のインスタンス。</param>
		/// <param name="r2">比較する第2のインスタンス。</param>
		/// <returns>それぞれのプロパティが等しければ<c>false</c>。そうでないなら<c>true</c>。</returns>
		public static bool operator !=(Rounding r1, Rounding r2) {
			return !r1.Equals(r2);
		}
		
		/// <summary>
		/// このインスタンスのハッシュ値を返します。
		/// </summary>
		/// <returns>このインスタンスのハッシュ値。</returns>
		public override int GetHashCode() {
			// The type fills the top bits from 28 up and the standard sits at 26. The precision is
			// XORed into the low bits, so a large precision can overlap them. That is acceptable,
			// because equal instances always produce equal hashes.
			return (((int)this.type << 28) | ((int)this.precisionStandard << 26))	^ this.precision;
		}
		
		/// <summary>
		/// このインスタンスを<see cref="String"/>に変換します。
		/// </summary>
		/// <returns>このインスタンスを表す文字列。</returns>
		public override string ToString() {
			// Doubled braces emit literal braces. For example, (HalfUp, Point, 2) gives "{HalfUp,
			// Point, 2}". Auto omits the precision, since it is always 0 there.
			const string format2 = @"{{{0}, {1}}}", format3 = @"{{{0}, {1}, {2}}}";
			return String.Format(
				this.precisionStandard == PrecisionStandard.Auto ? format2 : format3,
				this.type, this.precisionStandard, this.precision);
		}
	}
	
	/// <summary>
	/// <see cref="Rounding"/>で丸めが実行されたのに<see cref="RoundingType.Unnecessary"/>のため
	/// 精度が保たれていない場合に発生する例外です。
	/// </summary>
	[Serializable]
	public class RoundingException : ArithmeticException {
		
		/// <summary>
		/// 既定のメッセージをもつ、<see cref="RoundingException"/>クラスの新しいインスタンスを初期化します。
		/// </summary>
		public RoundingException() : this(R.RndErrRndExcDefaultMsg) {}
		
		/// <summary>
		/// 指定したメッセージをもつ、<see cref="RoundingException"/>クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="message">例外の理由を説明するエラーメッセージ。</param>
		public RoundingException(string message) : this(message, null) {}
		
		/// <summary>
		/// 指定したメッセージと指定した内部例外をもつ、<see cref="RoundingException"/>クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="message">例外の理由を説明するエラーメッセージ。</param>
		/// <param name="inner">この例外の原因となる例外。この値が<c>null</c>の場合は、内部例外は指定されません。</param>
		public RoundingException(string message, Exception inner) : base(message, inner) {}
		
		/// <summary>
		/// シリアル化されたデータが含まれている情報を使用して、<see cref="RoundingException"/>クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="info">シリアル化されたオブジェクト データをもつ<see cref="SerializationInfo"/>。</param>
		/// <param name="context">転送元または転送先に関するコンテキスト情報を格納している<see cref="StreamingContext"/>。</param>
		protected RoundingException(SerializationInfo info, StreamingContext context)
			: base(info, context) {}
	}
}
