namespace C1.Report.ScriptEngine
{
    /// <summary>
    /// Token types (categories) of the script language: the categories Token uses.
    /// </summary>
    internal enum TKTYPE
    {
        ADDSUB,
        GROUP,
        MULDIV,
        COMPARE,
        POWER,
        MEMBER,
        STATEMENT,
        LOGICAL,
        BUILTIN,
        LIT,
        USER
    }
}
