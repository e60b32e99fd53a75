namespace C1.Ssrs.RplReader.Recs
{
    using C1.Interop;

    using System;



    /// <summary>
    /// Property bag for one style. Each record type maps to a value record and to the default used
    /// when the stream omits that record.
    /// </summary>
    public class StyleProps : RplContainerRec
    {
        ///  Border Color of the element, Value: Color
        public const byte c_BorderColor = 0;
        ///  Border Color of the left side of the element, Value: Color
        public const byte c_BorderColorLeft = 1;
        ///  Border Color of the right side of the element, Value: Color
        public const byte c_BorderColorRight = 2;
        ///  Border Color of the top side of the element, Value: Color
        public const byte c_BorderColorTop = 3;
        ///  Border Color of the bottom side of the element, Value: Color
        public const byte c_BorderColorBottom = 4;
        ///  Border Style of the element, Value: BorderStyle .
        public const byte c_BorderStyle = 5;
        ///  Border Style of the left side of the element, Value: BorderStyle
        public const byte c_BorderStyleLeft = 6;
        ///  Border Style of the right side of the element, Value: BorderStyle
        public const byte c_BorderStyleRight = 7;
        ///  Border Style of the top side of the element, Value: BorderStyle
        public const byte c_BorderStyleTop = 8;
        ///  Border Style of the bottom side of the element, Value: BorderStyle
        public const byte c_BorderStyleBottom = 9;
        ///  Border Width of the element, Value: RPLSize
        public const byte c_BorderWidth = 10;
        /// <summary>
        /// Border width of the left side of the element, Value: RPLSize
        /// </summary>
        public const byte c_BorderWidthLeft = 11;
        /// <summary>
        /// Border width of the right side of the element, Value: RPLSize
        /// </summary>
        public const byte c_BorderWidthRight = 12;
        /// <summary>
        /// Border width of the top side of the element, Value: RPLSize
        /// </summary>
        public const byte c_BorderWidthTop = 13;
        /// <summary>
        /// Border width of the bottom side of the element, Value: RPLSize
        /// </summary>
        public const byte c_BorderWidthBottom = 14;
        ///  Left padding of the element, Value: RPLSize
        public const byte c_PaddingLeft = 15;
        ///  Right padding of the element, Value: RPLSize
        public const byte c_PaddingRight = 16;
        ///  Top padding of the element, Value: RPLSize
        public const byte c_PaddingTop = 17;
        ///  Bottom padding of the element, Value: RPLSize
        public const byte c_PaddingBottom = 18;
        ///  FontStyle of the element, Value: RplFontStyle
        public const byte c_FontStyle = 19;
        ///  FontFamily of the element, Value: String
        public const byte c_FontFamily = 20;
        ///  FontSize of the element, Value: RPLSize
        public const byte c_FontSize = 21;
        ///  FontWeight of the element, Value: FontWeight
        public const byte c_FontWeight = 22;
        ///  Format of the element, Value: String
        public const byte c_Format = 23;
        ///  TextDecoration of the element, Value: TextDecoration
        public const byte c_TextDecoration = 24;
        ///  TextAlign of the element, Value: TextAlign
        public const byte c_TextAlign = 25;
        ///  VerticalAlign of the element, Value: VerticalAlign
        public const byte c_VerticalAlign = 26;
        ///  Color of the element, Value: Color
        public const byte c_Color = 27;
        ///  LineHeight of the element, Value: RPLSize
        public const byte c_LineHeight = 28;
        ///  Direction of the element, Value: Direction
        public const byte c_Direction = 29;
        ///  WritingMode of the element, Value: WritingMode
        public const byte c_WritingMode = 30;
        ///  UnicodeBiDi of the element, Value: UnicodeBiDi
        public const byte c_UnicodeBiDi = 31;
        ///  Language of the element, Value: String
        public const byte c_Language = 32;

        /// <summary>
        /// BackgroundImage of the element. It is read as its own record type rather than a plain
        /// value, and its default is null.
        /// </summary>
        public const byte c_BackgroundImage = 33;
        ///  BackgroundColor of the element, Value: Color
        public const byte c_BackgroundColor = 34;
        ///  BackgroundRepeat of the element, Value: BackgroundRepeatType
        public const byte c_BackgroundRepeat = 35;
        ///  NumeralLanguage of the element.
        public const byte c_NumeralLanguage = 36;
        ///  NumeralVariant of the element.
        public const byte c_NumeralVariant = 37;
        ///  Calendar of the element.
        public const byte c_Calendar = 38;
        ///  ImageDataProperties
        public const byte c_ImageDataProperties = 42;

        /// <summary>
        /// Shared by every instance and filled once by the static constructor, so it must not be
        /// changed after start-up.
        /// </summary>
        static readonly RecTable m_Table;
        static StyleProps()
        {
            // Record types 39 to 41 are not registered, so a stream that carries them fails the
            // table lookup in the container reader.
            m_Table = new RecTable();
            // Every border colour defaults to black. A side without its own record keeps this
            // default even when the overall border colour is set, unless callers fall back to that
            // overall colour themselves.
            m_Table.Add(c_BorderColor, () => new ColorRec(), C1Colors.Black);
            m_Table.Add(c_BorderColorLeft, () => new ColorRec(), C1Colors.Black);
            m_Table.Add(c_BorderColorRight, () => new ColorRec(), C1Colors.Black);
            m_Table.Add(c_BorderColorTop, () => new ColorRec(), C1Colors.Black);
            m_Table.Add(c_BorderColorBottom, () => new ColorRec(), C1Colors.Black);
            m_Table.Add(c_BorderStyle, () => new EnumRec<BorderStyle>(), BorderStyle.None);
            m_Table.Add(c_BorderStyleLeft, () => new EnumRec<BorderStyle>(), BorderStyle.None);
            m_Table.Add(c_BorderStyleRight, () => new EnumRec<BorderStyle>(), BorderStyle.None);
            m_Table.Add(c_BorderStyleTop, () => new EnumRec<BorderStyle>(), BorderStyle.None);
            m_Table.Add(c_BorderStyleBottom, () => new EnumRec<BorderStyle>(), BorderStyle.None);
            // An empty size means no width was given, which is not the same as a width of zero.
            m_Table.Add(c_BorderWidth, () => new RplSizeRec(), RplSize.Empty);
            m_Table.Add(c_BorderWidthLeft, () => new RplSizeRec(), RplSize.Empty);
            m_Table.Add(c_BorderWidthRight, () => new RplSizeRec(), RplSize.Empty);
            m_Table.Add(c_BorderWidthTop, () => new RplSizeRec(), RplSize.Empty);
            m_Table.Add(c_BorderWidthBottom, () => new RplSizeRec(), RplSize.Empty);
            m_Table.Add(c_PaddingLeft, () => new RplSizeRec(), RplSize.Empty);
            m_Table.Add(c_PaddingRight, () => new RplSizeRec(), RplSize.Empty);
            m_Table.Add(c_PaddingTop, () => new RplSizeRec(), RplSize.Empty);
            m_Table.Add(c_PaddingBottom, () => new RplSizeRec(), RplSize.Empty);
            m_Table.Add(c_FontStyle, () => new EnumRec<RplFontStyle>(), RplFontStyle.Normal);
            // Both the font family and its default are plain strings, so a caller gets "Arial"
            // whenever the record is absent.
            m_Table.Add(c_FontFamily, () => new StringRec(), "Arial");
            m_Table.Add(c_FontSize, () => new RplSizeRec(), RplSize.Def_FontSize);
            m_Table.Add(c_FontWeight, () => new EnumRec<FontWeight>(), FontWeight.Normal);
            m_Table.Add(c_Format, () => new StringRec(), "");
            m_Table.Add(c_TextDecoration, () => new EnumRec<TextDecoration>(), TextDecoration.None);
            m_Table.Add(c_TextAlign, () => new EnumRec<TextAlign>(), TextAlign.General);
            m_Table.Add(c_VerticalAlign, () => new EnumRec<VerticalAlign>(), VerticalAlign.Top);
            m_Table.Add(c_Color, () => new ColorRec(), C1Colors.Black);
            m_Table.Add(c_LineHeight, () => new RplSizeRec(), RplSize.Empty);
            m_Table.Add(c_Direction, () => new EnumRec<Direction>(), Direction.LTR);
            m_Table.Add(c_WritingMode, () => new EnumRec<WritingMode>(), WritingMode.Horizontal);
            m_Table.Add(c_UnicodeBiDi, () => new EnumRec<UnicodeBiDi>(), UnicodeBiDi.Normal);
            m_Table.Add(c_Language, () => new StringRec(), "");

            m_Table.Add(c_BackgroundImage, () => new BackgroundImage(), null);
            m_Table.Add(c_BackgroundColor, () => new ColorRec(), C1Colors.Transparent);
            m_Table.Add(c_BackgroundRepeat, () => new EnumRec<BackgroundRepeatType>(), BackgroundRepeatType.Repeat);
            m_Table.Add(c_NumeralLanguage, () => new StringRec(), "");
            m_Table.Add(c_NumeralVariant, () => new EnumRec<NumeralVariantType>(), NumeralVariantType.Default);
            // The default calendar is Gregorian, so a missing calendar record yields Gregorian.
            m_Table.Add(c_Calendar, () => new EnumRec<CalendarType>(), CalendarType.Gregorian);

            // Record type 42 follows directly after 38 in this table.
            m_Table.Add(c_ImageDataProperties, () => new ImageDataProperties(), null);
        }
        protected override RecTable Table
        {
            get { return m_Table; }
        }

    }
}
