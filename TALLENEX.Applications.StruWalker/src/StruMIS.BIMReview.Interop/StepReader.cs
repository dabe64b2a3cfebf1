/*
 * Parses the clear-text encoding of a STEP file into a StepFile whose values are the small classes
 * above. Read makes a fresh StepReader for one pass: ReadFile handles the sections, ReadInstance
 * each #n= record, and ReadArgumentList and ReadParameter recurse into nested lists and typed
 * values. Only Read moves forward, so Peek and Read work at character level and the Significant
 * variants first skip white space and comments. Every syntax error becomes a FormatException that
 * carries the line count kept in mLine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace StruMIS.BIMReview.Interop
{
    /// <summary>
    /// A reference to another instance of the same file, written #n.
    /// </summary>
    public sealed class StepReference
    {
        public StepReference(int number) { Number = number; }
        public int Number { get; private set; }
    }

    /// <summary>
    /// An enumeration value, written .NAME. (booleans and logicals are .T., .F. and .U.).
    /// </summary>
    public sealed class StepEnumeration
    {
        public StepEnumeration(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// A value given with its type, written TYPENAME(value), as a select of defined types needs.
    /// </summary>
    public sealed class StepTypedValue
    {
        public StepTypedValue(string typeName, List<object> arguments) { TypeName = typeName; Arguments = arguments; }
        public string TypeName { get; private set; }
        public List<object> Arguments { get; private set; }
    }

    /// <summary>
    /// A value that the supertype derives, written *.
    /// </summary>
    public sealed class StepDerived
    {
        /// <summary>
        /// The constructor is private, so this is the only instance; callers recognise a derived
        /// value by testing for the type.
        /// </summary>
        public static readonly StepDerived Value = new StepDerived();
        private StepDerived() { }
    }

    /// <summary>
    /// One record of the file: a header entity or an entity instance. A complex instance,
    /// #n=(A(...)B(...)), keeps its partial records in Parts and has no TypeName of its own.
    /// Arguments hold null for $, StepDerived for *, long, double, string, StepEnumeration,
    /// StepReference, StepTypedValue and List&lt;object&gt; for a list.
    /// </summary>
    public sealed class StepInstance
    {
        /// <summary>
        /// Stays 0 for header records, which ReadFile creates without a number; each part of a
        /// complex instance repeats the number of its whole.
        /// </summary>
        public int Number { get; internal set; }
        public string TypeName { get; internal set; }
        public List<object> Arguments { get; internal set; }
        /// <summary>
        /// Null for header records and simple instances. For a complex instance it is set, TypeName
        /// stays null and Arguments is an empty list, so IfcFile's constructor skips such
        /// instances.
        /// </summary>
        public List<StepInstance> Parts { get; internal set; }
    }

    /// <summary>
    /// The content of a STEP physical file (ISO 10303-21): its header records and its entity
    /// instances in the order of the file.
    /// </summary>
    public sealed class StepFile
    {
        internal StepFile()
        {
            Header = new List<StepInstance>();
            Instances = new List<StepInstance>();
        }

        public List<StepInstance> Header { get; private set; }
        public List<StepInstance> Instances { get; private set; }

        /// <summary>
        /// The schema names of the FILE_SCHEMA header record, e.g. "IFC2X3".
        /// </summary>
        public List<string> Schemas
        {
            // Builds a new list on each call from every FILE_SCHEMA record and skips members that
            // are not strings. A header without FILE_SCHEMA gives an empty list.
            get
            {
                var schemas = new List<string>();
                foreach (var record in Header)
                {
                    if (record.TypeName == "FILE_SCHEMA" && record.Arguments.Count > 0 && record.Arguments[0] is List<object>)
                    {
                        foreach (var name in (List<object>)record.Arguments[0])
                            if (name is string)
                                schemas.Add((string)name);
                    }
                }
                return schemas;
            }
        }
    }

    /// <summary>
    /// Reads a STEP physical file (ISO 10303-21, clear text encoding).
    /// </summary>
    public sealed class StepReader
    {
        private readonly TextReader mReader;
        /// <summary>
        /// Counts '\n' characters consumed through Read, starting at 1, and is used only in error
        /// messages.
        /// </summary>
        private int mLine = 1;

        private StepReader(TextReader reader)
        {
            mReader = reader;
        }

        /// <summary>
        /// Reads from the reader's current position through END-ISO-10303-21 and leaves the reader
        /// open.
        /// </summary>
        public static StepFile Read(TextReader reader)
        {
            return new StepReader(reader).ReadFile();
        }

        #region Sections

        private StepFile ReadFile()
        {
            var file = new StepFile();
            // The opening token, HEADER and their semicolons must come in this order; anything
            // else throws at once.
            ExpectKeyword("ISO-10303-21");
            Expect(';');
            ExpectKeyword("HEADER");
            Expect(';');
            string keyword;
            // ReadKeyword upper-cases, so "endsec" also ends the header. Each record, such as
            // FILE_SCHEMA(('IFC2X3')), keeps its upper-cased name and its arguments.
            while ((keyword = ReadKeyword()) != "ENDSEC")
            {
                file.Header.Add(new StepInstance { TypeName = keyword, Arguments = ReadArgumentList() });
                Expect(';');
            }
            // The semicolon after ENDSEC.
            Expect(';');
            // Any number of DATA sections follow, each optionally with its own parameters.
            while ((keyword = ReadKeyword()) == "DATA")
            {
                // Section parameters are read only to move past them and are discarded.
                if (PeekSignificant() == '(')
                    ReadArgumentList();
                Expect(';');
                // Instances are read while the next significant character is '#'; anything else
                // must then be ENDSEC.
                while (PeekSignificant() == '#')
                    file.Instances.Add(ReadInstance());
                ExpectKeyword("ENDSEC");
                Expect(';');
            }
            // With no DATA section, this is the keyword that follows the header's ENDSEC.
            if (keyword != "END-ISO-10303-21")
                throw Error("END-ISO-10303-21 expected, found " + keyword);
            return file;
        }

        private StepInstance ReadInstance()
        {
            Expect('#');
            var instance = new StepInstance { Number = ReadInteger() };
            Expect('=');
            // A complex instance such as #5=(A()B(1)) is a parenthesised run of keyword records
            // with no separators between them.
            if (PeekSignificant() == '(')
            {
                // complex entity instance: a list of partial records
                Read();
                instance.Parts = new List<StepInstance>();
                // At end of file Peek returns -1 rather than ')', and ReadKeyword then throws
                // "keyword expected", so the loop cannot run on without end.
                while (PeekSignificant() != ')')
                {
                    var keyword = ReadKeyword();
                    instance.Parts.Add(new StepInstance { Number = instance.Number, TypeName = keyword, Arguments = ReadArgumentList() });
                }
                Read();
                // An empty list rather than null, so consumers can index Arguments without a null
                // check.
                instance.Arguments = new List<object>();
            }
            else
            {
                instance.TypeName = ReadKeyword();
                instance.Arguments = ReadArgumentList();
            }
            Expect(';');
            return instance;
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Example: (1,#2,$,(3.)) gives [1L, StepReference(2), null, List [3.0]]; nested
        /// parentheses become nested List&lt;object&gt;.
        /// </summary>
        private List<object> ReadArgumentList()
        {
            var list = new List<object>();
            Expect('(');
            // Only a list that is entirely empty returns here; otherwise a value must come before
            // every comma, so "(,)" fails in ReadParameter.
            if (PeekSignificant() == ')')
            {
                Read();
                return list;
            }
            while (true)
            {
                list.Add(ReadParameter());
                var c = ReadSignificant();
                if (c == ')')
                    return list;
                if (c != ',')
                    throw Error("',' or ')' expected, found '" + (char)c + "'");
            }
        }

        private object ReadParameter()
        {
            // Dispatches on the first significant character, which is peeked and not consumed for
            // strings, binaries, enumerations, lists and numbers, since their readers consume it
            // themselves.
            var c = PeekSignificant();
            switch (c)
            {
                case '$':
                    Read();
                    return null;
                case '*':
                    Read();
                    return StepDerived.Value;
                case '#':
                    Read();
                    return new StepReference(ReadInteger());
                case '\'':
                    return ReadString();
                case '"':
                    return ReadBinary();
                case '.':
                    return ReadEnumeration();
                case '(':
                    return ReadArgumentList();
            }
            // A value that starts with '.' has already been taken as an enumeration, so a real
            // must start with a digit or a sign here.
            if (c == '-' || c == '+' || char.IsDigit((char)c))
                return ReadNumber();
            // Example: IFCLABEL('x') gives StepTypedValue("IFCLABEL", ["x"]), with the type name
            // upper-cased.
            if (IsKeywordStart(c))
            {
                var typeName = ReadKeyword();
                return new StepTypedValue(typeName, ReadArgumentList());
            }
            throw Error("unexpected character '" + (char)c + "'");
        }

        /// <summary>
        /// Reads sign, digits, point and exponent without skipping white space, which
        /// ReadParameter's peek has already done. A point or exponent makes a double; otherwise a
        /// long, so "12" gives 12L and "-1.E3" gives -1000.0. A lone sign leaves "-", which
        /// long.Parse refuses with a FormatException.
        /// </summary>
        private object ReadNumber()
        {
            var sb = new StringBuilder();
            bool isReal = false;
            int c = Peek();
            if (c == '-' || c == '+')
                sb.Append((char)Read());
            while (true)
            {
                c = Peek();
                if (char.IsDigit((char)c))
                    sb.Append((char)Read());
                else if (c == '.')
                {
                    isReal = true;
                    sb.Append((char)Read());
                }
                else if (c == 'E' || c == 'e')
                {
                    isReal = true;
                    sb.Append((char)Read());
                    c = Peek();
                    if (c == '-' || c == '+')
                        sb.Append((char)Read());
                }
                else
                    break;
            }
            var text = sb.ToString();
            if (isReal)
            {
                // "1." and "1.E3" are valid STEP reals; .NET needs a digit after the point.
                text = text.Replace(".E", ".0E").Replace(".e", ".0e");
                // After the exponent case is handled, only a bare trailing point remains: "5."
                // becomes "5.0".
                if (text.EndsWith("."))
                    text += "0";
                return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return long.Parse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unsigned digits only, as instance numbers take; "#-3" or "#x" throws "instance number
        /// expected". White space after '#' is allowed.
        /// </summary>
        private int ReadInteger()
        {
            var sb = new StringBuilder();
            SkipWhitespace();
            while (char.IsDigit((char)Peek()))
                sb.Append((char)Read());
            if (sb.Length == 0)
                throw Error("instance number expected");
            return int.Parse(sb.ToString(), CultureInfo.InvariantCulture);
        }

        private StepEnumeration ReadEnumeration()
        {
            // Consumes the opening point and reads up to the next one, so .T. gives Name "T".
            // Unlike keywords, the name keeps its case.
            Read();
            var sb = new StringBuilder();
            int c;
            while ((c = Read()) != '.')
            {
                if (c < 0)
                    throw Error("unterminated enumeration");
                sb.Append((char)c);
            }
            return new StepEnumeration(sb.ToString());
        }

        private string ReadBinary()
        {
            // The text between the double quotes is returned as it stands, without any decoding.
            Read();
            var sb = new StringBuilder();
            int c;
            while ((c = Read()) != '"')
            {
                if (c < 0)
                    throw Error("unterminated binary");
                sb.Append((char)c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads a string literal and decodes its control directives: '' is a quote, \\ a
        /// backslash, \S\c the upper half of ISO 8859-1, \X\hh one 8-bit code, \X2\...\X0\ UCS-2
        /// and \X4\...\X0\ UCS-4 hex groups; \Px\ code page switches are dropped.
        /// </summary>
        private string ReadString()
        {
            // Consumes the opening quote.
            Read();
            var raw = new StringBuilder();
            while (true)
            {
                int c = Read();
                if (c < 0)
                    throw Error("unterminated string");
                if (c == '\'')
                {
                    // A doubled quote stands for one quote and does not end the literal: 'it''s'
                    // gives it's. This is resolved here, before Decode runs.
                    if (Peek() == '\'')
                    {
                        Read();
                        raw.Append('\'');
                        continue;
                    }
                    break;
                }
                // Line breaks inside the literal are dropped, so a string wrapped over several
                // lines is joined.
                if (c != '\r' && c != '\n')
                    raw.Append((char)c);
            }
            return Decode(raw.ToString());
        }

        /// <summary>
        /// Walks s with index i. Each directive appends its decoded text and advances i past
        /// itself. A backslash that starts no known directive is kept as it is.
        /// </summary>
        internal static string Decode(string s)
        {
            // Without a backslash there is nothing to decode, so the input is returned unchanged.
            if (s.IndexOf('\\') < 0)
                return s;
            var sb = new StringBuilder();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (c != '\\')
                {
                    sb.Append(c);
                    i++;
                    continue;
                }
                if (Follows(s, i, "\\\\"))
                {
                    sb.Append('\\');
                    i += 2;
                }
                else if (Follows(s, i, "\\S\\") && i + 3 < s.Length)
                {
                    // Adds 128 to the code of the next character: \S\D gives 68 + 128 = 196, which
                    // is 'Ä'.
                    sb.Append((char)(s[i + 3] + 128));
                    i += 4;
                }
                else if (Follows(s, i, "\\X\\") && i + 4 < s.Length)
                {
                    // Two hex digits form one code: \X\E9 gives 233, which is 'é'. A non-hex digit
                    // makes Convert.ToInt32 throw a FormatException.
                    sb.Append((char)Convert.ToInt32(s.Substring(i + 3, 2), 16));
                    i += 5;
                }
                else if (Follows(s, i, "\\X2\\") || Follows(s, i, "\\X4\\"))
                {
                    // Groups are 4 hex digits for \X2\ and 8 for \X4\, read up to \X0\:
                    // \X2\00E90041\X0\ gives "éA". A trailing group shorter than the width is
                    // dropped by the loop test.
                    int width = s[i + 2] == '2' ? 4 : 8;
                    int end = s.IndexOf("\\X0\\", i + 4, StringComparison.Ordinal);
                    if (end < 0)
                        end = s.Length;
                    for (int j = i + 4; j + width <= end; j += width)
                        sb.Append(char.ConvertFromUtf32(Convert.ToInt32(s.Substring(j, width), 16)));
                    // Without a \X0\ terminator, end is s.Length and Math.Min keeps i inside the
                    // string.
                    i = Math.Min(end + 4, s.Length);
                }
                else if (i + 3 < s.Length && s[i + 1] == 'P' && s[i + 3] == '\\')
                    i += 4;
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }

        private static bool Follows(string s, int index, string text)
        {
            return string.CompareOrdinal(s, index, text, 0, text.Length) == 0;
        }

        #endregion

        #region Characters

        private static bool IsKeywordStart(int c)
        {
            // Letters, underscore and '!' may start a keyword; ReadKeyword also accepts digits and
            // '-' after the first character, which END-ISO-10303-21 needs.
            return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_' || c == '!';
        }

        private string ReadKeyword()
        {
            SkipWhitespace();
            var sb = new StringBuilder();
            if (!IsKeywordStart(Peek()))
                throw Error("keyword expected");
            while (true)
            {
                int c = Peek();
                if (IsKeywordStart(c) || char.IsDigit((char)c) || c == '-')
                    sb.Append((char)Read());
                else
                    break;
            }
            // Upper-casing makes every keyword comparison case-insensitive, including ReadFile's
            // checks and the "FILE_SCHEMA" test in StepFile.Schemas.
            return sb.ToString().ToUpperInvariant();
        }

        private void ExpectKeyword(string keyword)
        {
            var found = ReadKeyword();
            if (found != keyword)
                throw Error(keyword + " expected, found " + found);
        }

        private void Expect(char expected)
        {
            // White space and comments are skipped first; -1 is reported as end of file.
            int c = ReadSignificant();
            if (c != expected)
                throw Error("'" + expected + "' expected, found " + (c < 0 ? "end of file" : "'" + (char)c + "'"));
        }

        private int Peek()
        {
            // Returns -1 at the end of the text; the parsers treat that value as the end.
            return mReader.Peek();
        }

        private int Read()
        {
            // Only Read advances mLine, so a newline that is peeked first is still counted exactly
            // once.
            int c = mReader.Read();
            if (c == '\n')
                mLine++;
            return c;
        }

        private int PeekSignificant()
        {
            SkipWhitespace();
            return Peek();
        }

        private int ReadSignificant()
        {
            SkipWhitespace();
            return Read();
        }

        /// <summary>
        /// Skips white space and /* comments */.
        /// </summary>
        private void SkipWhitespace()
        {
            while (true)
            {
                int c = Peek();
                if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
                {
                    Read();
                    continue;
                }
                // A '/' here must open a comment; a lone '/' is a syntax error.
                if (c == '/')
                {
                    Read();
                    if (Peek() != '*')
                        throw Error("'*' expected after '/'");
                    Read();
                    int previous = 0;
                    while ((c = Read()) >= 0 && !(previous == '*' && c == '/'))
                        previous = c;
                    continue;
                }
                return;
            }
        }

        private FormatException Error(string message)
        {
            // Returns the exception rather than throwing it, so callers write "throw Error(...)".
            // The line number is that of the current position.
            return new FormatException(string.Format(CultureInfo.InvariantCulture, "STEP file, line {0}: {1}", mLine, message));
        }

        #endregion
    }
}
