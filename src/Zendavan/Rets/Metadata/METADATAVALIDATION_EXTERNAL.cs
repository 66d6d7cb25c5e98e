namespace Zendavan.Rets.Metadata
{
    using System;

    using System.Xml.Serialization;

    using System.Collections.Generic;



    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "METADATAVALIDATION_EXTERNAL")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public partial class METADATAVALIDATION_EXTERNAL : MetadataContainer
    {
        private List<ValidationExternal> validationExternal;

        private string date;

        private string resource;

        private string system;

        private string version;
        [XmlElement(ElementName = "ValidationExternalType")]
        public List<ValidationExternal> _ValidationExternalType
        {
            get { return this.validationExternal; }
            set { if (this.validationExternal != value) { this.validationExternal = value; } }
        }

        public bool ShouldSerialize_ValidationExternalType()
        {
            return false;
        }

        private Resource parent;

        private Dictionary<string, ValidationExternal> dictionary =
            new Dictionary<string, ValidationExternal>(StringComparer.CurrentCultureIgnoreCase);

        public METADATAVALIDATION_EXTERNAL()
        {
        }

        public METADATAVALIDATION_EXTERNAL(List<ValidationExternal> validationExternal, string date, string resource, string system, string version)
        {
            this.validationExternal = validationExternal;
            this.date = date;
            this.resource = resource;
            this.system = system;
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
        [System.Xml.Serialization.XmlElementAttribute("ValidationExternal",
            ElementName = "ValidationExternal")]
        public List<ValidationExternal> ValidationExternal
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

        [XmlIgnore]
        public ValidationExternal this[string name]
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
        public ValidationExternal this[int index]
        {
            get
            {
                if (index >= 0)
                {
                    if (index >= this.validationExternal.Count)
                    {
                        return null;
                    }
                    else
                    {
                        return this.validationExternal[index];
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
                if (index >= this.validationExternal.Count)
                {
                    return null;
                }
                else
                {
                    return this.validationExternal[index];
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
                return this.validationExternal.Count;
            }
        }
        [XmlIgnore]
        public override string _Name
        {
            get { return "ValidationExternal"; }
        }
        [XmlIgnore]
        public Resource Container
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
                if ((this.validationExternal == null))
                {
                }
                else
                {
                    foreach (object value in this.validationExternal)
                    {
                        yield return value;
                    }
                }
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as Resource;

            bool ok = this.BeforeBuilding(errors);

            if (this.validationExternal != null)
            {
                foreach (ValidationExternal item in this.validationExternal)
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
