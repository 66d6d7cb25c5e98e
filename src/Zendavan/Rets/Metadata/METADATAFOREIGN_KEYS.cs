namespace Zendavan.Rets.Metadata {
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, TypeName="METADATAFOREIGN_KEYS")]
    [Serializable()]
    [DesignerCategory("code")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    public class METADATAFOREIGN_KEYS : MetadataContainer {
        private System.Collections.Generic.List<ForeignKey> foreignKey;
        private string date;
        private string system;
        private string version;

        private SYSTEM parent;

        public METADATAFOREIGN_KEYS() { }

        // Convenient constructor.
        public METADATAFOREIGN_KEYS(System.Collections.Generic.List<ForeignKey> foreignKey, string date, string system, string version) {
            this.foreignKey = foreignKey;
            this.date = date;
            this.system = system;
            this.version = version;
        }

        /// <remarks/>
        [XmlAttribute(AttributeName = "Date")]
        public string Date {
            get { return this.date; }
            set {
                if(this.date != value) {
                    this.date = value;
                }
            }
        }

        /// <remarks/>
        [XmlAttribute(AttributeName = "System")]
        public string System {
            get { return this.system; }
            set {
                if(this.system != value) {
                    this.system = value;
                }
            }
        }

        /// <remarks/>
        [XmlAttribute(AttributeName = "Version")]
        public string Version {
            get { return this.version; }
            set {
                if(this.version != value) {
                    this.version = value;
                }
            }
        }

        /// <remarks/>
        [XmlElement(ElementName = "ForeignKey")]
        public List<ForeignKey> ForeignKey {
            get { return this.foreignKey; }
            set {
                if(this.foreignKey != value) {
                    this.foreignKey = value;
                }
            }
        }

        private Dictionary<string, ForeignKey> dictionary =
            new Dictionary<string, ForeignKey>(StringComparer.CurrentCultureIgnoreCase);

        [System.Xml.Serialization.XmlIgnore()]
        public ForeignKey this[string name] {
            get {
                if(name != null) {
                    if(!dictionary.ContainsKey(name)) { return null; }
                    return dictionary[name];
                }
                return null;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public ForeignKey this[int index] {
            get {
                if(index < 0) { return null; }
                if(index >= foreignKey.Count) { return null; }
                return foreignKey[index];
            }
        }

        public override MetadataItem Sub(string name) {
            if(name != null) {
                if(!dictionary.ContainsKey(name)) { return null; }
                return dictionary[name];
            }
            return null;
        }

        public override MetadataItem Sub(int index) {
            if(index < 0) { return null; }
            if(index >= foreignKey.Count) { return null; }
            return foreignKey[index];
        }

        public override int Count { get { return foreignKey.Count; } }

        [System.Xml.Serialization.XmlIgnore()]
        public override string _Name { get { return "ForeignKey"; } }

        [System.Xml.Serialization.XmlIgnore()]
        public SYSTEM Container {
            get { return parent; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public override MetadataBase Ancestor { get { return parent; } }

        [System.Xml.Serialization.XmlIgnore()]
        public override IEnumerable<object> MetadataContents {
            get {
                if (foreignKey == null) { yield break; }
                foreach(var x in foreignKey) { yield return x; }
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors) {
            this.parent = parent as SYSTEM;
            bool OK = BeforeBuilding(errors);
            if(foreignKey != null) {
                foreach (var subitem in foreignKey) {
                    if (subitem.Name == null) { errors.Add("Unnamed item in " + FullName); } else {
                        if(dictionary.ContainsKey(subitem.Name)) {
                            errors.Add("Value <" + subitem.Name + "> duplicated in " + FullName);
                        } else {
                            dictionary.Add(subitem.Name, subitem);
                        }
                    }
                    OK = subitem.Build(this, errors) && OK;
                }
            }
            return AfterBuilding(errors) && OK;
        }
    }
}
