using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace Zendavan.Rets.Metadata {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, TypeName="METADATAVALIDATION_LOOKUP")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class METADATAVALIDATION_LOOKUP : MetadataContainer {
        
        private System.Collections.Generic.List<ValidationLookup> validationLookupField;
        
        private string dateField;
        
        private string resourceField;
        
        private string systemField;
        
        private string versionField;
        
        private Resource parent;
        
        #region overrides
        
        [XmlElement(ElementName = "ValidationLookupType")]
        public System.Collections.Generic.List<ValidationLookup> _ValidationLookupType {
            get {
                return validationLookupField;
            }
            set {
                if ((this.validationLookupField != value)) {
                    this.validationLookupField = value;
                }
            }
        }

        public bool ShouldSerialize_ValidationLookupType() {
            return false;
        }

        #endregion

        private Dictionary<string, ValidationLookup> dictionary = new Dictionary<string, ValidationLookup>(StringComparer.CurrentCultureIgnoreCase);

        public METADATAVALIDATION_LOOKUP() {
        }
        
        public METADATAVALIDATION_LOOKUP(System.Collections.Generic.List<ValidationLookup> validationLookup, string date, string resource, string system, string version) {
            this.validationLookupField = validationLookup;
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
        
        [System.Xml.Serialization.XmlElementAttribute("ValidationLookup")]
        public System.Collections.Generic.List<ValidationLookup> ValidationLookup {
            get {
                return this.validationLookupField;
            }
            set {
                if ((this.validationLookupField != value)) {
                    this.validationLookupField = value;
                }
            }
        }

        [XmlIgnore]
        public ValidationLookup this[string name] {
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
        public ValidationLookup this[int index] {
            get {
                if (index < 0) {
                    return null;
                }
                if (index >= validationLookupField.Count) {
                    return null;
                }
                return validationLookupField[index];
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
            if (index >= validationLookupField.Count) {
                return null;
            }
            return validationLookupField[index];
        }

        public override int Count {
            get { return validationLookupField.Count; }
        }

        [XmlIgnore]
        public override string _Name {
            get {
                return "ValidationLookup";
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
                if (validationLookupField != null) {
                    foreach (object obj in validationLookupField) {
                        yield return obj;
                    }
                }
            }
        }
        #endregion

        public override bool Build(MetadataBase parent, System.Collections.Generic.List<string> errors) {
            this.parent = parent as Resource;
            bool ok = BeforeBuilding(errors);
            if (validationLookupField != null) {
                foreach (ValidationLookup obj in validationLookupField) {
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
