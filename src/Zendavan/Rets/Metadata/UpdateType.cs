namespace Zendavan.Rets.Metadata
{
    using System.Xml.Serialization;
    using System.Collections.Generic;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "UpdateType")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class UpdateType : MetadataItem
    {
        private string metadataEntryIDField;

        private string updateNameField;

        private string descriptionField;

        private string keyFieldField;

        private string updateTypeVersionField;

        private string updateTypeDateField;

        private METADATAUPDATE_TYPE mETADATAUPDATE_TYPE;

        private METADATAUPDATE parent;

        public UpdateType() { }

        public UpdateType(string metadataEntryID, string updateName, string description, string keyField, string updateTypeVersion, string updateTypeDate, METADATAUPDATE_TYPE mETADATAUPDATE_TYPE)
        {
            this.metadataEntryIDField = metadataEntryID;
            this.updateNameField = updateName;
            this.descriptionField = description;
            this.keyFieldField = keyField;
            this.updateTypeVersionField = updateTypeVersion;
            this.updateTypeDateField = updateTypeDate;
            this.mETADATAUPDATE_TYPE = mETADATAUPDATE_TYPE;
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "MetadataEntryID")]
        public string MetadataEntryID
        {
            get
            {
                return this.metadataEntryIDField;
            }

            set
            {
                if ((this.metadataEntryIDField != value))
                {
                    this.metadataEntryIDField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateName")]
        public string UpdateName
        {
            get
            {
                return this.updateNameField;
            }

            set
            {
                if ((this.updateNameField != value))
                {
                    this.updateNameField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateAction")]
        public string UpdateAction
        {
            get
            {
                return this.updateNameField;
            }

            set
            {
                if ((this.updateNameField != value))
                {
                    this.updateNameField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Description")]
        public string Description
        {
            get
            {
                return this.descriptionField;
            }

            set
            {
                if ((this.descriptionField != value))
                {
                    this.descriptionField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "KeyField")]
        public string KeyField
        {
            get
            {
                return this.keyFieldField;
            }

            set
            {
                if ((this.keyFieldField != value))
                {
                    this.keyFieldField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateTypeVersion")]
        public string UpdateTypeVersion
        {
            get
            {
                return this.updateTypeVersionField;
            }

            set
            {
                if ((this.updateTypeVersionField != value))
                {
                    this.updateTypeVersionField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateTypeDate")]
        public string UpdateTypeDate
        {
            get
            {
                return this.updateTypeDateField;
            }

            set
            {
                if ((this.updateTypeDateField != value))
                {
                    this.updateTypeDateField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-UPDATE_TYPE")]
        public METADATAUPDATE_TYPE METADATAUPDATE_TYPE
        {
            get
            {
                return this.mETADATAUPDATE_TYPE;
            }

            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("METADATAUPDATE_TYPE");
                }
                if ((this.mETADATAUPDATE_TYPE != value))
                {
                    this.mETADATAUPDATE_TYPE = value;
                }
            }
        }

        public UpdateField UpdateField(string name)
        {
            if (mETADATAUPDATE_TYPE != null)
            {
                return mETADATAUPDATE_TYPE[name];
            }
            return null;
        }

        [XmlIgnore]
        public List<UpdateField> UpdateFieldList
        {
            get
            {
                if (this.METADATAUPDATE_TYPE != null)
                {
                    return this.METADATAUPDATE_TYPE.UpdateField;
                }
                return null;
            }
        }

        #region From retsmetadata.xsd
        [XmlIgnore]
        public override string _Name
        {
            get { return UpdateName; }
        }
        [XmlIgnore]
        public Class Parent
        {
            get { return parent == null ? null : parent.Container; }
        }
        [XmlIgnore]
        public METADATAUPDATE Container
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
                yield return metadataEntryIDField;
                yield return updateNameField;
                yield return descriptionField;
                yield return keyFieldField;
                yield return updateTypeVersionField;
                yield return updateTypeDateField;
                yield return mETADATAUPDATE_TYPE;
            }
        }
        [XmlIgnore]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "MetadataEntryID";
                yield return "UpdateName";
                yield return "Description";
                yield return "KeyField";
                yield return "UpdateTypeVersion";
                yield return "UpdateTypeDate";
                yield return "METADATA-UPDATE_TYPE";
            }
        }
        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "MetadataEntryID":
                    return metadataEntryIDField;
                case "UpdateName":
                    return updateNameField;
                case "Description":
                    return descriptionField;
                case "KeyField":
                    return keyFieldField;
                case "UpdateTypeVersion":
                    return updateTypeVersionField;
                case "UpdateTypeDate":
                    return updateTypeDateField;
                case "METADATA-UPDATE_TYPE":
                    return mETADATAUPDATE_TYPE;
                default:
                    return null;
            }
        }
        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATAUPDATE;
            bool retVal = BeforeBuilding(errors);
            if (mETADATAUPDATE_TYPE != null)
            {
                retVal = mETADATAUPDATE_TYPE.Build(this, errors) && retVal;
            }
            return AfterBuilding(errors) && retVal;
        }
        #endregion
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "METADATAUPDATE_TYPE")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class METADATAUPDATE_TYPE : MetadataContainer
    {
        private List<UpdateField> updateField;

        private string classField;

        private string dateField;

        private string resourceField;

        private string systemField;

        private string updateField1;

        private string versionField;

        private UpdateType parent;

        private Dictionary<string, UpdateField> dictionary = new Dictionary<string, UpdateField>(global::System.StringComparer.CurrentCultureIgnoreCase);


        public METADATAUPDATE_TYPE() { }

        public METADATAUPDATE_TYPE(List<UpdateField> updateField, string class_, string date, string resource, string system, string update, string version)
        {
            this.updateField = updateField;
            this.classField = class_;
            this.dateField = date;
            this.resourceField = resource;
            this.systemField = system;
            this.updateField1 = update;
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

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Update")]
        public string Update
        {
            get
            {
                return this.updateField1;
            }

            set
            {
                if ((this.updateField1 != value))
                {
                    this.updateField1 = value;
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

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateField")]
        public List<UpdateField> UpdateField
        {
            get
            {
                return this.updateField;
            }

            set
            {
                if ((this.updateField != value))
                {
                    this.updateField = value;
                }
            }
        }

        #region From retsmetadata.xsd
        [XmlIgnore]
        public UpdateField this[string name]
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
        public UpdateField this[int index]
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
                return updateField[index];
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
            return updateField[index];
        }
        public override int Count
        {
            get { return updateField == null ? 0 : updateField.Count; }
        }
        [XmlIgnore]
        public override string _Name
        {
            get { return "UpdateField"; }
        }
        [XmlIgnore]
        public UpdateType Container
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
                if (updateField != null)
                {
                    foreach (object obj in updateField)
                    {
                        yield return obj;
                    }
                }
            }
        }
        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as UpdateType;
            bool retVal = BeforeBuilding(errors);
            if (updateField != null)
            {
                foreach (UpdateField u in updateField)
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
