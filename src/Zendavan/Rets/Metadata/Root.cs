using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;

namespace Zendavan.Rets.Metadata
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "METADATA")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class METADATA : MetadataItem, IVersionedMetadata
    {
        public string Hash;

        private METADATASYSTEM mETADATASYSTEM;

        private METADATA parent;

        public SYSTEM System { get { return METADATASYSTEM.System; } }
        public string Version { get { return METADATASYSTEM.Version; } }
        public string Date { get { return METADATASYSTEM.Date; } }
        public DateTime DateTime { get { return METADATASYSTEM.DateTime; } }

        public METADATA()
        {
        }

        public METADATA(METADATASYSTEM mETADATASYSTEM)
        {
            this.mETADATASYSTEM = mETADATASYSTEM;
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-SYSTEM")]
        public METADATASYSTEM METADATASYSTEM
        {
            get
            {
                return this.mETADATASYSTEM;
            }
            set
            {
                if ((value == null))
                {
                    throw new System.ArgumentNullException("METADATASYSTEM");
                }
                if ((this.mETADATASYSTEM != value))
                {
                    this.mETADATASYSTEM = value;
                }
            }
        }

        [XmlIgnore]
        public override string _Name
        {
            get { return "METADATA"; }
        }

        [XmlIgnore]
        public METADATA Container
        {
            get { return parent; }
        }

        [XmlIgnore]
        public override MetadataBase Ancestor
        {
            get { return parent; }
        }

        [XmlIgnore]
        public override IEnumerable<object> MetadataContents 
        {
            get 
            {
                yield return mETADATASYSTEM; 
            } 
        }

        [XmlIgnore]
        public override IEnumerable<string> ContentsNames
        {
            get { yield return "METADATA-SYSTEM"; }
        }

        public override object ContentsValue(string name)
        {
            if (name == "METADATA-SYSTEM")
                return mETADATASYSTEM;
            return null;
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATA;
            bool passed = BeforeBuilding(errors);
            if (mETADATASYSTEM != null)
                passed = mETADATASYSTEM.Build(this, errors) && passed;
            return AfterBuilding(errors) && passed;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "METADATASYSTEM")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class METADATASYSTEM : MetadataItem, IVersionedMetadata
    {
        private SYSTEM sYSTEM;

        private string date;

        private string version;

        private METADATA parent;

        public DateTime DateTime { get; set; }

        protected override bool BeforeBuilding(List<string> errors)
        {
            bool passed = true;
            try
            {
                DateTime = DateTime.Parse(Date, new CultureInfo("en-US"));
            }
            catch (Exception ex)
            {
                errors.Add("Cannot parse Date: " + ex.Message);
                passed = false;
            }
            return passed;
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "System")]
        public SYSTEM System
        {
            get
            {
                return this.sYSTEM;
            }
            set
            {
                if ((value == null))
                {
                    throw new System.ArgumentNullException("System");
                }
                if ((this.sYSTEM != value))
                {
                    this.sYSTEM = value;
                }
            }
        }

        public METADATASYSTEM()
        {
        }

        public METADATASYSTEM(SYSTEM sYSTEM, string date, string version)
        {
            this.sYSTEM = sYSTEM;
            this.date = date;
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
                if ((this.date != value))
                {
                    this.date = value;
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
                if ((this.version != value))
                {
                    this.version = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SYSTEM")]
        public SYSTEM SYSTEM
        {
            get
            {
                return this.sYSTEM;
            }
            set
            {
                if ((value == null))
                {
                    throw new System.ArgumentNullException("SYSTEM");
                }
                if ((this.sYSTEM != value))
                {
                    this.sYSTEM = value;
                }
            }
        }

        [XmlIgnore]
        public override string _Name
        {
            get { return "METADATA-SYSTEM"; }
        }

        [XmlIgnore]
        public METADATA Container
        {
            get { return parent; }
        }

        [XmlIgnore]
        public override MetadataBase Ancestor
        {
            get { return parent; }
        }

        [XmlIgnore]
        public override IEnumerable<object> MetadataContents 
        {
            get 
            {
                yield return date; 
                yield return version;
                yield return sYSTEM; 
            } 
        }

        [XmlIgnore]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "Date";
                yield return "Version";
                yield return "SYSTEM";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "SYSTEM":
                    return sYSTEM;
                case "Date":
                    return date;
                case "Version":
                    return version;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATA;
            bool passed = BeforeBuilding(errors);

            if (this.sYSTEM != null)
                passed = sYSTEM.Build(this, errors) && passed;
            return AfterBuilding(errors) && passed;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "SYSTEM")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class SYSTEM : MetadataItem
    {
        
        private string comments;
        
        private METADATARESOURCE mETADATARESOURCE;
        
        private METADATAFOREIGN_KEYS mETADATAFOREIGN_KEYS;
        
        private string systemID;
        
        private string systemDescription;
        
        private string timeZoneOffset;

        private METADATASYSTEM parent;

        public override string FullName
        {
            get { return Name; }
        }

        public override string Name
        {
            get { return systemID; }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SystemID")]
        public string _SystemID
        {
            get
            {
                return this.systemID;
            }
            set
            {
                if ((this.systemID != value))
                {
                    this.systemID = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SystemDescription")]
        public string _SystemDescription
        {
            get
            {
                return this.systemDescription;
            }
            set
            {
                if ((this.systemDescription != value))
                {
                    this.systemDescription = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-FOREIGN_KEY")]
        public METADATAFOREIGN_KEYS _METADATAFOREIGN_KEY
        {
            get
            {
                return this.mETADATAFOREIGN_KEYS;
            }
            set
            {
                if ((value == null))
                {
                    throw new System.ArgumentNullException("mETADATAFOREIGN_KEYS");
                }
                if ((this.mETADATAFOREIGN_KEYS != value))
                {
                    this.mETADATAFOREIGN_KEYS = value;
                }
            }
        }

        public SYSTEM()
        {
        }

        public SYSTEM(string comments, METADATARESOURCE mETADATARESOURCE, METADATAFOREIGN_KEYS mETADATAFOREIGN_KEYS, string systemID, string systemDescription, string timeZoneOffset)
        {
            this.comments = comments;
            this.mETADATARESOURCE = mETADATARESOURCE;
            this.mETADATAFOREIGN_KEYS = mETADATAFOREIGN_KEYS;
            this.systemID = systemID;
            this.systemDescription = systemDescription;
            this.timeZoneOffset = timeZoneOffset;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="SystemID")]
        public string SystemID
        {
            get
            {
                return this.systemID;
            }
            set
            {
                if ((this.systemID != value))
                {
                    this.systemID = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="SystemDescription")]
        public string SystemDescription
        {
            get
            {
                return this.systemDescription;
            }
            set
            {
                if ((this.systemDescription != value))
                {
                    this.systemDescription = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="TimeZoneOffset")]
        public string TimeZoneOffset
        {
            get
            {
                return this.timeZoneOffset;
            }
            set
            {
                if ((this.timeZoneOffset != value))
                {
                    this.timeZoneOffset = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName="Comments")]
        public string Comments
        {
            get
            {
                return this.comments;
            }
            set
            {
                if ((this.comments != value))
                {
                    this.comments = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName="METADATA-RESOURCE")]
        public METADATARESOURCE METADATARESOURCE
        {
            get
            {
                return this.mETADATARESOURCE;
            }
            set
            {
                if ((value == null))
                {
                    throw new System.ArgumentNullException("METADATARESOURCE");
                }
                if ((this.mETADATARESOURCE != value))
                {
                    this.mETADATARESOURCE = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName="METADATA-FOREIGN_KEYS")]
        public METADATAFOREIGN_KEYS METADATAFOREIGN_KEYS
        {
            get
            {
                return this.mETADATAFOREIGN_KEYS;
            }
            set
            {
                if ((value == null))
                {
                    throw new System.ArgumentNullException("METADATAFOREIGN_KEYS");
                }
                if ((this.mETADATAFOREIGN_KEYS != value))
                {
                    this.mETADATAFOREIGN_KEYS = value;
                }
            }
        }

        public Resource Resource(string name)
        {
            if (mETADATARESOURCE != null)
                return mETADATARESOURCE[name];
            return null;

        }

        [XmlIgnore]
        public List<Resource> ResourceList
        {
            get
            {
                if (METADATARESOURCE != null)
                    return METADATARESOURCE.Resource;
                return null;
            }
        }

        public ForeignKey ForeignKey(string name)
        {
            if (mETADATAFOREIGN_KEYS != null)
                return mETADATAFOREIGN_KEYS[name];
            return null;
        }

        [XmlIgnore]
        public List<ForeignKey> ForeignKeyList
        {
            get
            {
                if (METADATAFOREIGN_KEYS != null)
                    return METADATAFOREIGN_KEYS.ForeignKey;
                return null;
            }
        }

        [XmlIgnore]
        public override string _Name
        {
            get { return Comments; }
        }

        [XmlIgnore]
        public METADATASYSTEM Container
        {
            get { return parent; }
        }

        [XmlIgnore]
        public override MetadataBase Ancestor
        {
            get { return parent; }
        }

        [XmlIgnore]
        public override IEnumerable<object> MetadataContents 
        {
            get 
            {
                yield return systemID; 
                yield return systemDescription;
                yield return timeZoneOffset;
                yield return comments;
                yield return mETADATARESOURCE;
                yield return mETADATAFOREIGN_KEYS; 
            } 
        }

        [XmlIgnore]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "SystemID";
                yield return "SystemDescription";
                yield return "TimeZoneOffset";
                yield return "Comments";
                yield return "METADATA-RESOURCE";
                yield return "METADATA-FOREIGN_KEYS";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "Comments":
                    return comments;
                case "METADATA-RESOURCE":
                    return mETADATARESOURCE;
                case "METADATA-FOREIGN_KEYS":
                    return mETADATAFOREIGN_KEYS;
                case "SystemID":
                    return systemID;
                case "SystemDescription":
                    return systemDescription;
                case "TimeZoneOffset":
                    return timeZoneOffset;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATASYSTEM;
            bool passed = BeforeBuilding(errors);

            if (this.mETADATARESOURCE != null)
                passed = mETADATARESOURCE.Build(this, errors) && passed;
            if (this.mETADATAFOREIGN_KEYS != null)
                passed = mETADATAFOREIGN_KEYS.Build(this, errors) && passed;
            return AfterBuilding(errors) && passed;
        }
    }
}
