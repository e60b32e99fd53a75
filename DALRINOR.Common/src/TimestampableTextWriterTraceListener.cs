using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;

namespace DALRINOR.Common
{
    /// <summary>
    /// <b>TimestampableTextWriterTraceListener</b> will timestamp all its <see cref="Trace"/> output.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This enables time profiling of <see cref="Trace"/> output, if <see cref="TraceOptions.DateTime"/>
    /// is specified in the <see cref="TraceListener.TraceOutputOptions"/>
    /// </para>
    /// </remarks>
    public class TimestampableTextWriterTraceListener : TextWriterTraceListener
    {
        /// <summary>
        /// Category names are matched with List.Contains, which is ordinal and case-sensitive. A
        /// null category can be stored and matched like any other value.
        /// </summary>
        private List<String> _IgnoreCategories;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampableTextWriterTraceListener"/> class with the
        /// <see cref="Console.Out"/> as the target.
        /// </summary>
        public TimestampableTextWriterTraceListener()
        {
            // Every constructor calls Init, so _IgnoreCategories is never null once construction
            // finishes.
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampableTextWriterTraceListener"/> class using the 
        /// specified stream as the recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="stream">A <see cref="Stream"/> that represents the stream the instance writes to.</param>
        public TimestampableTextWriterTraceListener(Stream stream)
            : base(stream)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampableTextWriterTraceListener"/> class, using the 
        /// specified file as the recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="fileName">The file  name of the file the instance writes to.</param>
        public TimestampableTextWriterTraceListener(string fileName)
            : base(fileName)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampableTextWriterTraceListener"/> class, using the 
        /// specified writer as recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="writer">A <see cref="TextWriter"/> that receives the debugging and tracing output.</param>
        public TimestampableTextWriterTraceListener(TextWriter writer)
            : base(writer)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampableTextWriterTraceListener"/> class, using the 
        /// specified stream as the recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="stream">A <see cref="Stream"/> that represents the stream the instance writes to.</param>
        /// <param name="name">The name of the new instance.</param>
        public TimestampableTextWriterTraceListener(Stream stream, string name)
            : base(stream, name)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampableTextWriterTraceListener"/> class, using the 
        /// specified file as the recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="fileName">The file  name of the file the instance writes to.</param>
        /// <param name="name">The name of the new instance.</param>
        public TimestampableTextWriterTraceListener(string fileName, string name)
            : base(fileName, name)
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimestampableTextWriterTraceListener"/> class, using the 
        /// specified writer as recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="writer">A <see cref="TextWriter"/> that receives the debugging and tracing output.</param>
        /// <param name="name">The name of the new instance.</param>
        public TimestampableTextWriterTraceListener(TextWriter writer, string name)
            : base(writer, name)
        {
            Init();
        }

        /// <summary>
        /// Returns a <see cref="ReadOnlyCollection{T}"/> instance of <see cref="IgnoredCategories"/>.
        /// </summary>
        public ReadOnlyCollection<string> IgnoredCategories => new ReadOnlyCollection<string>(_IgnoreCategories);

        /// <summary>
        /// Adds the <paramref name="category"/> to the list of categories to ignore.
        /// </summary>
        /// <param name="category">The name of the category to ignore.</param>
        /// <remarks>
        /// Categories in the list of <see cref="IgnoredCategories"/> will not be traced to the output.
        /// </remarks>
        public void AddIgnoredCategory(String category)
        {
            // The check keeps the list free of duplicates, so a single Remove call is enough to
            // stop ignoring a category.
            if (!_IgnoreCategories.Contains(category))
            {
                _IgnoreCategories.Add(category);
            }
        }

        /// <summary>
        /// Removes the <paramref name="category"/> from the list of categories to ignore.
        /// </summary>
        /// <param name="category">The name of the category to ignore.</param>
        public void RemoveIgnoredCategory(String category)
        {
            if (_IgnoreCategories.Contains(category))
            {
                _IgnoreCategories.Remove(category);
            }
        }

        private void Init()
        {
            // This assigns a new empty list, so calling Init again would discard every ignored
            // category.
            _IgnoreCategories = new List<String>();
        }

        /// <summary>
        /// Writes the specified text followed by a line terminator to the <see cref="TextWriter"/> instance.
        /// </summary>
        /// <param name="message">A string message to write to the <see cref="TextWriter"/>.</param>
        /// <remarks>
        /// <para>
        /// If <see cref="TraceOptions.DateTime"/> is specified in the <see cref="TraceListener.TraceOutputOptions"/>
        /// this method overload will prepend a timestamp to the <paramref name="message"/>.
        /// </para>
        /// </remarks>
        public override void WriteLine(string message)
        {
            // The timestamp uses local time and the current culture's default format, not UTC.
            if ((this.TraceOutputOptions & TraceOptions.DateTime) == TraceOptions.DateTime)
            {
                // Output has the form "<local time>: message". The timestamp is added only when
                // DateTime is set in TraceOutputOptions.
                base.WriteLine(String.Format("{0}: {1}", DateTime.Now.ToString(), message));
            }
            else
            {
                base.WriteLine(message);
            }
        }

        /// <summary>
        /// Writes the value of the object's <see cref="Object.ToString()"/> method followed by a line terminator to the
        /// <see cref="TextWriter"/> instance.
        /// </summary>
        /// <param name="o">A <see cref="Object"/> whose fully qualified class name you want to write.</param>
        /// <remarks>
        /// <para>
        /// If <see cref="TraceOptions.DateTime"/> is specified in the <see cref="TraceListener.TraceOutputOptions"/>
        /// this method overload will prepend a timestamp to the value of <paramref name="o"/>.
        /// </para>
        /// </remarks>
        public override void WriteLine(object o)
        {
            if ((this.TraceOutputOptions & TraceOptions.DateTime) == TraceOptions.DateTime)
            {
                // The object is formatted through String.Format, so a null object writes only the
                // timestamp prefix.
                base.WriteLine(String.Format("{0}: {1}", DateTime.Now.ToString(), o));
            }
            else
            {
                base.WriteLine(o);
            }
        }

        /// <summary>
        /// Writes a category name, followed by the value of the object's <see cref="Object.ToString()"/> method
        /// followed by a line terminator to the <see cref="TextWriter"/> instance.
        /// </summary>
        /// <param name="o">A <see cref="Object"/> whose fully qualified class name you want to write.</param>
        /// <param name="category">A category name used to organize the output.</param>
        /// <remarks>
        /// <para>
        /// If the category specified in the parameter <paramref name="category"/> is found in the 
        /// <see cref="IgnoredCategories"/> this method does nothing.
        /// </para>
        /// <para>
        /// If <see cref="TraceOptions.DateTime"/> is specified in the <see cref="TraceListener.TraceOutputOptions"/>
        /// this method overload will prepend a timestamp to the value of <paramref name="o"/>.
        /// </para>
        /// </remarks>
        public override void WriteLine(object o, string category)
        {
            // The base category overload builds its line and, as the member docs describe, the
            // timestamp is applied through the overridden single-argument WriteLine. The filter
            // only needs to decide whether the base call happens at all.
            if (!_IgnoreCategories.Contains(category))
            {
                base.WriteLine(o, category);
            }
        }

        /// <summary>
        /// Writes a category name and <paramref name="message"/> message followed by a line terminator to the 
        /// <see cref="TextWriter"/> instance.
        /// </summary>
        /// <param name="message">A <see cref="String"/> you want to write.</param>
        /// <param name="category">A category name used to organize the output.</param>
        /// <remarks>
        /// <para>
        /// If the category specified in the parameter <paramref name="category"/> is found in the 
        /// <see cref="IgnoredCategories"/> this method does nothing.
        /// </para>
        /// <para>
        /// If <see cref="TraceOptions.DateTime"/> is specified in the <see cref="TraceListener.TraceOutputOptions"/>
        /// this method overload will prepend a timestamp to the value of <paramref name="message"/>.
        /// </para>
        /// </remarks>
        public override void WriteLine(string message, string category)
        {
            // Ignored categories are dropped before any formatting, so no output is produced for
            // them.
            if (!_IgnoreCategories.Contains(category))
            {
                base.WriteLine(message, category);
            }
        }
    }// class TimestampableTextWriterTraceListener
} // DALRINOR.Common
