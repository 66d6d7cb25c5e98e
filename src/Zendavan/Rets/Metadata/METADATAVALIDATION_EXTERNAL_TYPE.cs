namespace Zendavan.Rets.Metadata
{
    using System;

    using System.Xml.Serialization;

    using System.Collections.Generic;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "METADATAVALIDATION_EXTERNAL_TYPE")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public partial class METADATAVALIDATION_EXTERNAL_TYPE : MetadataContainer
    {
        private List<ValidationExternalType> validationExternalType;

        private string date;

        private string resource;

        private string system;

        private string validationExternal;

        private string version;
        [XmlElement(ElementName = "ValidationExternal")]
        public List<ValidationExternalType> _ValidationExternal
        {
            get { return this.validationExternalType; }
            set { if (this.validationExternalType != value) { this.validationExternalType = value; } }
        }

        public bool ShouldSerialize_ValidationExternal()
        {
            return false;
        }

        private ValidationExternal parent;

        private Dictionary<string, ValidationExternalType> dictionary =
            new Dictionary<string, ValidationExternalType>(StringComparer.CurrentCultureIgnoreCase);

        public METADATAVALIDATION_EXTERNAL_TYPE()
        {
        }

        public METADATAVALIDATION_EXTERNAL_TYPE(List<ValidationExternalType> validationExternalType, string date, string resource, string system, string validationExternal, string version)
        {
            this.validationExternalType = validationExternalType;
            this.date = date;
            this.resource = resource;
            this.system = system;
            this.validationExternal = validationExternal;
            this.version = version;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Date")]
        public string Date
        {
            get
            {
                return this.date;
            }
            set
            {
                if ((this.date != value))
                {
                    this.date = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Resource")]
        public string Resource
        {
            get
            {
                return this.resource;
            }
            set
            {
                if ((this.resource != value))
                {
                    this.resource = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "System")]
        public string System
        {
            get
            {
                return this.system;
            }
            set
            {
                if ((this.system != value))
                {
                    this.system = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ValidationExternal")]
        public string ValidationExternal
        {
            get
            {
                return this.validationExternal;
            }
            set
            {
                if ((this.validationExternal != value))
                {
                    this.validationExternal = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Version")]
        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                if ((this.version != value))
                {
                    this.version = value;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ValidationExternalType",
            ElementName = "ValidationExternalType")]
        public List<ValidationExternalType> ValidationExternalType
        {
            get
            {
                return this.validationExternalType;
            }
            set
            {
                if ((this.validationExternalType != value))
                {
                    this.validationExternalType = value;
                }
            }
        }

        [XmlIgnore]
        public ValidationExternalType this[string name]
        {
            get
            {
                if (name != null)
                {
                    if (!this.dictionary.ContainsKey(name))
                    {
                        return null;
                    }
                    else
                    {
                        return this.dictionary[name];
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        [XmlIgnore]
        public ValidationExternalType this[int index]
        {
            get
            {
                if (index >= 0)
                {
                    if (index >= this.validationExternalType.Count)
                    {
                        return null;
                    }
                    else
                    {
                        return this.validationExternalType[index];
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public override MetadataItem Sub(string name)
        {
            if (name != null)
            {
                if (!this.dictionary.ContainsKey(name))
                {
                    return null;
                }
                else
                {
                    return this.dictionary[name];
                }
            }
            else
            {
                return null;
            }
        }

        public override MetadataItem Sub(int index)
        {
            if (index >= 0)
            {
                if (index >= this.validationExternalType.Count)
                {
                    return null;
                }
                else
                {
                    return this.validationExternalType[index];
                }
            }
            else
            {
                return null;
            }
        }

        public override int Count
        {
            get
            {
                return this.validationExternalType.Count;
            }
        }
        [XmlIgnore]
        public override string _Name
        {
            get { return "ValidationExternalType"; }
        }
        [XmlIgnore]
        public ValidationExternal Container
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
                if ((this.validationExternalType == null))
                {
                }
                else
                {
                    foreach (object value in this.validationExternalType)
                    {
                        yield return value;
                    }
                }
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as ValidationExternal;

            bool ok = this.BeforeBuilding(errors);

            if (this.validationExternalType != null)
            {
                foreach (ValidationExternalType item in this.validationExternalType)
                {
                    if (item.Name == null)
                    {
                        errors.Add("Unnamed item in " + this.FullName);
                    }
                    else
                    {
                        if (this.dictionary.ContainsKey(item.Name))
                        {
                            errors.Add("Value <" + item.Name + "> duplicated in " + this.FullName);
                        }
                        else
                        {
                            this.dictionary.Add(item.Name, item);
                        }
                    }

                    ok = item.Build(this, errors) && ok;
                }
            }

            return this.AfterBuilding(errors) && ok;
        }
    }
}
