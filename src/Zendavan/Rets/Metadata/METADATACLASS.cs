using System.Xml.Serialization;
using System.Collections.Generic;
using System;

namespace Zendavan.Rets.Metadata
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, TypeName="METADATACLASS")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class METADATACLASS : MetadataContainer {
        
        private List<Class> classField;
        
        private string dateField;
        
        private string resourceField;
        
        private string versionField;

        private Resource parent;

        private Dictionary<string, Class> dictionary = new Dictionary<string, Class>(StringComparer.CurrentCultureIgnoreCase);

        public METADATACLASS()
        {
        }
        
        public METADATACLASS(List<Class> classField, string dateField, string resourceField, string versionField) {
            this.classField = classField;
            this.dateField = dateField;
            this.resourceField = resourceField;
            this.versionField = versionField;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Date")]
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

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Resource")]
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
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Version")]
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
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName="Class")]
        public List<Class> Class {
            get {
                return this.classField;
            }
            set {
                if ((this.classField != value)) {
                    this.classField = value;
                }
            }
        }

        [XmlIgnore]
        public Class this[string name]
        {
            get
            {
                if (name == null)
                    return null;
                else if (dictionary.ContainsKey(name))
                    return dictionary[name];
                else
                    return null;
            }
        }

        [XmlIgnore]
        public Class this[int index]
        {
            get
            {
                if (index < 0)
                    return null;
                else if (index >= classField.Count)
                    return null;
                return classField[index];
            }
        }

        public override MetadataItem Sub(string name)
        {
            if (name == null)
                return null;
            else if (dictionary.ContainsKey(name))
                return dictionary[name];
            else
                return null;
        }

        public override MetadataItem Sub(int index)
        {
            if (index < 0)
                return null;
            else if (index >= classField.Count)
                return null;
            return classField[index];
        }

        public override int Count
        {
            get { return classField.Count; }
        }

        [XmlIgnore]
        public override string _Name { get { return "Class"; } }

        [XmlIgnore]
        public Resource Container { get { return parent; } }

        [XmlIgnore]
        public override MetadataBase Ancestor { get { return parent; } }

        [XmlIgnore]
        public override IEnumerable<object> MetadataContents
        {
            get
            {
                if (classField == null)
                    yield break;
                foreach (var item in classField)
                    yield return item;

            }
        }
        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as Resource;
            bool ok = BeforeBuilding(errors);
            if (classField != null)
                foreach (var item in classField)
                {
                    if (item.Name == null)
                        errors.Add("Unnamed item in " + FullName);
                    else if (dictionary.ContainsKey(item.Name))
                        errors.Add("Value <" + item.Name + "> duplicated in " + FullName);
                    else
                        dictionary.Add(item.Name, item);
                    ok = item.Build(this, errors) && ok;
                }
            return AfterBuilding(errors) && ok;
        }

    }
}
