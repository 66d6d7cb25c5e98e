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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "METADATAVALIDATION_EXPRESSION")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class METADATAVALIDATION_EXPRESSION : MetadataContainer
    {
        private List<ValidationExpression> validationExpression;
        private string date;
        private string resource;
        private string system;
        private string version;
        public METADATAVALIDATION_EXPRESSION()
        {
        }
        public METADATAVALIDATION_EXPRESSION(List<ValidationExpression> validationExpression, string date, string resource, string system, string version)
        {
            this.validationExpression = validationExpression;
            this.date = date;
            this.resource = resource;
            this.system = system;
            this.version = version;
        }
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Date")]
        public string Date
        {
            get
            {
                return this.date;
            }
            set
            {
                if (this.date != value)
                {
                    this.date = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Resource")]
        public string Resource
        {
            get
            {
                return this.resource;
            }
            set
            {
                if (this.resource != value)
                {
                    this.resource = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "System")]
        public string System
        {
            get
            {
                return this.system;
            }
            set
            {
                if (this.system != value)
                {
                    this.system = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Version")]
        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                if (this.version != value)
                {
                    this.version = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationExpression")]
        public List<ValidationExpression>
ValidationExpression
        {
            get
            {
                return this.validationExpression;
            }
            set
            {
                if (this.validationExpression != value)
                {
                    this.validationExpression = value;
                }
            }
        }

        Dictionary<string, ValidationExpression> dictionary = new Dictionary<string, ValidationExpression>(StringComparer.CurrentCultureIgnoreCase);

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ValidationExpression this[string name]
        {
            get
            {
                if (name == null)
                {
                    return null;
                }
                if (!dictionary.ContainsKey(name))
                {
                    return null;
                }
                return dictionary[name];
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ValidationExpression this[int index]
        {
            get
            {
                if (index < 0)
                {
                    return null;
                }
                if (index >= Count)
                {
                    return null;
                }
                return validationExpression[index];
            }
        }

        public override MetadataItem Sub(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (!dictionary.ContainsKey(name))
            {
                return null;
            }
            return dictionary[name];
        }
        public override MetadataItem Sub(int index)
        {
            if (index < 0)
            {
                return null;
            }
            if (index >= Count)
            {
                return null;
            }
            return validationExpression[index];
        }

        public override int Count
        {
            get
            {
                return validationExpression == null ? 0 : validationExpression.Count;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string _Name
        {
            get
            {
                return "ValidationExpression";
            }
        }

        Resource parent;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Resource Container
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
                if (validationExpression != null)
                {
                    foreach (var a in validationExpression)
                        yield return a;
                }
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as Resource;

            bool ret = BeforeBuilding(errors);

            if (validationExpression != null)
            {
                foreach (var x in validationExpression)
                {
                    if (x.Name == null)
                    {
                        errors.Add("Unnamed item in " + FullName);
                    }
                    else if (dictionary.ContainsKey(x.Name))
                    {
                        errors.Add("Value <" + x.Name + "> duplicated in " + FullName);
                    }
                    else
                    {
                        dictionary.Add(x.Name, x);
                    }
                    ret = x.Build(this, errors) && ret;
                }
            }

            return AfterBuilding(errors) && ret;
        }
    }


}
