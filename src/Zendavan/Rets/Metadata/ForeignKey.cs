namespace Zendavan.Rets.Metadata {
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.ComponentModel;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, TypeName="ForeignKey")]
    [Serializable()]
    [DesignerCategory("code")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    public class ForeignKey : MetadataItem {

        private string foreignKeyID;
        private string parentResourceID;
        private string parentClassID;
        private string parentSystemName;
        private string childResourceID;
        private string childClassID;
        private string childSystemName;
        private string conditionalParentField;
        private string conditionalParentValue;

        private METADATAFOREIGN_KEYS parent;

        public ForeignKey() { }

        // Convenient constructor.
        public ForeignKey(string foreignKeyID, string parentResourceID, string parentClassID, string parentSystemName, string childResourceID, string childClassID, string childSystemName, string conditionalParentField, string conditionalParentValue) {
            this.foreignKeyID = foreignKeyID;
            this.parentResourceID = parentResourceID;
            this.parentClassID = parentClassID;
            this.parentSystemName = parentSystemName;
            this.childResourceID = childResourceID;
            this.childClassID = childClassID;
            this.childSystemName = childSystemName;
            this.conditionalParentField = conditionalParentField;
            this.conditionalParentValue = conditionalParentValue;
        }

        /// <remarks/>
        [XmlElement(ElementName = "ForeignKeyID")]
        public string ForeignKeyID {
            get { return this.foreignKeyID; }
            set {
                if(this.foreignKeyID != value) {
                    this.foreignKeyID = value;
                }
            }
        }

        /// <remarks/>
        [XmlElement(ElementName = "ParentResourceID")]
        public string ParentResourceID {
            get { return this.parentResourceID; }
            set {
                if(this.parentResourceID != value) {
                    this.parentResourceID = value;
                }
            }
        }

        /// <remarks/>
        [XmlElement(ElementName = "ParentClassID")]
        public string ParentClassID {
            get { return this.parentClassID; }
            set {
                if(this.parentClassID != value) {
                    this.parentClassID = value;
                }
            }
        }

        /// <remarks/>
        [XmlElement(ElementName = "ParentSystemName")]
        public string ParentSystemName {
            get { return this.parentSystemName; }
            set {
                if(this.parentSystemName != value) {
                    this.parentSystemName = value;
                }
            }
        }

        /// <remarks/>
        [XmlElement(ElementName = "ChildResourceID")]
        public string ChildResourceID {
            get { return this.childResourceID; }
            set {
                if(this.childResourceID != value) {
                    this.childResourceID = value;
                }
            }
        }

        /// <remarks/>
        [XmlElement(ElementName = "ChildClassID")]
        public string ChildClassID {
            get { return this.childClassID; }
            set {
                if(this.childClassID != value) {
                    this.childClassID = value;
                }
            }
        }

        /// <remarks/>
        [XmlElement(ElementName = "ChildSystemName")]
        public string ChildSystemName {
            get { return this.childSystemName; }
            set {
                if(this.childSystemName != value) {
                    this.childSystemName = value;
                }
            }
        }

        /// <remarks/>
        [XmlElement(ElementName = "ConditionalParentField")]
        public string ConditionalParentField {
            get { return this.conditionalParentField; }
            set {
                if(this.conditionalParentField != value) {
                    this.conditionalParentField = value;
                }
            }
        }

        /// <remarks/>
        [XmlElement(ElementName = "ConditionalParentValue")]
        public string ConditionalParentValue {
            get { return this.conditionalParentValue; }
            set {
                if(this.conditionalParentValue != value) {
                    this.conditionalParentValue = value;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public override string _Name { get { return this.ForeignKeyID; } }

        [System.Xml.Serialization.XmlIgnore()]
        public SYSTEM Parent { get { return parent == null ? null : parent.Container; } }

        [System.Xml.Serialization.XmlIgnore()]
        public METADATAFOREIGN_KEYS Container {
            get { return parent; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public override MetadataBase Ancestor { get { return parent; } }

        [System.Xml.Serialization.XmlIgnore()]
        public override IEnumerable<object> MetadataContents {
            get {
                yield return foreignKeyID;
                yield return parentResourceID;
                yield return parentClassID;
                yield return parentSystemName;
                yield return childResourceID;
                yield return childClassID;
                yield return childSystemName;
                yield return conditionalParentField;
                yield return conditionalParentValue;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public override IEnumerable<string> ContentsNames {
            get {
                yield return "ForeignKeyID";
                yield return "ParentResourceID";
                yield return "ParentClassID";
                yield return "ParentSystemName";
                yield return "ChildResourceID";
                yield return "ChildClassID";
                yield return "ChildSystemName";
                yield return "ConditionalParentField";
                yield return "ConditionalParentValue";
            }
        }

        public override object ContentsValue(string name) {
            switch(name) {
                case "ForeignKeyID" : return foreignKeyID;
                case "ParentResourceID" : return parentResourceID;
                case "ParentClassID" : return parentClassID;
                case "ParentSystemName" : return parentSystemName;
                case "ChildResourceID" : return childResourceID;
                case "ChildClassID" : return childClassID;
                case "ChildSystemName" : return childSystemName;
                case "ConditionalParentField" : return conditionalParentField;
                case "ConditionalParentValue" : return conditionalParentValue;
            }
            return null;
        }

        public override bool Build(MetadataBase parent, List<string> errors) {
            this.parent = parent as METADATAFOREIGN_KEYS;
            bool OK = BeforeBuilding(errors);
            return AfterBuilding(errors) && OK;
        }
    }
}
