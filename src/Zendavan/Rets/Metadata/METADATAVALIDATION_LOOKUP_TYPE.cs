using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace Zendavan.Rets.Metadata {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, TypeName="METADATAVALIDATION_LOOKUP_TYPE")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class METADATAVALIDATION_LOOKUP_TYPE : MetadataContainer {
        
        private System.Collections.Generic.List<ValidationLookupType> validationLookupTypeField;
        
        private string dateField;
        
        private string resourceField;
        
        private string systemField;
        
        private string validationLookupField;
        
        private string versionField;
        
        private ValidationLookup parent;

        #region overrides
        [XmlElement(ElementName = "ValidationLookup")]
        public System.Collections.Generic.List<ValidationLookupType> _ValidationLookup {
            get {
                return validationLookupTypeField;
            }
            set {
                if ((this.validationLookupTypeField != value)) {
                    this.validationLookupTypeField = value;
                }
            }
        }

        // Accepted when reading; the list is written only as ValidationLookupType.
        public bool ShouldSerialize_ValidationLookup() {
            return false;
        }

        private Dictionary<string, ValidationLookupType> dictionary = new Dictionary<string, ValidationLookupType>(StringComparer.CurrentCultureIgnoreCase);
        #endregion

        public METADATAVALIDATION_LOOKUP_TYPE() {
        }

        public METADATAVALIDATION_LOOKUP_TYPE(System.Collections.Generic.List<ValidationLookupType> validationLookupType, string date, string resource, string system, string validationLookup, string version) {
            this.validationLookupTypeField = validationLookupType;
            this.dateField = date;
            this.resourceField = resource;
            this.systemField = system;
            this.validationLookupField = validationLookup;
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
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ValidationLookup")]
        public string ValidationLookup {
            get {
                return this.validationLookupField;
            }
            set {
                if ((this.validationLookupField != value)) {
                    this.validationLookupField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute("ValidationLookupType")]
        public System.Collections.Generic.List<ValidationLookupType> ValidationLookupType {
            get {
                return this.validationLookupTypeField;
            }
            set {
                if ((this.validationLookupTypeField != value)) {
                    this.validationLookupTypeField = value;
                }
            }
        }

        [XmlIgnore]
        public ValidationLookupType this[string name] {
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
        public ValidationLookupType this[int index] {
            get {
                if (index < 0) {
                    return null;
                }
                if (index >= validationLookupTypeField.Count) {
                    return null;
                }
                return validationLookupTypeField[index];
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
            if (index >= validationLookupTypeField.Count) {
                return null;
            }
            return validationLookupTypeField[index];
        }

        public override int Count {
            get { return validationLookupTypeField.Count; }
        }

        [XmlIgnore]
        public override string _Name {
            get {
                return "ValidationLookupType";
            }
        }
        [XmlIgnore]
        public ValidationLookup Container {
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
                if (validationLookupTypeField != null) {
                    foreach (object obj in validationLookupTypeField) {
                        yield return obj;
                    }
                }
            }
        }
        #endregion

        public override bool Build(MetadataBase parent, System.Collections.Generic.List<string> errors) {
            this.parent = parent as ValidationLookup;
            bool ok = BeforeBuilding(errors);
            if (validationLookupTypeField != null) {
                foreach (ValidationLookupType obj in validationLookupTypeField) {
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
