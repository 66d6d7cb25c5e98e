using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace Zendavan.Rets.Metadata {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, TypeName="ValidationLookup")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ValidationLookup : MetadataItem {
        
        private string metadataEntryIDField;
        
        private string validationLookupNameField;
        
        private string parent1FieldField;
        
        private string parent2FieldField;
        
        private string validationLookupVersionField;
        
        private string validationLookupDateField;
        
        private METADATAVALIDATION_LOOKUP_TYPE mETADATAVALIDATION_LOOKUP_TYPEField;
        
        private METADATAVALIDATION_LOOKUP parent;

        #region overrides
        [XmlElement(ElementName = "ValidationLookupTypeDate")]
        public string _ValidationLookupTypeDate {
            get {
                return this.validationLookupDateField;
            }
            set {
                if ((this.validationLookupDateField != value)) {
                    this.validationLookupDateField = value;
                }
            }
        }
        #endregion
        
        public ValidationLookup() {
        }
        
        public ValidationLookup(string metadataEntryID, string validationLookupName, string parent1Field, string parent2Field, string validationLookupVersion, string validationLookupDate, METADATAVALIDATION_LOOKUP_TYPE mETADATAVALIDATION_LOOKUP_TYPE) {
            this.metadataEntryIDField = metadataEntryID;
            this.validationLookupNameField = validationLookupName;
            this.parent1FieldField = parent1Field;
            this.parent2FieldField = parent2Field;
            this.validationLookupVersionField = validationLookupVersion;
            this.validationLookupDateField = validationLookupDate;
            this.mETADATAVALIDATION_LOOKUP_TYPEField = mETADATAVALIDATION_LOOKUP_TYPE;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "MetadataEntryID")]
        public string MetadataEntryID {
            get {
                return this.metadataEntryIDField;
            }
            set {
                if ((this.metadataEntryIDField != value)) {
                    this.metadataEntryIDField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationLookupName")]
        public string ValidationLookupName {
            get {
                return this.validationLookupNameField;
            }
            set {
                if ((this.validationLookupNameField != value)) {
                    this.validationLookupNameField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Parent1Field")]
        public string Parent1Field {
            get {
                return this.parent1FieldField;
            }
            set {
                if ((this.parent1FieldField != value)) {
                    this.parent1FieldField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Parent2Field")]
        public string Parent2Field {
            get {
                return this.parent2FieldField;
            }
            set {
                if ((this.parent2FieldField != value)) {
                    this.parent2FieldField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationLookupVersion")]
        public string ValidationLookupVersion {
            get {
                return this.validationLookupVersionField;
            }
            set {
                if ((this.validationLookupVersionField != value)) {
                    this.validationLookupVersionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationLookupDate")]
        public string ValidationLookupDate {
            get {
                return this.validationLookupDateField;
            }
            set {
                if ((this.validationLookupDateField != value)) {
                    this.validationLookupDateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-VALIDATION_LOOKUP_TYPE")]
        public METADATAVALIDATION_LOOKUP_TYPE METADATAVALIDATION_LOOKUP_TYPE {
            get {
                return this.mETADATAVALIDATION_LOOKUP_TYPEField;
            }
            set {
                if (value == null) { 
                    throw new System.ArgumentNullException("METADATAVALIDATION_LOOKUP_TYPE");
                }
                if ((this.mETADATAVALIDATION_LOOKUP_TYPEField != value)) {
                    this.mETADATAVALIDATION_LOOKUP_TYPEField = value;
                }
            }
        }

        public ValidationLookupType ValidationLookupType(string name) {
            if (mETADATAVALIDATION_LOOKUP_TYPEField != null) {
                return mETADATAVALIDATION_LOOKUP_TYPEField[name];
            }
            return null;
        }

        [XmlIgnore]
        public List<ValidationLookupType> ValidationLookupTypeList {
            get {
                if (this.METADATAVALIDATION_LOOKUP_TYPE != null) {
                    return this.METADATAVALIDATION_LOOKUP_TYPE.ValidationLookupType;
                }
                return null;
            }
        }

        [XmlIgnore]
        public override string _Name {
            get {
                return this.ValidationLookupName;
            }
        }
        [XmlIgnore]
        public Resource Parent {
            get {
                if (this.parent != null) {
                    return this.parent.Container;
                }
                return null;
            }
        }
        [XmlIgnore]
        public METADATAVALIDATION_LOOKUP Container {
            get {
                return parent;
            }
        }
        [XmlIgnore]
        public override MetadataBase Ancestor {
            get {
                return parent;
            }
        }

        #region Enumeration and member retrieval
        [XmlIgnore]
        public override System.Collections.Generic.IEnumerable<object> MetadataContents {
            get {
                yield return metadataEntryIDField;
                yield return validationLookupNameField;
                yield return parent1FieldField;
                yield return parent2FieldField;
                yield return validationLookupVersionField;
                yield return validationLookupDateField;
                yield return mETADATAVALIDATION_LOOKUP_TYPEField;
            }
        }
        [XmlIgnore]
        public override System.Collections.Generic.IEnumerable<string> ContentsNames {
            get {
                yield return "MetadataEntryID";
                yield return "ValidationLookupName";
                yield return "Parent1Field";
                yield return "Parent2Field";
                yield return "ValidationLookupVersion";
                yield return "ValidationLookupDate";
                yield return "METADATA-VALIDATION_LOOKUP_TYPE";
            }
        }
        public override object ContentsValue(string name) {
            switch (name) {
            case "MetadataEntryID":
                return metadataEntryIDField;
            case "ValidationLookupName":
                return validationLookupNameField;
            case "Parent1Field":
                return parent1FieldField;
            case "Parent2Field":
                return parent2FieldField;
            case "ValidationLookupVersion":
                return validationLookupVersionField;
            case "ValidationLookupDate":
                return validationLookupDateField;
            case "METADATA-VALIDATION_LOOKUP_TYPE":
                return mETADATAVALIDATION_LOOKUP_TYPEField;
            }
            return null;
        }

        public override bool Build(MetadataBase parent, System.Collections.Generic.List<string> errors) {
            this.parent = parent as METADATAVALIDATION_LOOKUP;
            bool b = BeforeBuilding(errors);
            if (mETADATAVALIDATION_LOOKUP_TYPEField != null) {
                b = mETADATAVALIDATION_LOOKUP_TYPEField.Build(this, errors) && b;
            }
            return AfterBuilding(errors) && b;
        }
        #endregion
    }
}
