using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Zendavan.Rets.Metadata
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, TypeName = "Field")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class Field : MetadataItem
    {
        private string metadataEntryID;

        private string systemName;

        private string standardName;

        private string longName;

        private string dBName;

        private string shortName;

        private string maximumLength;

        private string dataType;
        
        private string precision;
        
        private string searchable;
        
        private string interpretation;
        
        private string alignment;
        
        private string useSeparator;
        
        private string editMaskID;
        
        private string lookupName;
        
        private string maxSelect;
        
        private string units;
        
        private string index;
        
        private string minimum;
        
        private string maximum;
        
        private string @default;
        
        private string @required;
        
        private string searchHelpID;
        
        private string unique;
        
        private string modTimeStamp;
        
        private string foreignKeyName;

        private string foreignField;

        private string inKeyIndex;

        private METADATATABLE parent;

        public Lookup Lookup
        {
            get { return Parent.Parent.Lookup(LookupName); }
        }

        public bool IsSearchable
        {
            get { return "0NF".IndexOf(Searchable, StringComparison.Ordinal) < 0; }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ModTimeStampName")]
        public string _ModTimeStampName
        {
            get
            {
                return this.modTimeStamp;
            }
            set
            {
                if ((this.modTimeStamp != value))
                {
                    this.modTimeStamp = value;
                }
            }
        }

        public Field()
        {
        }

        public Field(string metadataEntryID, string systemName, string standardName, string longName, string dBName, string shortName, string maximumLength, string dataType, string precision, string searchable, string interpretation, string alignment, string useSeparator, string editMaskID, string lookupName, string maxSelect, string units, string index, string minimum, string maximum, string @default, string @required, string searchHelpID, string unique, string modTimeStamp, string foreignKeyName, string foreignField, string inKeyIndex)
        {
            this.metadataEntryID = metadataEntryID;
            this.systemName = systemName;
            this.standardName = standardName;
            this.longName = longName;
            this.dBName = dBName;
            this.shortName = shortName;
            this.maximumLength = maximumLength;
            this.dataType = dataType;
            this.precision = precision;
            this.searchable = searchable;
            this.interpretation = interpretation;
            this.alignment = alignment;
            this.useSeparator = useSeparator;
            this.editMaskID = editMaskID;
            this.lookupName = lookupName;
            this.maxSelect = maxSelect;
            this.units = units;
            this.index = index;
            this.minimum = minimum;
            this.maximum = maximum;
            this.@default = @default;
            this.@required = @required;
            this.searchHelpID = searchHelpID;
            this.unique = unique;
            this.modTimeStamp = modTimeStamp;
            this.foreignKeyName = foreignKeyName;
            this.foreignField = foreignField;
            this.inKeyIndex = inKeyIndex;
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
                if ((this.metadataEntryID != value))
                {
                    this.metadataEntryID = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SystemName")]
        public string SystemName
        {
            get
            {
                return this.systemName;
            }
            set
            {
                if ((this.systemName != value))
                {
                    this.systemName = value;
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

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "LongName")]
        public string LongName
        {
            get
            {
                return this.longName;
            }
            set
            {
                if ((this.longName != value))
                {
                    this.longName = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DBName")]
        public string DBName
        {
            get
            {
                return this.dBName;
            }
            set
            {
                if ((this.dBName != value))
                {
                    this.dBName = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ShortName")]
        public string ShortName
        {
            get
            {
                return this.shortName;
            }
            set
            {
                if ((this.shortName != value))
                {
                    this.shortName = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "MaximumLength")]
        public string MaximumLength
        {
            get
            {
                return this.maximumLength;
            }
            set
            {
                if ((this.maximumLength != value))
                {
                    this.maximumLength = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DataType")]
        public string DataType
        {
            get
            {
                return this.dataType;
            }
            set
            {
                if ((this.dataType != value))
                {
                    this.dataType = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Precision")]
        public string Precision
        {
            get
            {
                return this.precision;
            }
            set
            {
                if ((this.precision != value))
                {
                    this.precision = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Searchable")]
        public string Searchable
        {
            get
            {
                return this.searchable;
            }
            set
            {
                if ((this.searchable != value))
                {
                    this.searchable = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Interpretation")]
        public string Interpretation
        {
            get
            {
                return this.interpretation;
            }
            set
            {
                if ((this.interpretation != value))
                {
                    this.interpretation = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Alignment")]
        public string Alignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                if ((this.alignment != value))
                {
                    this.alignment = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UseSeparator")]
        public string UseSeparator
        {
            get
            {
                return this.useSeparator;
            }
            set
            {
                if ((this.useSeparator != value))
                {
                    this.useSeparator = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EditMaskID")]
        public string EditMaskID
        {
            get
            {
                return this.editMaskID;
            }
            set
            {
                if ((this.editMaskID != value))
                {
                    this.editMaskID = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "LookupName")]
        public string LookupName
        {
            get
            {
                return this.lookupName;
            }
            set
            {
                if ((this.lookupName != value))
                {
                    this.lookupName = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "MaxSelect")]
        public string MaxSelect
        {
            get
            {
                return this.maxSelect;
            }
            set
            {
                if ((this.maxSelect != value))
                {
                    this.maxSelect = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Units")]
        public string Units
        {
            get
            {
                return this.units;
            }
            set
            {
                if ((this.units != value))
                {
                    this.units = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Index")]
        public string Index
        {
            get
            {
                return this.index;
            }
            set
            {
                if ((this.index != value))
                {
                    this.index = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Minimum")]
        public string Minimum
        {
            get
            {
                return this.minimum;
            }
            set
            {
                if ((this.minimum != value))
                {
                    this.minimum = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Maximum")]
        public string Maximum
        {
            get
            {
                return this.maximum;
            }
            set
            {
                if ((this.maximum != value))
                {
                    this.maximum = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Default")]
        public string Default
        {
            get
            {
                return this.@default;
            }
            set
            {
                if ((this.@default != value))
                {
                    this.@default = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Required")]
        public string Required
        {
            get
            {
                return this.@required;
            }
            set
            {
                if ((this.@required != value))
                {
                    this.@required = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SearchHelpID")]
        public string SearchHelpID
        {
            get
            {
                return this.searchHelpID;
            }
            set
            {
                if ((this.searchHelpID != value))
                {
                    this.searchHelpID = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Unique")]
        public string Unique
        {
            get
            {
                return this.unique;
            }
            set
            {
                if ((this.unique != value))
                {
                    this.unique = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ModTimeStamp")]
        public string ModTimeStamp
        {
            get
            {
                return this.modTimeStamp;
            }
            set
            {
                if ((this.modTimeStamp != value))
                {
                    this.modTimeStamp = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ForeignKeyName")]
        public string ForeignKeyName
        {
            get
            {
                return this.foreignKeyName;
            }
            set
            {
                if ((this.foreignKeyName != value))
                {
                    this.foreignKeyName = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ForeignField")]
        public string ForeignField
        {
            get
            {
                return this.foreignField;
            }
            set
            {
                if ((this.foreignField != value))
                {
                    this.foreignField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "InKeyIndex")]
        public string InKeyIndex
        {
            get
            {
                return this.inKeyIndex;
            }
            set
            {
                if ((this.inKeyIndex != value))
                {
                    this.inKeyIndex = value;
                }
            }
        }

        [XmlIgnore]
        public override string _Name
        {
            get { return SystemName;  }
        }

        [XmlIgnore]
        public Class Parent
        {
            get { return parent == null ? null : parent.Container; }
        }

        [XmlIgnore]
        public Metadata.METADATATABLE Container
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
                yield return metadataEntryID; yield return systemName; yield return standardName; yield return longName; yield return dBName; yield return shortName; yield return maximumLength; yield return dataType; yield return precision; yield return searchable; yield return interpretation; yield return alignment; yield return useSeparator; yield return editMaskID; yield return lookupName; yield return maxSelect; yield return units; yield return index; yield return minimum; yield return maximum; yield return @default; yield return @required; yield return searchHelpID; yield return unique; yield return modTimeStamp; yield return foreignKeyName; yield return foreignField; yield return inKeyIndex; 
            } 
        }

        [XmlIgnore]
        public override IEnumerable<string> ContentsNames
        {
            get
            {
                yield return "MetadataEntryID";
                yield return "SystemName";
                yield return "StandardName";
                yield return "LongName";
                yield return "DBName";
                yield return "ShortName";
                yield return "MaximumLength";
                yield return "DataType";
                yield return "Precision";
                yield return "Searchable";
                yield return "Interpretation";
                yield return "Alignment";
                yield return "UseSeparator";
                yield return "EditMaskID";
                yield return "LookupName";
                yield return "MaxSelect";
                yield return "Units";
                yield return "Index";
                yield return "Minimum";
                yield return "Maximum";
                yield return "Default";
                yield return "Required";
                yield return "SearchHelpID";
                yield return "Unique";
                yield return "ModTimeStamp";
                yield return "ForeignKeyName";
                yield return "ForeignField";
                yield return "InKeyIndex";
            }
        }

        public override object ContentsValue(string name)
        {
            switch (name)
            {
                case "MetadataEntryID":
                    return metadataEntryID;
                case "SystemName":
                    return systemName;
                case "StandardName":
                    return standardName;
                case "LongName":
                    return longName;
                case "DBName":
                    return dBName;
                case "ShortName":
                    return shortName;
                case "MaximumLength":
                    return maximumLength;
                case "DataType":
                    return dataType;
                case "Precision":
                    return precision;
                case "Searchable":
                    return searchable;
                case "Interpretation":
                    return interpretation;
                case "Alignment":
                    return alignment;
                case "UseSeparator":
                    return useSeparator;
                case "EditMaskID":
                    return editMaskID;
                case "LookupName":
                    return lookupName;
                case "MaxSelect":
                    return maxSelect;
                case "Units":
                    return units;
                case "Index":
                    return index;
                case "Minimum":
                    return minimum;
                case "Maximum":
                    return maximum;
                case "Default":
                    return @default;
                case "Required":
                    return @required;
                case "SearchHelpID":
                    return searchHelpID;
                case "Unique":
                    return unique;
                case "ModTimeStamp":
                    return modTimeStamp;
                case "ForeignKeyName":
                    return foreignKeyName;
                case "ForeignField":
                    return foreignField;
                case "InKeyIndex":
                    return inKeyIndex;
                default:
                    return null;
            }
        }

        public override bool Build(MetadataBase parent, List<string> errors)
        {
            this.parent = parent as METADATATABLE;
            bool passed = BeforeBuilding(errors);
            return AfterBuilding(errors) && passed;
        }
    }
}
