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
  [Serializable]
  [DesignerCategory("code")]
  [XmlType(AnonymousType=true, TypeName="Lookup")]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Lookup : MetadataItem
  {
    private string metadataEntryIDField;

    private string lookupNameField;

    private string visibleNameField;

    private string lookupTypeVersionField;

    private string lookupTypeDateField;

    private METADATALOOKUP_TYPE mETADATALOOKUP_TYPEField;

    private METADATALOOKUP parent;

    #region Construction
    /// <remarks/>
    public Lookup() { }

    /// <remarks/>
    public Lookup(
      string metadataEntryID, string lookupName, string visibleName,       
      string lookupTypeVersion, string lookupTypeDate, METADATALOOKUP_TYPE mETADATALOOKUP_TYPE)
    {
      this.metadataEntryIDField = metadataEntryID;

      this.lookupNameField = lookupName;

      this.visibleNameField = visibleName;

      this.lookupTypeVersionField = lookupTypeVersion;

      this.lookupTypeDateField = lookupTypeDate;

      this.mETADATALOOKUP_TYPEField = mETADATALOOKUP_TYPE;
    }
    #endregion

    /// <remarks/>
    [XmlElement(ElementName="MetadataEntryID")]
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
    [XmlElement(ElementName="LookupName")]
    public string LookupName
    {
      get { return lookupNameField; }
      set
      {
        if (lookupNameField != value)
        {
          lookupNameField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName="VisibleName")]
    public string VisibleName
    {
      get { return visibleNameField; }
      set
      {
        if (visibleNameField != value)
        {
          visibleNameField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName="LookupTypeVersion")]
    public string LookupTypeVersion
    {
      get { return lookupTypeVersionField; }
      set
      {
        if (lookupTypeVersionField != value)
        {
          lookupTypeVersionField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName="LookupTypeDate")]
    public string LookupTypeDate
    {
      get { return lookupTypeDateField; }
      set
      {
        if (lookupTypeDateField != value)
        {
          lookupTypeDateField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName="METADATA-LOOKUP_TYPE")]
    public METADATALOOKUP_TYPE METADATALOOKUP_TYPE
    {
      get { return mETADATALOOKUP_TYPEField; }
      set
      {
        if (value == null)
          throw new ArgumentNullException("METADATALOOKUP_TYPE");
        if (mETADATALOOKUP_TYPEField != value)
        {
          mETADATALOOKUP_TYPEField = value;
        }
      }
    }

    /// <remarks/>
    public LookupType LookupType(string name)           { return (mETADATALOOKUP_TYPEField == null) ? null : mETADATALOOKUP_TYPEField[name]; }

    /// <remarks/>
    [XmlIgnore]
    public List<LookupType> LookupTypeList              { get { return (this.METADATALOOKUP_TYPE == null) ? null : this.METADATALOOKUP_TYPE.LookupType; } }

    /// <remarks/>
    [XmlIgnore]
    public override string _Name { get { return LookupName; } }

    /// <remarks/>
    [XmlIgnore]
    public Resource Parent { get { return (parent == null) ? null : parent.Container; } }

    /// <remarks/>
    [XmlIgnore]
    public METADATALOOKUP Container { get { return parent; } }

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
        yield return lookupNameField;
        yield return visibleNameField;
        yield return lookupTypeVersionField;
        yield return lookupTypeDateField;
        yield return mETADATALOOKUP_TYPEField;
      }
    }

    /// <remarks/>
    [XmlIgnore]
    public override IEnumerable<string> ContentsNames
    {
      get
      {
        yield return "MetadataEntryID";
        yield return "LookupName";
        yield return "VisibleName";
        yield return "LookupTypeVersion";
        yield return "LookupTypeDate";
        yield return "METADATA-LOOKUP_TYPE";
      }
    }

    /// <remarks/>
    public override object ContentsValue(string name)
    {
      switch (name)
      {
        case "MetadataEntryID":
          return metadataEntryIDField;
        case "LookupName":
          return lookupNameField;
        case "VisibleName":
          return visibleNameField;
        case "LookupTypeVersion":
          return lookupTypeVersionField;
        case "LookupTypeDate":
          return lookupTypeDateField;
        case "METADATA-LOOKUP_TYPE":
          return mETADATALOOKUP_TYPEField;
        default:
          return null;
      }
    }

    /// <remarks/>
    public override bool Build(MetadataBase parent, List<string> errors)
    {
      this.parent = parent as METADATALOOKUP;

      bool success = BeforeBuilding(errors);

      if (mETADATALOOKUP_TYPEField != null)
      {
        success = mETADATALOOKUP_TYPEField.Build(this, errors) && success;
      }
      return AfterBuilding(errors) && success;
    }
  }
}
