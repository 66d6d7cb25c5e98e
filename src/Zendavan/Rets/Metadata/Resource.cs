using System.Xml.Serialization;
using System.Collections.Generic;

namespace Zendavan.Rets.Metadata
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "Resource")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class Resource : MetadataItem
    {

        private string resourceIDField;

        private string standardNameField;

        private string visibleNameField;

        private string descriptionField;

        private string keyFieldField;

        private string classCountField;

        private string classVersionField;

        private string classDateField;

        private string objectVersionField;

        private string objectDateField;

        private string searchHelpVersionField;

        private string searchHelpDateField;

        private string editMaskVersionField;

        private string editMaskDateField;

        private string lookupVersionField;

        private string lookupDateField;

        private string updateHelpVersionField;

        private string updateHelpDateField;

        private string validationExpressionVersionField;

        private string validationExpressionDateField;

        private string validationLookupVersionField;

        private string validationLookupDateField;

        private string validationExternalVersionField;

        private string validationExternalDateField;

        private METADATACLASS METADATACLASSField;

        private METADATAOBJECT METADATAOBJECTField;

        private METADATASEARCH_HELP METADATASEARCH_HELPField;

        private METADATAEDITMASK METADATAEDITMASKField;

        private METADATALOOKUP METADATALOOKUPField;

        private METADATAUPDATE_HELP METADATAUPDATE_HELPField;

        private METADATAVALIDATION_LOOKUP METADATAVALIDATION_LOOKUPField;

        private METADATAVALIDATION_EXPRESSION METADATAVALIDATION_EXPRESSIONField;

        private METADATAVALIDATION_EXTERNAL METADATAVALIDATION_EXTERNALField;

        METADATARESOURCE parent = null;

        public Resource()
        {
        }

        public Resource(string resourceID, string standardName, string visibleName, string description, string keyField, string classCount, string classVersion, string classDate, string objectVersion, string objectDate, string searchHelpVersion, string searchHelpDate, string editMaskVersion, string editMaskDate, string lookupVersion, string lookupDate, string updateHelpVersion, string updateHelpDate, string validationExpressionVersion, string validationExpressionDate, string validationLookupVersion, string validationLookupDate, string validationExternalVersion, string validationExternalDate, METADATACLASS mETADATACLASSField, METADATAOBJECT mETADATAOBJECTField, METADATASEARCH_HELP mETADATASEARCH_HELPField, METADATAEDITMASK mETADATAEDITMASKField, METADATALOOKUP mETADATALOOKUPField, METADATAUPDATE_HELP mETADATAUPDATE_HELPField, METADATAVALIDATION_LOOKUP mETADATAVALIDATION_LOOKUPField, METADATAVALIDATION_EXPRESSION mETADATAVALIDATION_EXPRESSIONField, METADATAVALIDATION_EXTERNAL mETADATAVALIDATION_EXTERNALField) {
            this.resourceIDField = resourceID;
            this.standardNameField = standardName;
            this.visibleNameField = visibleName;
            this.descriptionField = description;
            this.keyFieldField = keyField;
            this.classCountField = classCount;
            this.classVersionField = classVersion;
            this.classDateField = classDate;
            this.objectVersionField = objectVersion;
            this.objectDateField = objectDate;
            this.searchHelpVersionField = searchHelpVersion;
            this.searchHelpDateField = searchHelpDate;
            this.editMaskVersionField = editMaskVersion;
            this.editMaskDateField = editMaskDate;
            this.lookupVersionField = lookupVersion;
            this.lookupDateField = lookupDate;
            this.updateHelpVersionField = updateHelpVersion;
            this.updateHelpDateField = updateHelpDate;
            this.validationExpressionVersionField = validationExpressionVersion;
            this.validationExpressionDateField = validationExpressionDate;
            this.validationLookupVersionField = validationLookupVersion;
            this.validationLookupDateField = validationLookupDate;
            this.validationExternalVersionField = validationExternalVersion;
            this.validationExternalDateField = validationExternalDate;
            this.METADATACLASSField = mETADATACLASSField;
            this.METADATAOBJECTField = mETADATAOBJECTField;
            this.METADATASEARCH_HELPField = mETADATASEARCH_HELPField;
            this.METADATAEDITMASKField = mETADATAEDITMASKField;
            this.METADATALOOKUPField = mETADATALOOKUPField;
            this.METADATAUPDATE_HELPField = mETADATAUPDATE_HELPField;
            this.METADATAVALIDATION_LOOKUPField = mETADATAVALIDATION_LOOKUPField;
            this.METADATAVALIDATION_EXPRESSIONField = mETADATAVALIDATION_EXPRESSIONField;
            this.METADATAVALIDATION_EXTERNALField = mETADATAVALIDATION_EXTERNALField;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ResourceID")]
        public string ResourceID {
            get {
                return this.resourceIDField;
            }
            set {
                if ((this.resourceIDField != value)) {
                    this.resourceIDField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "StandardName")]
        public string StandardName {
            get {
                return this.standardNameField;
            }
            set {
                if ((this.standardNameField != value)) {
                    this.standardNameField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "VisibleName")]
        public string VisibleName {
            get {
                return this.visibleNameField;
            }
            set {
                if ((this.visibleNameField != value)) {
                    this.visibleNameField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Description")]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                if ((this.descriptionField != value)) {
                    this.descriptionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "KeyField")]
        public string KeyField {
            get {
                return this.keyFieldField;
            }
            set {
                if ((this.keyFieldField != value)) {
                    this.keyFieldField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ClassCount")]
        public string ClassCount {
            get {
                return this.classCountField;
            }
            set {
                if ((this.classCountField != value)) {
                    this.classCountField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ClassVersion")]
        public string ClassVersion {
            get {
                return this.classVersionField;
            }
            set {
                if ((this.classVersionField != value)) {
                    this.classVersionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ClassDate")]
        public string ClassDate {
            get {
                return this.classDateField;
            }
            set {
                if ((this.classDateField != value)) {
                    this.classDateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ObjectVersion")]
        public string ObjectVersion {
            get {
                return this.objectVersionField;
            }
            set {
                if ((this.objectVersionField != value)) {
                    this.objectVersionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ObjectDate")]
        public string ObjectDate {
            get {
                return this.objectDateField;
            }
            set {
                if ((this.objectDateField != value)) {
                    this.objectDateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SearchHelpVersion")]
        public string SearchHelpVersion {
            get {
                return this.searchHelpVersionField;
            }
            set {
                if ((this.searchHelpVersionField != value)) {
                    this.searchHelpVersionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SearchHelpDate")]
        public string SearchHelpDate {
            get {
                return this.searchHelpDateField;
            }
            set {
                if ((this.searchHelpDateField != value)) {
                    this.searchHelpDateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EditMaskVersion")]
        public string EditMaskVersion {
            get {
                return this.editMaskVersionField;
            }
            set {
                if ((this.editMaskVersionField != value)) {
                    this.editMaskVersionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EditMaskDate")]
        public string EditMaskDate {
            get {
                return this.editMaskDateField;
            }
            set {
                if ((this.editMaskDateField != value)) {
                    this.editMaskDateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "LookupVersion")]
        public string LookupVersion {
            get {
                return this.lookupVersionField;
            }
            set {
                if ((this.lookupVersionField != value)) {
                    this.lookupVersionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "LookupDate")]
        public string LookupDate {
            get {
                return this.lookupDateField;
            }
            set {
                if ((this.lookupDateField != value)) {
                    this.lookupDateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateHelpVersion")]
        public string UpdateHelpVersion {
            get {
                return this.updateHelpVersionField;
            }
            set {
                if ((this.updateHelpVersionField != value)) {
                    this.updateHelpVersionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UpdateHelpDate")]
        public string UpdateHelpDate {
            get {
                return this.updateHelpDateField;
            }
            set {
                if ((this.updateHelpDateField != value)) {
                    this.updateHelpDateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationExpressionVersion")]
        public string ValidationExpressionVersion {
            get {
                return this.validationExpressionVersionField;
            }
            set {
                if ((this.validationExpressionVersionField != value)) {
                    this.validationExpressionVersionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationExpressionDate")]
        public string ValidationExpressionDate {
            get {
                return this.validationExpressionDateField;
            }
            set {
                if ((this.validationExpressionDateField != value)) {
                    this.validationExpressionDateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationLookupVersion")]
        public string ValidationLookupVersion {
            get {
                return this.validationLookupVersionField;
            }
            set {
                if ((this.validationLookupVersionField != value)) {
                    this.validationLookupVersionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationLookupDate")]
        public string ValidationLookupDate {
            get {
                return this.validationLookupDateField;
            }
            set {
                if ((this.validationLookupDateField != value)) {
                    this.validationLookupDateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationExternalVersion")]
        public string ValidationExternalVersion {
            get {
                return this.validationExternalVersionField;
            }
            set {
                if ((this.validationExternalVersionField != value)) {
                    this.validationExternalVersionField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidationExternalDate")]
        public string ValidationExternalDate {
            get {
                return this.validationExternalDateField;
            }
            set {
                if ((this.validationExternalDateField != value)) {
                    this.validationExternalDateField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-CLASS")]
        public METADATACLASS METADATACLASS {
            get {
                return this.METADATACLASSField;
            }
            set {
                if ((value == null)) {
                    throw new System.ArgumentNullException("METADATACLASS");
                }
                if ((this.METADATACLASSField != value)) {
                    this.METADATACLASSField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-OBJECT")]
        public METADATAOBJECT METADATAOBJECT {
            get {
                return this.METADATAOBJECTField;
            }
            set {
                if ((value == null)) {
                    throw new System.ArgumentNullException("METADATAOBJECT");
                }
                if ((this.METADATAOBJECTField != value)) {
                    this.METADATAOBJECTField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-SEARCH_HELP")]
        public METADATASEARCH_HELP METADATASEARCH_HELP {
            get {
                return this.METADATASEARCH_HELPField;
            }
            set {
                if ((value == null)) {
                    throw new System.ArgumentNullException("METADATASEARCH_HELP");
                }
                if ((this.METADATASEARCH_HELPField != value)) {
                    this.METADATASEARCH_HELPField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-EDITMASK")]
        public METADATAEDITMASK METADATAEDITMASK {
            get {
                return this.METADATAEDITMASKField;
            }
            set {
                if ((value == null)) {
                    throw new System.ArgumentNullException("METADATAEDITMASK");
                }
                if ((this.METADATAEDITMASKField != value)) {
                    this.METADATAEDITMASKField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-LOOKUP")]
        public METADATALOOKUP METADATALOOKUP {
            get {
                return this.METADATALOOKUPField;
            }
            set {
                if ((value == null)) {
                    throw new System.ArgumentNullException("METADATALOOKUP");
                }
                if ((this.METADATALOOKUPField != value)) {
                    this.METADATALOOKUPField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-UPDATE_HELP")]
        public METADATAUPDATE_HELP METADATAUPDATE_HELP {
            get {
                return this.METADATAUPDATE_HELPField;
            }
            set {
                if ((value == null)) {
                    throw new System.ArgumentNullException("METADATAUPDATE_HELP");
                }
                if ((this.METADATAUPDATE_HELPField != value)) {
                    this.METADATAUPDATE_HELPField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-VALIDATION_LOOKUP")]
        public METADATAVALIDATION_LOOKUP METADATAVALIDATION_LOOKUP {
            get {
                return this.METADATAVALIDATION_LOOKUPField;
            }
            set {
                if ((value == null)) {
                    throw new System.ArgumentNullException("METADATAVALIDATION_LOOKUP");
                }
                if ((this.METADATAVALIDATION_LOOKUPField != value)) {
                    this.METADATAVALIDATION_LOOKUPField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-VALIDATION_EXPRESSION")]
        public METADATAVALIDATION_EXPRESSION METADATAVALIDATION_EXPRESSION {
            get {
                return this.METADATAVALIDATION_EXPRESSIONField;
            }
            set {
                if ((value == null)) {
                    throw new System.ArgumentNullException("METADATAVALIDATION_EXPRESSION");
                }
                if ((this.METADATAVALIDATION_EXPRESSIONField != value)) {
                    this.METADATAVALIDATION_EXPRESSIONField = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "METADATA-VALIDATION_EXTERNAL")]
        public METADATAVALIDATION_EXTERNAL METADATAVALIDATION_EXTERNAL {
            get {
                return this.METADATAVALIDATION_EXTERNALField;
            }
            set {
                if ((value == null)) {
                    throw new System.ArgumentNullException("METADATAVALIDATION_EXTERNAL");
                }
                if ((this.METADATAVALIDATION_EXTERNALField != value)) {
                    this.METADATAVALIDATION_EXTERNALField = value;
                }
            }
        }
        
        public Class Class(string name)
        {
            if (METADATACLASSField != null)
                return METADATACLASSField[name];
            return null;
        }

        [XmlIgnore]
        public List<Class> ClassList
        {
            get
            {
                if (METADATACLASS != null)
                    return METADATACLASS.Class;
                return null;
            }
        }

        public MdObject Object(string name)
        {
            if (METADATAOBJECTField != null)
                return METADATAOBJECTField[name];
            return null;
        }

        [XmlIgnore]
        public List<MdObject> ObjectList
        {
            get
            {
                if (METADATAOBJECT != null)
                    return METADATAOBJECT.Object;
                return null;
            }
        }

        public SearchHelp SearchHelp(string name)
        {
            if (METADATASEARCH_HELPField != null)
                return METADATASEARCH_HELPField[name];
            return null;
        }

        [XmlIgnore]
        public List<SearchHelp> SearchHelpList
        {
            get
            {
                if (METADATASEARCH_HELP != null)
                    return METADATASEARCH_HELP.SearchHelp;
                return null;
            }
        }

        public EditMask EditMask(string name)
        {
            if (METADATAEDITMASKField != null)
                return METADATAEDITMASKField[name];
            return null;
        }

        [XmlIgnore]
        public List<EditMask> EditMaskList
        {
            get
            {
                if (METADATAEDITMASK != null)
                    return METADATAEDITMASK.EditMask;
                return null;
            }
        }

        public Lookup Lookup(string name)
        {
            if (METADATALOOKUPField != null)
                return METADATALOOKUPField[name];
            return null;
        }

        [XmlIgnore]
        public List<Lookup> LookupList
        {
            get
            {
                if (METADATALOOKUP != null)
                    return METADATALOOKUP.Lookup;
                return null;
            }
        }

        public UpdateHelp UpdateHelp(string name)
        {
            if (METADATAUPDATE_HELPField != null)
                return METADATAUPDATE_HELPField[name];
            return null;
        }

        [XmlIgnore]
        public List<UpdateHelp> UpdateHelpList
        {
            get
            {
                if (METADATAUPDATE_HELP != null)
                    return METADATAUPDATE_HELP.UpdateHelp;
                return null;
            }
        }

        public ValidationLookup ValidationLookup(string name)
        {
            if (METADATAVALIDATION_LOOKUPField != null)
                return METADATAVALIDATION_LOOKUPField[name];
            return null;
        }

        [XmlIgnore]
        public List<ValidationLookup> ValidationLookupList
        {
            get
            {
                if (METADATAVALIDATION_LOOKUP != null)
                    return METADATAVALIDATION_LOOKUP.ValidationLookup;
                return null;
            }
        }

        public ValidationExpression ValidationExpression(string name)
        {
            if (METADATAVALIDATION_EXPRESSIONField != null)
                return METADATAVALIDATION_EXPRESSIONField[name];
            return null;
        }

        [XmlIgnore]
        public List<ValidationExpression> ValidationExpressionList
        {
            get
            {
                if (METADATAVALIDATION_EXPRESSION != null)
                    return METADATAVALIDATION_EXPRESSION.ValidationExpression;
                return null;
            }
        }

        public ValidationExternal ValidationExternal(string name)
        {
            if (METADATAVALIDATION_EXTERNALField != null)
                return METADATAVALIDATION_EXTERNALField[name];
            return null;
        }

        [XmlIgnore]
        public List<ValidationExternal> ValidationExternalList
        {
            get
            {
                if (METADATAVALIDATION_EXTERNAL != null)
                    return METADATAVALIDATION_EXTERNAL.ValidationExternal;
                return null;
            }
        }

        [XmlIgnore]
        public override string _Name { get { return ResourceID; } }

        [XmlIgnore]
        public SYSTEM Parent
        {
            get
            {
                if (parent != null)
                    return parent.Container;
                return null;
            }
        }

        [XmlIgnore]
        public METADATARESOURCE Container { get { return parent; } }

        [XmlIgnore]
        public override MetadataBase Ancestor { get { return parent; } }

        [XmlIgnore]
        public override IEnumerable<object> MetadataContents
        {
            get
            {
                yield return resourceIDField;
                yield return standardNameField;
                yield return visibleNameField;
                yield return descriptionField;
                yield return keyFieldField;
                yield return classCountField;
                yield return classVersionField;
                yield return classDateField;
                yield return objectVersionField;
                yield return objectDateField;
                yield return searchHelpVersionField;
                yield return searchHelpDateField;
                yield return editMaskVersionField;
                yield return editMaskDateField;
                yield return lookupVersionField;
                yield return lookupDateField;
                yield return updateHelpVersionField;
                yield return updateHelpDateField;
                yield return validationExpressionVersionField;
                yield return validationExpressionDateField;
                yield return validationLookupVersionField;
                yield return validationLookupDateField;
                yield return validationExternalVersionField;
                yield return validationExternalDateField;
                yield return METADATACLASSField;
                yield return METADATAOBJECTField;
                yield return METADATASEARCH_HELPField;
                yield return METADATAEDITMASKField;
                yield return METADATALOOKUPField;
                yield return METADATAUPDATE_HELPField;
                yield return METADATAVALIDATION_LOOKUPField;
                yield return METADATAVALIDATION_EXPRESSIONField;
                yield return METADATAVALIDATION_EXTERNALField;
            }
        }

        [XmlIgnore]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "ResourceID";
                yield return "StandardName";
                yield return "VisibleName";
                yield return "Description";
                yield return "KeyField";
                yield return "ClassCount";
                yield return "ClassVersion";
                yield return "ClassDate";
                yield return "ObjectVersion";
                yield return "ObjectDate";
                yield return "SearchHelpVersion";
                yield return "SearchHelpDate";
                yield return "EditMaskVersion";
                yield return "EditMaskDate";
                yield return "LookupVersion";
                yield return "LookupDate";
                yield return "UpdateHelpVersion";
                yield return "UpdateHelpDate";
                yield return "ValidationExpressionVersion";
                yield return "ValidationExpressionDate";
                yield return "ValidationLookupVersion";
                yield return "ValidationLookupDate";
                yield return "ValidationExternalVersion";
                yield return "ValidationExternalDate";
                yield return "METADATA-CLASS";
                yield return "METADATA-OBJECT";
                yield return "METADATA-SEARCH_HELP";
                yield return "METADATA-EDITMASK";
                yield return "METADATA-LOOKUP";
                yield return "METADATA-UPDATE_HELP";
                yield return "METADATA-VALIDATION_LOOKUP";
                yield return "METADATA-VALIDATION_EXPRESSION";
                yield return "METADATA-VALIDATION_EXTERNAL";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "ResourceID":
                    return resourceIDField;
                case "StandardName":
                    return standardNameField;
                case "VisibleName":
                    return visibleNameField;
                case "Description":
                    return descriptionField;
                case "KeyField":
                    return keyFieldField;
                case "ClassCount":
                    return classCountField;
                case "ClassVersion":
                    return classVersionField;
                case "ClassDate":
                    return classDateField;
                case "ObjectVersion":
                    return objectVersionField;
                case "ObjectDate":
                    return objectDateField;
                case "SearchHelpVersion":
                    return searchHelpVersionField;
                case "SearchHelpDate":
                    return searchHelpDateField;
                case "EditMaskVersion":
                    return editMaskVersionField;
                case "EditMaskDate":
                    return editMaskDateField;
                case "LookupVersion":
                    return lookupVersionField;
                case "LookupDate":
                    return lookupDateField;
                case "UpdateHelpVersion":
                    return updateHelpVersionField;
                case "UpdateHelpDate":
                    return updateHelpDateField;
                case "ValidationExpressionVersion":
                    return validationExpressionVersionField;
                case "ValidationExpressionDate":
                    return validationExpressionDateField;
                case "ValidationLookupVersion":
                    return validationLookupVersionField;
                case "ValidationLookupDate":
                    return validationLookupDateField;
                case "ValidationExternalVersion":
                    return validationExternalVersionField;
                case "ValidationExternalDate":
                    return validationExternalDateField;
                case "METADATA-CLASS":
                    return METADATACLASSField;
                case "METADATA-OBJECT":
                    return METADATAOBJECTField;
                case "METADATA-SEARCH_HELP":
                    return METADATASEARCH_HELPField;
                case "METADATA-EDITMASK":
                    return METADATAEDITMASKField;
                case "METADATA-LOOKUP":
                    return METADATALOOKUPField;
                case "METADATA-UPDATE_HELP":
                    return METADATAUPDATE_HELPField;
                case "METADATA-VALIDATION_LOOKUP":
                    return METADATAVALIDATION_LOOKUPField;
                case "METADATA-VALIDATION_EXPRESSION":
                    return METADATAVALIDATION_EXPRESSIONField;
                case "METADATA-VALIDATION_EXTERNAL":
                    return METADATAVALIDATION_EXTERNALField;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATARESOURCE;
            bool ok = BeforeBuilding(errors);
            if (METADATACLASSField != null)
                ok = METADATACLASSField.Build(this, errors) && ok;
            if (METADATAOBJECTField != null)
                ok = METADATAOBJECTField.Build(this, errors) && ok;
            if (METADATASEARCH_HELPField != null)
                ok = METADATASEARCH_HELPField.Build(this, errors) && ok;
            if (METADATAEDITMASKField != null)
                ok = METADATAEDITMASKField.Build(this, errors) && ok;
            if (METADATALOOKUPField != null)
                ok = METADATALOOKUPField.Build(this, errors) && ok;
            if (METADATAUPDATE_HELPField != null)
                ok = METADATAUPDATE_HELPField.Build(this, errors) && ok;
            if (METADATAVALIDATION_LOOKUPField != null)
                ok = METADATAVALIDATION_LOOKUPField.Build(this, errors) && ok;
            if (METADATAVALIDATION_EXPRESSIONField != null)
                ok = METADATAVALIDATION_EXPRESSIONField.Build(this, errors) && ok;
            if (METADATAVALIDATION_EXTERNALField != null)
                ok = METADATAVALIDATION_EXTERNALField.Build(this, errors) && ok;
            return AfterBuilding(errors) && ok;
        }
    }
}
