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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "UpdateHelp")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class UpdateHelp : MetadataItem
    {
        private string metadataEntryID;
        private string updateHelpID;
        private string value;
        public UpdateHelp()
        {
        }
        public UpdateHelp(string metadataEntryID, string updateHelpID, string value)
        {
            this.metadataEntryID = metadataEntryID;
            this.updateHelpID = updateHelpID;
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
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateHelpID")]
        public string UpdateHelpID
        {
            get
            {
                return this.updateHelpID;
            }
            set
            {
                if (this.updateHelpID != value)
                {
                    this.updateHelpID = value;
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
                return UpdateHelpID;
            }
        }

        METADATAUPDATE_HELP parent;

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
        public METADATAUPDATE_HELP Container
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
                yield return updateHelpID;
                yield return value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "MetadataEntryID";
                yield return "UpdateHelpID";
                yield return "Value";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "MetadataEntryID":
                    return metadataEntryID;
                case "UpdateHelpID":
                    return updateHelpID;
                case "Value":
                    return value;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATAUPDATE_HELP;

            bool ret = BeforeBuilding(errors);


            return AfterBuilding(errors) && ret;
        }
    }


}
