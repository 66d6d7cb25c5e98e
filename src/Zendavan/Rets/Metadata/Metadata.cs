namespace Zendavan.Rets.Metadata
{
    using System.Xml.Serialization;
    using System.Collections.Generic;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "Class")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class Class : MetadataItem
    {
        private string className;

        private string standardName;

        private string visibleName;

        private string description;

        private string tableVersion;

        private string tableDate;

        private string updateVersion;

        private string updateDate;

        private string classTimeStamp;

        private string deletedFlagField;

        private string deletedFlagValue;

        private string hasKeyIndex;

        private string timeZoneOffset;

        private METADATATABLE mETADATATABLE;

        private METADATAUPDATE mETADATAUPDATE;

        private METADATACLASS parent;

        public Class() { }

        public Class(string className, string standardName, string visibleName, string description, string tableVersion, string tableDate, string updateVersion, string updateDate, string classTimeStamp, string deletedFlagField, string deletedFlagValue, string hasKeyIndex, string timeZoneOffset, METADATATABLE mETADATATABLE, METADATAUPDATE mETADATAUPDATE)
        {
            this.className = className;
            this.standardName = standardName;
            this.visibleName = visibleName;
            this.description = description;
            this.tableVersion = tableVersion;
            this.tableDate = tableDate;
            this.updateVersion = updateVersion;
            this.updateDate = updateDate;
            this.classTimeStamp = classTimeStamp;
            this.deletedFlagField = deletedFlagField;
            this.deletedFlagValue = deletedFlagValue;
            this.hasKeyIndex = hasKeyIndex;
            this.timeZoneOffset = timeZoneOffset;
            this.mETADATATABLE = mETADATATABLE;
            this.mETADATAUPDATE = mETADATAUPDATE;
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ClassName")]
        public string ClassName
        {
            get
            {
                return this.className;
            }

            set
            {
                if ((this.className != value))
                {
                    this.className = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "StandardName")]
        public string StandardName
        {
            get
            {
                return this.standardName;
            }

            set
            {
                if ((this.standardName != value))
                {
                    this.standardName = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "VisibleName")]
        public string VisibleName
        {
            get
            {
                return this.visibleName;
            }

            set
            {
                if ((this.visibleName != value))
                {
                    this.visibleName = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Description")]
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                if ((this.description != value))
                {
                    this.description = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "TableVersion")]
        public string TableVersion
        {
            get
            {
                return this.tableVersion;
            }

            set
            {
                if ((this.tableVersion != value))
                {
                    this.tableVersion = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "TableDate")]
        public string TableDate
        {
            get
            {
                return this.tableDate;
            }

            set
            {
                if ((this.tableDate != value))
                {
                    this.tableDate = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateVersion")]
        public string UpdateVersion
        {
            get
            {
                return this.updateVersion;
            }

            set
            {
                if ((this.updateVersion != value))
                {
                    this.updateVersion = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateDate")]
        public string UpdateDate
        {
            get
            {
                return this.updateDate;
            }

            set
            {
                if ((this.updateDate != value))
                {
                    this.updateDate = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ClassTimeStamp")]
        public string ClassTimeStamp
        {
            get
            {
                return this.classTimeStamp;
            }

            set
            {
                if ((this.classTimeStamp != value))
                {
                    this.classTimeStamp = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DeletedFlagField")]
        public string DeletedFlagField
        {
            get
            {
                return this.deletedFlagField;
            }

            set
            {
                if ((this.deletedFlagField != value))
                {
                    this.deletedFlagField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DeletedFlagValue")]
        public string DeletedFlagValue
        {
            get
            {
                return this.deletedFlagValue;
            }

            set
            {
                if ((this.deletedFlagValue != value))
                {
                    this.deletedFlagValue = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "HasKeyIndex")]
        public string HasKeyIndex
        {
            get
            {
                return this.hasKeyIndex;
            }

            set
            {
                if ((this.hasKeyIndex != value))
                {
                    this.hasKeyIndex = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "TimeZoneOffset")]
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

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-TABLE")]
        public METADATATABLE METADATATABLE
        {
            get
            {
                return this.mETADATATABLE;
            }

            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("METADATATABLE");
                }
                if ((this.mETADATATABLE != value))
                {
                    this.mETADATATABLE = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-UPDATE")]
        public METADATAUPDATE METADATAUPDATE
        {
            get
            {
                return this.mETADATAUPDATE;
            }

            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("METADATAUPDATE");
                }
                if ((this.mETADATAUPDATE != value))
                {
                    this.mETADATAUPDATE = value;
                }
            }
        }

        public Field Field(string name)
        {
            if (mETADATATABLE != null)
            {
                return mETADATATABLE[name];
            }
            return null;
        }

        [XmlIgnore]
        public List<Field> FieldList
        {
            get
            {
                if (this.METADATATABLE != null)
                {
                    return this.METADATATABLE.Field;
                }
                return null;
            }
        }

        public UpdateType UpdateType(string name)
        {
            if (mETADATAUPDATE != null)
            {
                return mETADATAUPDATE[name];
            }
            return null;
        }

        [XmlIgnore]
        public List<UpdateType> UpdateTypeList
        {
            get
            {
                if (this.METADATAUPDATE != null)
                {
                    return this.METADATAUPDATE.UpdateType;
                }
                return null;
            }
        }

        #region From retsmetadata.xsd
        [XmlIgnore]
        public override string _Name
        {
            get { return ClassName; }
        }
        [XmlIgnore]
        public Resource Parent
        {
            get { return parent == null ? null : parent.Container; }
        }
        [XmlIgnore]
        public METADATACLASS Container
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
                yield return className;
                yield return standardName;
                yield return visibleName;
                yield return description;
                yield return tableVersion;
                yield return tableDate;
                yield return updateVersion;
                yield return updateDate;
                yield return classTimeStamp;
                yield return deletedFlagField;
                yield return deletedFlagValue;
                yield return hasKeyIndex;
                yield return timeZoneOffset;
                yield return mETADATATABLE;
                yield return mETADATAUPDATE;
            }
        }
        [XmlIgnore]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "ClassName";
                yield return "StandardName";
                yield return "VisibleName";
                yield return "Description";
                yield return "TableVersion";
                yield return "TableDate";
                yield return "UpdateVersion";
                yield return "UpdateDate";
                yield return "ClassTimeStamp";
                yield return "DeletedFlagField";
                yield return "DeletedFlagValue";
                yield return "HasKeyIndex";
                yield return "TimeZoneOffset";
                yield return "METADATA-TABLE";
                yield return "METADATA-UPDATE";
            }
        }
        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "ClassName":
                    return className;
                case "StandardName":
                    return standardName;
                case "VisibleName":
                    return visibleName;
                case "Description":
                    return description;
                case "TableVersion":
                    return tableVersion;
                case "TableDate":
                    return tableDate;
                case "UpdateVersion":
                    return updateVersion;
                case "UpdateDate":
                    return updateDate;
                case "ClassTimeStamp":
                    return classTimeStamp;
                case "DeletedFlagField":
                    return deletedFlagField;
                case "DeletedFlagValue":
                    return deletedFlagValue;
                case "HasKeyIndex":
                    return hasKeyIndex;
                case "TimeZoneOffset":
                    return timeZoneOffset;
                case "METADATA-TABLE":
                    return mETADATATABLE;
                case "METADATA-UPDATE":
                    return mETADATAUPDATE;
                default:
                    return null;
            }
        }
        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATACLASS;
            bool retVal = BeforeBuilding(errors);
            if (mETADATATABLE != null)
            {
                retVal = mETADATATABLE.Build(this, errors) && retVal;
            }
            if (mETADATAUPDATE != null)
            {
                retVal = mETADATAUPDATE.Build(this, errors) && retVal;
            }
            return AfterBuilding(errors) && retVal;
        }
        #endregion
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "METADATATABLE")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class METADATATABLE : MetadataContainer
    {
        private List<Field> field;

        private string classField;

        private string dateField;

        private string resourceField;

        private string systemField;

        private string versionField;

        private Class parent;

        private Dictionary<string, Field> dictionary = new Dictionary<string, Field>(global::System.StringComparer.CurrentCultureIgnoreCase);

        public METADATATABLE() { }

        public METADATATABLE(List<Field> field, string class_, string date, string resource, string system, string version)
        {
            this.field = field;
            this.classField = class_;
            this.dateField = date;
            this.resourceField = resource;
            this.systemField = system;
            this.versionField = version;
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Class")]
        public string Class
        {
            get
            {
                return this.classField;
            }

            set
            {
                if ((this.classField != value))
                {
                    this.classField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Date")]
        public string Date
        {
            get
            {
                return this.dateField;
            }

            set
            {
                if ((this.dateField != value))
                {
                    this.dateField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Resource")]
        public string Resource
        {
            get
            {
                return this.resourceField;
            }

            set
            {
                if ((this.resourceField != value))
                {
                    this.resourceField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "System")]
        public string System
        {
            get
            {
                return this.systemField;
            }

            set
            {
                if ((this.systemField != value))
                {
                    this.systemField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Version")]
        public string Version
        {
            get
            {
                return this.versionField;
            }

            set
            {
                if ((this.versionField != value))
                {
                    this.versionField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Field")]
        public List<Field> Field
        {
            get
            {
                return this.field;
            }

            set
            {
                if ((this.field != value))
                {
                    this.field = value;
                }
            }
        }

        #region From retsmetadata.xsd
        [XmlIgnore]
        public Field this[string name]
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
        [XmlIgnore]
        public Field this[int index]
        {
            get
            {
                if (index < 0)
                {
                    return null;
                }
                if (index >= field.Count)
                {
                    return null;
                }
                return field[index];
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
            if (index >= field.Count)
            {
                return null;
            }
            return field[index];
        }
        public override int Count
        {
            get { return field.Count; }
        }
        [XmlIgnore]
        public override string _Name
        {
            get { return "Field"; }
        }
        [XmlIgnore]
        public Class Container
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
                if (field != null)
                {
                    foreach (object obj in field)
                    {
                        yield return obj;
                    }
                }
            }
        }
        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as Class;
            bool retVal = BeforeBuilding(errors);
            if (field != null)
            {
                foreach (Field f in field)
                {
                    if (f.Name == null)
                    {
                        errors.Add("Unnamed item in " + FullName);
                    }
                    else if (dictionary.ContainsKey(f.Name))
                    {
                        errors.Add("Value <" + f.Name + "> duplicated in " + FullName);
                    }
                    else
                    {
                        dictionary.Add(f.Name, f);
                    }
                    retVal = f.Build(this, errors) && retVal;
                }
            }
            return AfterBuilding(errors) && retVal;
        }
        #endregion
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "METADATAUPDATE")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class METADATAUPDATE : MetadataContainer
    {
        private List<UpdateType> updateType;

        private string classField;

        private string dateField;

        private string resourceField;

        private string systemField;

        private string versionField;

        private Class parent;

        private Dictionary<string, UpdateType> dictionary = new Dictionary<string, UpdateType>(global::System.StringComparer.CurrentCultureIgnoreCase);


        public METADATAUPDATE() { }

        public METADATAUPDATE(List<UpdateType> updateType, string class_, string date, string resource, string system, string version)
        {
            this.updateType = updateType;
            this.classField = class_;
            this.dateField = date;
            this.resourceField = resource;
            this.systemField = system;
            this.versionField = version;
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Class")]
        public string Class
        {
            get
            {
                return this.classField;
            }

            set
            {
                if ((this.classField != value))
                {
                    this.classField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Date")]
        public string Date
        {
            get
            {
                return this.dateField;
            }

            set
            {
                if ((this.dateField != value))
                {
                    this.dateField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Resource")]
        public string Resource
        {
            get
            {
                return this.resourceField;
            }

            set
            {
                if ((this.resourceField != value))
                {
                    this.resourceField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "System")]
        public string System
        {
            get
            {
                return this.systemField;
            }

            set
            {
                if ((this.systemField != value))
                {
                    this.systemField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Version")]
        public string Version
        {
            get
            {
                return this.versionField;
            }

            set
            {
                if ((this.versionField != value))
                {
                    this.versionField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateType")]
        public List<UpdateType> UpdateType
        {
            get
            {
                return this.updateType;
            }

            set
            {
                if ((this.updateType != value))
                {
                    this.updateType = value;
                }
            }
        }

        #region From retsmetadata.xsd
        [XmlIgnore]
        public UpdateType this[string name]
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
        [XmlIgnore]
        public UpdateType this[int index]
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
                return updateType[index];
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
            return updateType[index];
        }
        public override int Count
        {
            get { return updateType == null ? 0 : updateType.Count; }
        }
        [XmlIgnore]
        public override string _Name
        {
            get { return "UpdateType"; }
        }
        [XmlIgnore]
        public Class Container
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
                if (updateType != null)
                {
                    foreach (object obj in updateType)
                    {
                        yield return obj;
                    }
                }
            }
        }
        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as Class;
            bool retVal = BeforeBuilding(errors);
            if (updateType != null)
            {
                foreach (UpdateType u in updateType)
                {
                    if (u.Name == null)
                    {
                        errors.Add("Unnamed item in " + FullName);
                    }
                    else if (dictionary.ContainsKey(u.Name))
                    {
                        errors.Add("Value <" + u.Name + "> duplicated in " + FullName);
                    }
                    else
                    {
                        dictionary.Add(u.Name, u);
                    }
                    retVal = u.Build(this, errors) && retVal;
                }
            }
            return AfterBuilding(errors) && retVal;
        }
        #endregion
    }
}
