using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace Zendavan.Rets.Metadata {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, TypeName="METADATALOOKUP")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class METADATALOOKUP : MetadataContainer {
        
        private System.Collections.Generic.List<Lookup> lookupField;
        
        private string dateField;
        
        private string resourceField;
        
        private string systemField;
        
        private string versionField;
        
        private Resource parent;
        

        #region overrides
        
        [XmlElement(ElementName = "LookupType")]
        public System.Collections.Generic.List<Lookup> _LookupType {
            get {
                return lookupField;
            }
            set {
                if ((this.lookupField != value)) {
                    this.lookupField = value;
                }
            }
        }
        
        public bool ShouldSerialize_LookupType() {
            return false;
        }
        
        private Dictionary<string, Lookup> dictionary = new Dictionary<string, Lookup>(StringComparer.CurrentCultureIgnoreCase);

        #endregion overrides

        public METADATALOOKUP() {
        }
        
        public METADATALOOKUP(System.Collections.Generic.List<Lookup> lookup, string date, string resource, string system, string version) {
            this.lookupField = lookup;
            this.dateField = date;
            this.resourceField = resource;
            this.systemField = system;
            this.versionField = version;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Date")]
        public string Date {
            get {
                return this.dateField;
            }
            set {
                if ((this.dateField != value)) {
                    this.dateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Resource")]
        public string Resource {
            get {
                return this.resourceField;
            }
            set {
                if ((this.resourceField != value)) {
                    this.resourceField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "System")]
        public string System {
            get {
                return this.systemField;
            }
            set {
                if ((this.systemField != value)) {
                    this.systemField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Version")]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                if ((this.versionField != value)) {
                    this.versionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Lookup")]
        public System.Collections.Generic.List<Lookup> Lookup {
            get {
                return this.lookupField;
            }
            set {
                if ((this.lookupField != value)) {
                    this.lookupField = value;
                }
            }
        }

        [XmlIgnore]
        public Lookup this[string name] {
            get {
                if (name == null) {
                    return null;
                }
                if (!dictionary.ContainsKey(name)) {
                    return null;
                }
                return dictionary[name];
            }
        }

        [XmlIgnore]
        public Lookup this[int index] {
            get {
                if (index < 0) {
                    return null;
                }
                if (index >= lookupField.Count) {
                    return null;
                }
                return lookupField[index];
            }
        }

        public override MetadataItem Sub(string name) {
            if (name == null) {
                return null;
            }
            if (!dictionary.ContainsKey(name)) {
                return null;
            }
            return dictionary[name];
        }

        public override MetadataItem Sub(int index) {
            if (index < 0) {
                return null;
            }
            if (index >= lookupField.Count) {
                return null;
            }
            return lookupField[index];
        }

        public override int Count {
            get { return lookupField.Count; }
        }

        [XmlIgnore]
        public override string _Name {
            get {
                return "Lookup";
            }
        }
        [XmlIgnore]
        public Resource Container {
            get { return parent; }
        }
        [XmlIgnore]
        public override MetadataBase Ancestor {
            get { return parent; }
        }

        #region Enumeration and member retrieval
        [XmlIgnore]
        public override System.Collections.Generic.IEnumerable<object> MetadataContents {
            get {
                if (lookupField != null) {
                    foreach (object obj in lookupField) {
                        yield return obj;
                    }
                }
            }
        }
        #endregion

        public override bool Build(MetadataBase parent, System.Collections.Generic.List<string> errors) {
            this.parent = parent as Resource;
            bool ok = BeforeBuilding(errors);
            if (lookupField != null) {
                foreach (Lookup obj in lookupField) {
                    if (obj.Name == null) {
                        errors.Add("Unnamed item in " + FullName);
                    } else if (dictionary.ContainsKey(obj.Name)) {
                        errors.Add("Value <" + obj.Name + "> duplicated in " + FullName);
                    } else {
                        dictionary.Add(obj.Name, obj);
                    }
                    ok = obj.Build(this, errors) && ok;
                }
            }
            return AfterBuilding(errors) && ok;
        }
    }
}
