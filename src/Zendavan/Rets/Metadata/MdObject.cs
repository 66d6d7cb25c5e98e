using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace Zendavan.Rets.Metadata {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, TypeName="MdObject")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MdObject : MetadataItem {
        
        private string metadataEntryIDField;
        
        private string objectTypeField;
        
        private string mimeTypeField;
        
        private string visibleNameField;
        
        private string descriptionField;
        
        private string objectTimeStampField;
        
        private string objectCountField;
        
        private METADATAOBJECT parent;
        

        #region overrides
        
        [XmlElement(ElementName = "StandardName")]
        public string _StandardName {
            get {
                return this.visibleNameField;
            }
            set {
                if ((this.visibleNameField != value)) {
                    this.visibleNameField = value;
                }
            }
        }
        
        #endregion

        public MdObject() {
        }
        
        public MdObject(string metadataEntryID, string objectType, string mimeType, string visibleName, string description, string objectTimeStamp, string objectCount) {
            this.metadataEntryIDField = metadataEntryID;
            this.objectTypeField = objectType;
            this.mimeTypeField = mimeType;
            this.visibleNameField = visibleName;
            this.descriptionField = description;
            this.objectTimeStampField = objectTimeStamp;
            this.objectCountField = objectCount;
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
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ObjectType")]
        public string ObjectType {
            get {
                return this.objectTypeField;
            }
            set {
                if ((this.objectTypeField != value)) {
                    this.objectTypeField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "MimeType")]
        public string MimeType {
            get {
                return this.mimeTypeField;
            }
            set {
                if ((this.mimeTypeField != value)) {
                    this.mimeTypeField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "VisibleName")]
        public string VisibleName {
            get {
                return this.visibleNameField;
            }
            set {
                if ((this.visibleNameField != value)) {
                    this.visibleNameField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Description")]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                if ((this.descriptionField != value)) {
                    this.descriptionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ObjectTimeStamp")]
        public string ObjectTimeStamp {
            get {
                return this.objectTimeStampField;
            }
            set {
                if ((this.objectTimeStampField != value)) {
                    this.objectTimeStampField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ObjectCount")]
        public string ObjectCount {
            get {
                return this.objectCountField;
            }
            set {
                if ((this.objectCountField != value)) {
                    this.objectCountField = value;
                }
            }
        }
        
        [XmlIgnore]
        public override string _Name {
            get {
                return this.ObjectType;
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
        public METADATAOBJECT Container {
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
        [XmlIgnore]
        public override System.Collections.Generic.IEnumerable<object> MetadataContents {
            get {
                yield return metadataEntryIDField;
                yield return objectTypeField;
                yield return mimeTypeField;
                yield return visibleNameField;
                yield return descriptionField;
                yield return objectTimeStampField;
                yield return objectCountField;
            }
        }
        [XmlIgnore]
        public override System.Collections.Generic.IEnumerable<string> ContentsNames {
            get {
                yield return "MetadataEntryID";
                yield return "ObjectType";
                yield return "MimeType";
                yield return "VisibleName";
                yield return "Description";
                yield return "ObjectTimeStamp";
                yield return "ObjectCount";
            }
        }
        public override object ContentsValue(string name) {
            switch (name) {
            case "MetadataEntryID":
                return metadataEntryIDField;
            case "ObjectType":
                return objectTypeField;
            case "MimeType":
                return mimeTypeField;
            case "VisibleName":
                return visibleNameField;
            case "Description":
                return descriptionField;
            case "ObjectTimeStamp":
                return objectTimeStampField;
            case "ObjectCount":
                return objectCountField;
            }
            return null;
        }
        public override bool Build(MetadataBase parent, System.Collections.Generic.List<string> errors) {
            this.parent = parent as METADATAOBJECT;
            bool b = BeforeBuilding(errors);
            return AfterBuilding(errors) && b;
        }
    }
}
