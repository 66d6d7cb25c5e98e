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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "ValidationExpression")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class ValidationExpression : MetadataItem
    {
        private string metadataEntryID;
        private string validationExpressionID;
        private string validationExpressionType;
        private string value;
        public ValidationExpression()
        {
        }
        public ValidationExpression(string metadataEntryID, string validationExpressionID, string validationExpressionType, string value)
        {
            this.metadataEntryID = metadataEntryID;
            this.validationExpressionID = validationExpressionID;
            this.validationExpressionType = validationExpressionType;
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
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationExpressionID")]
        public string ValidationExpressionID
        {
            get
            {
                return this.validationExpressionID;
            }
            set
            {
                if (this.validationExpressionID != value)
                {
                    this.validationExpressionID = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationExpressionType")]
        public string ValidationExpressionType
        {
            get
            {
                return this.validationExpressionType;
            }
            set
            {
                if (this.validationExpressionType != value)
                {
                    this.validationExpressionType = value;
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
                return ValidationExpressionID;
            }
        }

        METADATAVALIDATION_EXPRESSION parent;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Resource Parent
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
        public METADATAVALIDATION_EXPRESSION Container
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
                yield return validationExpressionID;
                yield return validationExpressionType;
                yield return value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "MetadataEntryID";
                yield return "ValidationExpressionID";
                yield return "ValidationExpressionType";
                yield return "Value";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "MetadataEntryID":
                    return metadataEntryID;
                case "ValidationExpressionID":
                    return validationExpressionID;
                case "ValidationExpressionType":
                    return validationExpressionType;
                case "Value":
                    return value;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATAVALIDATION_EXPRESSION;

            bool ret = BeforeBuilding(errors);


            return AfterBuilding(errors) && ret;
        }
    }


}
