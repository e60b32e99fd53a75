/// <summary>
/// Decides whether a caller from another assembly lets Validate skip the license lookup. The
/// attribute is applied to the assembly that contains it, and each instance holds one or more name
/// patterns. IsTrustedCaller reads every instance and walks the current call stack. It returns true
/// at the first frame whose assembly is not this one, has a different public key token, and has a
/// full name containing all the ';'-separated parts of some pattern in order. Reflection failures
/// give false rather than an exception.
/// </summary>
[global::System.AttributeUsage(global::System.AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
sealed class TrustedAssemblyAttribute : global::System.Attribute
{
    /// <summary>
    /// Patterns exactly as passed to the constructor; each may hold several parts separated by ';',
    /// and the array may be null.
    /// </summary>
    private string[] assemblyNames;

    public TrustedAssemblyAttribute(params string[] assemblyNames)
    {
        AssemblyNames = assemblyNames;
    }
    private string[] AssemblyNames
    {
        get { return assemblyNames; }
        set { assemblyNames = value; }
    }

    /// <summary>
    /// Resolves the frame's method, then the type it was reflected from, then that type's assembly.
    /// Returns null if any step yields null or throws, so the caller skips frames it cannot
    /// resolve.
    /// </summary>
    private static string GetAssemblyName(global::System.Diagnostics.StackFrame frame)
    {
        string assemblyFullName = null;
        try
        {
            global::System.Reflection.MethodBase method = frame.GetMethod();
            if (method != null)
            {
                global::System.Type type = method.ReflectedType;
                if (type != null)
                {
                    global::System.Reflection.Assembly assembly = type.Assembly;
                    if (assembly != null)
                    {
                        assemblyFullName = assembly.FullName;
                    }
                }
            }
        }
        catch
        {
            assemblyFullName = null;
        }
        return assemblyFullName;
    }

    internal static bool IsTrustedCaller()
    {
        TrustedAssemblyAttribute[] attributes = null;
        try
        {
            // Reads attributes only from the assembly that contains this code; an exception here
            // leaves the array null and the method returns false.
            attributes = global::System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(TrustedAssemblyAttribute), false) as TrustedAssemblyAttribute[];
        }
        catch
        {
            attributes = null;
        }
        if (attributes != null && attributes.Length != 0)
        {
            global::System.Collections.Generic.List<string> assemNames = new global::System.Collections.Generic.List<string>();
            foreach (TrustedAssemblyAttribute attr in attributes)
            {
                string[] vNames = attr.AssemblyNames;
                if (vNames != null && vNames.Length != 0)
                {
                    assemNames.AddRange(vNames);
                }
            }
            if (assemNames != null && assemNames.Count > 0)
            {
                // The executing assembly's token suffix, from "PublicKeyToken=" to the end of its
                // full name, is the reference. A name without that text (index -1) or starting
                // with it (index 0) makes the check return false.
                string executeAssemblyFullName = global::System.Reflection.Assembly.GetExecutingAssembly().FullName;
                int publicKeyFlagStart = executeAssemblyFullName.LastIndexOf("PublicKeyToken=", global::System.StringComparison.OrdinalIgnoreCase);
                if (publicKeyFlagStart > 0)
                {
                    string publicKey = executeAssemblyFullName.Substring(publicKeyFlagStart);
                    global::System.Diagnostics.StackFrame[] frames = new global::System.Diagnostics.StackTrace().GetFrames();
                    if (frames != null && frames.Length != 0)
                    {
                        foreach (global::System.Diagnostics.StackFrame frame in frames)
                        {
                            string frameAssemblyName = GetAssemblyName(frame);
                            // Skips frames from this assembly itself and frames whose assembly
                            // could not be resolved.
                            if (frameAssemblyName != executeAssemblyFullName && frameAssemblyName != null)
                            {
                                int fpublicKeyFlagStart = frameAssemblyName.LastIndexOf("PublicKeyToken=", global::System.StringComparison.OrdinalIgnoreCase);
                                // A frame whose token suffix equals this assembly's is never
                                // compared with the patterns, so only assemblies with a different
                                // signing token can match.
                                if (frameAssemblyName.Substring(fpublicKeyFlagStart) != publicKey)
                                {
                                    foreach (string assemStr in assemNames)
                                    {
                                        string[] seditableAssemblyNames = assemStr.Split(';');
                                        if (seditableAssemblyNames != null && seditableAssemblyNames.Length != 0)
                                        {
                                            int index = 0;
                                            foreach (string str in seditableAssemblyNames)
                                            {
                                                index = frameAssemblyName.IndexOf(str, index, global::System.StringComparison.OrdinalIgnoreCase);
                                                if (index < 0)
                                                {
                                                    break;
                                                }
                                                index += str.Length;
                                            }
                                            // A break leaves index negative, so only a pattern
                                            // whose parts were all found returns true. Otherwise
                                            // the next pattern is tried, then the next frame.
                                            if (index >= 0)
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Reached when there are no attributes or patterns, the token is missing, or no frame
        // matched.
        return false;
    }
}
