namespace Zendavan.Rets.Metadata
{
    using System;

    using System.Xml.Serialization;

    using System.Collections.Generic;



    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "METADATARESOURCE")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public partial class METADATARESOURCE : MetadataContainer
    {
        private List<Resource> resource;

        private string date;

        private string system;

        private string version;

        private SYSTEM parent;

        private Dictionary<string, Resource> dictionary =
            new Dictionary<string, Resource>(StringComparer.CurrentCultureIgnoreCase);

        public METADATARESOURCE()
        {
        }

        public METADATARESOURCE(List<Resource> resource, string date, string system, string version)
        {
            this.resource = resource;
            this.date = date;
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
        [System.Xml.Serialization.XmlElementAttribute("Resource", ElementName = "Resource")]
        public List<Resource> Resource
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
        [XmlIgnore]
        public Resource this[string name]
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
        public Resource this[int index]
        {
            get
            {
                if (index >= 0)
                {
                    if (index >= this.resource.Count)
                    {
                        return null;
                    }
                    else
                    {
                        return this.resource[index];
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
                if (index >= this.resource.Count)
                {
                    return null;
                }
                else
                {
                    return this.resource[index];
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
                return this.resource.Count;
            }
        }
        [XmlIgnore]
        public override string _Name
        {
            get { return "Resource"; }
        }
        [XmlIgnore]
        public SYSTEM Container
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
                if ((this.resource == null))
                {
                }
                else
                {
                    foreach (object value in this.resource)
                    {
                        yield return value;
                    }
                }
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as SYSTEM;

            bool ok = this.BeforeBuilding(errors);

            if (this.resource != null)
            {
                foreach (Resource item in this.resource)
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
