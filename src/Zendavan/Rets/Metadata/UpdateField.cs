using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Zendavan.Rets.Metadata
{
  /// <remarks/>
  [GeneratedCode("System.Xml", "2.0.50727.832")]
  [Serializable()]
  [DesignerCategory("code")]
  [XmlType(AnonymousType=true, TypeName="UpdateField")]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class UpdateField : MetadataItem
  {
    private string metadataEntryIDField;

    private string systemNameField;

    private string sequenceField;

    private string attributesField;

    private string defaultField;

    private string validationExpressionIDField;

    private string updateHelpIDField;

    private string validationLookupNameField;

    private string validationExternalNameField;

    private string maxUpdateField;

    private METADATAUPDATE_TYPE parent;

    public UpdateField() { }

    public UpdateField(string metadataEntryID, string systemName, string sequence, 
      string attributes, string @default, string validationExpressionID, 
      string updateHelpID, string validationLookupName, string validationExternalName, 
      string maxUpdate)
    {
      this.metadataEntryIDField = metadataEntryID;

      this.systemNameField = systemName;

      this.sequenceField = sequence;

      this.attributesField = attributes;

      this.defaultField = @default;

      this.validationExpressionIDField = validationExpressionID;

      this.updateHelpIDField = updateHelpID;

      this.validationLookupNameField = validationLookupName;

      this.validationExternalNameField = validationExternalName;

      this.maxUpdateField = maxUpdate;
    }

    /// <remarks/>
    [XmlElement(ElementName = "MetadataEntryID")]
    public string MetadataEntryID
    {
      get { return metadataEntryIDField; }
      set
      {
        if (metadataEntryIDField != value)
        {
          metadataEntryIDField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName = "SystemName")]
    public string SystemName
    {
      get { return systemNameField; }
      set
      {
        if (systemNameField != value)
        {
          systemNameField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName = "Sequence")]
    public string Sequence
    {
      get { return sequenceField; }
      set
      {
        if (sequenceField != value)
        {
          sequenceField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName = "Attributes")]
    public string Attributes
    {
      get { return attributesField; }
      set
      {
        if (attributesField != value)
        {
          attributesField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName = "Default")]
    public string Default
    {
      get { return defaultField; }
      set
      {
        if (defaultField != value)
        {
          defaultField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName = "ValidationExpressionID")]
    public string ValidationExpressionID
    {
      get { return validationExpressionIDField; }
      set
      {
        if (validationExpressionIDField != value)
        {
          validationExpressionIDField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName = "UpdateHelpID")]
    public string UpdateHelpID
    {
      get { return updateHelpIDField; }
      set
      {
        if (updateHelpIDField != value)
        {
          updateHelpIDField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName = "ValidationLookupName")]
    public string ValidationLookupName
    {
      get { return validationLookupNameField; }
      set
      {
        if (validationLookupNameField != value)
        {
          validationLookupNameField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName = "ValidationExternalName")]
    public string ValidationExternalName
    {
      get { return validationExternalNameField; }
      set
      {
        if (validationExternalNameField != value)
        {
          validationExternalNameField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName = "MaxUpdate")]
    public string MaxUpdate
    {
      get { return maxUpdateField; }
      set
      {
        if (maxUpdateField != value)
        {
          maxUpdateField = value;
        }
      }
    }

    /// <remarks/>
    [XmlIgnore]
    public override string _Name { get { return SystemName; } }

    /// <remarks/>
    [XmlIgnore]
    public UpdateType Parent { get { return (parent == null) ? null : parent.Container; } }

    /// <remarks/>
    [XmlIgnore]
    public METADATAUPDATE_TYPE Container { get { return parent; } }

    /// <remarks/>
    [XmlIgnore]
    public override MetadataBase Ancestor { get { return parent; } }

    /// <remarks/>
    [XmlIgnore]
    public override IEnumerable<object> MetadataContents
    {
      get
      {
        yield return metadataEntryIDField;
        yield return systemNameField;
        yield return sequenceField;
        yield return attributesField;
        yield return defaultField;
        yield return validationExpressionIDField;
        yield return updateHelpIDField;
        yield return validationLookupNameField;
        yield return validationExternalNameField;
        yield return maxUpdateField;
      }
    }

    /// <remarks/>
    [XmlIgnore]
    public override IEnumerable<string> ContentsNames
    {
      get
      {
        yield return "MetadataEntryID";
        yield return "SystemName";
        yield return "Sequence";
        yield return "Attributes";
        yield return "Default";
        yield return "ValidationExpressionID";
        yield return "UpdateHelpID";
        yield return "ValidationLookupName";
        yield return "ValidationExternalName";
        yield return "MaxUpdate";
      }
    }

    /// <remarks/>
    public override object ContentsValue(string name)
    {
      switch (name)
      {
        case "MetadataEntryID":
          return metadataEntryIDField;
        case "SystemName":
          return systemNameField;
        case "Sequence":
          return sequenceField;
        case "Attributes":
          return attributesField;
        case "Default":
          return defaultField;
        case "ValidationExpressionID":
          return validationExpressionIDField;
        case "UpdateHelpID":
          return updateHelpIDField;
        case "ValidationLookupName":
          return validationLookupNameField;
        case "ValidationExternalName":
          return validationExternalNameField;
        case "MaxUpdate":
          return maxUpdateField;
        default:
          return null;
      }
    }

    /// <remarks/>
    public override bool Build(MetadataBase parent, List<string> errors)
    {
      this.parent = parent as METADATAUPDATE_TYPE;

      bool success = BeforeBuilding(errors);

      return AfterBuilding(errors) && success;
    }
  }
}
