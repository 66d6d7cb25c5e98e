using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using System;
using System.ComponentModel;

namespace Zendavan.Rets.Metadata
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "ValidationLookupType")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class ValidationLookupType : MetadataItem
    {
        private string metadataEntryID;
        private string validText;
        private string parent1Value;
        private string parent2Value;
        public ValidationLookupType()
        {
        }
        public ValidationLookupType(string metadataEntryID, string validText, string parent1Value, string parent2Value)
        {
            this.metadataEntryID = metadataEntryID;
            this.validText = validText;
            this.parent1Value = parent1Value;
            this.parent2Value = parent2Value;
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
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidText")]
        public string ValidText
        {
            get
            {
                return this.validText;
            }
            set
            {
                if (this.validText != value)
                {
                    this.validText = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Parent1Value")]
        public string Parent1Value
        {
            get
            {
                return this.parent1Value;
            }
            set
            {
                if (this.parent1Value != value)
                {
                    this.parent1Value = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Parent2Value")]
        public string Parent2Value
        {
            get
            {
                return this.parent2Value;
            }
            set
            {
                if (this.parent2Value != value)
                {
                    this.parent2Value = value;
                }
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string _Name
        {
            get
            {
                return string.Format("{0}@{1}", ValidText, Parent1Value);
            }
        }

        METADATAVALIDATION_LOOKUP_TYPE parent;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ValidationLookup Parent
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
        public METADATAVALIDATION_LOOKUP_TYPE Container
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
                yield return validText;
                yield return parent1Value;
                yield return parent2Value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "MetadataEntryID";
                yield return "ValidText";
                yield return "Parent1Value";
                yield return "Parent2Value";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "MetadataEntryID":
                    return metadataEntryID;
                case "ValidText":
                    return validText;
                case "Parent1Value":
                    return parent1Value;
                case "Parent2Value":
                    return parent2Value;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATAVALIDATION_LOOKUP_TYPE;

            bool ret = BeforeBuilding(errors);


            return AfterBuilding(errors) && ret;
        }
    }


}
