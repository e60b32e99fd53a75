namespace DALRINOR.Common.Extensions.PCL
{
    public enum ViewType
    {
        /// <summary>
        /// Entry and Default share the value 0, so DatePicker is 1. Turning 0 into a name may give
        /// either name, so renumbering any member changes the stored values.
        /// </summary>
        Entry =0,
        Default =0,
        DatePicker,
        NotePad,
        Hyperlink,
        Image,
        Label,
        Slider,
        Stepper,
        Switch,
        TimePicker,
        List,
        OMEditor,
        OMListEditor,
        Root,
        SubCategory,
        EnumPicker,
        LookupPicker,
        LookupEditablePicker,
        Command,
        EditableModelList,
        ListLookupPicker,
        DynamicLabelList,
        Rating,
        GoodFairPoor,
        StepperValue,
        Custom,
        // The names below are the ones the WinForms grid and the entity parts use; each stands for
        // the member above that does the same job, so both namings select one editor.
        Model = Root,
        Subhead = Root,
        PropertyValueVertical = Entry,
        Normal = Entry,
        TextBox = Entry,
        Text = Entry,
        None = Entry,
        Button = Command,
        ICommand = Command,
        Date = DatePicker,
        ShortDate = DatePicker,
        DateTime = DatePicker,
        Multiline = NotePad,
        MultiLine = NotePad,
        LongString = NotePad,
        Link = Hyperlink,
        TrackBar = Slider,
        UpDown = Stepper,
        ReadOnly = Label,
        Subcategory = SubCategory,
        TreeModel = SubCategory,
        EnumLookup = EnumPicker,
        LookupComboBox = LookupPicker,
        LookupEditor = LookupPicker,
        Selection = LookupPicker,
        LookupListPicker = ListLookupPicker,
        ModelList = EditableModelList,
        Boolean = Switch,
        WordToggle = Switch,
        // Editors of their own: a group heading, an entry nested under one, a property that is
        // never shown, and a page built by a custom view builder.
        Grouper = Custom + 1,
        Nested,
        NoShow,
        Page
    }
}
