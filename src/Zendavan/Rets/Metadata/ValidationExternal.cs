namespace Zendavan.Rets.Metadata
{
    using System.Xml.Serialization;

    using System.Collections.Generic;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "ValidationExternal")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public partial class ValidationExternal : MetadataItem
    {
        private string metadataEntryID;

        private string validationExternalName;

        private string searchResource;

        private string searchClass;

        private string validationExternalVersion;

        private string validationExternalDate;
        [XmlElement(ElementName = "ValidationExternalTypeVersion")]
        public string _ValidationExternalTypeVersion
        {
            get { return this.validationExternalVersion; }
            set
            {
                if (this.validationExternalVersion != value)
                {
                    this.validationExternalVersion = value;
                }
            }
        }
        [XmlElement(ElementName = "ValidationExternalTypeDate")]
        public string _ValidationExternalTypeDate
        {
            get { return this.validationExternalDate; }
            set
            {
                if (this.validationExternalDate != value)
                {
                    this.validationExternalDate = value;
                }
            }
        }

        private METADATAVALIDATION_EXTERNAL_TYPE mETADATAVALIDATION_EXTERNAL_TYPE;

        private METADATAVALIDATION_EXTERNAL parent;

        public ValidationExternal()
        {
        }


        public ValidationExternal(string metadataEntryID, string validationExternalName, string searchResource, string searchClass, string validationExternalVersion, string validationExternalDate, METADATAVALIDATION_EXTERNAL_TYPE mETADATAVALIDATION_EXTERNAL_TYPE)
        {
            this.metadataEntryID = metadataEntryID;
            this.validationExternalName = validationExternalName;
            this.searchResource = searchResource;
            this.searchClass = searchClass;
            this.validationExternalVersion = validationExternalVersion;
            this.validationExternalDate = validationExternalDate;
            this.mETADATAVALIDATION_EXTERNAL_TYPE = mETADATAVALIDATION_EXTERNAL_TYPE;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "MetadataEntryID")]
        public string MetadataEntryID
        {
            get
            {
                return this.metadataEntryID;
            }
            set
            {
                if ((this.metadataEntryID != value))
                {
                    this.metadataEntryID = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationExternalName")]
        public string ValidationExternalName
        {
            get
            {
                return this.validationExternalName;
            }
            set
            {
                if ((this.validationExternalName != value))
                {
                    this.validationExternalName = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SearchResource")]
        public string SearchResource
        {
            get
            {
                return this.searchResource;
            }
            set
            {
                if ((this.searchResource != value))
                {
                    this.searchResource = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SearchClass")]
        public string SearchClass
        {
            get
            {
                return this.searchClass;
            }
            set
            {
                if ((this.searchClass != value))
                {
                    this.searchClass = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationExternalVersion")]
        public string ValidationExternalVersion
        {
            get
            {
                return this.validationExternalVersion;
            }
            set
            {
                if ((this.validationExternalVersion != value))
                {
                    this.validationExternalVersion = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationExternalDate")]
        public string ValidationExternalDate
        {
            get
            {
                return this.validationExternalDate;
            }
            set
            {
                if ((this.validationExternalDate != value))
                {
                    this.validationExternalDate = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-VALIDATION_EXTERNAL_TYPE")]
        public METADATAVALIDATION_EXTERNAL_TYPE METADATAVALIDATION_EXTERNAL_TYPE
        {
            get
            {
                return this.mETADATAVALIDATION_EXTERNAL_TYPE;
            }
            set
            {
                if ((value == null))
                {
                    throw new System.ArgumentNullException("METADATAVALIDATION_EXTERNAL_TYPE");
                }
                if ((this.mETADATAVALIDATION_EXTERNAL_TYPE != value))
                {
                    this.mETADATAVALIDATION_EXTERNAL_TYPE = value;
                }
            }
        }

        public ValidationExternalType ValidationExternalType(string name)
        {
            if (this.mETADATAVALIDATION_EXTERNAL_TYPE != null)
            {
                return this.mETADATAVALIDATION_EXTERNAL_TYPE[name];
            }

            return null;
        }

        [XmlIgnore]
        public List<ValidationExternalType> ValidationExternalTypeList
        {
            get
            {
                if (this.METADATAVALIDATION_EXTERNAL_TYPE != null)
                {
                    return this.METADATAVALIDATION_EXTERNAL_TYPE.ValidationExternalType;
                }

                return null;
            }
        }

        [XmlIgnore]
        public override string _Name
        {
            get { return this.ValidationExternalName; }
        }

        [XmlIgnore]
        public Resource Parent
        {
            get { return this.parent == null ? null : this.parent.Container; }
        }

        [XmlIgnore]
        public METADATAVALIDATION_EXTERNAL Container
        {
            get { return this.parent; }
        }

        [XmlIgnore]
        public override MetadataBase Ancestor
        {
            get { return this.parent; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override IEnumerable<object> MetadataContents
        {
            get
            {
                yield return this.metadataEntryID;
                yield return this.validationExternalName;
                yield return this.searchResource;
                yield return this.searchClass;
                yield return this.validationExternalVersion;
                yield return this.validationExternalDate;
                yield return this.mETADATAVALIDATION_EXTERNAL_TYPE;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "MetadataEntryID";
                yield return "ValidationExternalName";
                yield return "SearchResource";
                yield return "SearchClass";
                yield return "ValidationExternalVersion";
                yield return "ValidationExternalDate";
                yield return "METADATA-VALIDATION_EXTERNAL_TYPE";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "MetadataEntryID":
                    return this.metadataEntryID;
                case "ValidationExternalName":
                    return this.validationExternalName;
                case "SearchResource":
                    return this.searchResource;
                case "SearchClass":
                    return this.searchClass;
                case "ValidationExternalVersion":
                    return this.validationExternalVersion;
                case "ValidationExternalDate":
                    return this.validationExternalDate;
                case "METADATA-VALIDATION_EXTERNAL_TYPE":
                    return this.mETADATAVALIDATION_EXTERNAL_TYPE;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATAVALIDATION_EXTERNAL;
            bool ok = this.BeforeBuilding(errors);

            if (this.mETADATAVALIDATION_EXTERNAL_TYPE != null)
            {
                ok = this.mETADATAVALIDATION_EXTERNAL_TYPE.Build(this, errors) && ok;
            }

            return this.AfterBuilding(errors) && ok;
        }
    }
}
