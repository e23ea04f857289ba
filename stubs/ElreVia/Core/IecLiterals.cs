// Stand-in for the host's IEC 61131-3 literal handling: converters between literal text and values
// ("16#6040", "-45", "2.5", "REAL#-10", "1E3", "TRUE") and a scanner that splits text into tokens.
// A typed real literal such as "REAL#-10" is one floating point token with its sign. Text that is
// no literal makes the converters and the scanner throw a FormatException.
using System;
using System.Globalization;

namespace _3S.ElreVia.Core.LanguageModel
{
    public enum TypeClass { None, Bool, SInt, Int, DInt, LInt, USInt, UInt, UDInt, ULInt, Byte, Word, DWord, LWord, Real, LReal }

    public enum DisplayMode { Display, Collapsed_DisplayedValue }

    /// <summary>The type prefix of a typed literal; also the kind of a POU.</summary>
    public enum Operator { none, real, lreal, program, functionBlock, function }

    public enum TokenType { EOF, Integer, FloatingPoint, Boolean, Minus, BracketStr, Identifier, Symbol }

    public interface IToken
    {
        TokenType Type { get; }
    }

    public interface IScanner
    {
        void Initialize(string text);
        void GetNext(out IToken token);
        /// <summary>The magnitude of an integer token; overflow when it does not fit 64 bits.</summary>
        void GetInteger(IToken token, out ulong value, out bool negative, out Operator type, out bool overflow);
        /// <summary>The value of a floating point token with its sign; overflow when it is out of range.</summary>
        void GetReal(IToken token, out double value, out Operator type, out bool overflow);
        bool GetBoolean(IToken token);
    }

    public interface IConverterFromIEC
    {
        /// <summary>Boxes an int when the value fits one, else a long (or ulong).</summary>
        void GetInteger(string text, out object value, out TypeClass type);
        /// <summary>Boxes a double.</summary>
        void GetReal(string text, out object value, out TypeClass type);
    }

    public interface IConverterToIEC
    {
        string GetBoolean(bool value);
        string GetReal(double value, TypeClass type);
    }

    public class IecConverter : IConverterFromIEC, IConverterToIEC
    {
        private static readonly string[] IntegerTypes = { "SINT", "INT", "DINT", "LINT", "USINT", "UINT", "UDINT", "ULINT", "BYTE", "WORD", "DWORD", "LWORD" };

        public void GetInteger(string text, out object value, out TypeClass type)
        {
            string s = (text ?? "").Trim();
            type = TypeClass.None;
            int hash = s.IndexOf('#');
            if (hash > 0 && Array.IndexOf(IntegerTypes, s.Substring(0, hash).ToUpperInvariant()) >= 0)
            {
                type = (TypeClass)Enum.Parse(typeof(TypeClass), s.Substring(0, hash), true);
                s = s.Substring(hash + 1);
            }
            int pos = 0;
            bool negative = IecLiteral.ReadSign(s, ref pos);
            IecLiteral.Number number = IecLiteral.ReadNumber(s, ref pos);
            if (number.IsReal || pos != s.Length)
                throw new FormatException("Not an IEC integer literal: " + text);
            if (number.Overflow || (negative && number.Integer > (ulong)long.MaxValue + 1))
                throw new OverflowException("IEC integer literal out of range: " + text);
            if (!negative && number.Integer > long.MaxValue)
                value = number.Integer;
            else
            {
                long signed = negative ? (long)(0 - number.Integer) : (long)number.Integer;
                value = signed >= int.MinValue && signed <= int.MaxValue ? (object)(int)signed : signed;
            }
            if (type == TypeClass.None)
                type = value is int ? TypeClass.DInt : value is long ? TypeClass.LInt : TypeClass.ULInt;
        }

        public void GetReal(string text, out object value, out TypeClass type)
        {
            string s = (text ?? "").Trim();
            type = TypeClass.LReal;
            if (s.StartsWith("REAL#", StringComparison.OrdinalIgnoreCase))
            {
                type = TypeClass.Real;
                s = s.Substring(5);
            }
            else if (s.StartsWith("LREAL#", StringComparison.OrdinalIgnoreCase))
                s = s.Substring(6);
            int pos = 0;
            bool negative = IecLiteral.ReadSign(s, ref pos);
            IecLiteral.Number number = IecLiteral.ReadNumber(s, ref pos);
            if (pos != s.Length)
                throw new FormatException("Not an IEC real literal: " + text);
            if (number.Overflow)
                throw new OverflowException("IEC real literal out of range: " + text);
            value = negative ? -number.Real : number.Real;
        }

        public string GetBoolean(bool value) { return value ? "TRUE" : "FALSE"; }

        /// <summary>A plain literal with a decimal point, e.g. 0.35 or 2.0.</summary>
        public string GetReal(double value, TypeClass type)
        {
            string s = value.ToString("R", CultureInfo.InvariantCulture);
            return s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? s + ".0" : s;
        }
    }

    public class Scanner : IScanner
    {
        private string _text = "";
        private int _pos;

        private class Token : IToken
        {
            public TokenType Type { get; set; }
            public string Text { get; set; }
            public IecLiteral.Number Number { get; set; }
            public bool Negative { get; set; }
            public Operator Prefix { get; set; }
        }

        public void Initialize(string text)
        {
            _text = text ?? "";
            _pos = 0;
        }

        public void GetNext(out IToken token)
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                _pos++;
            int start = _pos;
            if (_pos >= _text.Length)
            {
                token = new Token { Type = TokenType.EOF, Text = "" };
                return;
            }
            char c = _text[_pos];
            if (char.IsDigit(c))
            {
                IecLiteral.Number number = IecLiteral.ReadNumber(_text, ref _pos);
                token = new Token { Type = number.IsReal ? TokenType.FloatingPoint : TokenType.Integer, Number = number, Text = _text.Substring(start, _pos - start) };
            }
            else if (char.IsLetter(c) || c == '_')
            {
                while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_'))
                    _pos++;
                string word = _text.Substring(start, _pos - start).ToUpperInvariant();
                if (_pos < _text.Length && _text[_pos] == '#')
                {
                    // A typed real literal: REAL# or LREAL#, then an optional sign and a number.
                    if (word != "REAL" && word != "LREAL")
                        throw new FormatException("Unknown literal type " + word + " at " + start);
                    _pos++;
                    bool negative = IecLiteral.ReadSign(_text, ref _pos);
                    IecLiteral.Number number = IecLiteral.ReadNumber(_text, ref _pos);
                    token = new Token { Type = TokenType.FloatingPoint, Number = number, Negative = negative, Prefix = word == "REAL" ? Operator.real : Operator.lreal, Text = _text.Substring(start, _pos - start) };
                }
                else if (word == "TRUE" || word == "FALSE")
                    token = new Token { Type = TokenType.Boolean, Text = word };
                else
                    token = new Token { Type = TokenType.Identifier, Text = word };
            }
            else if (c == '\'' || c == '"')
            {
                int end = _text.IndexOf(c, _pos + 1);
                if (end < 0)
                    throw new FormatException("Unterminated string at " + start);
                _pos = end + 1;
                token = new Token { Type = TokenType.BracketStr, Text = _text.Substring(start, _pos - start) };
            }
            else
            {
                _pos++;
                token = new Token { Type = c == '-' ? TokenType.Minus : TokenType.Symbol, Text = c.ToString() };
            }
        }

        public void GetInteger(IToken token, out ulong value, out bool negative, out Operator type, out bool overflow)
        {
            Token t = Expect(token, TokenType.Integer);
            value = t.Number.Integer;
            negative = t.Negative;
            type = t.Prefix;
            overflow = t.Number.Overflow;
        }

        public void GetReal(IToken token, out double value, out Operator type, out bool overflow)
        {
            Token t = Expect(token, TokenType.FloatingPoint);
            value = t.Negative ? -t.Number.Real : t.Number.Real;
            type = t.Prefix;
            overflow = t.Number.Overflow;
        }

        public bool GetBoolean(IToken token) { return Expect(token, TokenType.Boolean).Text == "TRUE"; }

        private static Token Expect(IToken token, TokenType type)
        {
            Token t = token as Token;
            if (t == null || t.Type != type)
                throw new ArgumentException("Not a token of type " + type);
            return t;
        }
    }

    /// <summary>Reads IEC numbers: decimal with '_' separators, fraction and exponent, or based (2#, 8#, 16#).</summary>
    public static class IecLiteral
    {
        public struct Number
        {
            public bool IsReal;
            public ulong Integer;
            public double Real;
            public bool Overflow;
        }

        public static bool ReadSign(string s, ref int pos)
        {
            if (pos < s.Length && (s[pos] == '-' || s[pos] == '+'))
                return s[pos++] == '-';
            return false;
        }

        /// <summary>Reads the number at pos; throws when none starts there or letters follow it directly.</summary>
        public static Number ReadNumber(string s, ref int pos)
        {
            Number number = new Number();
            string digits = ReadDigits(s, ref pos, 10);
            if (digits.Length == 0)
                throw new FormatException("Number expected at " + pos + " in '" + s + "'");
            if (pos < s.Length && s[pos] == '#')
            {
                int radix = int.Parse(digits);
                if (radix != 2 && radix != 8 && radix != 16)
                    throw new FormatException("Base " + radix + " in '" + s + "'");
                pos++;
                digits = ReadDigits(s, ref pos, radix);
                if (digits.Length == 0)
                    throw new FormatException("Digits expected after " + radix + "# in '" + s + "'");
                number.Overflow = !ToUInt64(digits, radix, out number.Integer);
            }
            else
            {
                string text = digits;
                if (pos + 1 < s.Length && s[pos] == '.' && char.IsDigit(s[pos + 1]))
                {
                    pos++;
                    text += "." + ReadDigits(s, ref pos, 10);
                    number.IsReal = true;
                }
                if (pos < s.Length && (s[pos] == 'E' || s[pos] == 'e'))
                {
                    pos++;
                    string sign = pos < s.Length && (s[pos] == '-' || s[pos] == '+') ? s[pos++].ToString() : "";
                    string exponent = ReadDigits(s, ref pos, 10);
                    if (exponent.Length == 0)
                        throw new FormatException("Exponent expected in '" + s + "'");
                    text += "E" + sign + exponent;
                    number.IsReal = true;
                }
                if (number.IsReal)
                {
                    number.Real = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                    number.Overflow = double.IsInfinity(number.Real);
                }
                else
                {
                    number.Overflow = !ToUInt64(text, 10, out number.Integer);
                    number.Real = double.Parse(text, CultureInfo.InvariantCulture);
                }
            }
            if (!number.IsReal)
                number.Real = number.Overflow ? double.PositiveInfinity : number.Integer;
            if (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_' || s[pos] == '.' || s[pos] == '#'))
                throw new FormatException("Malformed number in '" + s + "'");
            return number;
        }

        private static string ReadDigits(string s, ref int pos, int radix)
        {
            string digits = "";
            while (pos < s.Length && (DigitValue(s[pos]) < radix || (s[pos] == '_' && digits.Length > 0)))
            {
                if (s[pos] != '_')
                    digits += s[pos];
                pos++;
            }
            return digits;
        }

        private static int DigitValue(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            return int.MaxValue;
        }

        private static bool ToUInt64(string digits, int radix, out ulong value)
        {
            value = 0;
            try
            {
                foreach (char c in digits)
                    value = checked(value * (ulong)radix + (ulong)DigitValue(c));
                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }
    }
}
