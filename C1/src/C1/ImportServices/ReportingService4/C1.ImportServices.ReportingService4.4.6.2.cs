/*
 * Holds data types for XML messages of a reporting web service: a server information header, a
 * drill-through report reference, a model item tree and a model perspective. XmlSerializer maps
 * each public property to a child element, in the sequence set by Order and within the namespace
 * given on each type. Every setter stores the value and then raises PropertyChanged with the
 * property's own name. A bound listener therefore sees each assignment, including one that repeats
 * the current value.
 */
namespace C1.ImportServices.ReportingService4
{
    /// <summary>
    /// Serializable allows runtime serialization of instances, and DebuggerStepThrough makes the
    /// debugger step over these accessors.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public class ServerInfoHeader : object, global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Server details are kept as the raw strings read from XML; nothing is parsed into numbers
        /// or dates, so ReportServerDateTime stays text.
        /// </summary>
        private string reportServerVersionNumberField;
        
        private string reportServerEditionField;
        
        private string reportServerVersionField;
        
        private string reportServerDateTimeField;

        private global::System.Xml.XmlAttribute[] anyAttrField;
        
        /// <summary>
        /// Order values 0 to 3 fix the element sequence on write and the sequence expected on read.
        /// Once any member uses Order, XmlSerializer requires it on every element member, so a new
        /// property needs the next number.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ReportServerVersionNumber {
            get {
                return this.reportServerVersionNumberField;
            }
            set {
                this.reportServerVersionNumberField = value;
                // The name passed must match the property name exactly, because listeners compare
                // it with property names.
                this.RaisePropertyChanged("ReportServerVersionNumber");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ReportServerEdition {
            get {
                return this.reportServerEditionField;
            }
            set {
                this.reportServerEditionField = value;
                this.RaisePropertyChanged("ReportServerEdition");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string ReportServerVersion {
            get {
                return this.reportServerVersionField;
            }
            set {
                this.reportServerVersionField = value;
                this.RaisePropertyChanged("ReportServerVersion");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string ReportServerDateTime {
            get {
                return this.reportServerDateTimeField;
            }
            set {
                this.reportServerDateTimeField = value;
                this.RaisePropertyChanged("ReportServerDateTime");
            }
        }

        /// <summary>
        /// Collects the XML attributes on this element that map to no property and writes them back
        /// on serialization, so unknown attributes survive a round trip.
        /// </summary>
        [global::System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public global::System.Xml.XmlAttribute[] AnyAttr {
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
                this.RaisePropertyChanged("AnyAttr");
            }
        }
        /// <summary>
        /// Raised after each property assignment; handlers run synchronously on the thread that set
        /// the value.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            // Copying the delegate to a local before the null check keeps a handler removed on
            // another thread between the check and the call from causing a NullReferenceException.
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public class ModelDrillthroughReport : object, global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// The referenced report's path is kept as plain text, and neither field is validated here.
        /// </summary>
        private string pathField;
        
        private DrillthroughType typeField;
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
                // Notifies even when the same path is assigned again, since no comparison precedes
                // the event.
                this.RaisePropertyChanged("Path");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public DrillthroughType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Same raiser as in the other types; each class declares its own event and raiser rather
        /// than sharing a base class.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public class ModelItem : object, global::System.ComponentModel.INotifyPropertyChanged {
        private string idField;
        
        private string nameField;
        
        private ModelItemTypeEnum typeField;
        
        private string descriptionField;

        /// <summary>
        /// Children of the same type make ModelItem recursive: each item may hold its own
        /// ModelItems, forming a tree of any depth.
        /// </summary>
        private ModelItem[] modelItemsField;
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public ModelItemTypeEnum Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// XmlArray writes a wrapper element named ModelItems with one child element per item. A
        /// null array writes no wrapper, while an empty array writes an empty one.
        /// </summary>
        [global::System.Xml.Serialization.XmlArrayAttribute(Order=4)]
        public ModelItem[] ModelItems {
            get {
                return this.modelItemsField;
            }
            set {
                this.modelItemsField = value;
                // Replacing the array raises one notification for the whole collection; changes to
                // elements inside the array raise none.
                this.RaisePropertyChanged("ModelItems");
            }
        }
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public class ModelPerspective : object, global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Holds only identity and text fields, with no nested items, unlike ModelItem.
        /// </summary>
        private string idField;
        
        private string nameField;

        private string descriptionField;
        
        /// <summary>
        /// ID and Name are written as plain strings; this class neither requires nor checks
        /// uniqueness.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("ID");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("Description");
            }
        }
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raises with the name given by the setter; a null listener list means nothing happens.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
