using System;

namespace Belravio.SMath
{
    /// <summary>
    /// 疑似乱数生成機の一つであるメルセンヌ・ツイスターを実装します。
    /// </summary>
    [Serializable]
    public class MersenneTwister : Random
    {
        private const int N = 624;
        private const int M = 397;
        private const uint MatrixA = 0x9908B0DF;

        private static uint Twist(uint u, uint v) {
            // Takes the top bit of u and the lower 31 bits of v.
            uint s = (u & 0x80000000) | (v & 0x7FFFFFFF);
            // Multiplying by the low bit applies MatrixA only when s is odd.
            return (s >> 1) ^ ((s & 1) * MatrixA);
        }

        private static uint XorShift(uint x, int d) {
            return x ^ (x >> d);
        }

        private readonly uint[] state = new uint[N];
        private int index;

        /// <summary>
        /// <see cref="MersenneTwister"/> クラスの新しいインスタンスを、現在時刻を最初のシード値として初期化します。
        /// </summary>
        public MersenneTwister() {
            // The tick count is split into high and low halves. The hash code separates instances
            // created within the same tick.
            long t = DateTime.Now.Ticks;
            SetSeed(new uint[] {
                (uint)(t >> 32),
                (uint)t,
                (uint)GetHashCode()
                });
        }

        /// <summary>
        /// <see cref="MersenneTwister"/> クラスの新しいインスタンスを、指定したシード値を使用して初期化します。
        /// </summary>
        /// <param name="seed">最初のシード値を表す符号なし整数。</param>
        [CLSCompliant(false)]
        public MersenneTwister(uint seed) {
            SetSeed(seed);
        }

        /// <summary>
        /// <see cref="MersenneTwister"/> クラスの新しいインスタンスを、指定したシード値を使用して初期化します。
        /// </summary>
        /// <param name="seed">最初のシード値を表す符号付き整数。</param>
        public MersenneTwister(int seed) {
            SetSeed(seed);
        }

        /// <summary>
        /// <see cref="MersenneTwister"/> クラスの新しいインスタンスを、指定したシード値の配列を使用して初期化します。
        /// </summary>
        /// <param name="seedArray">最初のシード値を表す符号なし整数の配列。</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="seedArray"/> が <c>null</c> 参照です。
        /// </exception>
        [CLSCompliant(false)]
        public MersenneTwister(uint[] seedArray) {
            SetSeed(seedArray);
        }

        /// <summary>
        /// <see cref="MersenneTwister"/> クラスの新しいインスタンスを、指定したシード値の配列を使用して初期化します。
        /// </summary>
        /// <param name="seedArray">最初のシード値を表す符号付き整数の配列。</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="seedArray"/> が <c>null</c> 参照です。
        /// </exception>
        public MersenneTwister(int[] seedArray) {
            SetSeed(seedArray);
        }

        /// <summary>
        /// このインスタンスの状態を、指定したシード値をもとに初期化します。
        /// </summary>
        /// <param name="seed">新しいシード値を表す符号なし整数。</param>
        [CLSCompliant(false)]
        public void SetSeed(uint seed) {
            uint[] state = this.state;
            state[0] = seed;
            for (int i = 1 ; i < N ; i++) {
                // Arithmetic wraps modulo 2^32. Each word depends only on the one before it.
                state[i] = 1812433253U * XorShift(state[i - 1], 30) + unchecked((uint)i);
            }
            // Setting index to N forces a full regeneration before the next value is read.
            this.index = N;
        }

        /// <summary>
        /// このインスタンスの状態を、指定したシード値をもとに初期化します。
        /// </summary>
        /// <param name="seed">新しいシード値を表す符号付き整数。</param>
        public void SetSeed(int seed) {
            // The bits are reinterpreted, so negative seeds are valid and distinct from each
            // other.
            SetSeed(unchecked((uint)seed));
        }

        /// <summary>
        /// このインスタンスの状態を、指定したシード値の配列をもとに初期化します。
        /// </summary>
        /// <param name="seedArray">新しいシード値を表す符号なし整数の配列。</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="seedArray"/> が <c>null</c> 参照です。
        /// </exception>
        [CLSCompliant(false)]
        public void SetSeed(uint[] seedArray) {
            if (seedArray == null) {
                throw new ArgumentNullException("seedArray");
            }
            int i = 1, j = 0;
            uint[] state = this.state;
            // Both mixing passes start from this fixed single-seed state, so the same array always
            // yields the same state.
            SetSeed(19650218);
            // Runs at least N times so every state word is mixed. A seed array longer than N is
            // still read in full.
            for (int k = System.Math.Max(N, seedArray.Length) ; k > 0 ; k--) {
                state[i] = unchecked(
                    (state[i] ^ XorShift(state[i - 1], 30) * 1664525U)
                    + seedArray[j] + (uint)j
                    );
                if (++i >= N) {
                    // On wraparound, word 0 takes the last word so the chain through state[i - 1]
                    // continues.
                    state[0] = state[N - 1];
                    i = 1;
                }
                if (++j >= seedArray.Length) {
                    j = 0;
                }
            }
            // The second pass runs N - 1 more steps without seed input, spreading the seed bits
            // over the whole state.
            for (int k = N - 1 ; k != 0 ; k--) {
                state[i] = unchecked(
                    (state[i] ^ XorShift(state[i - 1], 30) * 1566083941U)
                    - (uint)i
                    );
                if (++i >= N) {
                    state[0] = state[N - 1];
                    i = 1;
                }
            }
            // Setting the top bit keeps the state from being all zero whatever the seed array
            // held.
            state[0] = 0x80000000;
        }

        /// <summary>
        /// このインスタンスの状態を、指定したシード値の配列をもとに初期化します。
        /// </summary>
        /// <param name="seedArray">新しいシード値を表す符号付き整数の配列。</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="seedArray"/> が <c>null</c> 参照です。
        /// </exception>
        public void SetSeed(int[] seedArray) {
            if (seedArray == null) {
                throw new ArgumentNullException("seedArray");
            }
            uint[] unchecked_seedArray = new uint[seedArray.Length];
            // Copies the bits as they are, so -1 becomes 0xFFFFFFFF rather than being
            // range-checked.
            Buffer.BlockCopy(
                seedArray, 0,
                unchecked_seedArray, 0,
                Buffer.ByteLength(seedArray)
                );
            SetSeed(unchecked_seedArray);
        }

        /// <summary>
        /// このインスタンスの状態を進め、32 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 232 未満の値を表す 32 ビット符号なし整数。
        /// </returns>
        [CLSCompliant(false)]
        public uint NextUInt32() {
            uint[] state = this.state;
            int i;
            if (this.index >= N) {
                // Regenerates all N words in three loops so that no modulo is needed. This loop
                // covers i + M < N.
                for (i = 0 ; i < N - M ; i++) {
                    state[i] = state[i + M] ^ Twist(state[i], state[i + 1]);
                }
                // Here i + M would pass the end, so the partner index wraps back by N - M. These
                // words were already rewritten in the first loop.
                for (; i < N - 1 ; i++) {
                    state[i] = state[i - (N - M)] ^ Twist(state[i], state[i + 1]);
                }
                // The last word pairs with state[0], which has already been regenerated.
                state[N - 1] = state[M - 1] ^ Twist(state[N - 1], state[0]);
                this.index = 0;
            }
            uint value = state[this.index++];
            // Tempering shifts and masks spread the bits of the raw state word. The state itself
            // is left unchanged.
            value ^= value >> 11;
            value ^= (value << 7) & 0x9D2C5680;
            value ^= (value << 15) & 0xEFC60000;
            value ^= value >> 18;
            return value;
        }

        /// <summary>
        /// このインスタンスの状態を進め、<paramref name="max"/> より小さい 32 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 <paramref name="max"/> 未満の値を表す 32 ビット符号なし整数。
        /// </returns>
        [CLSCompliant(false)]
        public uint NextUInt32(uint max) {
            // A zero max returns 0 without advancing the state.
            if (max == 0) {
                return 0;
            }
            uint mask_low = unchecked(max - 1);
            // Power-of-two shortcut. For max = 8, mask_low is 7 and 7 & 8 is 0, so the low bits
            // are already uniform and no retry is needed. max = 1 also takes this path and returns
            // 0, but still consumes one draw.
            if ((mask_low & max) == 0) {
                return NextUInt32() & mask_low;
            }
            uint value, result;
            uint term = unchecked(uint.MaxValue - max);
            do {
                value = NextUInt32();
                result = value % max;
            } while (unchecked(value - result > term));
            return result;
        }

        /// <summary>
        /// このインスタンスの状態を進め、<paramref name="min"/> 以上 <paramref name="max"/> より小さい 32 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// <paramref name="min"/> 以上 <paramref name="max"/> 未満の値を表す 32 ビット符号なし整数。
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="max"/> が <paramref name="min"/> より小さい。
        /// </exception>
        [CLSCompliant(false)]
        public uint NextUInt32(uint min, uint max) {
            // Equal bounds return min without advancing the state. Only min > max throws.
            if (min >= max) {
                if (min == max) {
                    return min;
                }
                throw new ArgumentOutOfRangeException(
                    "max", Belravio.SMath.Properties.Resources.GenErrMinMax
                    );
            }
            // Because min < max here, max - min fits in a uint, and adding min back stays below
            // max.
            return unchecked((NextUInt32(max - min) + min));
        }

        /// <summary>
        /// このインスタンスの状態を進め、0 以上 231 未満の 32 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 231 未満の値を表す 32 ビット符号付き整数。
        /// </returns>
        public int NextInt32() {
            // Dropping the low bit gives a value in 0 to 2^31 - 1, so it is never negative.
            return unchecked((int)(NextUInt32() >> 1));
        }

        /// <summary>
        /// このインスタンスの状態を進め、<paramref name="max"/> より小さい 32 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 <paramref name="max"/> 未満の値を表す 32 ビット符号付き整数。
        /// </returns>
        public int NextInt32(int max) {
            if (max < 0) {
                throw new ArgumentOutOfRangeException(
                    "max", Belravio.SMath.Properties.Resources.MTErrMaxNeg
                    );
            }
            // max = 0 returns 0. Non-negative values convert to uint unchanged.
            return unchecked((int)NextUInt32((uint)max));
        }

        /// <summary>
        /// このインスタンスの状態を進め、<paramref name="min"/> 以上 <paramref name="max"/> より小さい 32 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// <paramref name="min"/> 以上 <paramref name="max"/> 未満の値を表す 32 ビット符号付き整数。
        /// </returns>
        public int NextInt32(int min, int max) {
            // Flipping the sign bit maps signed order onto unsigned order (-1 becomes 0x7FFFFFFF
            // and 0 becomes 0x80000000), so the unsigned range method keeps min < max. The result
            // is flipped back into signed form.
            uint value = NextUInt32(unchecked((uint)min ^ 0x80000000), unchecked((uint)max ^ 0x80000000));
            return unchecked((int)value ^ (int)0x80000000);
        }

        /// <summary>
        /// このインスタンスの状態を進めて、乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 231 未満の値を表す 32 ビット符号付き整数。
        /// </returns>
        public override int Next() {
            // Uses int.MaxValue as an exclusive bound, so int.MaxValue itself is never returned.
            return Next(int.MaxValue);
        }

        /// <summary>
        /// このインスタンスの状態を進めて、指定された最大値よりも小さい乱数を生成します。
        /// </summary>
        /// <param name="maxValue">
        /// 生成する乱数の最大値を表す、0 以上の符号付き整数。
        /// </param>
        /// <returns>
        /// 0 以上 <paramref name="maxValue"/> より小さい値を表す 32 ビット符号付き整数。
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="maxValue"/> が負数です。
        /// </exception>
        public override int Next(int maxValue) {
            return NextInt32(maxValue);
        }

        /// <summary>
        /// このインスタンスの状態を進めて、指定された範囲内の乱数を生成します。
        /// </summary>
        /// <param name="minValue">生成する乱数の範囲の下限。</param>
        /// <param name="maxValue">生成する乱数の範囲の上限。</param>
        /// <returns>
        /// <paramref name="minValue"/> 以上 <paramref name="maxValue"/> より小さい値を表す 32 ビット符号付き整数。
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="maxValue"/> が <paramref name="minValue"/> より小さい。
        /// </exception>
        public override int Next(int minValue, int maxValue) {
            return NextInt32(minValue, maxValue);
        }

        /// <summary>
        /// このインスタンスの状態を進め、64 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 264 未満の値を表す 64 ビット符号なし整数。
        /// </returns>
        [CLSCompliant(false)]
        public ulong NextUInt64() {
            // Takes two draws; the first one fills the high 32 bits.
            return unchecked((ulong)NextUInt32() << 32) | NextUInt32();
        }

        /// <summary>
        /// このインスタンスの状態を進め、<paramref name="max"/> より小さい 64 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 <paramref name="max"/> 未満の値を表す 64 ビット符号なし整数。
        /// </returns>
        [CLSCompliant(false)]
        public ulong NextUInt64(ulong max) {
            if (max == 0) {
                return 0;
            }
            ulong mask_low = unchecked(max - 1);
            if ((mask_low & max) == 0) {
                return NextUInt64() & mask_low;
            }
            ulong value, result;
            ulong term = unchecked(ulong.MaxValue - max);
            do {
                value = NextUInt64();
                result = value % max;
            } while (unchecked(value - result > term));
            return result;
        }

        /// <summary>
        /// このインスタンスの状態を進め、<paramref name="min"/> 以上 <paramref name="max"/> より小さい 64 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// <paramref name="min"/> 以上 <paramref name="max"/> 未満の値を表す 64 ビット符号なし整数。
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="max"/> が <paramref name="min"/> より小さい。
        /// </exception>
        [CLSCompliant(false)]
        public ulong NextUInt64(ulong min, ulong max) {
            if (min >= max) {
                if (min == max) {
                    return min;
                }
                throw new ArgumentOutOfRangeException(
                    "max", Belravio.SMath.Properties.Resources.GenErrMinMax
                    );
            }
            return NextUInt64(max - min) + min;
        }

        /// <summary>
        /// このインスタンスの状態を進め、0 以上 263 未満の 64 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 263 未満の値を表す 64 ビット符号付き整数。
        /// </returns>
        public long NextInt64() {
            return unchecked((long)(NextUInt64() >> 1));
        }

        /// <summary>
        /// このインスタンスの状態を進め、<paramref name="max"/> より小さい 64 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 <paramref name="max"/> 未満の値を表す 64 ビット符号付き整数。
        /// </returns>
        public long NextInt64(long max) {
            if (max < 0) {
                throw new ArgumentOutOfRangeException(
                    "max", Belravio.SMath.Properties.Resources.MTErrMaxNeg
                    );
            }
            return unchecked((long)NextUInt64((ulong)max));
        }

        /// <summary>
        /// このインスタンスの状態を進め、<paramref name="min"/> 以上 <paramref name="max"/> より小さい 64 ビット乱数を生成します。
        /// </summary>
        /// <returns>
        /// <paramref name="min"/> 以上 <paramref name="max"/> 未満の値を表す 64 ビット符号付き整数。
        /// </returns>
        public long NextInt64(long min, long max) {
            // Same sign-bit flip as the 32-bit version, applied to 64-bit values.
            ulong value = NextUInt64(unchecked((ulong)min) ^ 0x8000000000000000, unchecked((ulong)max) ^ 0x8000000000000000);
            return unchecked((long)value ^ (long)0x8000000000000000);
        }

        /// <summary>
        /// このインスタンスの状態を進め、16 ビット符号なし整数乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 216 未満の値を表す 16 ビット符号なし整数。
        /// </returns>
        [CLSCompliant(false)]
        public ushort NextUInt16() {
            return unchecked((ushort)NextUInt32());
        }

        /// <summary>
        /// このインスタンスの状態を進め、16 ビット符号付き整数乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 215 未満の値を表す 16 ビット符号付き整数。
        /// </returns>
        public short NextInt16() {
            // The mask keeps 15 bits, so the result is never negative. The same applies to the
            // 7-bit mask in NextSByte.
            return unchecked((short)(NextUInt32() & 0x7FFF));
        }

        /// <summary>
        /// このインスタンスの状態を進め、8 ビット符号なし整数乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 28 未満の値を表す 8 ビット符号なし整数。
        /// </returns>
        public byte NextByte() {
            return unchecked((byte)NextUInt32());
        }

        /// <summary>
        /// このインスタンスの状態を進め、8 ビット符号付き整数乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 27 未満の値を表す 8 ビット符号付き整数。
        /// </returns>
        [CLSCompliant(false)]
        public sbyte NextSByte() {
            return (sbyte)(NextUInt32() & 0x7F);
        }

        /// <summary>
        /// このインスタンスの状態を進め、真偽値乱数を生成します。
        /// </summary>
        /// <returns>
        /// 真偽を表す真偽値。
        /// </returns>
        public bool NextBoolean() {
            return (NextUInt32() & 1) != 0;
        }

        /// <summary>
        /// このインスタンスの状態を進め、単精度浮動小数点数乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 1 未満の値を表す単精度浮動小数点数。
        /// </returns>
        public float NextSingle() {
            const float OneOver_2pow24 = 1.0f / 0x1000000;
            // 24 bits fits exactly in a float mantissa, so the product is exact. The largest
            // result is 0xFFFFFF / 2^24, which is below 1.
            return unchecked((float)(NextUInt32() & 0xFFFFFF)) * OneOver_2pow24;
        }

        /// <summary>
        /// このインスタンスの状態を進め、倍精度浮動小数点数乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 1 未満の値を表す倍精度浮動小数点数。
        /// </returns>
        protected override double Sample() {
            ulong v1 = NextUInt32() >> 5;
            ulong v2 = NextUInt32() >> 6;
            const double OneOver_2pow53 = 1.0 / 0x20000000000000;
            // 27 bits from v1 and 26 bits from v2 form a 53-bit integer. Scaling by 2^-53 gives a
            // value in [0, 1) with full double precision.
            return unchecked((v1 << 26) | v2) * OneOver_2pow53;
        }

        /// <summary>
        /// 0 以上 1 以下の倍精度浮動小数点数乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 以上 1 以下の値を表す倍精度浮動小数点数。
        /// </returns>
        /// <remarks>
        /// 1 が含まれる乱数を返す点を除いて <see cref="Random.NextDouble"/> と同じです。
        /// </remarks>
        public double NextDoubleInclusive() {
            const double OneOver_2pow53m1 = 1.0 / 0x1FFFFFFFFFFFFF;
            return unchecked((double)
                NextUInt64(0x20000000000001)
                * OneOver_2pow53m1);
        }

        /// <summary>
        /// 0 より大きく 1 未満の倍精度浮動小数点数乱数を生成します。
        /// </summary>
        /// <returns>
        /// 0 より大きく 1 未満の値を表す倍精度浮動小数点数。
        /// </returns>
        /// <remarks>
        /// 0 が含まれない乱数を返す点を除いて <see cref="Random.NextDouble"/> と同じです。
        /// </remarks>
        public double NextDoubleExclusive() {
            const double OneOver_2pow53m1 = 1.0 / 0x1FFFFFFFFFFFFF;
            return unchecked((double)
                NextUInt64(1, 0x20000000000000)
                * OneOver_2pow53m1);
        }

        /// <summary>
        /// このインスタンスの状態を進め、指定した配列全体をランダムな値で埋めます。
        /// </summary>
        /// <param name="buffer">
        ///     符号なし 8 ビット整数値の乱数で満たされるバイト配列。
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="buffer"/> が <c>null</c> 参照です。
        /// </exception>
        public override void NextBytes(byte[] buffer) {
            if (buffer == null) {
                throw new ArgumentNullException("buffer");
            }
            // Rounds the length down to a multiple of 4, for example 10 becomes 8. Each draw fills
            // four bytes, high byte first.
            int div = unchecked((int)((uint)buffer.Length & -4));
            int i = 0;
            while (i < div) {
                uint u = NextUInt32();
                buffer[i++] = unchecked((byte)(u >> 24));
                buffer[i++] = unchecked((byte)(u >> 16));
                buffer[i++] = unchecked((byte)(u >> 8));
                buffer[i++] = unchecked((byte)u);
            }
            // One more draw covers the remaining 1 to 3 bytes. Its unused low bytes are discarded.
            if (i < buffer.Length) {
                uint u = NextUInt32();
                buffer[i++] = unchecked((byte)(u >> 24));
                if (i < buffer.Length) {
                    buffer[i++] = unchecked((byte)(u >> 16));
                    if (i < buffer.Length) {
                        buffer[i++] = unchecked((byte)(u >> 8));
                    }
                }
            }
        }
    }
}
