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
  [XmlType(AnonymousType=true, TypeName="METADATAEDITMASK")]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class METADATAEDITMASK : MetadataContainer
  {
    private List<EditMask> editMaskField;

    private string dateField;
    private string resourceField;
    private string systemField;
    private string versionField;

    private Resource parent;

    private Dictionary<string, EditMask> dictionary = new Dictionary<string, EditMask>(StringComparer.CurrentCultureIgnoreCase);

    #region Construction
    /// <remarks/>
    public METADATAEDITMASK() { }

    /// <remarks/>
    public METADATAEDITMASK(List<EditMask> editMask, string date, string resource, string system, string version)
    {
      this.editMaskField = editMask;

      this.dateField = date;

      this.resourceField = resource;

      this.systemField = system;

      this.versionField = version;
    }
    #endregion

    /// <remarks/>
    [XmlAttribute(AttributeName="Date")]
    public string Date
    {
      get { return dateField; }
      set
      {
        if (dateField != value)
        {
          dateField = value;
        }
      }
    }

    /// <remarks/>
    [XmlAttribute(AttributeName="Resource")]
    public string Resource
    {
      get { return resourceField; }
      set
      {
        if (resourceField != value)
        {
          resourceField = value;
        }
      }
    }

    /// <remarks/>
    [XmlAttribute(AttributeName="System")]
    public string System
    {
      get { return systemField; }
      set
      {
        if (systemField != value)
        {
          systemField = value;
        }
      }
    }

    /// <remarks/>
    [XmlAttribute(AttributeName="Version")]
    public string Version
    {
      get { return versionField; }
      set
      {
        if (versionField != value)
        {
          versionField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName="EditMask")]
    public List<EditMask> EditMask
    {
      get { return editMaskField; }
      set
      {
        if (editMaskField != value)
        {
          editMaskField = value;
        }
      }
    }

    /// <remarks/>
    [XmlIgnore]
    public EditMask this[string name] { get { return (name == null) ? null : (dictionary.ContainsKey(name) ? dictionary[name] : null); } }

    /// <remarks/>
    [XmlIgnore]
    public EditMask this[int index] { get { return (index < 0) ? null : (index < editMaskField.Count) ? editMaskField[index] : null; } }

    /// <remarks/>
    public override MetadataItem Sub(string name) { return (name == null) ? null : (dictionary.ContainsKey(name)) ? dictionary[name] : null; }

    /// <remarks/>
    public override MetadataItem Sub(int index) { return (index < 0) ? null : (index < editMaskField.Count) ? editMaskField[index] : null; }

    /// <remarks/>
    public override int Count { get { return editMaskField.Count; } }

    /// <remarks/>
    [XmlIgnore]
    public override string _Name { get { return "EditMask"; } }

    /// <remarks/>
    [XmlIgnore]
    public Resource Container { get { return parent; } }

    /// <remarks/>
    [XmlIgnore]
    public override MetadataBase Ancestor { get { return parent; } }

    /// <remarks/>
    [XmlIgnore]
    public override IEnumerable<object> MetadataContents { get { if (editMaskField != null) { foreach (object obj in editMaskField) { yield return obj; } } } }

    /// <remarks/>
    public override bool Build(MetadataBase parent, List<string> errors)
    {
      this.parent = parent as Resource;

      bool success = BeforeBuilding(errors);

      if (editMaskField != null)
      {
        foreach (EditMask obj in editMaskField)
        {
          if (obj.Name == null)
            errors.Add("Unnamed item in " + FullName);
          else
            if (dictionary.ContainsKey(obj.Name))
              errors.Add("Value <" + obj.Name + "> duplicated in " + FullName);
            else
              dictionary.Add(obj.Name, obj);
          success = obj.Build(this, errors) && success;
        }
      }
      return AfterBuilding(errors) && success;
    }
  }

  /// <remarks/>
  [GeneratedCode("System.Xml", "2.0.50727.832")]
  [Serializable]
  [DesignerCategory("code")]
  [XmlType(AnonymousType=true, TypeName="EditMask")]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class EditMask : MetadataItem
  {
    private string metadataEntryIDField;

    private string editMaskIDField;

    private string valueField;

    private METADATAEDITMASK parent;

    #region Construction
    /// <remarks/>
    public EditMask() { }

    /// <remarks/>
    public EditMask(string metadataEntryID, string editMaskID, string value)
    {
      this.metadataEntryIDField = metadataEntryID;

      this.editMaskIDField = editMaskID;

      this.valueField = value;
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
    [XmlElement(ElementName="EditMaskID")]
    public string EditMaskID
    {
      get { return editMaskIDField; }
      set
      {
        if (editMaskIDField != value)
        {
          editMaskIDField = value;
        }
      }
    }

    /// <remarks/>
    [XmlElement(ElementName="Value")]
    public string Value
    {
      get { return valueField; }
      set
      {
        if (valueField != value)
        {
          valueField = value;
        }
      }
    }

    /// <remarks/>
    [XmlIgnore]
    public override string _Name { get { return EditMaskID; } }

    /// <remarks/>
    [XmlIgnore]
    public Resource Parent { get { return (parent == null) ? null : parent.Container; } }

    /// <remarks/>
    [XmlIgnore]
    public METADATAEDITMASK Container { get { return parent; } }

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
        yield return editMaskIDField;
        yield return valueField;
      }
    }

    /// <remarks/>
    [XmlIgnore]
    public override IEnumerable<string> ContentsNames
    {
      get
      {
        yield return "MetadataEntryID";
        yield return "EditMaskID";
        yield return "Value";
      }
    }

    /// <remarks/>
    public override object ContentsValue(string name)
    {
      switch (name)
      {
        case "MetadataEntryID":
          return metadataEntryIDField;
        case "EditMaskID":
          return editMaskIDField;
        case "Value":
          return valueField;
        default:
          return null;
      }
    }

    /// <remarks/>
    public override bool Build(MetadataBase parent, List<string> errors)
    {
      this.parent = parent as METADATAEDITMASK;

      bool success = BeforeBuilding(errors);

      return AfterBuilding(errors) && success;
    }
  }
}
