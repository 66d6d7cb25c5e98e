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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "ValidationExternalType")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class ValidationExternalType : MetadataItem
    {
        private string metadataEntryID;
        private string searchField;
        private string displayField;
        private ResultFields resultFields;
        public ValidationExternalType()
        {
        }
        public ValidationExternalType(string metadataEntryID, string searchField, string displayField, ResultFields resultFields)
        {
            this.metadataEntryID = metadataEntryID;
            this.searchField = searchField;
            this.displayField = displayField;
            this.resultFields = resultFields;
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

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SearchField")]
        public string SearchField
        {
            get
            {
                return this.searchField;
            }
            set
            {
                if (this.searchField != value)
                {
                    this.searchField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DisplayField")]
        public string DisplayField
        {
            get
            {
                return this.displayField;
            }
            set
            {
                if (this.displayField != value)
                {
                    this.displayField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ResultFields")]
        public ResultFields ResultFields
        {
            get
            {
                return this.resultFields;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("ResultFields");
                }
                else if (value != this.resultFields)
                {
                    this.resultFields = value;
                }
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string _Name
        {
            get
            {
                return SearchField;
            }
        }

        METADATAVALIDATION_EXTERNAL_TYPE parent;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ValidationExternal Parent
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
        public METADATAVALIDATION_EXTERNAL_TYPE Container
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
                yield return searchField;
                yield return displayField;
                yield return resultFields;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "MetadataEntryID";
                yield return "SearchField";
                yield return "DisplayField";
                yield return "ResultFields";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "MetadataEntryID":
                    return metadataEntryID;
                case "SearchField":
                    return searchField;
                case "DisplayField":
                    return displayField;
                case "ResultFields":
                    return resultFields;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATAVALIDATION_EXTERNAL_TYPE;

            bool ret = BeforeBuilding(errors);
            if (resultFields != null)
            {
                ret = resultFields.Build(this, errors) && ret;
            }

            return AfterBuilding(errors) && ret;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "ResultFields")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class ResultFields : MetadataItem
    {
        private string source;
        private string target;
        public ResultFields()
        {
        }
        public ResultFields(string source, string target)
        {
            this.source = source;
            this.target = target;
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Source")]
        public string Source
        {
            get
            {
                return this.source;
            }
            set
            {
                if (this.source != value)
                {
                    this.source = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Target")]
        public string Target
        {
            get
            {
                return this.target;
            }
            set
            {
                if (this.target != value)
                {
                    this.target = value;
                }
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string _Name
        {
            get
            {
                return Source;
            }
        }

        ValidationExternalType parent;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ValidationExternalType Container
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
                yield return source;
                yield return target;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "Source";
                yield return "Target";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "Source":
                    return source;
                case "Target":
                    return target;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as ValidationExternalType;

            bool ret = BeforeBuilding(errors);


            return AfterBuilding(errors) && ret;
        }
    }
}
