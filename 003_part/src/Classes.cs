/*
 * Writes a zip package of XML parts through two resumable async state machines, and defines the
 * token types used for RTF text. ArchiveSaveStateMachine opens the archive at FilePath, sets the
 * best compression level, awaits owner.b on it, and disposes the archive once that await has
 * finished or thrown. PackageWriteStateMachine runs numbered steps in a fixed order. Each step
 * serialises one XML part into a memory stream, passes the stream to bc under its entry name, and
 * records that name, so the last step can list every stored entry in [Content_Types].xml. Both
 * machines keep their progress in State: negative while running, the step number while suspended,
 * and -2 once done.
 */
using System;

internal partial class DocxWriter {
    private partial struct ArchiveSaveStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
        void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
            int num = this.State;
            DocxWriter owner = this.Owner;
            try {
                // State 0 means the machine is resuming after the awaited call; the archive is
                // created only on a fresh pass, because on resume e still holds the archive that
                // is already open.
                if (num != 0) {
                    this.e = new C1.Zip.C1ZipFile(this.FilePath, true);
                }
                try {
                    System.Runtime.CompilerServices.TaskAwaiter awaiter;
                    if (num != 0) {
                        this.e.CompressionLevel = C1.Zip.CompressionLevelEnum.BestCompression;
                        awaiter = owner.b(this.e).GetAwaiter();
                        // If owner.b is still pending, state 0 and the awaiter in f are saved and
                        // MoveNext returns; the builder calls MoveNext again on completion, and
                        // the else branch takes the awaiter back.
                        if (!awaiter.IsCompleted) {
                            num = (this.State = 0);
                            this.f = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, DocxWriter.ArchiveSaveStateMachine>(ref awaiter, ref this);
                            return;
                        }
                    }
                    else {
                        awaiter = this.f;
                        this.f = default(System.Runtime.CompilerServices.TaskAwaiter);
                        num = (this.State = -1);
                    }
                    // GetResult rethrows any failure from owner.b, and the outer catch passes it
                    // to the builder.
                    awaiter.GetResult();
                }
                finally {
                    // num is 0 only while suspended, so the archive stays open for the pending
                    // call and is disposed only after that call has completed or failed.
                    if (num < 0 && this.e != null) {
                        this.e.Dispose();
                    }
                }
                this.e = null;
            }
            catch (System.Exception ex) {
                this.State = -2;
                this.Builder.SetException(ex);
                return;
            }
            this.State = -2;
            this.Builder.SetResult();
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
            this.Builder.SetStateMachine(stateMachine);
        }
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private struct PackageWriteStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
        public int State;
        public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
        public DocxWriter Owner;
        public C1.Zip.C1ZipFile Archive;
        /// <summary>
        /// Entry names stored so far, in write order; the final step reads them to build the
        /// content type list.
        /// </summary>
        private System.Collections.Generic.List<string> contentTypes;
        /// <summary>
        /// The buffer and writer for the current part are kept in fields so they survive a
        /// suspension inside WritePart and can be disposed after the resumed await.
        /// </summary>
        private System.IO.MemoryStream stream;
        private System.Xml.XmlWriter writer;
        private System.Runtime.CompilerServices.TaskAwaiter awaiter;
        /// <summary>
        /// The key enumerator is held as a field so the relationship loop can continue from the
        /// same key after a suspension.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>.KeyCollection.Enumerator keys;
        void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
            int num = this.State;
            DocxWriter owner = this.Owner;
            try {
                if (num < 0) {
                    this.contentTypes = new System.Collections.Generic.List<string>();
                    owner.arn = this.Archive;
                }
                // Each WritePart call is one step; it returns true only when it has suspended, and
                // MoveNext must then return at once. On resume, every step before the saved one is
                // skipped.
                if (this.WritePart(ref num, 0, w => owner.e(w), null, "_rels/.rels")) {
                    return;
                }
                if (this.WritePart(ref num, 1, w => owner.g(w), null, "docProps/app.xml")) {
                    return;
                }
                if (this.WritePart(ref num, 2, w => owner.h(w), null, "docProps/core.xml")) {
                    return;
                }
                if (this.WritePart(ref num, 3, w => owner.n(w), "styles.xml", "word/styles.xml")) {
                    return;
                }
                if (this.WritePart(ref num, 4, w => owner.o(w), "settings.xml", "word/settings.xml")) {
                    return;
                }
                if (this.WritePart(ref num, 5, w => owner.p(w), "webSettings.xml", "word/webSettings.xml")) {
                    return;
                }
                if (this.WritePart(ref num, 6, w => owner.v(w), null, "word/document.xml")) {
                    return;
                }
                if (this.WritePart(ref num, 7, w => owner.q(w), "fontTable.xml", "word/fontTable.xml")) {
                    return;
                }
                // The list table is read only on a fresh pass. On resume at step 8 the local stays
                // null, but the num == 8 test still enters WritePart to finish the await. With no
                // list table, or on resume at a later step, numbering.xml is skipped.
                C1.Word.Objects.RtfListTable rtfListTable = null;
                if (num < 0) {
                    rtfListTable = owner.arm.bf.d;
                }
                if ((num == 8 || rtfListTable != null) && this.WritePart(ref num, 8, w => owner.s(w, rtfListTable), "numbering.xml", "word/numbering.xml")) {
                    return;
                }
                if (this.WritePart(ref num, 9, w => owner.k(w), "theme/theme1.xml", "word/theme/theme1.xml")) {
                    return;
                }
                if (num < 0) {
                    this.keys = owner.ark.Keys.GetEnumerator();
                }
                // Only keys whose list is non-empty produce an entry, so key x with two names
                // gives word/_rels/x.xml.rels, while a key with an empty list gives nothing.
                if (num < 0 || num == 10) {
                    try {
                        // On resume at step 10 the body runs once without MoveNext, which finishes
                        // the pending entry for the same key; current is null then, but the write
                        // delegate is not called while resuming.
                        bool resuming = num == 10;
                        while (resuming || this.keys.MoveNext()) {
                            string current = null;
                            if (!resuming) {
                                current = this.keys.Current;
                                if (owner.ark[current].Count == 0) {
                                    continue;
                                }
                            }
                            resuming = false;
                            if (this.WritePart(ref num, 10, w => owner.f(w, current), null, string.Format("word/_rels/{0}.xml.rels", current))) {
                                return;
                            }
                        }
                    }
                    finally {
                        // The enumerator is disposed only when the loop has ended or thrown, not
                        // while it is suspended mid-loop.
                        if (num < 0) {
                            this.keys.Dispose();
                        }
                    }
                    this.keys = default(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>.KeyCollection.Enumerator);
                }
                // parts.ToArray() runs inside the delegate before step 11 adds its own name, so
                // [Content_Types].xml is not listed. With a list table and one non-empty key, the
                // array holds 11 names: 8 fixed parts, numbering, theme and one rels file.
                System.Collections.Generic.List<string> parts = this.contentTypes;
                if (this.WritePart(ref num, 11, w => owner.j(w, parts.ToArray()), null, "[Content_Types].xml")) {
                    return;
                }
            }
            catch (System.Exception ex) {
                // Any failure ends the machine in state -2 and drops the name list before faulting
                // the task.
                this.State = -2;
                this.contentTypes = null;
                this.Builder.SetException(ex);
                return;
            }
            this.State = -2;
            this.contentTypes = null;
            this.Builder.SetResult();
        }
        /// <summary>
        /// Runs or resumes one step and does nothing when resuming at another step. A fresh pass
        /// buffers the XML, records names, and starts bc; if bc is pending, the state and awaiter
        /// are stored and true is returned. A resumed pass takes the stored awaiter and finishes
        /// it.
        /// </summary>
        private bool WritePart(ref int num, int step, System.Action<System.Xml.XmlWriter> write, string documentPart, string entryName) {
            if (num >= 0 && num != step) {
                return false;
            }
            System.Runtime.CompilerServices.TaskAwaiter pending;
            if (num != step) {
                this.stream = new System.IO.MemoryStream();
            }
            try {
                if (num != step) {
                    this.writer = System.Xml.XmlWriter.Create(this.stream);
                }
                try {
                    if (num != step) {
                        write(this.writer);
                        this.writer.Flush();
                        // Names are recorded only after write and Flush succeed, so a part whose
                        // writer throws is never listed or stored.
                        if (documentPart != null) {
                            this.Owner.ark[this.Owner.arp].Add(documentPart);
                        }
                        this.contentTypes.Add(entryName);
                        pending = DocxWriter.bc(this.Archive, this.stream, entryName, 3).GetAwaiter();
                        if (!pending.IsCompleted) {
                            num = (this.State = step);
                            this.awaiter = pending;
                            this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, DocxWriter.PackageWriteStateMachine>(ref pending, ref this);
                            return true;
                        }
                    }
                    else {
                        pending = this.awaiter;
                        this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                        num = (this.State = -1);
                    }
                    // This rethrows a failure from bc; with num negative, the finally blocks then
                    // dispose the writer and the stream.
                    pending.GetResult();
                }
                finally {
                    // While suspended, num equals step, so the writer and stream stay open for the
                    // resumed pass.
                    if (num < 0 && this.writer != null) {
                        this.writer.Dispose();
                    }
                }
                this.writer = null;
            }
            finally {
                if (num < 0 && this.stream != null) {
                    this.stream.Dispose();
                }
            }
            this.stream = null;
            return false;
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
            this.Builder.SetStateMachine(stateMachine);
        }
    }

    [System.Flags]
    private enum PackageFlags {
        Flag1 = 1,
        Flag4 = 4,
        Flag8 = 8,
        Flag16 = 16,
        Flag32 = 32,
        Flag64 = 64,
        Flag128 = 128,
        Flag256 = 256,
        Flag512 = 512,
        Flag1024 = 1024,
        Flag2048 = 2048,
        Flag4096 = 4096,
        Flag8192 = 8192,
        Flag10272 = 10272,
        Flag14377 = 14377,
        Flag12285 = 12285,
    }
}
/// <summary>
/// Base of all RTF tokens: it carries a kind for dispatch and a settable ordinal that stays -1
/// until it is assigned.
/// </summary>
internal abstract class RtfToken {
    private int ordinal;
    public abstract RtfTokenKind Kind {
        get;
    }

    public RtfToken() {
        this.ordinal = -1;
    }
    internal int Ordinal {
        get {
            return this.ordinal;
        }
        set {
            this.ordinal = value;
        }
    }
}
internal class RtfNewLineToken : RtfToken {
    public RtfNewLineToken() {
    }
    public override RtfTokenKind Kind {
        get {
            return RtfTokenKind.NewLine;
        }
    }
    public override string ToString() {
        return System.Environment.NewLine;
    }
}
internal class RtfSemicolonToken : RtfToken {
    public RtfSemicolonToken() {
    }
    public override RtfTokenKind Kind {
        get {
            return RtfTokenKind.Semicolon;
        }
    }
    public override string ToString() {
        return ";";
    }
}
/// <summary>
/// One class stands for both braces; IsClosing selects which brace ToString prints, and Position
/// keeps the offset given at construction.
/// </summary>
internal class RtfGroupStartToken : RtfToken {
    private long position;
    private bool isClosing;
    public RtfGroupStartToken(long position) {
        this.position = position;
        this.isClosing = false;
    }
    internal long Position {
        get {
            return this.position;
        }
    }
    internal bool IsClosing {
        get {
            return this.isClosing;
        }
        set {
            this.isClosing = value;
        }
    }
    public override RtfTokenKind Kind {
        get {
            return RtfTokenKind.GroupStart;
        }
    }
    public override string ToString() {
        if (!this.isClosing) {
            return "{";
        }
        return "}";
    }
}
/// <summary>
/// An opening token prints the brace followed by the ignorable-destination marker; a closing one
/// prints a plain brace.
/// </summary>
internal class RtfIgnorableGroupToken : RtfGroupStartToken {
    public RtfIgnorableGroupToken(long position) : base(position) {
    }
    public override RtfTokenKind Kind {
        get {
            return RtfTokenKind.IgnorableGroup;
        }
    }
    public override string ToString() {
        if (!this.IsClosing) {
            return "{\\*\\";
        }
        return "}";
    }
}
internal abstract class RtfValueToken : RtfToken {
    public RtfValueToken() {
    }
    /// <summary>
    /// Only numeric control words and text yield a value, the number boxed as int and the text as
    /// string; any other value token, including a plain control word, gives null. The numeric
    /// variable has the derived type, so it reaches the int Value rather than the inherited name.
    /// </summary>
    public object Value {
        get {
            RtfNumericControlWordToken numeric = this as RtfNumericControlWordToken;
            if (numeric != null) {
                return numeric.Value;
            }
            RtfTextToken text = this as RtfTextToken;
            if (text != null) {
                return text.Value;
            }
            return null;
        }
    }
}
internal class RtfTextToken : RtfValueToken {
    private string value;
    public RtfTextToken(string value) {
        this.value = value;
    }
    public string Value {
        get {
            return this.value;
        }
    }
    public override RtfTokenKind Kind {
        get {
            return RtfTokenKind.Text;
        }
    }
    public override string ToString() {
        return this.value;
    }
}
internal class RtfControlWordToken : RtfValueToken {
    private string value;
    public RtfControlWordToken(string value) {
        this.value = value;
    }
    public string Value {
        get {
            return this.value;
        }
    }
    public override RtfTokenKind Kind {
        get {
            return RtfTokenKind.ControlWord;
        }
    }
    public override string ToString() {
        return this.value;
    }
}
internal class RtfNumericControlWordToken : RtfControlWordToken {
    /// <summary>
    /// This hides the inherited string Value, which still holds the control word's name and is
    /// reached through base.Value.
    /// </summary>
    private int value;
    public RtfNumericControlWordToken(string name, int value) : base(name) {
        this.value = value;
    }
    public int Value {
        get {
            return this.value;
        }
    }
    public override RtfTokenKind Kind {
        get {
            return RtfTokenKind.NumericControlWord;
        }
    }
    /// <summary>
    /// Name and number are joined with no separator, so name "fs" with value 24 gives "fs24".
    /// </summary>
    public override string ToString() {
        return base.Value.ToString() + this.value.ToString();
    }
}
