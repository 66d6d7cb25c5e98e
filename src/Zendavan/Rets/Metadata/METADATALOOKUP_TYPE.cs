using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace Zendavan.Rets.Metadata {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, TypeName="METADATALOOKUP_TYPE")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class METADATALOOKUP_TYPE : MetadataContainer {
        
        private System.Collections.Generic.List<LookupType> lookupTypeField;
        
        private string dateField;
        
        private string lookupField;
        
        private string resourceField;
        
        private string systemField;
        
        private string versionField;
        
        private Lookup parent;

        #region overrides
        [XmlElement(ElementName = "Lookup")]
        public System.Collections.Generic.List<LookupType> _Lookup {
            get {
                return lookupTypeField;
            }
            set {
                if ((this.lookupTypeField != value)) {
                    this.lookupTypeField = value;
                }
            }
        }

        public bool ShouldSerialize_Lookup() {
            return false;
        }

        private Dictionary<string, LookupType> dictionary = new Dictionary<string, LookupType>(StringComparer.CurrentCultureIgnoreCase);
        #endregion

        public METADATALOOKUP_TYPE() {
        }
        
        public METADATALOOKUP_TYPE(System.Collections.Generic.List<LookupType> lookupType, string date, string lookup, string resource, string system, string version) {
            this.lookupTypeField = lookupType;
            this.dateField = date;
            this.lookupField = lookup;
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

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Lookup")]
        public string Lookup {
            get {
                return this.lookupField;
            }
            set {
                if ((this.lookupField != value)) {
                    this.lookupField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute("LookupType")]
        public System.Collections.Generic.List<LookupType> LookupType {
            get {
                return this.lookupTypeField;
            }
            set {
                if ((this.lookupTypeField != value)) {
                    this.lookupTypeField = value;
                }
            }
        }

        #region access to lookup items
        [XmlIgnore]
        public LookupType this[string name] {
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
        public LookupType this[int index] {
            get {
                if (index < 0) {
                    return null;
                }
                if (index >= lookupTypeField.Count) {
                    return null;
                }
                return lookupTypeField[index];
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
            if (index >= lookupTypeField.Count) {
                return null;
            }
            return lookupTypeField[index];
        }

        public override int Count {
            get { return lookupTypeField.Count; }
        }

        [XmlIgnore]
        public override string _Name {
            get {
                return "LookupType";
            }
        }
        [XmlIgnore]
        public Lookup Container {
            get { return parent; }
        }
        [XmlIgnore]
        public override MetadataBase Ancestor {
            get { return parent; }
        }

        #endregion

        #region Enumeration and member retrieval
        [XmlIgnore]
        public override System.Collections.Generic.IEnumerable<object> MetadataContents {
            get {
                if (lookupTypeField != null) {
                    foreach (object obj in lookupTypeField) {
                        yield return obj;
                    }
                }
            }
        }

        #endregion
        
        public override bool Build(MetadataBase parent, System.Collections.Generic.List<string> errors) {
            this.parent = parent as Lookup;
            bool ok = BeforeBuilding(errors);
            if (lookupTypeField != null) {
                foreach (LookupType obj in lookupTypeField) {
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
