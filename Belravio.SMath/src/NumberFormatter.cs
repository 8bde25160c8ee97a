/*
 * Formats BigDecimal and BigInt values as text under .NET-style numeric format strings, acting as
 * both the format provider and the custom formatter. Format stores the request in instance fields
 * through Reset. DoFormat then runs four steps in a fixed order: a standard specifier such as "N2"
 * or "E" is rewritten into an equivalent custom pattern, the pattern is parsed into positive,
 * negative and zero sections, the value is rounded to fit the chosen section, and that section's
 * items are written into a StringBuilder. Clear then drops the per-call state, so each call runs
 * from Reset to Clear on one instance's fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Belravio.SMath.Properties;

namespace Belravio.SMath
{

    internal class NumberFormatter : IFormatProvider, ICustomFormatter
    {

        /// <summary>各ネガティブ書式の特殊記号を置換時に使用。</summary>
        static readonly string[] NumberNegativeFormats =
            new[] { "({0})", "{1}{0}", "{1} {0}", "{0}{1}", "{0} {1}" };
        /// <summary>各ポジティブ書式の特殊記号を置換時に使用。</summary>
        static readonly string[] CurrencyPositiveFormats =
            new[] { "{2}{0}", "{0}{2}", "{2} {0}", "{0} {2}" };
        /// <summary>各ネガティブ書式の特殊記号を置換時に使用。</summary>
        static readonly string[] CurrencyNegativeFormats =
            new[] { "({2}{0})", "{1}{2}{0}", "{2}{1}{0}", "{2}{0}{1}", "({0}{2})", "{1}{0}{2}", "{0}{1}{2}", "{0}{2}{1}", 
                    "{1}{0} {2}", "{1}{2} {0}", "{0} {2}{1}", "{2} {0}{1}", "{2} {1}{0}", "{0}{1} {2}", "({2} {0})", "({0} {2})" };
        /// <summary>各ポジティブ書式の特殊記号を置換時に使用。</summary>
        static readonly string[] PercentPositiveFormats =
            new[] { "{0} %", "{0}%", "%{0}", "% {0}" };
        /// <summary>各ネガティブ書式の特殊記号を置換時に使用。</summary>
        static readonly string[] PercentNegativeFormats =
            new[] { "{1}{0} %", "{1}{0}%", "{1}%{0}", "%{1}{0}", "%{0}{1}", "{0}{1}%", "{0}%{1}", "{1}% {0}", "{0} %{1}", "% {0}{1}", "% {1}{0}", "{0}{1} %" };

        const char ZeroChar = '0';
        const string DefaultFormat = "G";
        /// <summary>
        /// 書式に指定できる精度 (桁数) の上限。
        /// </summary>
        const int PrecisionMax = 999999999;
        const string UpperExp = "E";
        const string LowerExp = "e";


        /// <summary>
        /// 次に値を整形する際に従う書式の文字列。
        /// </summary>
        string format;
        /// <summary>
        /// 整形する値。
        /// </summary>
        BigDecimal value;
        /// <summary>
        /// 出力に用いる <see cref="value"/> の指数。
        /// </summary>
        long valueExponent;
        /// <summary>
        /// 各種の書式を参照する際に使用する。
        /// </summary>
        NumberFormatInfo nfi;
        /// <summary>
        /// 整数を文字列に変換するときの基数。
        /// </summary>
        int radix;
        /// <summary>
        /// 大文字を使用するかどうか。
        /// </summary>
        bool isUpper;
        /// <summary>
        /// 通貨書式かどうか。
        /// </summary>
        bool isCurrency;
        /// <summary>
        /// 値が正数のときの書式。
        /// </summary>
        FormatSection positiveSection;
        /// <summary>
        /// 値が負数のときの書式。
        /// </summary>
        FormatSection negativeSection;
        /// <summary>
        /// 値が零のときの書式。
        /// </summary>
        FormatSection zeroSection;
        /// <summary>
        /// 整形した結果を格納する。
        /// </summary>
        StringBuilder result;


        /// <summary>
        /// 指定した形式に従って現在のオブジェクトに関する書式設定を実装するオブジェクトを返します。
        /// </summary>
        /// 
        /// <returns>
        /// 書式設定サービスを提供するインスタンスが格納されている、<see cref="T:System.IFormatProvider"/> のインスタンス。
        /// </returns>
        /// <param name="formatType">返される <see cref="T:System.IFormatProvider"/> オブジェクトの型を定義する <see cref="T:System.Type"/> のインスタンス。</param><filterpriority>2</filterpriority>
        public object GetFormat(Type formatType)
        {
            // Answers with this instance for any requested type it can be assigned to, such as
            // ICustomFormatter or IFormatProvider, and with null otherwise. Because
            // NumberFormatInfo is not among those types, NumberFormatInfo.GetInstance given this
            // object as the provider falls back to the current culture's settings.
            if (formatType != null && formatType.IsAssignableFrom(GetType()))
                return this;
            else
                return null;
        }

        /// <summary>
        /// 書式指定文字列および書式設定プロバイダーの情報を使用して、指定したオブジェクトの値を等価の文字列形式に変換します。
        /// </summary>
        /// 
        /// <returns>
        /// <paramref name="arg"/> 引数の値の文字列表現。format と provider パラメーターで書式設定された値で構成されます。
        /// </returns>
        /// <param name="format">実行する形式を説明する形式文字列。</param>
        /// <param name="arg">書式設定するオブジェクト。</param>
        /// <param name="formatProvider">書式設定情報を提供する <see cref="T:System.IFormatProvider"/> オブジェクト。</param><exception cref="T:System.FormatException"><paramref name="format"/> が有効な書式指定ではありません。</exception><filterpriority>2</filterpriority>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // A BigInt argument is widened to a BigDecimal so one code path serves both types; any
            // other argument yields an empty string without touching the instance state.
            BigDecimal value;
            if (arg is BigDecimal)
                value = (BigDecimal)arg;
            else if (arg is BigInt)
                value = new BigDecimal((BigInt)arg);
            else
                return string.Empty;

            // GetInstance supplies the culture data for signs, separators and patterns, and uses
            // the current culture when the provider is null or offers none.
            this.Reset(format, value, NumberFormatInfo.GetInstance(formatProvider));
            this.DoFormat();

            string resultString = this.result.ToString();
            // The text is copied out before Clear discards the builder and the other per-call
            // fields.
            this.Clear();
            return resultString;
        }

        /// <summary>
        /// 現在のオブジェクトを Format メソッドのために初期化します。
        /// </summary>
        /// <param name="format">具体的な書式。</param>
        /// <param name="value">整形する値。</param>
        /// <param name="formatInfo">書式の詳細情報。</param>
        void Reset(string format, BigDecimal value, NumberFormatInfo formatInfo)
        {
            // A null or empty format becomes "G", which also keeps the format[0] read in
            // MakeCustomFormat in range.
            this.format = string.IsNullOrEmpty(format) ? DefaultFormat : format;
            this.value = value;
            this.nfi = formatInfo;

            // MakeCustomFormat sets these three only for some specifiers: radix for 'b' and 'x',
            // isUpper for any standard letter and isCurrency for 'c'. They must therefore be reset
            // on every call, or a previous format would carry over into this one.
            this.radix = 10;
            this.isUpper = false;
            this.isCurrency = false;

            this.result = new StringBuilder();
        }

        /// <summary>
        /// 現在のオブジェクトの内容をクリアします。
        /// </summary>
        void Clear()
        {
            // Drops the references held since Reset. radix, isUpper, isCurrency and valueExponent
            // are left as they are, and the next Reset or RoundValue overwrites them.
            this.format = null;
            this.value = null;
            this.nfi = null;

            this.positiveSection = this.negativeSection = this.zeroSection = null;

            this.result = null;
        }

        /// <summary>
        /// <see cref="value"/> を <see cref="format"/> に従って整形し、<see cref="result"/> に格納します。
        /// </summary>
        void DoFormat()
        {
            // The order is required. ParseCustomFormat reads the format that MakeCustomFormat may
            // have rewritten, RoundValue picks its rounding from the parsed sections, and
            // FormatValue reads the rounded value and the valueExponent that RoundValue sets.
            this.MakeCustomFormat();
            this.ParseCustomFormat();
            this.RoundValue();
            this.FormatValue();
        }

        /// <summary>
        /// 標準数値書式の場合にはカスタム数値書式に変換し、<see cref="format"/> に格納します。
        /// </summary>
        void MakeCustomFormat()
        {
            // A first character that is not an ASCII letter marks a custom pattern, which is
            // passed to ParseCustomFormat unchanged.
            char firstChar = this.format[0];
            if (!IsStandardFormatFirstChar(firstChar))
                return;

            int? precision;
            // 標準数値書式の場合
            if (this.format.Length > 1)
            {
                int pre;
                // NumberStyles.None accepts only plain digits. A letter followed by anything else,
                // like "N-1" or "Total", fails here, and the whole string is treated as a custom
                // pattern instead of raising an error.
                if (!int.TryParse(this.format.Substring(1), NumberStyles.None, NumberFormatInfo.InvariantInfo, out pre))
                    return;

                // A precision above PrecisionMax also falls back to custom-pattern handling. An
                // in-range number becomes the precision, while a lone letter leaves precision null
                // so that each specifier chooses its own default.
                if (pre < 0 || PrecisionMax < pre)
                    return;

                precision = pre;
            }
            else
            {
                precision = null;
            }

            // The case of the specifier letter decides the exponent letter for 'e', 'g' and 'r'.
            // For radices above ten it also decides the case of letter digits in FormatValue.
            this.isUpper = char.IsUpper(firstChar);

            switch (char.ToLowerInvariant(firstChar))
            {
                // For 'b' the number after the letter is the radix, not a width: "B2" prints
                // binary and "B16" hexadecimal, each with a single compulsory digit, while "B",
                // "B1" and "B37" throw. The value must be integral first.
                case 'b':
                    this.CheckValueIsInteger();
                    int rad = precision ?? 0;
                    if (2 <= rad && rad <= 36)
                    {
                        this.format = this.MakeIntegerFormat(1);
                        this.radix = rad;
                    }
                    else
                    {
                        throw new FormatException(Resources.MathErrInvalidRadix);
                    }
                    break;
                // The precision is the minimum digit count, so "D5" becomes "00000" and 42 prints
                // as 00042; "D" and "D0" both give a single "0".
                case 'd':
                    this.CheckValueIsInteger();
                    this.format = this.MakeIntegerFormat(precision ?? 0);
                    break;
                // 'x' only switches the radix to 16 and then shares the integer path of 'd', so
                // "X4" applied to 255 gives 00FF.
                case 'x':
                    this.radix = 16;
                    goto case 'd';
                // Without a precision, 'e' keeps every digit of the value: a value with five
                // digits gets four compulsory fraction digits, "0.0000E+000". The exponent shows a
                // sign and at least three digits.
                case 'e':
                    this.format = this.MakeFloatFormat(
                        precision ?? this.value.DigitCount - 1)
                        + (this.isUpper ? "E+000" : "e+000");
                    break;
                // Without a precision, 'f' keeps as many fraction digits as the value's negative
                // exponent, so a value with exponent -3 gives "0.000". A non-negative exponent
                // gives "0.", whose trailing point is omittable.
                case 'f':
                    this.format = this.MakeFloatFormat(
                        precision ?? -this.value.Exponent);
                    break;
                case 'g':
                    {
                        // logRough is the decimal exponent of the leading digit: 123.45, held as
                        // 12345 with exponent -2, gives -2 + 5 - 1 = 2. pre is the
                        // significant-digit budget, and it defaults to all digits when absent or
                        // zero.
                        long logRough = (long)this.value.Exponent + this.value.DigitCount - 1;
                        int pre = precision ?? this.value.DigitCount;
                        if (pre == 0)
                            pre = this.value.DigitCount;
                        // Fixed notation is chosen when the leading exponent lies above -5 and
                        // below the budget; otherwise scientific notation is used. For 123.45 with
                        // pre 5, the fixed branch gets 5 - 2 - 1 = 2 optional fraction digits,
                        // "0.##". Under "G3", 1234567 has logRough 6, which is not below 3, so it
                        // becomes "0.##E+00" and prints as 1.23E+06.
                        if (-5 < logRough && logRough < pre)
                        {
                            this.format = this.MakeVariableFloatFormat(checked((int)(pre - logRough - 1)));
                        }
                        else
                        {
                            this.format = this.MakeVariableFloatFormat(pre - 1)
                                + (this.isUpper ? "E+00" : "e+00");
                        }
                    }
                    break;
                case 'n':
                    {
                        // In the pattern tables, {0} stands for the number pattern, {1} for the
                        // quoted negative sign and {2} for the quoted currency symbol, and the
                        // culture's pattern index picks the layout. 'n' keeps the plain pattern as
                        // the positive section and writes an explicit negative section, so
                        // ParseCustomFormat never adds its own sign.
                        string negative = NumberNegativeFormats[nfi.NumberNegativePattern];

                        string positiveSign = EscapeLiteral(nfi.PositiveSign);
                        string negativeSign = EscapeLiteral(nfi.NegativeSign);

                        // With two decimal digits, num is "#,0.00": the integer part is grouped
                        // and exactly two fraction digits are shown.
                        string num = MakeDecimalFormat(precision ?? nfi.NumberDecimalDigits);

                        this.format = num + ";" + string.Format(negative, num, negativeSign);
                    }
                    break;
                case 'c':
                    {
                        // Currency fills in both a positive and a negative layout. EscapeLiteral
                        // quotes the currency symbol, so characters in it such as '0', '#' or '.'
                        // print as text instead of being read as pattern characters.
                        string positive = CurrencyPositiveFormats[nfi.CurrencyPositivePattern];
                        string negative = CurrencyNegativeFormats[nfi.CurrencyNegativePattern];

                        string positiveSign = EscapeLiteral(nfi.PositiveSign);
                        string negativeSign = EscapeLiteral(nfi.NegativeSign);

                        string num = MakeDecimalFormat(precision ?? nfi.CurrencyDecimalDigits);
                        string curr = EscapeLiteral(nfi.CurrencySymbol);

                        this.format = string.Format(positive, num, positiveSign, curr) + ";"
                            + string.Format(negative, num, negativeSign, curr);
                        // Set only here and cleared by Reset, so only a 'c' format uses the
                        // currency separators.
                        this.isCurrency = true;
                    }
                    break;
                case 'p':
                    {
                        // Percent layouts contain a bare '%', which makes ParseCustomFormat
                        // multiply the value by 100 and print the culture's percent symbol. The
                        // sign and number are filled in as for 'n'.
                        string positive = PercentPositiveFormats[nfi.PercentPositivePattern];
                        string negative = PercentNegativeFormats[nfi.PercentNegativePattern];

                        string positiveSign = EscapeLiteral(nfi.PositiveSign);
                        string negativeSign = EscapeLiteral(nfi.NegativeSign);

                        string num = MakeDecimalFormat(precision ?? nfi.PercentDecimalDigits);

                        this.format = string.Format(positive, num, positiveSign) + ";"
                            + string.Format(negative, num, negativeSign);
                    }
                    break;
                case 'r':
                    // 'r' writes every digit of the value as a compulsory integer digit and puts
                    // the scale in the exponent. So 123.45, held as 12345 with exponent -2, prints
                    // as 12345E-2, and a negative value gets the culture's negative sign in front.
                    this.format = this.MakeIntegerFormat(this.value.DigitCount) + (this.isUpper ? "E+0" : "e+0");
                    break;
                default:
                    // Any other letter with a valid or absent precision, such as "A" or "Z3", is
                    // rejected here.
                    throw new FormatException(Resources.FmtErrInvalidFmt);
            }
        }


        /// <summary>
        /// カスタム数値書式に変換する必要があるかどうかを判断します。
        /// </summary>
        /// <param name="c"><see cref="format"/> の 1 文字目。</param>
        bool IsStandardFormatFirstChar(char c)
        {
            // Only ASCII letters count; digits, '#', quotes and non-ASCII letters all start a
            // custom pattern.
            return c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z';
        }

        /// <summary>
        /// <see cref="value"/> が整数であることを確認し、整数に丸めます。
        /// </summary>
        /// <exception cref="FormatException">値が整数ではありません。</exception>
        void CheckValueIsInteger()
        {
            // Strict rounding to the units place with RoundingType.Unnecessary replaces the value,
            // so later steps see it at integer scale. A RoundingException from this rounding is
            // rethrown as a FormatException, with the original exception kept as the inner
            // exception.
            var rounding = new Rounding(RoundingType.Unnecessary, PrecisionStandard.Point, 0);
            try
            {
                this.value = BigDecimal.RoundStrict(this.value, rounding);
            }
            catch (RoundingException ex)
            {
                throw new FormatException(Resources.FmtErrFmtIntOnly, ex);
            }
        }

        /// <summary>
        /// 指定した基数で、指定した精度のすべての桁が表示成功になる形式の整数形式を作成します。
        /// </summary>
        /// <param name="p">精度。</param>
        string MakeIntegerFormat(int p)
        {
            // Returns p zeros but never fewer than one, so a width of 0 or less still prints one
            // digit; 3 gives "000".
            return new string('0', System.Math.Max(p, 1));
        }

        /// <summary>
        /// 指定した精度のすべての小数桁が表示される事が保障される小数書式を作成します。
        /// </summary>
        /// <param name="p">精度。</param>
        string MakeDecimalFormat(int p)
        {
            // p = 2 gives "#,0.00". p = 0 gives "#,0.", whose lone trailing point is omittable,
            // and FormatValue leaves it out because no fraction digit follows it. A negative p is
            // treated as 0.
            string fracFormat = ".".PadRight(System.Math.Max(p, 0) + 1, ZeroChar);
            return "#,0" + fracFormat;
        }

        /// <summary>
        /// 指定した精度のすべての小数部桁が表示される事が保証される、ただし整数部には上限を設けない書式を作成します。
        /// </summary>
        /// <param name="p">精度。</param>
        string MakeFloatFormat(int p)
        {
            // Uses the same fraction rule as MakeDecimalFormat, but with a single compulsory
            // integer digit and no grouping: p = 3 gives "0.000".
            string fracFormat = ".".PadRight(System.Math.Max(p, 0) + 1, ZeroChar);
            return "0" + fracFormat;
        }

        /// <summary>
        /// 整数部を 1 桁必ず表示し、小数部を指定した桁数まで必要に応じて表示する書式を作成します。
        /// </summary>
        /// <param name="p">桁数。</param>
        string MakeVariableFloatFormat(int p)
        {
            // The fraction digits are '#', so trailing zeros disappear: p = 2 gives "0.##", which
            // prints 1.50 as 1.5 and 2.00 as 2.
            string fracFormat = ".".PadRight(System.Math.Max(p, 0) + 1, '#');
            return "0" + fracFormat;
        }

        /// <summary>
        /// 文字列が書式中でそのまま出力されるよう、引用符で囲みます。
        /// </summary>
        /// <param name="s">囲む前の文字列。</param>
        /// <returns>引用符で囲んだ文字列。</returns>
        string EscapeLiteral(string s)
        {
            // Each double quote in s is replaced by quote, backslash, quote, quote, which closes
            // the literal, emits an escaped quote and reopens the literal; the whole is then
            // wrapped in quotes. For a"b the result is "a"\""b", which ParseCustomFormat reads
            // back as the three literals a, " and b.
            s = string.Join("\"\\\"\"", s.Split(QuoteChars, StringSplitOptions.None));
            return "\"" + s + "\"";
        }


        /// <summary>
        /// カスタム整形 <see cref="format"/> を解析して各セクションのカスタム書式を作成し、<see cref="positiveSection"/>、<see cref="negativeSection"/>、<see cref="zeroSection"/> に格納します。
        /// </summary>
        void ParseCustomFormat()
        {
            // All three sections read from one shared enumerator, and each stops after its ';'. A
            // format with fewer sections leaves the later ones with no items, and any text after a
            // third ';' is never read.
            using (CharEnumerator formatEnumerator = this.format.GetEnumerator())
            {
                this.positiveSection = new FormatSection(formatEnumerator);
                this.negativeSection = new FormatSection(formatEnumerator);
                this.zeroSection = new FormatSection(formatEnumerator);
            }

            // 負セクションが指定されていないとき
            if (this.negativeSection.Items.Count == 0)
            {
                // A missing negative section becomes a copy of the positive one with the culture's
                // negative sign prepended as literal text; Clone copies the item list, so the
                // insert leaves the positive section untouched. A missing zero section reuses the
                // positive section object itself, which is not modified afterwards.
                this.negativeSection = this.positiveSection.Clone();
                this.negativeSection.Items.Insert(0,
                    new FormatItem(FormatItemType.CompulsoryString, this.nfi.NegativeSign));
            }
            // ゼロセクションが指定されていないとき
            if (this.zeroSection.Items.Count == 0)
                this.zeroSection = this.positiveSection;
        }

        /// <summary>
        /// 使用するセクションに合わせて <see cref="value"/> を丸め、<see cref="valueExponent"/> を設定します。
        /// </summary>
        void RoundValue()
        {
            FormatSection section;
            // Zero skips rounding and keeps its own exponent; a nonzero value is rounded under the
            // section that its sign selects.
            switch (this.value.Sign)
            {
                case 0:
                    this.valueExponent = this.value.Exponent;
                    return;
                case 1:
                    section = this.positiveSection;
                    break;
                case -1:
                    section = this.negativeSection;
                    break;
                default:
                    throw new Exception();
            }

            Rounding rounding;
            if (section.IsFloatStyle)
            {
                // Scientific sections keep section.Digits significant digits and round half up.
                // valueExponent starts from the value's exponent plus the section's shift, such as
                // +2 for a percent sign.
                rounding = new Rounding(RoundingType.HalfUp, PrecisionStandard.DigitCount, section.Digits);
                this.valueExponent = (long)this.value.Exponent + section.Shift;
                int exponent = this.value.Exponent;
                try
                {
                    this.value = BigDecimal.RoundStrict(this.value, rounding);
                }
                catch (OverflowException)
                {
                    // If strict rounding overflows, the value's exponent is set to the old
                    // exponent plus the precision and rounding is retried. The local exponent is
                    // raised by the same amount, so the adjustment below subtracts it out again.
                    exponent += rounding.Precision;
                    this.value = this.value.SetExponent(exponent);
                    this.value = BigDecimal.RoundStrict(this.value, rounding);
                }
                // valueExponent gains however far rounding moved the exponent. Suppose rounding
                // 12345 with exponent 0 to three digits leaves 123 with exponent 2: valueExponent
                // becomes 2, and FormatValue adds the two fraction digits of "0.00E+00" to print
                // E+04.
                this.valueExponent += this.value.Exponent - exponent;
                return;
            }

            // Fixed sections round half up at the position of the last format digit, moved by the
            // shift. "0.0%" has one fraction digit and a shift of 2, so the value is rounded at
            // 10^-3: 0.1234 becomes 0.123 and later prints as 12.3%. valueExponent records that
            // position.
            rounding = new Rounding(RoundingType.HalfUp, PrecisionStandard.Point, -section.DigitsAfterPoint - section.Shift);
            this.value = BigDecimal.RoundStrict(this.value, rounding);
            this.valueExponent = rounding.Precision;
        }

        /// <summary>
        /// 丸めた <see cref="value"/> をセクションの書式項目に従って <see cref="result"/> に出力します。
        /// </summary>
        void FormatValue()
        {
            // The section is chosen again from the rounded value. A value that rounding turned
            // into zero, such as 0.001 under "0.00", is therefore printed with the zero section.
            FormatSection section;
            switch (this.value.Sign)
            {
                case 0:
                    section = this.zeroSection;
                    break;
                case 1:
                    section = this.positiveSection;
                    break;
                case -1:
                    section = this.negativeSection;
                    break;
                default:
                    throw new Exception();
            }

            string decimalSeparator, groupSeparator;
            int[] groupSizes;
            // A standard 'c' format uses the currency separators. Otherwise a section containing
            // '%' uses the percent separators and any other section the number separators, so a
            // custom pattern never picks the currency ones.
            if (this.isCurrency)
            {
                decimalSeparator = this.nfi.CurrencyDecimalSeparator;
                groupSeparator = this.nfi.CurrencyGroupSeparator;
                groupSizes = this.nfi.CurrencyGroupSizes;
            }
            else if (section.IsPercentStyle)
            {
                decimalSeparator = this.nfi.PercentDecimalSeparator;
                groupSeparator = this.nfi.PercentGroupSeparator;
                groupSizes = this.nfi.PercentGroupSizes;
            }
            else
            {
                decimalSeparator = this.nfi.NumberDecimalSeparator;
                groupSeparator = this.nfi.NumberGroupSeparator;
                groupSizes = this.nfi.NumberGroupSizes;
            }

            // rawString holds the mantissa's magnitude digits in the current radix, without a
            // sign. Format digits are matched to it from the right, so the last format digit takes
            // the last raw digit.
            string rawString = BigInt.ToRawString(this.value.man.mag, this.radix);
            // rawIndex is the raw position of the first format digit. A negative value means the
            // format has more digit places than the value has digits, and those places print as
            // '0' or nothing: 42 under "0000" starts at -2 and prints 0042.
            int rawIndex = rawString.Length - section.Digits;
            // digitIndex numbers format places relative to the point. Integer places run from
            // -DigitsBeforePoint up to -1, the point item moves the index from 0 to 1, and
            // fraction places are 1 through DigitsAfterPoint.
            int digitIndex = -section.DigitsBeforePoint;
            // For scientific output, the shown exponent is valueExponent plus the fraction digit
            // count, because the last raw digit sits DigitsAfterPoint places after the point. Zero
            // is printed with its own exponent unchanged.
            long exponent = this.valueExponent + (this.value.Sign == 0 ? 0L : section.DigitsAfterPoint);
            if (this.isUpper && this.radix > 10)
                rawString = rawString.ToUpperInvariant();

            // 末尾の 0 を除いた有効な桁の終わり
            int significantEnd = rawString.Length;
            // significantEnd is one past the last nonzero raw digit: for "1500" it is 2, so '#'
            // fraction places beyond it are dropped. With an empty digit string it is
            // -DigitsAfterPoint, which no fraction place's rawIndex falls below, so no fraction
            // place counts as significant.
            if (significantEnd > 0)
            {
                do
                {
                    significantEnd--;
                } while (rawString[significantEnd] == ZeroChar);
                significantEnd++;
            }
            else
            {
                significantEnd -= section.DigitsAfterPoint;
            }

            Stack<int> groupIndexes;
            // Without grouping, the stack holds only int.MaxValue, which no digitIndex equals, so
            // Peek never finds a separator place.
            if (section.SeparateGroups)
            {
                groupIndexes = this.GetGroupIndexes(rawString.Length, groupSizes, section);
            }
            else
            {
                groupIndexes = new Stack<int>();
                groupIndexes.Push(int.MaxValue);
            }

            // Digit items advance both rawIndex and digitIndex and may add a group separator after
            // themselves. Point items advance only digitIndex. Other items use continue and leave
            // both indexes unchanged.
            foreach (FormatItem item in section.Items)
            {
                switch (item.Type)
                {
                    case FormatItemType.CompulsoryDigit:
                        // The first digit place also prints any raw digits that lie above the
                        // format's integer places, so 12345 under "00" shows all five digits.
                        if (digitIndex == -section.DigitsBeforePoint)
                            this.PrintTopDigits(rawString, rawIndex, digitIndex, groupIndexes, groupSeparator);
                        if (rawIndex < 0)
                            this.result.Append(ZeroChar);
                        else
                            this.result.Append(rawString, rawIndex, 1);
                        break;
                    case FormatItemType.OmittableDigit:
                        if (digitIndex == -section.DigitsBeforePoint)
                            this.PrintTopDigits(rawString, rawIndex, digitIndex, groupIndexes, groupSeparator);
                        // An omittable integer place prints only a real raw digit, so "##0" shows
                        // 5, not 005. An omittable fraction place prints when it falls within the
                        // compulsory count (set through a later '0') or before significantEnd.
                        if (digitIndex < 0)
                        {
                            if (rawIndex >= 0)
                                this.result.Append(rawString, rawIndex, 1);
                        }
                        else if (digitIndex <= section.CompulsoryDigitsAfterPoint || rawIndex < significantEnd)
                        {
                            if (rawIndex < 0)
                                this.result.Append(ZeroChar);
                            else
                                this.result.Append(rawString, rawIndex, 1);
                        }
                        break;
                    // Point items also trigger PrintTopDigits when no integer places precede them,
                    // so ".00" still prints the integer part of 12.5, giving 12.50.
                    case FormatItemType.CompulsoryPoint:
                        if (digitIndex == -section.DigitsBeforePoint)
                            this.PrintTopDigits(rawString, rawIndex, digitIndex, groupIndexes, groupSeparator);
                        this.result.Append(decimalSeparator);
                        digitIndex++;
                        continue;
                    case FormatItemType.OmittablePoint:
                        if (digitIndex == -section.DigitsBeforePoint)
                            this.PrintTopDigits(rawString, rawIndex, digitIndex, groupIndexes, groupSeparator);
                        // An omittable point appears only when a fraction digit will follow it:
                        // either some fraction place is compulsory or the next raw digit is before
                        // significantEnd. So "0.##" prints 3 for 3.00 but 3.5 for 3.50.
                        if (rawIndex < significantEnd || 0 < section.CompulsoryDigitsAfterPoint)
                            this.result.Append(decimalSeparator);
                        digitIndex++;
                        continue;
                    // The positive sign is written only for non-negative exponents, and only when
                    // the pattern had '+'. A negative exponent gets the culture's negative sign
                    // from the long formatting, which also pads to the minimum digit count: -2
                    // with two digits gives -02.
                    case FormatItemType.Exponent:
                        this.result.Append(section.ExponentIsUpper ? UpperExp : LowerExp);
                        if (exponent >= 0 && !section.ExponentSignIsOmittable)
                            this.result.Append(this.nfi.PositiveSign);
                        this.result.Append(exponent.ToString("d" + section.ExponentMinimalDigits, this.nfi));
                        continue;
                    case FormatItemType.Percent:
                        this.result.Append(this.nfi.PercentSymbol);
                        continue;
                    case FormatItemType.CompulsoryString:
                        this.result.Append(item.String);
                        continue;
                    // A literal marked with one '?' after its closing quote. Up to the point, it
                    // is kept only when rawIndex >= 0, meaning the value has a digit at the next
                    // place. After the point, it is kept when the previous place was compulsory or
                    // lay before significantEnd.
                    case FormatItemType.StrongOmittableString:
                        if (digitIndex <= 0)
                        {
                            if (rawIndex >= 0)
                                this.result.Append(item.String);
                        }
                        else if (digitIndex <= section.CompulsoryDigitsAfterPoint + 1 || rawIndex <= significantEnd)
                        {
                            this.result.Append(item.String);
                        }
                        continue;
                    // A literal marked with two or more '?'. Up to the point, it needs rawIndex >
                    // 0, meaning at least one raw digit lies above the next place. After the
                    // point, it is kept when the next fraction place is compulsory or its raw
                    // digit lies before significantEnd.
                    case FormatItemType.WeakOmittableString:
                        if (digitIndex <= 0)
                        {
                            if (rawIndex > 0)
                                this.result.Append(item.String);
                        }
                        else if (digitIndex <= section.CompulsoryDigitsAfterPoint || rawIndex < significantEnd)
                        {
                            this.result.Append(item.String);
                        }
                        continue;
                    default:
                        throw new Exception();
                }

                // After a digit place, a separator is inserted when this place is the next group
                // boundary on the stack; boundaries are popped in order from the highest place
                // down.
                rawIndex++;
                if (digitIndex == groupIndexes.Peek())
                {
                    this.result.Append(groupSeparator);
                    groupIndexes.Pop();
                }
                digitIndex++;
            }
        }

        /// <summary>
        /// 桁区切り記号を挿入する位置を、上位の位置ほど上に積んだスタックとして返します。
        /// </summary>
        /// <param name="rawStringLength">値の桁を表す文字列の長さ。</param>
        /// <param name="groupSizes">各グループの桁数。</param>
        /// <param name="fs">使用するセクション。</param>
        Stack<int> GetGroupIndexes(int rawStringLength, int[] groupSizes, FormatSection fs)
        {
            // An empty size list is treated as a single 0, which ends the loop at once and gives
            // no separators.
            if (groupSizes.Length == 0)
                groupSizes = new int[1];

            var indexes = new Stack<int>();
            int index = -1;
            // lowerBound is the highest (most negative) place any digit will occupy: either the
            // topmost compulsory integer place or the place of the first raw digit, which is
            // DigitsAfterPoint minus the raw length. Boundaries above it are not pushed, so no
            // separator follows an unprinted '#'.
            int lowerBound = System.Math.Min(-fs.CompulsoryDigitsBeforePoint, fs.DigitsAfterPoint - rawStringLength);
            int sizeIndex = 0;
            // int.MaxValue stays at the bottom as a sentinel, so Peek in FormatValue and
            // PrintTopDigits never meets an empty stack.
            indexes.Push(int.MaxValue);
            // Each size moves the boundary left, starting from the units place at -1; the last
            // size repeats, and a size of 0 stops grouping. With sizes {3}, 1234567 gets
            // boundaries -4 and -7, giving 1,234,567; with {3, 2} the boundaries are -4, -6, -8
            // and onward.
            while (groupSizes[sizeIndex] != 0)
            {
                index -= groupSizes[sizeIndex];
                if (index < lowerBound)
                    break;
                indexes.Push(index);
                sizeIndex++;
                if (sizeIndex == groupSizes.Length)
                    sizeIndex--;
            }
            return indexes;
        }

        /// <summary>
        /// 書式の桁数を超える上位の桁を、桁区切り記号を挟みながら出力します。
        /// </summary>
        /// <param name="rawString">値の桁を表す文字列。</param>
        /// <param name="rawStringIndex">書式の最上位桁に対応する <paramref name="rawString"/> の位置。</param>
        /// <param name="digitCount">書式の最上位桁の位置。</param>
        /// <param name="groupIndexes">桁区切り記号を挿入する位置。</param>
        /// <param name="groupSeparator">桁区切り記号。</param>
        void PrintTopDigits(string rawString, int rawStringIndex, int digitCount, Stack<int> groupIndexes, string groupSeparator)
        {
            // digitCount is turned into the place of rawString[0]. Each raw digit above the
            // format's places is then written, with a separator after any digit whose place
            // matches the top boundary.
            digitCount -= rawStringIndex;
            for (int i = 0; i < rawStringIndex; i++, digitCount++)
            {
                this.result.Append(rawString, i, 1);
                if (digitCount == groupIndexes.Peek())
                {
                    this.result.Append(groupSeparator);
                    groupIndexes.Pop();
                }
            }
        }


        static readonly char[] QuoteChars = new[] { '"' };

        /// <summary>
        /// Holds one section of a custom pattern: its digit counts before and after the point, the
        /// scaling shift from ',' and '%', the exponent settings, and the ordered items that
        /// FormatValue walks.
        /// </summary>
        class FormatSection : ICloneable
        {
            int cdBeforePoint;
            int odBeforePoint;
            int cdAfterPoint;
            int odAfterPoint;
            bool isFloat;
            int shift;
            bool separateGroups;
            bool isPercent;
            bool expIsUpper;
            bool expSignIsOmittable;
            int expMinimalDigits;

            /// <summary>
            /// 必須部の実数整数部の桁数。
            /// </summary>
            public int CompulsoryDigitsBeforePoint
            {
                get { return this.cdBeforePoint; }
            }
            /// <summary>
            /// 省略可能部の実数整数部の桁数。
            /// </summary>
            public int OmittableDigitsBeforePoint
            {
                get { return this.odBeforePoint; }
            }
            /// <summary>
            /// 必須部の実数小数部の桁数。
            /// </summary>
            public int CompulsoryDigitsAfterPoint
            {
                get { return this.cdAfterPoint; }
            }
            /// <summary>
            /// 省略可能部の実数小数部の桁数。
            /// </summary>
            public int OmittableDigitsAfterPoint
            {
                get { return this.odAfterPoint; }
            }

            /// <summary>
            /// 実数整数部の桁数。出力には必要に応じて繰り上がる。
            /// </summary>
            public int DigitsBeforePoint
            {
                get { return this.cdBeforePoint + this.odBeforePoint; }
            }
            /// <summary>
            /// 実数小数部の桁数。
            /// </summary>
            public int DigitsAfterPoint
            {
                get { return this.cdAfterPoint + this.odAfterPoint; }
            }
            /// <summary>
            /// 出力される桁の総数。即ち <see cref="DigitsBeforePoint"/> と <see cref="DigitsAfterPoint"/> の和。
            /// </summary>
            public int Digits
            {
                get { return this.DigitsBeforePoint + this.DigitsAfterPoint; }
            }

            /// <summary>
            /// 指数表現で表示するかどうか。
            /// </summary>
            public bool IsFloatStyle
            {
                get { return this.isFloat; }
            }
            /// <summary>
            /// 実際の値から出力に用いる値を得る際にかける 10 の累乗の指数。
            /// </summary>
            public int Shift
            {
                get { return this.shift; }
            }
            /// <summary>
            /// 桁区切り記号を挿入するかどうか。
            /// </summary>
            public bool SeparateGroups
            {
                get { return this.separateGroups; }
            }
            /// <summary>
            /// 100 倍して % 表示をするかどうか。
            /// </summary>
            public bool IsPercentStyle
            {
                get { return this.isPercent; }
            }
            /// <summary>
            /// 指数記号を大文字で出力するかどうか。
            /// </summary>
            public bool ExponentIsUpper
            {
                get { return this.expIsUpper; }
            }
            /// <summary>
            /// 指数に正号を付けないかどうか。
            /// </summary>
            public bool ExponentSignIsOmittable
            {
                get { return this.expSignIsOmittable; }
            }
            /// <summary>
            /// 指数の最小桁数。
            /// </summary>
            public int ExponentMinimalDigits
            {
                get { return this.expMinimalDigits; }
            }


            /// <summary>
            /// カスタム整形書式の要素を表します。
            /// </summary>
            public List<FormatItem> Items { get; private set; }


            /// <summary>
            /// カスタム整形書式をパースして書式セクションを返します。
            /// </summary>
            /// <param name="src">カスタム整形書式文字列の A ~ ; の部分を読み取るクラス。</param>
            public FormatSection(CharEnumerator src)
            {
                // Reads characters until a ';' or the end. Multi-character tokens (a '.', an 'E'
                // or 'e' exponent, a quoted literal) are collected in buffer and resolved once the
                // next character shows where they end; that character is then processed normally
                // unless the token consumed it.
                this.Items = new List<FormatItem>();

                var buffer = new StringBuilder();
                // comma counts the ',' characters seen since the last digit. A ',' between digits
                // turns on grouping, while commas left just before the point or at the end instead
                // divide the value by 1000 each.
                int comma = 0;
                // 読み取り位置。-1: 桁なし、0: 整数部の省略可能桁、1: 整数部の必須桁、2: 小数点の後 (必須桁)、3: 小数部の省略可能桁。
                int pointState = -1;
                // literalType is -1 inside an open quote and 0 after its closing quote, then
                // counts up with each '?' mark that follows.
                int literalType = -1;
                bool isEnd = false;

                while (!isEnd && src.MoveNext())
                {
                    if (buffer.Length > 0)
                    {
                        switch (buffer[0])
                        {
                            // A second '.' right after the first makes a compulsory point.
                            // Anything else makes an omittable point and is then handled by the
                            // main switch below.
                            case '.':
                                if (src.Current == '.')
                                    this.Items.Add(FormatItemType.CompulsoryPoint);
                                else
                                    this.Items.Add(FormatItemType.OmittablePoint);
                                buffer.Length = 0;
                                goto default;
                            // An exponent collects one sign right after the letter and then any
                            // number of '0'; the first other character closes it. Only a run
                            // ending in '0' becomes an exponent, so "E+" or a lone "E" followed by
                            // other text is written as text.
                            case 'E':
                            case 'e':
                                switch (src.Current)
                                {
                                    case '+':
                                    case '-':
                                        if (buffer.Length <= 1)
                                        {
                                            buffer.Append(src.Current);
                                            continue;
                                        }
                                        break;
                                    case ZeroChar:
                                        buffer.Append(src.Current);
                                        continue;
                                }
                                if (buffer[buffer.Length - 1] != ZeroChar)
                                {
                                    this.Items.Add(new FormatItem(FormatItemType.CompulsoryString, buffer.ToString()));
                                }
                                else
                                {
                                    this.Items.Add(FormatItemType.Exponent);
                                    this.isFloat = true;
                                    this.expIsUpper = char.IsUpper(buffer[0]);
                                    // Without '+', the sign of non-negative exponents is left out.
                                    // The minimum digit count is the number of zeros: "E+000"
                                    // gives 3, and "e0" gives 1 after the correction for a missing
                                    // sign.
                                    this.expSignIsOmittable = buffer[1] != '+';
                                    this.expMinimalDigits = buffer.Length - 2;
                                    // 指数部の符号がない場合
                                    if (buffer[1] == ZeroChar)
                                        this.expMinimalDigits++;
                                }
                                buffer.Length = 0;
                                break;
                            case '"':
                            case '\'':
                                // While the quote is open, every character except the same quote
                                // mark is collected, so a quote of the other kind is kept as text.
                                if (literalType < 0)
                                {
                                    if (buffer[0] == src.Current)
                                        literalType = 0;
                                    else
                                        buffer.Append(src.Current);
                                    continue;
                                }
                                // After the closing quote, each '?' raises the omission level. The
                                // first other character emits the literal without its opening
                                // quote and is then handled by the main switch.
                                if (src.Current == '?')
                                {
                                    literalType++;
                                    continue;
                                }
                                {
                                    FormatItemType type;
                                    switch (literalType)
                                    {
                                        case 0:
                                            type = FormatItemType.CompulsoryString;
                                            break;
                                        case 1:
                                            type = FormatItemType.StrongOmittableString;
                                            break;
                                        default:
                                            type = FormatItemType.WeakOmittableString;
                                            break;
                                    }
                                    this.Items.Add(new FormatItem(type, buffer.ToString(1, buffer.Length - 1)));
                                    buffer.Length = 0;
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    switch (src.Current)
                    {
                        case ';':
                            isEnd = true;
                            break;
                        // A '0' in the integer part counts as compulsory, and a comma since the
                        // previous digit turns on grouping. In the fraction, a '0' after '#' makes
                        // every earlier optional fraction place compulsory: ".#0" has two
                        // compulsory fraction places.
                        case ZeroChar:
                            switch (pointState)
                            {
                                case -1:
                                    comma = 0;
                                    pointState = 1;
                                    this.cdBeforePoint++;
                                    break;
                                case 0:
                                case 1:
                                    if (comma <= 0)
                                        goto case -1;
                                    this.separateGroups = true;
                                    goto case -1;
                                case 2:
                                    this.cdAfterPoint++;
                                    break;
                                case 3:
                                    this.cdAfterPoint += (this.odAfterPoint + 1);
                                    this.odAfterPoint = 0;
                                    pointState = 2;
                                    break;
                            }
                            this.Items.Add(FormatItemType.CompulsoryDigit);
                            break;
                        // A '#' before any '0' is omittable. Once a '0' has appeared in the
                        // integer part, later '#' places count as compulsory, so "0#" always shows
                        // two digits. After the point, '#' is optional.
                        case '#':
                            switch (pointState)
                            {
                                case -1:
                                    comma = 0;
                                    pointState = 0;
                                    this.odBeforePoint++;
                                    this.Items.Add(FormatItemType.OmittableDigit);
                                    break;
                                case 0:
                                    if (comma <= 0)
                                        goto case -1;
                                    this.separateGroups = true;
                                    goto case -1;
                                case 1:
                                    if (comma > 0)
                                        this.separateGroups = true;
                                    comma = 0;
                                    this.cdBeforePoint++;
                                    this.Items.Add(FormatItemType.CompulsoryDigit);
                                    break;
                                case 2:
                                case 3:
                                    pointState = 3;
                                    this.odAfterPoint++;
                                    this.Items.Add(FormatItemType.OmittableDigit);
                                    break;
                            }
                            break;
                        // A '.' already in the fraction is ignored. The first '.' starts the
                        // fraction and applies any commas right before it as scaling, so "0,."
                        // divides by 1000.
                        case '.':
                            if (pointState >= 2)
                                continue;
                            pointState = 2;
                            this.shift -= 3 * comma;
                            buffer.Append('.');
                            break;
                        case ',':
                            comma++;
                            break;
                        // Each '%' adds 2 to the shift, which multiplies the value by 100, and
                        // marks the section for percent separators.
                        case '%':
                            this.shift += 2;
                            this.Items.Add(FormatItemType.Percent);
                            this.isPercent = true;
                            break;
                        // Only the first exponent in a section is recognised; a later 'E' or 'e'
                        // is text.
                        case 'E':
                        case 'e':
                            if (!this.isFloat)
                            {
                                buffer.Append(src.Current);
                                break;
                            }
                            goto default;
                        // Opening a quote resets literalType, so the collection above starts
                        // fresh.
                        case '"':
                        case '\'':
                            buffer.Append(src.Current);
                            literalType = -1;
                            break;
                        // A backslash makes the next character literal text, including ';', '0' or
                        // a quote; a trailing backslash ends the section.
                        case '\\':
                            if (!src.MoveNext())
                            {
                                isEnd = true;
                                break;
                            }
                            goto default;
                        default:
                            this.Items.Add(new FormatItem(FormatItemType.CompulsoryString, src.Current.ToString()));
                            break;
                    }

                }

                // Tokens still open at the end of the section are resolved as above; an unclosed
                // quote keeps everything after it as compulsory text.
                if (buffer.Length > 0)
                {
                    switch (buffer[0])
                    {
                        case '.':
                            this.Items.Add(FormatItemType.OmittablePoint);
                            break;
                        case 'E':
                        case 'e':
                            if (buffer[buffer.Length - 1] != ZeroChar)
                            {
                                this.Items.Add(new FormatItem(FormatItemType.CompulsoryString, buffer.ToString()));
                            }
                            else
                            {
                                this.Items.Add(FormatItemType.Exponent);
                                this.isFloat = true;
                                this.expIsUpper = char.IsUpper(buffer[0]);
                                this.expSignIsOmittable = buffer[1] != '+';
                                this.expMinimalDigits = buffer.Length - 2;
                                // 指数部の符号がない場合
                                if (buffer[1] == ZeroChar)
                                    this.expMinimalDigits++;
                            }
                            break;
                        case '"':
                        case '\'':
                            {
                                FormatItemType type;
                                if (literalType <= 0)
                                    type = FormatItemType.CompulsoryString;
                                else if (literalType == 1)
                                    type = FormatItemType.StrongOmittableString;
                                else
                                    type = FormatItemType.WeakOmittableString;
                                this.Items.Add(new FormatItem(type, buffer.ToString(1, buffer.Length - 1)));
                            }
                            break;
                    }
                }
                // Without a point, commas left at the end scale the value, so "0,," divides by
                // 1,000,000.
                if (pointState < 2)
                    this.shift -= 3 * comma;

            }

            public FormatSection Clone()
            {
                // MemberwiseClone copies the counts and flags. The item list is copied as well, so
                // edits to the clone, such as the negative sign that ParseCustomFormat inserts,
                // leave this section's items unchanged.
                FormatSection result = (FormatSection)this.MemberwiseClone();
                result.Items = new List<FormatItem>(this.Items);
                return result;
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }

        }

        /// <summary>
        /// 書式項目の種類を表す列挙型。
        /// </summary>
        enum FormatItemType
        {
            /// <summary>
            /// 必ず出力する桁。例 : "0"
            /// </summary>
            CompulsoryDigit,
            /// <summary>
            /// 値に合わせて現れる可能性がある桁。例 : "#"
            /// </summary>
            OmittableDigit,
            /// <summary>
            /// 必ず出力する小数点。例 : ".."
            /// </summary>
            CompulsoryPoint,
            /// <summary>
            /// 値に含まれる必須未満の小数値がゼロでなければ出力される小数点。 例 : "."
            /// </summary>
            OmittablePoint,
            /// <summary>
            /// パーセント記号として使われる文字。
            /// </summary>
            Percent,
            /// <summary>
            /// 指数記号と符号。
            /// </summary>
            Exponent,
            /// <summary>
            /// 必ず出力する文字列。
            /// </summary>
            CompulsoryString,
            /// <summary>
            /// 値の整数部が出力される場合、または、必須部よりも小数値の方が大きい場合に出力される文字列。
            /// </summary>
            StrongOmittableString,
            /// <summary>
            /// 値に合わせて現れる可能性のある文字列。
            /// </summary>
            WeakOmittableString,
        }

        struct FormatItem
        {
            public FormatItemType Type
            {
                get { return this.type; }
            }
            public string String
            {
                get { return this.@string; }
            }

            /// <summary>
            /// Text-carrying item types require a non-null string. The other types take null, which
            /// is what the implicit conversion below passes.
            /// </summary>
            public FormatItem(FormatItemType type, string @string)
            {
                if (@string == null)
                    switch (type)
                    {
                        case FormatItemType.CompulsoryString:
                        case FormatItemType.StrongOmittableString:
                        case FormatItemType.WeakOmittableString:
                            throw new ArgumentException(Resources.FmtErrStrUnspecified);
                    }
                this.type = type;
                this.@string = @string;
            }

            public FormatItem(FormatItemType type)
                : this(type, null)
            { }

            /// <summary>
            /// Lets Items.Add take a bare FormatItemType for items that carry no text.
            /// </summary>
            public static implicit operator FormatItem(FormatItemType type)
            {
                return new FormatItem(type);
            }


            readonly FormatItemType type;
            readonly string @string;
        }
    }
}
