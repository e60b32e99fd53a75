using System;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using C1.Chart;
using C1.Document;
using C1.Document.Serialization;
using C1.Interop;
using C1.Report.Imaging;
using C1.Report.Legacy;
using DS.Documents.Barcode;
using DS.Documents.Data;
using DS.Documents.Imaging;
using C1.Report.Rendering;
using DS.Documents.Script;
using System.Globalization;
using System.ComponentModel.Design;
using C1.Report.Design;

namespace C1.Report
{
    /// <summary>
    /// Represents a control that creates banded reports and provides previewing, printing and exporting functionalities.
    /// </summary>
    /// <remarks>
    /// <para>The report is represented by the <see cref="Sections"/> collection, which contains one or more <see cref="Section"/> items.
    /// Each section is represented by a rectangular area that contains controls.</para>
    /// <para>
    /// To print a simple list of data, place controls (fields) in the Details section.
    /// The controls have their own location, so they can be aligned horizontally or vertically with each other.
    /// You can also use the <see cref="C1.Report.Section.Repeat"/> property to repeat each section until there are no more data records.
    /// The <see cref="C1.Report.FlexReport.DataSource"/> property is used to specify the source of the data.
    /// </para>
    /// <para>
    /// If the Details section does not have enough space to hold all controls, vertical field positions may be changed so that they fit
    /// in subsequent renderings of the Details section on the next pages. In this case, the section is split between pages.
    /// </para>
    /// <para>To print a multi-level listing, use <see cref="C1.Report.Group"/> objects. Each group has a <see cref="C1.Report.Group.GroupHeader"/>
    /// and a <see cref="C1.Report.Group.GroupFooter"/> used to print summary information such as group totals.
    /// The group is defined by the <see cref="C1.Report.Group.GroupBy"/> property.
    /// You should specify groups by adding items to the <see cref="Groups"/> collection.</para>
    /// <para>To enhance the report with summary information, you can use fields (controls).
    /// For example, to display total cost for the group in the group footer, you can set the <see cref="C1.Report.Cell.Aggregate"/>
    /// property to <b>Aggregate.Sum</b> and the <see cref="C1.Report.Cell.AggregateField"/> property to <b>"Cost"</b>.
    /// To include the summary information on different levels, use appropriate values for<see cref="C1.Report.Cell.AggregateRunning"/> property.</para>
    /// </remarks>
    public partial class FlexReport : C1DocumentSource, IC1Serializable, IReportHost
    {
        private Field ImportCustomField(XmlNodeWrapperBase nodeField, XmlNodeWrapperBase nodeCustom, string asm, string classname)
        {
            try
            {
                Field field;
                if (_wellKnowAssemblies.IndexOf(asm) >= 0)
                {
                    Assembly assembly = ResolveAssembly(_currentAssembly);
                    if (classname.EndsWith(".SuperLabel"))
                    {
                        classname = _SuperLabelClass;
                    } else if (classname.EndsWith(".Map"))
                    {
                        classname = _MapClass;
                    }
                    else
                    {
                        throw new Exception(asm + ", " + classname);
                    }
                    field = CreateCustomField(assembly, classname);
                } else
                {
                    field = CreateCustomField(ResolveAssembly(asm), classname);
                }
                field.ParentReport = this;
                field.Import(nodeField);
                ImportBarcode(field, nodeCustom);

                XmlNodeWrapper node = nodeCustom as XmlNodeWrapper;
                if (node != null)
                {
                    field.Load(node.Node.ChildNodes);
                }
                return field;
            } catch (Exception ex)
            {
                throw new Exception(string.Format(Strings.FailedToCreateCustomField, classname, asm, ex.Message));
            }
        }

        private static Field CreateCustomField(Assembly assembly, string classname)
        {
            Type type = assembly.GetType(classname, false, true);
            if (type == null || type.IsAbstract || !typeof(Field).IsAssignableFrom(type))
                throw new Exception(classname);
            return (Field)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Imports the data from the legacy structure contained in the given XML element into this report.
        /// </summary>
        internal void ReadLegacyReport(XmlNodeWrapperBase node)
        {
            _strName = Utils.ReadString(node, "Name", null);

            XmlNodeWrapperBase node2 = node.SelectSingleNode("ReportInfo");
            if (node2 != null) _reportInfo.Import(node2);
            node2 = node.SelectSingleNode("DataSource");
            if (node2 != null) _dataSources[0].Import(node2);
            node2 = node.SelectSingleNode("Layout");
            if (node2 != null) _layout.ImportElement(node2);

            Utils.ReadFont(Font, node, "Font");
            var fonts = node.SelectNodes("Fonts/Font");
            if (fonts != null)
            {
                for (int k = 0; k < fonts.Count; k++)
                {
                    var fd = new FontData(new FontHolder(null), FontEmbedType.None);
                    fd.Import(fonts[k]);
                    _fonts.Add(fd);
                }
            }

            _strOnOpen = Utils.ReadString(node, "OnOpen", null);
            _strOnClose = Utils.ReadString(node, "OnClose", null);
            _strOnNoData = Utils.ReadString(node, "OnNoData", null);
            _strOnPage = Utils.ReadString(node, "OnPage", null);
            _strOnError = Utils.ReadString(node, "OnError", null);
            _strScripts = Utils.ReadString(node, "GlobalScripts", null);
            _maxPages = Utils.ReadInt(node, "MaxPages", 0);
            _fDoEvents = Utils.ReadBool(node, "DoEvents", true);
            
            _tag = Utils.ReadTag(node, "Tag", null);
            _growShrinkMode = Utils.ReadEnum<GrowShrinkModeEnum>(node, "GrowShrinkMode", GrowShrinkModeEnum.C1Report);

            _fIgnoreScriptErrors = Utils.ReadBool(node, "IgnoreScriptErrors", true);
            _fExposeScriptObjects = Utils.ReadBool(node, "ExposeScriptObjects", false);
            _recordsPerPage = Utils.ReadInt(node, "RecordsPerPage", 0);

            // Read right to left before importing compatibility options.
            _strRightToLeft = Utils.ReadNullableBool(node, "RightToLeft", null);

            BehaviorOptions.EnableAggregatesOnReportFields = true; // Backward compatibility.

            node2 = node.SelectSingleNode("CompatibilityOptions");
            if (node2 != null) _compatibilityOptions.Import(node2);

            string version = node.GetAttr("version");
            if (version == null)
                version = "";

            bool backStyle = node.SelectSingleNode("Fields/Field/BackStyle") != null;

            var groups = node.SelectNodes("Groups/Group");
            if (groups != null)
            {
                for (int nSec = 0; nSec < groups.Count; nSec++)
                {
                    Group gr = new Group();
                    gr.ParentReport = this;
                    gr.Import(groups[nSec]);
                    _groups.Source.Add(gr);
                }
            }

            var sections = node.SelectNodes("Sections/Section");
            if (sections != null)
            {
                for (int nSec = 0; nSec < sections.Count; nSec++)
                {
                    // Read section number (can be incorrect on old reports).
                    int type;
                    var typeNode = sections[nSec].SelectSingleNode("Type");
                    if (typeNode != null)
                    {
                        if (!Int32.TryParse(typeNode.GetInnerText(), NumberStyles.Any, CultureInfo.InvariantCulture, out type))
                        {
                            type = nSec;
                        }
                    }
                    else
                    {
                        type = nSec;
                    }

                    Section section;
                    if (type < 0 || type >= _sections.Count)
                    {
                        // If type is not recognizable, create a new section of unknown type; do not rearrange sections.
                        section = new Section(this, (SectionTypeEnum)type, null, true);
                        _sections.Source.Add(section);
                    } else
                    {
                        section = _sections[type];
                    }

                    section.Import(sections[nSec]);
                }
            }

            var fields = node.SelectNodes("Fields/Field");
            if (fields != null)
            {
                for (int n = 0; n < fields.Count; n++)
                {
                    XmlNodeWrapperBase fieldXml = fields[n];
                    FieldBase field;
                    XmlNodeWrapperBase customXml = fieldXml.SelectSingleNode("CustomField");
                    if (customXml == null || string.IsNullOrEmpty(customXml.GetAttr("asm")) || string.IsNullOrEmpty(customXml.GetAttr("class")))
                    {
                        field = ImportSimpleField(fieldXml, version);
                    } else
                    {
                        string asm = customXml.GetAttr("asm").ToLower(CultureInfo.InvariantCulture);
                        string classname = customXml.GetAttr("class");

                        if (classname.EndsWith(".Chart"))
                        {
                            field = ImportChartField(fieldXml, classname);
                        }
                        else if (classname.EndsWith(".QRCode"))
                        {
                            field = ImportQRField(fieldXml);
                        }
                        else if (classname.EndsWith(".Gradient"))
                        {
                            field = ImportGradientField(fieldXml);
                        }
                        else
                        {
                            field = ImportCustomField(fieldXml, customXml, asm, classname);
                        }
                    }

                    if (backStyle) {
                        C1SolidBrush brush = field.Background as C1SolidBrush;
                        if (brush != null && !C1Colors.IsTransparent(brush.Color) && fieldXml.SelectSingleNode("BackStyle") == null) {
                            // '<BackStyle Empty="True" />' does not mean BackDrop.IsEmpty so we need to fix it for backward compatibility.
                            brush.SetColor(C1Colors.Transparent);
                        }
                    }

                    _fields.Source.Add(field);
                }
            }

            _sections.SetGroupCount(_groups.Count);

            // Logic for backward compatibility last. Needs imported data.
            if (Layout.Columns > 1)
            { // We don't need to rearrange a single column.
                bool rowLayout = Layout.ColumnLayout != ColumnLayoutEnum.Down;
                foreach (Section s in _sections)
                {
                    if (s.Type >= SectionTypeEnum.GroupHeader1)
                    {
                        s.ChangeColumnLayout(8, rowLayout); // Force orientation to match backward compatibility changes in filled out NextColumnIsRow.
                    }
                }
            }

            foreach (Group gr in _groups)
            {
                Section secHeader = gr.SectionHeader;
                if (!secHeader.Visible || FC.LEQ(secHeader.Height, 0d))
                {
                    gr.OutlineLabel.Value = null;
                }
            }
        }

        internal class ReportPropsTable<T> : C1PropsTable<T> where T : FlexReport
        {
            public ReportPropsTable()
            {
                RegisterProp("Name",
                    delegate (C1WriterBase w, T rep) { w.WriteIfNotNullOrEmpty("Name", rep._strName); },
                    delegate (C1ReaderBase r, T rep) { rep._strName = r.ReadString(); }
                );

                RegisterProp("DataSourceName",
                    delegate (C1WriterBase w, T rep) { w.WriteString("DataSourceName", rep._strDefaultDataSourceName); },
                    delegate (C1ReaderBase r, T rep) { rep._strDefaultDataSourceName = r.ReadString(); }
                );

                RegisterProp("MaxPages",
                    delegate (C1WriterBase w, T rep) { w.WriteInt("MaxPages", rep._maxPages, 0); },
                    delegate (C1ReaderBase r, T rep) { rep._maxPages = r.ReadInt(); }
                );

                RegisterProp("IgnoreScriptErrors",
                    delegate (C1WriterBase w, T rep) { w.WriteBool("IgnoreScriptErrors", rep._fIgnoreScriptErrors, true); },
                    delegate (C1ReaderBase r, T rep) { rep._fIgnoreScriptErrors = r.ReadBool(); }
                );

                RegisterProp("ExposeScriptObjects",
                    delegate (C1WriterBase w, T rep) { w.WriteBool("ExposeScriptObjects", rep._fExposeScriptObjects, false); },
                    delegate (C1ReaderBase r, T rep) { rep._fExposeScriptObjects = r.ReadBool(); }
                );

                RegisterProp("OnClose",
                    delegate (C1WriterBase w, T rep) { w.WriteIfNotNullOrEmpty("OnClose", rep._strOnClose); },
                    delegate (C1ReaderBase r, T rep) { rep._strOnClose = r.ReadString(); }
                );
                RegisterProp("OnError",
                    delegate (C1WriterBase w, T rep) { w.WriteIfNotNullOrEmpty("OnError", rep._strOnError); },
                    delegate (C1ReaderBase r, T rep) { rep._strOnError = r.ReadString(); }
                );
                RegisterProp("OnNoData",
                    delegate (C1WriterBase w, T rep) { w.WriteIfNotNullOrEmpty("OnNoData", rep._strOnNoData); },
                    delegate (C1ReaderBase r, T rep) { rep._strOnNoData = r.ReadString(); }
                );
                RegisterProp("OnOpen",
                    delegate (C1WriterBase w, T rep) { w.WriteIfNotNullOrEmpty("OnOpen", rep._strOnOpen); },
                    delegate (C1ReaderBase r, T rep) { rep._strOnOpen = r.ReadString(); }
                );
                RegisterProp("OnPage",
                    delegate (C1WriterBase w, T rep) { w.WriteIfNotNullOrEmpty("OnPage", rep._strOnPage); },
                    delegate (C1ReaderBase r, T rep) { rep._strOnPage = r.ReadString(); }
                );
                RegisterProp("GlobalScripts",
                    delegate (C1WriterBase w, T rep) { w.WriteIfNotNullOrEmpty("GlobalScripts", rep._strScripts); },
                    delegate (C1ReaderBase r, T rep) { rep._strScripts = r.ReadString(); }
                );
                RegisterProp("Tag",
                    delegate (C1WriterBase w, T rep) { if (rep._tag != null) w.WriteObject("Tag", rep._tag); },
                    delegate (C1ReaderBase r, T rep) { rep._tag = r.ReadObject(null); }
                );
                RegisterProp("LabelOffset",
                    delegate (C1WriterBase w, T rep) { w.WriteInt("LabelOffset", rep._labelOffset, 0); },
                    delegate (C1ReaderBase r, T rep) { rep._labelOffset = r.ReadInt(); }
                );
                RegisterProp("GrowShrinkMode",
                    delegate (C1WriterBase w, T rep) { w.WriteEnum("GrowShrinkMode", rep._growShrinkMode, GrowShrinkModeEnum.C1Report); },
                    delegate (C1ReaderBase r, T rep) { rep._growShrinkMode = r.ReadEnum<GrowShrinkModeEnum>(); }
                );
                RegisterProp("RecordsPerPage",
                    delegate (C1WriterBase w, T rep) { w.WriteInt("RecordsPerPage", rep._recordsPerPage, 0); },
                    delegate (C1ReaderBase r, T rep) { rep._recordsPerPage = r.ReadInt(); }
                );

                RegisterProp("ReportInfo",
                    delegate (C1WriterBase w, T rep) { if (rep._reportInfo.ShouldSerialize()) w.WriteObject("ReportInfo", rep._reportInfo, false, false); },
                    delegate (C1ReaderBase r, T rep) { r.ReadObject(rep._reportInfo); }
                );
                RegisterProp("BehaviorOptions",
                    delegate (C1WriterBase w, T rep) { if (rep._compatibilityOptions.ShouldSerialize()) w.WriteObject("BehaviorOptions", rep._compatibilityOptions, false, false); },
                    delegate (C1ReaderBase r, T rep) { r.ReadObject(rep._compatibilityOptions); }
                );
                RegisterProp("Layout",
                    delegate (C1WriterBase w, T rep) { w.WriteObject("Layout", rep._layout, false, false); },
                    delegate (C1ReaderBase r, T rep) { r.ReadObject(rep._layout); }
                );
                RegisterProp("Font",
                    /* The same is written in Fonts, so we don't serialize it here. */
                    delegate (C1WriterBase w, T rep) { },
                    delegate (C1ReaderBase r, T rep) { r.ReadObject(rep.Font); }
                );
                RegisterProp("Fonts",
                    delegate (C1WriterBase w, T rep) { if (rep._fonts.ShouldSerialize()) w.WriteCollection("Fonts", rep._fonts); },
                    delegate (C1ReaderBase r, T rep) { r.ReadCollection(rep._fonts); }
                );
                RegisterProp("DataSources",
                    delegate (C1WriterBase w, T rep) { if (rep._dataSources.Count > 0) w.WriteCollection("DataSources", rep._dataSources); },
                    delegate (C1ReaderBase r, T rep) { r.ReadCollection(rep._dataSources); }
                );

                RegisterProp("ReportParameters",
                    delegate (C1WriterBase w, T rep) { if (rep.Parameters.Count > 0) w.WriteCollection("ReportParameters", rep.Parameters); },
                    delegate (C1ReaderBase r, T rep) { r.ReadCollection(rep.Parameters); }
                );

                RegisterProp("Groups",
                    delegate (C1WriterBase w, T rep) { if (rep._groups.Count > 0) w.WriteCollection("Groups", rep._groups); },
                    delegate (C1ReaderBase r, T rep) { r.ReadCollection(rep._groups); }
                );
                RegisterProp("Sections",
                    delegate (C1WriterBase w, T rep) { if (rep._sections.Count > 0) w.WriteCollection("Sections", rep._sections); },
                    delegate (C1ReaderBase r, T rep) { r.ReadCollection(rep._sections); }
                );
                RegisterProp("Fields",
                    delegate (C1WriterBase w, T rep) { if (rep._fields.Count > 0) w.WriteCollection("Fields", rep._fields, false, C1TypeNameEncodingMode.Default, false, C1TypeNameEncodingMode.AssemblyQualifiedName); },
                    delegate (C1ReaderBase r, T rep) { r.ReadCollection(rep._fields, null, rep.resolveUnknownObject); }
                );
                RegisterProp("Culture",
                    delegate (C1WriterBase w, T rep) { w.WriteCultureInfo("Culture", rep._culture); },
                    delegate (C1ReaderBase r, T rep) { rep._culture = r.ReadCultureInfo(); }
                );
                RegisterProp("Watermark",
                    delegate (C1WriterBase w, T rep) { if (rep._layer1.ShouldSerialize()) w.WriteObject("Watermark", rep._layer1, false, false); },
                    delegate (C1ReaderBase r, T rep) { r.ReadObject(rep._layer1); }
                );
                RegisterProp("Overlay",
                    delegate (C1WriterBase w, T rep) { if (rep._layer2.ShouldSerialize()) w.WriteObject("Overlay", rep._layer2, false, false); },
                    delegate (C1ReaderBase r, T rep) { r.ReadObject(rep._layer2); }
                );
                RegisterProp("RightToLeft",
                    delegate (C1WriterBase w, T rep) { if (rep.ShouldSerializeRightToLeft()) w.WriteNullableBool("RightToLeft", rep._strRightToLeft); },
                    delegate (C1ReaderBase r, T rep) { rep._strRightToLeft = r.ReadNullableBool(); }
                );
            }
        }
    }
}
