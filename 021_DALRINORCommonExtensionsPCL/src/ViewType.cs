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
        Custom
    }
}
