/*
 * Parses a VRML 2.0 text file into a tree of VrmlNode objects, keeping top-level nodes in Nodes
 * and DEF-named nodes in a lookup that USE reads. ReadVrmlFile checks the header, then a set of
 * recursive Parse methods consumes tokens from mCurrentLine, the unconsumed rest of the line being
 * read. ExtractSubstring is the common consuming step: it drops a token and the separators after
 * it, and loads the next non-blank, non-comment line once the current one is used up, so each
 * Parse method only inspects mCurrentLine[0] or the next word. PROTO bodies, ROUTEs and Script
 * declarations are checked for syntax but not stored in Nodes or in any element. Syntax errors are
 * raised as VrmlParseException and rewrapped with the file name and line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Exception type with the usual parameterless, message and message-plus-inner constructors.
    /// </summary>
    public class VrmlException : Exception
    {
        public VrmlException()
        {

        }
        public VrmlException( string message )
            : base( message )
        {
        }
        public VrmlException( string message, Exception inner )
            : base( message, inner )
        {
        }
    }

    /// <summary>
    /// Exception type with the usual parameterless, message and message-plus-inner constructors.
    /// </summary>
    public class HtmlParseException : Exception
    {
        public HtmlParseException()
        {

        }
        public HtmlParseException( string message )
            : base( message )
        {
        }
        public HtmlParseException( string message, Exception inner )
            : base( message, inner )
        {
        }
    }

    /// <summary>
    /// Keeps parse state in fields between calls, so one instance parses one file at a time; each
    /// ReadVrmlFile resets the node list and DEF table first.
    /// </summary>
    public class VrmlParser
    {
        /// <summary>
        /// Open only during ReadVrmlFile and closed in its finally block; ParseFieldStringValue
        /// also reads raw lines from it directly.
        /// </summary>
        StreamReader mStream;
        /// <summary>
        /// Counts every line read, including blank and comment lines skipped by GoToNextLine, so
        /// error messages point at the physical line.
        /// </summary>
        int mCurrentLineNumber;
        /// <summary>
        /// Between tokens this holds the unconsumed remainder of the current line with leading
        /// separators removed; it is empty or a comment only once the stream has no further content
        /// lines.
        /// </summary>
        string mCurrentLine;

        /// <summary>
        /// The first word after the version in the header line, e.g. "utf8" for "#VRML V2.0 utf8".
        /// </summary>
        string mEncoding;

        /// <summary>
        /// Characters that cannot start an id: digits, control characters and space, DEL, and the
        /// listed punctuation including '+' and '-'.
        /// </summary>
        static List<char> mExcludedFirstChars;
        /// <summary>
        /// Characters that end an id once started; unlike the first-character set it allows digits,
        /// '+' and '-', so "Box2" or "a-b" read as single ids.
        /// </summary>
        static List<char> mExcludedRestChars;

        /// <summary>
        /// Separators skipped after each token; commas count as whitespace, so "1, 2, 3" reads the
        /// same as "1 2 3".
        /// </summary>
        static char[] mWhiteSpaceCharacters;
        /// <summary>
        /// Characters that end a word; brackets and braces are included so "Group{" yields the word
        /// "Group" and leaves "{" as the next token.
        /// </summary>
        static char[] mDelimiterCharacters;

        static  VrmlParser()
        {
            mExcludedFirstChars = new List<char>();
            mExcludedRestChars = new List<char>();

            // Digits are barred only as a first character, so a number is never taken for an id
            // while ids may still contain digits.
            for ( int i = '0'; i <= '9'; i++ )
            {
                mExcludedFirstChars.Add( ( char )i );
            }

            // Covers all control characters and space up to 0x20, which are barred anywhere in an
            // id.
            for ( int i = 0; i <= ' '; i++ )
            {
                mExcludedFirstChars.Add( ( char )i );
                mExcludedRestChars.Add( ( char )i );
            }

            mExcludedFirstChars.AddRange( new char[] { '"', '#', '\'', '+', ',', '-', '.', '[', '\\', ']', '{', '}', '\x7F' } );
            mExcludedRestChars.AddRange( new char[] { '"', '#', '\'', ',', '.', '[', '\\', ']', '{', '}', '\x7F' } );

            mWhiteSpaceCharacters = new char[] { '\r', '\n', ' ', '\t', ',' };
            mDelimiterCharacters = new char[] { '\r', '\n', ' ', '\t', ',', '[', ']', '{', '}' };
        }

        public VrmlParser()
        {
        }

        /// <summary>
        /// Top-level nodes in file order; nodes inside fields or PROTO bodies are not added here.
        /// </summary>
        List<VrmlNode> mNodes = new List<VrmlNode>();
        /// <summary>
        /// Maps DEF names to nodes, filled by ParseNodeStatement anywhere in the file, including
        /// inside PROTO bodies; a later DEF with the same name replaces the entry.
        /// </summary>
        Dictionary<string, VrmlNode> mDefinedNodes = new Dictionary<string, VrmlNode>();
        /// <summary>
        /// AsReadOnly wraps the live list, so a collection held by a caller reflects the clearing
        /// done by the next ReadVrmlFile.
        /// </summary>
        public ReadOnlyCollection<VrmlNode> Nodes
        {
            get{ return mNodes.AsReadOnly(); }
        }

        /// <summary>
        /// Parses the whole file into Nodes, clearing any previous result first.
        /// </summary>
        public void ReadVrmlFile( string filename )
        {
            mNodes.Clear();
            mDefinedNodes.Clear();
            mCurrentLineNumber = 0;

            // Opened before the try, so if opening fails there is no stream for the finally block
            // to close.
            mStream = File.OpenText( filename );

            try
            {
                // GoToNextLine at the end of ParseHeader leaves the first statement in
                // mCurrentLine; the loop below ends when only an empty line or a trailing comment
                // line remains at end of stream.
                ParseHeader();

                // The line already read may hold a statement even once the stream is at its end.
                while ( mCurrentLine.Length != 0 && mCurrentLine[0] != '#' )
                {
                    // Each statement consumes its tokens through ExtractSubstring, which is what
                    // moves this loop forward.
                    ParseStatement();
                }
            }
            catch ( VrmlParseException e )
            {
                // Only VrmlParseException is wrapped, adding the file name, line number and the
                // unconsumed rest of the line; NotSupportedException from EXTERNPROTO and I/O
                // errors pass through unchanged.
                throw new VrmlParseException( string.Format( "Error parsing VRML file {0} on line {1} (\"{2}\")",
                    filename, mCurrentLineNumber, mCurrentLine ), e );
            }
            finally
            {
                // Runs whether parsing finished or threw.
                mStream.Close();
            }
        }

        // Line number bookkeeping methods

        // First line

        void ParseHeader()
        {
            // The header is read raw rather than through GoToNextLine because it starts with '#'
            // and would otherwise be skipped as a comment.
            mCurrentLineNumber++;
            mCurrentLine = mStream.ReadLine();

            if ( !mCurrentLine.StartsWith( "#VRML V2.0" ) )
            {
                throw new VrmlParseException( "Error parsing VRML header" );
            }

            // Removes "#VRML V2.0" and the single space after it, 11 characters, leaving the
            // encoding word at the start.
            mCurrentLine = mCurrentLine.Remove( 0, 11 );

            // Parse the character encoding of the file
            mEncoding = mCurrentLine.Substring( 0, NextWordLength() );

            // Moves on to the first content line, as nothing else on the header line is parsed.
            GoToNextLine();
        }

        void GoToNextLine()
        {
            // Cleared first so that if the stream is already at its end the line reads as empty,
            // which stops the loop in ReadVrmlFile.
            mCurrentLine = string.Empty;

            while ( !mStream.EndOfStream )
            {
                mCurrentLineNumber++;
                mCurrentLine = mStream.ReadLine();
                // Trimmed so indentation does not hide a leading '#' and the first token sits at
                // index 0.
                mCurrentLine = mCurrentLine.Trim();

                // Only stop when a non-empty, non-comment line is encountered
                if ( mCurrentLine.Length != 0 && mCurrentLine[0] != '#' )
                {
                    // If the stream ends before such a line, mCurrentLine keeps the last line
                    // read, which may be empty or a comment.
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first length characters and consumes them with the separators after them;
        /// when the rest of the line is empty or starts with '#', the next content line is loaded,
        /// which is also how a trailing comment after a token is skipped.
        /// </summary>
        string ExtractSubstring( int length )
        {
            string result = mCurrentLine.Substring( 0, length );
            mCurrentLine = mCurrentLine.Remove( 0, length ).TrimStart( mWhiteSpaceCharacters );

            if ( mCurrentLine.Length == 0 || mCurrentLine[0] == '#' )
            {
                GoToNextLine();
            }

            return result;
        }

        /// <summary>
        /// Looks at the first length characters without consuming anything.
        /// </summary>
        string PeekSubstring( int length )
        {
            return mCurrentLine.Substring( 0, length );
        }

        /// <summary>
        /// Length of the word at the start of mCurrentLine, up to the first delimiter: 8 for
        /// "Material{", and 0 for "{ children" because the line starts with a delimiter.
        /// </summary>
        int NextWordLength()
        {
            // Find the first occurrence of a delimiter

            int index = mCurrentLine.IndexOfAny( mDelimiterCharacters );

            if ( index != -1 )
            {
                return index;
            }

            // No delimiter found, so it extends to the end of the line
            return mCurrentLine.Length;
        }

        string PeekNextWord()
        {
            return PeekSubstring( NextWordLength() );
        }

        /// <summary>
        /// Consumes the next word only on an exact match; the length check makes "DEFAULT" fail for
        /// "DEF" even though it starts with it.
        /// </summary>
        bool NextWordEquals( string word )
        {
            int wordLength = NextWordLength();

            if ( wordLength == word.Length && PeekSubstring( wordLength ) == word )
            {
                ExtractSubstring( wordLength );
                return true;
            }

            return false;
        }

        string ExtractNextWord()
        {
            return ExtractSubstring( NextWordLength() );
        }

        /// <summary>
        /// Only plain, DEF and USE nodes are added to Nodes; PROTO and ROUTE statements are parsed
        /// and not stored.
        /// </summary>
        void ParseStatement()
        {
            if ( NextWordEquals( "PROTO") )
            {
                ParseProto();
                return;
            }

            if ( NextWordEquals( "EXTERNPROTO" ) )
            {
                ParseExternProto();
                return;
            }

            if ( NextWordEquals( "ROUTE" ) )
            {
                ParseRouteStatement();
                return;
            }

            mNodes.Add( ParseNodeStatement() );
        }

        VrmlNode ParseNodeStatement()
        {
            VrmlNode node;

            if ( NextWordEquals( "USE" ) )
            {
                // USE
                string nodeName = ParseNodeNameId();
                try
                {
                    // USE returns the same VrmlNode instance as its DEF, so one node can appear at
                    // several places in the tree.
                    node = mDefinedNodes[nodeName];
                }
                catch ( KeyNotFoundException e )
                {
                    throw new VrmlParseException( string.Format( "Node with name {0} not found", nodeName ), e );
                }
            }
            else if ( NextWordEquals( "DEF" ) )
            {
                // DEF
                node = new VrmlNode();
                node.NodeName = ParseNodeNameId();

                ParseNode( node );

                // Registered only after its body is parsed, so a USE of this name inside its own
                // body finds an earlier DEF of that name or fails.
                mDefinedNodes[node.NodeName] = node;
            }
            else
            {
                // Node
                node = new VrmlNode();
                ParseNode( node );
            }

            return node;
        }

        /// <summary>
        /// Like ParseNodeStatement without USE; a DEF name here is set on the node but not entered
        /// into mDefinedNodes.
        /// </summary>
        VrmlNode ParseRootNodeStatement()
        {
            VrmlNode node = new VrmlNode();

            // DEF
            if ( NextWordEquals( "DEF" ) )
            {
                node.NodeName = ParseNodeNameId();

                ParseNode( node );
            }
            else
            {
                ParseNode( node );
            }

            return node;
        }

        /// <summary>
        /// Consumes any run of PROTO and EXTERNPROTO statements and stops at the first other word,
        /// leaving it unconsumed.
        /// </summary>
        void ParseProtoStatements()
        {
            for ( ; ; )
            {
                if ( NextWordEquals( "PROTO" ) )
                {
                    ParseProto();
                }
                else if ( NextWordEquals( "EXTERNPROTO" ) )
                {
                    ParseExternProto();
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads PROTO name [ interface ] { body }; the name and declarations are read and
        /// discarded.
        /// </summary>
        void ParseProto()
        {
            ParseNodeTypeId();

            ParseInterfaceDeclarations();

            ParseProtoBody();
        }

        void ParseProtoBody()
        {
            // ExtractSubstring(1) takes one character, so "{" is accepted whether or not a space
            // follows it.
            if ( ExtractSubstring( 1 ) != "{" )
            {
                throw new VrmlParseException( "Error parsing proto body" );
            }

            ParseProtoStatements();
            // The root node is required by the grammar, but the returned node is not kept.
            ParseRootNodeStatement();

            // Remaining statements are parsed like ParseStatement, but their nodes are not added
            // to the top-level Nodes list, like the root node.
            for ( ; ; )
            {
                // Checked before the keywords, since '}' would otherwise reach ParseNodeStatement
                // and fail in ParseId.
                if ( mCurrentLine[0] == '}' )
                {
                    ExtractSubstring( 1 );
                    break;
                }
                else if ( NextWordEquals( "PROTO" ) )
                {
                    ParseProto();
                }
                else if ( NextWordEquals( "EXTERNPROTO" ) )
                {
                    ParseExternProto();
                }
                else if ( NextWordEquals( "ROUTE" ) )
                {
                    ParseRouteStatement();
                }
                else
                {
                    ParseNodeStatement();
                }
            }
        }

        /// <summary>
        /// Reads "[ ... ]", one declaration per iteration, until the closing bracket.
        /// </summary>
        void ParseInterfaceDeclarations()
        {
            if ( ExtractSubstring( 1 ) != "[" )
            {
                throw new VrmlParseException( "Error parsing interface declarations" );
            }

            for ( ; ; )
            {
                if ( mCurrentLine[0] == ']' )
                {
                    ExtractSubstring( 1 );
                    break;
                }
                else
                {
                    ParseInterfaceDeclaration();
                }
            }
        }

        /// <summary>
        /// Accepts eventIn, eventOut and field, each with a type word and an id; only field also
        /// takes a default value, and any other keyword throws.
        /// </summary>
        void ParseRestrictedInterfaceDeclaration()
        {
            string keyword = ExtractNextWord();

            switch ( keyword )
            {
                case "eventIn":
                    ParseFieldType();
                    ParseEventInId();
                    break;
                case "eventOut":
                    ParseFieldType();
                    ParseEventOutId();
                    break;
                case "field":
                    ParseFieldType();
                    ParseFieldId();
                    ParseFieldValue();
                    break;
                default:
                    throw new VrmlParseException( "Error parsing restricted interface declaration" );
            }
        }

        /// <summary>
        /// exposedField is tested here because it is the one keyword the restricted form rejects.
        /// </summary>
        void ParseInterfaceDeclaration()
        {
            if ( NextWordEquals( "exposedField" ) )
            {
                ParseFieldType();
                ParseFieldId();
                ParseFieldValue();
            }
            else
            {
                ParseRestrictedInterfaceDeclaration();
            }
        }

        void ParseExternProto()
        {
            // Thrown as NotSupportedException rather than VrmlParseException, so ReadVrmlFile does
            // not add file and line details to it.
            throw new NotSupportedException( "EXTERNPROTO statements are not supported" );
        }

        /// <summary>
        /// Reads ROUTE Timer.fraction_changed TO Interp.set_fraction style statements; ParseId
        /// stops at '.', which ends an id, leaving the dot for the checks below, and the route is
        /// not stored.
        /// </summary>
        void ParseRouteStatement()
        {
            ParseNodeNameId();

            if ( ExtractSubstring( 1 ) != "." )
            {
                throw new VrmlParseException( "Error parsing route statement" );
            }

            ParseEventOutId();

            if ( ExtractNextWord() != "TO" )
            {
                throw new VrmlParseException( "Error parsing route statement" );
            }

            ParseNodeNameId();

            if ( ExtractSubstring( 1 ) != "." )
            {
                throw new VrmlParseException( "Error parsing route statement" );
            }

            ParseEventInId();
        }

        /// <summary>
        /// Reads the type id and then the braced body, sending Script nodes to the parser that
        /// understands their declarations.
        /// </summary>
        void ParseNode( VrmlNode node )
        {
            node.NodeType = ParseNodeTypeId();

            if ( node.NodeType == "Script" )
            {
                // Script nodes can contain user-defined fields
                ParseScriptBody( node );
                // Script bodies add nothing to node.Elements, so a Script node keeps only its
                // type.
                return;
            }

            ParseNodeBody( node );
        }

        void ParseNodeBody( VrmlNode node )
        {
            if ( ExtractSubstring( 1 ) != "{" )
            {
                throw new VrmlParseException( "Error parsing node body" );
            }

            // Parse all node elements
            for ( ; ; )
            {
                if ( mCurrentLine[0] == '}' )
                {
                    ExtractSubstring( 1 );
                    break;
                }

                VrmlElement element = ParseNodeBodyElement();

                // Only elements with a non-empty FieldId are kept; ParseNodeBodyElement assigns
                // FieldId only on its field branch.
                if ( element.FieldId != string.Empty )
                {
                    node.Elements.Add( element );
                }
            }
        }

        void ParseScriptBody( VrmlNode node )
        {
            if ( ExtractSubstring( 1 ) != "{" )
            {
                throw new VrmlParseException( "Error parsing script body" );
            }

            // Parse all script inner node elements
            for ( ; ; )
            {
                if ( mCurrentLine[0] == '}' )
                {
                    ExtractSubstring( 1 );
                    break;
                }

                ParseScriptBodyElement();
            }
        }

        /// <summary>
        /// eventIn and eventOut may be bound with IS to another event, and a field takes either IS
        /// or a value; anything else is read as an ordinary body element, and none of it is kept.
        /// </summary>
        void ParseScriptBodyElement()
        {
            if ( NextWordEquals( "eventIn" ) )
            {
                ParseFieldType();
                ParseEventInId();

                if ( NextWordEquals( "IS" ) )
                {
                    ParseEventInId();
                }
            }
            else if ( NextWordEquals( "eventOut" ) )
            {
                ParseFieldType();
                ParseEventOutId();

                if ( NextWordEquals( "IS" ) )
                {
                    ParseEventOutId();
                }
            }
            else if ( NextWordEquals( "field" ) )
            {
                ParseFieldType();
                ParseFieldId();

                if ( NextWordEquals( "IS" ) )
                {
                    ParseFieldId();
                }
                else
                {
                    ParseFieldValue();
                }
            }
            else
            {
                ParseNodeBodyElement();
            }
        }

        /// <summary>
        /// FieldId and FieldValue are set for "id value"; for "id IS id" only FieldId is set, and
        /// the PROTO and ROUTE branches set neither.
        /// </summary>
        VrmlElement ParseNodeBodyElement()
        {
            VrmlElement element = new VrmlElement();

            if ( NextWordEquals( "PROTO" ) )
            {
                ParseProto();
            }
            else if ( NextWordEquals( "EXTERNPROTO" ) )
            {
                ParseExternProto();
            }
            else if ( NextWordEquals( "ROUTE" ) )
            {
                ParseRouteStatement();
            }
            else
            {
                element.FieldId = ParseId();

                if ( NextWordEquals( "IS" ) )
                {
                    ParseId();
                }
                else
                {
                    element.FieldValue = ParseFieldValue();
                }
            }

            return element;
        }

        /// <summary>
        /// The five id readers all delegate to ParseId; their names only mark which grammar slot is
        /// being read.
        /// </summary>
        string ParseNodeNameId()
        {
            return ParseId();
        }

        string ParseNodeTypeId()
        {
            return ParseId();
        }

        string ParseFieldId()
        {
            return ParseId();
        }

        string ParseEventInId()
        {
            return ParseId();
        }

        string ParseEventOutId()
        {
            return ParseId();
        }

        /// <summary>
        /// Reads an id from the start of mCurrentLine: the first character must be allowed to start
        /// an id, then characters run until one in mExcludedRestChars; "Shape{" yields "Shape",
        /// while "3D" throws because a digit cannot start an id.
        /// </summary>
        string ParseId()
        {
            List<char> excluded = mExcludedFirstChars;

            if ( excluded.Contains( mCurrentLine[0] ) )
            {
                throw new VrmlParseException( "Error parsing id" );
            }

            // Find the end of the id
            int index;

            // Starts at 1 because the first character was already checked against the stricter
            // set.
            for ( index = 1; index < mCurrentLine.Length; index++ )
            {
                char c = mCurrentLine[index];

                if ( mExcludedRestChars.Contains( c ) )
                {
                    break;
                }
            }

            // Extract the ID
            string id = ExtractSubstring( index );

            return id;
        }

        /// <summary>
        /// The type word, such as SFVec3f, is consumed and ignored; values are typed from their own
        /// text instead.
        /// </summary>
        void ParseFieldType()
        {
            ExtractNextWord();
        }

        /// <summary>
        /// Picks the value kind from the text rather than the declared type: '[' for a list, '"'
        /// for a string, then NULL, TRUE or FALSE, a run of numbers, and otherwise a node.
        /// </summary>
        VrmlFieldValue ParseFieldValue()
        {
            if ( mCurrentLine[0] == '[' )
            {
                // MF fields
                VrmlFieldValue value = ParseFieldValueArray();
                return value;
            }
            else if ( mCurrentLine[0] == '"' )
            {
                // SFString
                VrmlFieldValue value = new VrmlFieldValue( ParseFieldStringValue() );
                return value;
            }
            else if ( NextWordEquals( "NULL" ) )
            {
                // NULL becomes a VrmlFieldValue constructed with null.
                VrmlFieldValue value = new VrmlFieldValue( null );
                return value;
            }
            else
            {
                bool boolValue;

                if ( TryParseBoolValue( out boolValue ) )
                {
                    VrmlFieldValue value = new VrmlFieldValue( boolValue );
                    return value;
                }

                int intValue;
                float floatValue;

                // The number run reads ahead across lines until a word is not a number, such as
                // the next field id, which cannot start with a digit; ints are also copied into
                // floatValues so the float list is complete if a float appears.
                if ( TryParseInt32Value( out intValue ) )
                {
                    List<int> intValues = new List<int>();
                    List<float> floatValues = new List<float>();

                    intValues.Add( intValue );
                    floatValues.Add( intValue );

                    // Continue reading int values
                    while ( TryParseInt32Value( out intValue ) )
                    {
                        intValues.Add( intValue );
                        floatValues.Add( intValue );
                    }

                    // Continue reading float values
                    while ( TryParseFloatValue( out floatValue ) )
                    {
                        // Once a float is seen, later ints also pass float.TryParse and so stay in
                        // the float list, e.g. "1 2.5 3" gives floats 1, 2.5, 3.
                        floatValues.Add( floatValue );
                    }

                    // More floats than ints means a float appeared: "1 2 3.5" gives ints [1, 2]
                    // and floats [1, 2, 3.5], so the float list is returned, while "1 2 3" gives
                    // three of each and the int list.
                    if ( floatValues.Count > intValues.Count )
                    {
                        VrmlFieldValue value = new VrmlFieldValue( floatValues );
                        return value;
                    }
                    else
                    {
                        VrmlFieldValue value = new VrmlFieldValue( intValues );
                        return value;
                    }
                }
                else if ( TryParseFloatValue( out floatValue ) )
                {
                    List<float> floatValues = new List<float>();
                    floatValues.Add( floatValue );

                    // Continue reading float values
                    while ( TryParseFloatValue( out floatValue ) )
                    {
                        floatValues.Add( floatValue );
                    }

                    VrmlFieldValue value = new VrmlFieldValue( floatValues );
                    return value;
                }
                else
                {
                    // Node {}
                    VrmlFieldValue value = new VrmlFieldValue( ParseNodeStatement() );
                    // The node comes from ParseNodeStatement, so it may be a DEF, a USE or a plain
                    // node.
                    return value;
                }
            }
        }

        bool TryParseBoolValue( out bool result )
        {
            if ( NextWordEquals( "TRUE" ) )
            {
                result = true;
                return true;
            }
            else if ( NextWordEquals( "FALSE" ) )
            {
                result = false;
                return true;
            }

            result = false;
            return false;
        }

        bool TryParseInt32Value( out int result )
        {
            string word = PeekNextWord();

            // int.TryParse rejects words such as "1.5" or "1e3", leaving them for
            // TryParseFloatValue; the word is consumed only on success.
            if ( int.TryParse( word, out result ) )
            {
                ExtractSubstring( word.Length );
                return true;
            }

            return false;
        }

        bool TryParseFloatValue( out float result )
        {
            string word = PeekNextWord();

            // The invariant culture keeps '.' as the decimal point whatever the machine's
            // settings.
            if ( float.TryParse( word, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out result ) )
            {
                ExtractSubstring( word.Length );
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads a quoted string that may span lines; a backslash makes the next character literal,
        /// so \" and \\ give a quote and a backslash.
        /// </summary>
        string ParseFieldStringValue()
        {
            if ( PeekSubstring( 1 ) != "\"" )
            {
                throw new VrmlParseException( "Error parsing string" );
            }

            // Only the opening quote is consumed: spaces, commas and '#' after it are the string's own.
            mCurrentLine = mCurrentLine.Remove( 0, 1 );

            int index = 0;
            string value = string.Empty;

            for ( ; ; )
            {
                // At end of line the next raw line is read untrimmed and without comment skipping,
                // since it is string content; the line break itself is not added to value.
                if ( index == mCurrentLine.Length )
                {
                    mCurrentLine = string.Empty;
                    mCurrentLineNumber++;
                    mCurrentLine = mStream.ReadLine();
                    index = 0;

                    // Past the last line ReadLine gives null: the string is never closed.
                    if ( mCurrentLine == null )
                    {
                        throw new VrmlParseException( "Error parsing string" );
                    }

                    continue;
                }
                else if ( mCurrentLine[index] == '"' )
                {
                    break;
                }
                else if ( mCurrentLine[index] == '\\' )
                {
                    index++;
                    value += mCurrentLine[index];
                }
                else
                {
                    value += mCurrentLine[index];
                }

                index++;
            }

            // Drops the content, the closing quote and the following separators: for the rest
            // a\"b" x, the loop appends a, " and b, stops at index 4, and ExtractSubstring(5)
            // leaves x, giving the value a"b.
            ExtractSubstring( index + 1 );

            return value;
        }

        /// <summary>
        /// Reads "[ ... ]" and chooses the element type from the first item: strings, numbers by
        /// the same int and float rule as ParseFieldValue, or nodes.
        /// </summary>
        VrmlFieldValue ParseFieldValueArray()
        {
            if ( ExtractSubstring( 1 ) != "[" )
            {
                throw new VrmlParseException( "Error parsing field value array" );
            }

            int intValue;
            float floatValue;

            VrmlFieldValue value = new VrmlFieldValue();

            // Check to see if the list contains strings
            if ( mCurrentLine[0] == '"' )
            {
                List<string> stringValues = new List<string>();

                do
                {
                    // Commas between strings are consumed as separators by ExtractSubstring, so
                    // the loop only checks for the next opening quote.
                    stringValues.Add( ParseFieldStringValue() );
                }
                while ( mCurrentLine[0] == '"' );

                value.Value = stringValues;
            }
            else if ( TryParseInt32Value( out intValue ) )
            {
                List<int> intValues = new List<int>();
                List<float> floatValues = new List<float>();

                intValues.Add( intValue );
                floatValues.Add( intValue );

                // Continue reading all subsequent ints
                while ( TryParseInt32Value( out intValue ) )
                {
                    intValues.Add( intValue );
                    floatValues.Add( intValue );
                }

                // Continue reading all subsequent floats
                while ( TryParseFloatValue( out floatValue ) )
                {
                    floatValues.Add( floatValue );
                }

                // Use floats if there are more floats in the list
                if ( floatValues.Count > intValues.Count )
                {
                    value.Value = floatValues;
                }
                else
                {
                    value.Value = intValues;
                }
            }
            else if ( TryParseFloatValue( out floatValue ) )
            {
                List<float> floatValues = new List<float>();
                floatValues.Add( floatValue );

                // Continue reading all subsequent floats
                while ( TryParseFloatValue( out floatValue ) )
                {
                    floatValues.Add( floatValue );
                }

                value.Value = floatValues;
            }
            else
            {
                // No recognized values read, must be Node list
                List<VrmlNode> nodeValues = new List<VrmlNode>();

                // An empty "[]" lands here: after "[" is consumed the next word has length 0, both
                // number parses fail, and this loop never runs, giving an empty node list.
                while ( mCurrentLine[0] != ']' )
                {
                    nodeValues.Add( ParseNodeStatement() );
                }

                value.Value = nodeValues;
            }

            // A number or string list must end directly in ']', so a mixed list such as [1 "a"]
            // throws here.
            if ( mCurrentLine[0] != ']' )
            {
                throw new VrmlParseException( "Error parsing field value array" );
            }

            ExtractSubstring( 1 );

            return value;
        }
    }

    /// <summary>
    /// Raised for VRML syntax errors; ReadVrmlFile rethrows it inside another VrmlParseException
    /// that names the file, line and text.
    /// </summary>
    public class VrmlParseException : Exception
    {
        public VrmlParseException()
        {

        }
        public VrmlParseException( string message )
            : base( message )
        {
        }
        public VrmlParseException( string message, Exception inner )
            : base( message, inner )
        {
        }
    }
}
