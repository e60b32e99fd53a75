/*
 * Describes one lexical token of a VB-style script language and keeps two static, case-insensitive
 * lookup tables of prototype tokens: one keyed by operator symbol text, the other by keyword,
 * literal, built-in function and statement names. The static constructor fills both tables once,
 * before the type is first used. Each entry is built by one of the constructors and stored through
 * AddSymbol, AddKeywordToken or AddKeyword. Each token carries a kind, a category, a value and,
 * for built-in functions, an allowed argument count range. ToString formats the category and kind
 * for display, and adds the value for literal and user tokens.
 */
using System;
using System.Collections.Generic;

namespace C1.Report.ScriptEngine
{
    /// <summary>
    /// Represents a token that was parsed from a script.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public struct Token
    {
        /// <summary>
        /// Collection of operator symbols.
        /// </summary>
        public static readonly Dictionary<string, Token> SymbolTbl = new Dictionary<string, Token>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Collection of reserved words, keywords and built-in functions.
        /// </summary>
        public static readonly Dictionary<string, Token> KeywordTbl = new Dictionary<string, Token>(StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// Identifies the exact token, such as ADD or ABS; the public Id property returns it.
        /// </summary>
        internal TKID Kind; // token id
        /// <summary>
        /// Groups kinds into broader classes; for example +, - and &amp; all share ADDSUB, and *
        /// and Mod both share MULDIV.
        /// </summary>
        internal TKTYPE Category;  // token type
        /// <summary>
        /// For table tokens built from text this holds the symbol or keyword text, which is also
        /// the dictionary key. For literals it holds the literal's value.
        /// </summary>
        internal object Value;  // token value (for literals, operators, identifiers)
        /// <summary>
        /// Fewest arguments a built-in accepts; left at 0 by every constructor that takes no
        /// argument count.
        /// </summary>
        internal int MinArgs;  // MinArgs for builtinfunctions
        /// <summary>
        /// Most arguments a built-in accepts; -1 means no upper limit (see In), and it equals
        /// MinArgs for fixed-arity functions.
        /// </summary>
        internal int MaxArgs;  // MaxArgs for builtinfunctions

        /// <summary>
        /// Runs once per AppDomain before first use of Token. Dictionary.Add throws on a key
        /// already present, compared ignoring case, so a duplicate name here would make the type
        /// initializer fail and leave Token unusable.
        /// </summary>
        static Token()
        {
            // operators
            AddSymbol(new Token("+", TKID.ADD, TKTYPE.ADDSUB));
            // The category decides how operators are grouped: "-" shares ADDSUB with "+", and "&"
            // (string concatenation) is grouped with them as well.
            AddSymbol(new Token("-", TKID.SUBTRACT, TKTYPE.ADDSUB));
            AddSymbol(new Token("&", TKID.CONCAT, TKTYPE.ADDSUB));
            AddSymbol(new Token("(", TKID.OPEN, TKTYPE.GROUP));
            AddSymbol(new Token(")", TKID.CLOSE, TKTYPE.GROUP));
            AddSymbol(new Token("*", TKID.MUL, TKTYPE.MULDIV));
            AddSymbol(new Token(",", TKID.COMMA, TKTYPE.GROUP));
            AddSymbol(new Token("/", TKID.DIV, TKTYPE.MULDIV));
            // The C# escape "\\" is a single backslash character, registered as integer division
            // next to "/".
            AddSymbol(new Token("\\", TKID.DIVINT, TKTYPE.MULDIV));
            AddSymbol(new Token("=", TKID.EQ, TKTYPE.COMPARE));
            AddSymbol(new Token(">", TKID.GT, TKTYPE.COMPARE));
            AddSymbol(new Token("<", TKID.LT, TKTYPE.COMPARE));
            AddSymbol(new Token("^", TKID.POW, TKTYPE.POWER));
            AddSymbol(new Token(".", TKID.MEMBER, TKTYPE.MEMBER));
            // Line continuation and statement separator are classed as STATEMENT tokens even
            // though they are symbols.
            AddSymbol(new Token("_", TKID.LINECONT, TKTYPE.STATEMENT));
            AddSymbol(new Token(":", TKID.STMTSEP, TKTYPE.STATEMENT));
            // The two-character comparisons are separate keys from "<" and ">", so a lookup by "<"
            // alone never returns NE, GE or LE.
            AddSymbol(new Token("<>", TKID.NE, TKTYPE.COMPARE));
            AddSymbol(new Token(">=", TKID.GE, TKTYPE.COMPARE));
            AddSymbol(new Token("<=", TKID.LE, TKTYPE.COMPARE));

            // logical OPs
            AddKeywordToken(new Token("And", TKID.AND, TKTYPE.LOGICAL));
            // Word operators go into KeywordTbl, not SymbolTbl, because they are looked up by name
            // like other reserved words.
            AddKeywordToken(new Token("Or", TKID.OR, TKTYPE.LOGICAL));
            AddKeywordToken(new Token("Not", TKID.NOT, TKTYPE.LOGICAL));
            // OP on numerical values
            AddKeywordToken(new Token("Mod", TKID.MOD, TKTYPE.MULDIV));

            // Literals
            AddKeyword("True", new Token((object)-1, TKID.BOOL));
            // Literals are registered with AddKeyword and an explicit name, because their Value
            // holds the literal value, not the name. True is the boxed int -1 and False is 0, so a
            // case-insensitive lookup of "true" yields a LIT token with value -1.
            AddKeyword("False", new Token((object)0, TKID.BOOL));
            // Both Nothing and Null map to the same kind NULL with a null Value.
            AddKeyword("Nothing", new Token(null, TKID.NULL));
            AddKeyword("Null", new Token(null, TKID.NULL));

            // Built-in functions
            AddKeywordToken(new Token("Abs", TKID.ABS, TKTYPE.BUILTIN, 1));
            // Functions given one count take exactly that many arguments: Abs has MinArgs =
            // MaxArgs = 1.
            AddKeywordToken(new Token("Acos", TKID.ACOS, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Asc", TKID.ASC, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Asin", TKID.ASIN, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Atn", TKID.ATN, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CBool", TKID.CBOOL, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CByte", TKID.CBYTE, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CCur", TKID.CCUR, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CDate", TKID.CDATE, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CDbl", TKID.CDBL, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Chr", TKID.CHR, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CInt", TKID.CINT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CLng", TKID.CLNG, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Cos", TKID.COS, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CSng", TKID.CSNG, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CStr", TKID.CSTR, TKTYPE.BUILTIN, 1));
            // Date, Now, Pi, Time and Timer are registered with zero arguments.
            AddKeywordToken(new Token("Date", TKID.DATE, TKTYPE.BUILTIN, 0));
            AddKeywordToken(new Token("DateAdd", TKID.DATEADD, TKTYPE.BUILTIN, 3));
            // Functions given two counts accept a range: DateDiff accepts 3 to 5 arguments, and
            // DatePart accepts 2 to 4.
            AddKeywordToken(new Token("DateDiff", TKID.DATEDIFF, TKTYPE.BUILTIN, 3, 5));
            AddKeywordToken(new Token("DatePart", TKID.DATEPART, TKTYPE.BUILTIN, 2, 4));
            AddKeywordToken(new Token("DateSerial", TKID.DATESERIAL, TKTYPE.BUILTIN, 3));
            AddKeywordToken(new Token("DateValue", TKID.DATEVALUE, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Day", TKID.DAY, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Exp", TKID.EXP, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Fix", TKID.FIX, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Format", TKID.FORMATVALUE, TKTYPE.BUILTIN, 1, 4));
            AddKeywordToken(new Token("FormatCurrency", TKID.FORMATCURRENCY, TKTYPE.BUILTIN, 1, 5));
            AddKeywordToken(new Token("FormatDateTime", TKID.FORMATDATETIME, TKTYPE.BUILTIN, 1, 2));
            AddKeywordToken(new Token("FormatNumber", TKID.FORMATNUMBER, TKTYPE.BUILTIN, 1, 5));
            AddKeywordToken(new Token("FormatPercent", TKID.FORMATPERCENT, TKTYPE.BUILTIN, 1, 5));
            AddKeywordToken(new Token("Hex", TKID.HEX, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Hour", TKID.HOUR, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Iif", TKID.IIF, TKTYPE.BUILTIN, 3));
            AddKeywordToken(new Token("InputBox", TKID.INPUTBOX, TKTYPE.BUILTIN, 1, 5));
            AddKeywordToken(new Token("InStr", TKID.INSTR, TKTYPE.BUILTIN, 2, 4));
            AddKeywordToken(new Token("InStrRev", TKID.INSTRREV, TKTYPE.BUILTIN, 2, 4));
            AddKeywordToken(new Token("Int", TKID.INT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("IsDate", TKID.ISDATE, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("IsEmpty", TKID.ISEMPTY, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("IsNull", TKID.ISNULL, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("IsNumeric", TKID.ISNUMERIC, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("IsObject", TKID.ISOBJECT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("LCase", TKID.LCASE, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Left", TKID.LEFT, TKTYPE.BUILTIN, 2));
            AddKeywordToken(new Token("Len", TKID.LEN, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Log", TKID.LOG, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("LTrim", TKID.LTRIM, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Mid", TKID.MID, TKTYPE.BUILTIN, 2, 3));
            AddKeywordToken(new Token("Minute", TKID.MINUTE, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Month", TKID.MONTH, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("MonthName", TKID.MONTHNAME, TKTYPE.BUILTIN, 1, 2));
            AddKeywordToken(new Token("MsgBox", TKID.MSGBOX, TKTYPE.BUILTIN, 1, 3));
            AddKeywordToken(new Token("Now", TKID.NOW, TKTYPE.BUILTIN, 0));
            AddKeywordToken(new Token("Oct", TKID.OCT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Pi", TKID.PI, TKTYPE.BUILTIN, 0));
            AddKeywordToken(new Token("Replace", TKID.REPLACE, TKTYPE.BUILTIN, 3, 6));
            AddKeywordToken(new Token("RGB", TKID.RGB, TKTYPE.BUILTIN, 3));
            AddKeywordToken(new Token("ARGB", TKID.ARGB, TKTYPE.BUILTIN, 1, 4));
            AddKeywordToken(new Token("Right", TKID.RIGHT, TKTYPE.BUILTIN, 2));
            // Rnd accepts zero or one argument.
            AddKeywordToken(new Token("Rnd", TKID.RND, TKTYPE.BUILTIN, 0, 1));
            AddKeywordToken(new Token("Round", TKID.ROUND, TKTYPE.BUILTIN, 1, 2));
            AddKeywordToken(new Token("RTrim", TKID.RTRIM, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Second", TKID.SECOND, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Sgn", TKID.SGN, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Sin", TKID.SIN, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Sign", TKID.SIGN, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Space", TKID.SPACE, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Sqr", TKID.SQR, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("StrComp", TKID.STRCOMP, TKTYPE.BUILTIN, 2, 3));
            AddKeywordToken(new Token("String", TKID.STRING, TKTYPE.BUILTIN, 2));
            AddKeywordToken(new Token("Tan", TKID.TAN, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Time", TKID.TIME, TKTYPE.BUILTIN, 0));
            AddKeywordToken(new Token("Timer", TKID.TIMER, TKTYPE.BUILTIN, 0));
            AddKeywordToken(new Token("TimeSerial", TKID.TIMESERIAL, TKTYPE.BUILTIN, 3));
            AddKeywordToken(new Token("TimeValue", TKID.TIMEVALUE, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("Trim", TKID.TRIM, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("TypeName", TKID.TYPENAME, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("UCase", TKID.UCASE, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("VarType", TKID.VARTYPE, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("WeekDay", TKID.WEEKDAY, TKTYPE.BUILTIN, 1, 2));
            AddKeywordToken(new Token("WeekDayName", TKID.WEEKDAYNAME, TKTYPE.BUILTIN, 1, 3));
            AddKeywordToken(new Token("Year", TKID.YEAR, TKTYPE.BUILTIN, 1));
            // These names are separate keys with their own kinds, distinct from CBool, CByte and
            // the rest above.
            AddKeywordToken(new Token("CBoolInvariant", TKID.CBOOLINVARIANT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CByteInvariant", TKID.CBYTEINVARIANT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CCurInvariant", TKID.CCURINVARIANT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CDateInvariant", TKID.CDATEINVARIANT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CDblInvariant", TKID.CDBLINVARIANT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CIntInvariant", TKID.CINTINVARIANT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CLngInvariant", TKID.CLNGINVARIANT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CSngInvariant", TKID.CSNGINVARIANT, TKTYPE.BUILTIN, 1));
            AddKeywordToken(new Token("CStrInvariant", TKID.CSTRINVARIANT, TKTYPE.BUILTIN, 1));
            // Like and In are registered as BUILTIN tokens, not as operators, so they carry
            // argument counts.
            AddKeywordToken(new Token("Like", TKID.LIKE, TKTYPE.BUILTIN, 2));
            // MaxArgs -1 lets In take two or more arguments with no upper bound.
            AddKeywordToken(new Token("In", TKID.IN, TKTYPE.BUILTIN, 2, -1));

            AddKeywordToken(new Token("DateFromTicks", TKID.DATEFROMTICKS, TKTYPE.BUILTIN, 1));

            // Statements (keywords)
            AddKeywordToken(new Token("If", TKID.IF, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("Then", TKID.THEN, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("Else", TKID.ELSE, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("ElseIf", TKID.ELSEIF, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("Endif", TKID.ENDIF, TKTYPE.STATEMENT));

            AddKeywordToken(new Token("For", TKID.FOR, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("To", TKID.TO, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("Next", TKID.NEXT, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("Step", TKID.STEP, TKTYPE.STATEMENT));

            AddKeywordToken(new Token("While", TKID.WHILE, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("Wend", TKID.WEND, TKTYPE.STATEMENT));

            AddKeywordToken(new Token("Const", TKID.CONST, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("Dim", TKID.DIM, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("Redim", TKID.REDIM, TKTYPE.STATEMENT));

            AddKeywordToken(new Token("Sub", TKID.SUB, TKTYPE.STATEMENT));
            // The key contains a space, so only the exact two-word text "End Sub" (in any letter
            // case) matches; "End" alone is not a key.
            AddKeywordToken(new Token("End Sub", TKID.ENDSUB, TKTYPE.STATEMENT));

            AddKeywordToken(new Token("Function", TKID.FUNCTION, TKTYPE.STATEMENT));
            // Like End Sub, this is a single key made of two words separated by a space.
            AddKeywordToken(new Token("End Function", TKID.ENDFUNCTION, TKTYPE.STATEMENT));

            AddKeywordToken(new Token("As", TKID.AS, TKTYPE.STATEMENT));

            AddKeywordToken(new Token("Call", TKID.CALL, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("ByRef", TKID.BYREF, TKTYPE.STATEMENT));
            AddKeywordToken(new Token("ByVal", TKID.BYVAL, TKTYPE.STATEMENT));
        }

        /// <summary>
        /// Stores the character boxed as a char. AddSymbol and AddKeywordToken cast Value to
        /// string, so a token built here cannot be registered through them.
        /// </summary>
        internal Token(char value, TKID id, TKTYPE type) //operator+grp
        {
            this.Kind = id;
            this.Category = type;
            this.Value = value;
            this.MinArgs = this.MaxArgs = 0;
        }
        /// <summary>
        /// Used for operators and statement or logical keywords that take no arguments; both
        /// argument counts are set to 0.
        /// </summary>
        internal Token(string value, TKID id, TKTYPE type)
        {
            this.Kind = id;
            this.Category = type;
            this.Value = value;
            this.MinArgs = this.MaxArgs = 0;
        }
        /// <summary>
        /// Constructor for BuiltIn
        /// </summary>
        /// <param name="value">the Value name</param>
        /// <param name="id">the ID</param>
        /// <param name="type">the Type TKBUILTIN</param>
        /// <param name="args">The MinArgs and MaxArgs</param>
        internal Token(string value, TKID id, TKTYPE type, int args)
        {
            this.Kind = id;
            this.Category = type;
            this.Value = value;
            this.MinArgs = this.MaxArgs = args;
        }
        /// <summary>
        /// Constructor for BuiltIn
        /// </summary>
        /// <param name="value">the Value name</param>
        /// <param name="id">the ID</param>
        /// <param name="type">the Type TKBUILTIN</param>
        /// <param name="minArgs">The MinArgs</param>
        /// <param name="maxArgs">The MaxArgs (-1 indicates DontCare) </param>
        internal Token(string value, TKID id, TKTYPE type, int minArgs, int maxArgs)
        {
            this.Kind = id;
            this.Category = type;
            this.Value = value;
            this.MinArgs = minArgs;
            this.MaxArgs = maxArgs;
        }
        /// <summary>
        /// Literal tokens always get category LIT, which ToString relies on to append the value.
        /// </summary>
        internal Token(object value, TKID id)
        {
            this.Kind = id;
            this.Category = TKTYPE.LIT;
            this.Value = value;
            this.MinArgs = this.MaxArgs = 0;
        }

        /// <summary>
        /// The key is the token's own text, so Value must be a string here or the cast throws.
        /// </summary>
        private static void AddSymbol(Token token)
        {
            Token.SymbolTbl.Add((string)token.Value, token);
        }
        /// <summary>
        /// Uses the token's own text as the key; the literals use AddKeyword instead because their
        /// Value is not a name.
        /// </summary>
        private static void AddKeywordToken(Token token)
        {
            Token.AddKeyword((string)token.Value, token);
        }
        /// <summary>
        /// Shared by both keyword paths; a name already present, compared ignoring case, throws
        /// ArgumentException.
        /// </summary>
        private static void AddKeyword(string name, Token token)
        {
            Token.KeywordTbl.Add(name, token);
        }

        /// <summary>
        /// Gets the ID (Type) of a token.
        /// </summary>
        /// <value><see cref="TKID"/></value>
        public TKID Id
        {
            get
            {
                // Kind is internal, so this read-only accessor is how code outside the assembly
                // tells tokens apart.
                return this.Kind;
            }
        }

        /// <summary>
        /// Returns a human-readable string that represents the token type, token value, and value type of a value.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces "CATEGORY.KIND": the Abs token gives "BUILTIN.ABS" and the "+" token gives
            // "ADDSUB.ADD".
            string str = this.Category.ToString() + "." + this.Kind.ToString();
            if ((this.Category == TKTYPE.LIT) || (this.Category == TKTYPE.USER))
            {
                // The True literal gives "LIT.BOOL (-1)". A null value concatenates as an empty
                // string, so Null gives "LIT.NULL ()".
                str = str + " (" + this.Value + ")";
            }
            return str;
        }
    }
}
