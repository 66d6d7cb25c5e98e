using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using System.ComponentModel;

namespace Zendavan.Rets.Metadata
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "LookupType")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class LookupType : MetadataItem
    {
        private string metadataEntryID;
        private string longValue;
        private string shortValue;
        private string value;
        public LookupType()
        {
        }
        public LookupType(string metadataEntryID, string longValue, string shortValue, string value)
        {
            this.metadataEntryID = metadataEntryID;
            this.longValue = longValue;
            this.shortValue = shortValue;
            this.value = value;
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "MetadataEntryID")]
        public string MetadataEntryID
        {
            get
            {
                return this.metadataEntryID;
            }
            set
            {
                if (this.metadataEntryID != value)
                {
                    this.metadataEntryID = value;
                }
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "LongValue")]
        public string LongValue
        {
            get
            {
                return this.longValue;
            }
            set
            {
                if (this.longValue != value)
                {
                    this.longValue = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ShortValue")]
        public string ShortValue
        {
            get
            {
                return this.shortValue;
            }
            set
            {
                if (this.shortValue != value)
                {
                    this.shortValue = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Value")]
        public string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                }
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string _Name
        {
            get
            {
                return Value;
            }
        }

        METADATALOOKUP_TYPE parent;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Lookup Parent
        {
            get
            {
                if (parent != null)
                {
                    return parent.Container;
                }
                return null;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public METADATALOOKUP_TYPE Container
        {
            get
            {
                return parent;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override MetadataBase Ancestor
        {
            get
            {
                return parent;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override IEnumerable<object> MetadataContents
        {
            get
            {
                yield return metadataEntryID;
                yield return longValue;
                yield return shortValue;
                yield return value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "MetadataEntryID";
                yield return "LongValue";
                yield return "ShortValue";
                yield return "Value";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "MetadataEntryID":
                    return metadataEntryID;
                case "LongValue":
                    return longValue;
                case "ShortValue":
                    return shortValue;
                case "Value":
                    return value;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATALOOKUP_TYPE;

            bool ret = BeforeBuilding(errors);


            return AfterBuilding(errors) && ret;
        }
    }


}
