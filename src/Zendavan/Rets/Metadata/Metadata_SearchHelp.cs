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
  [XmlType(AnonymousType=true, TypeName="METADATASEARCH_HELP")]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class METADATASEARCH_HELP : MetadataContainer
  {
    private List<SearchHelp> searchHelpField;

    private string dateField;
    private string resourceField;
    private string systemField;
    private string versionField;

    private Resource parent;

    private Dictionary<string, SearchHelp> dictionary = new Dictionary<string, SearchHelp>(StringComparer.CurrentCultureIgnoreCase);

    #region Construction
    /// <remarks/>
    public METADATASEARCH_HELP() { }

    /// <remarks/>
    public METADATASEARCH_HELP(List<SearchHelp> searchHelp, string date, string resource, string system, string version)
    {
      this.searchHelpField = searchHelp;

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
    [XmlElement(ElementName="SearchHelp")]
    public List<SearchHelp> SearchHelp
    {
      get { return searchHelpField; }
      set
      {
        if (searchHelpField != value)
        {
          searchHelpField = value;
        }
      }
    }

    /// <remarks/>
    [XmlIgnore]
    public SearchHelp this[string name] { get { return (name == null) ? null : (dictionary.ContainsKey(name) ? dictionary[name] : null); } }

    /// <remarks/>
    [XmlIgnore]
    public SearchHelp this[int index] { get { return (index < 0) ? null : (index < searchHelpField.Count) ? searchHelpField[index] : null; } }

    /// <remarks/>
    public override MetadataItem Sub(string name) { return (name == null) ? null : (dictionary.ContainsKey(name)) ? dictionary[name] : null; }

    /// <remarks/>
    public override MetadataItem Sub(int index) { return (index < 0) ? null : (index < searchHelpField.Count) ? searchHelpField[index] : null; }

    /// <remarks/>
    public override int Count { get { return searchHelpField.Count; } }

    /// <remarks/>
    [XmlIgnore]
    public override string _Name { get { return "SearchHelp"; } }

    /// <remarks/>
    [XmlIgnore]
    public Resource Container { get { return parent; } }

    /// <remarks/>
    [XmlIgnore]
    public override MetadataBase Ancestor { get { return parent; } }

    /// <remarks/>
    [XmlIgnore]
    public override IEnumerable<object> MetadataContents { get { if (searchHelpField != null) { foreach (object obj in searchHelpField) { yield return obj; } } } }

    /// <remarks/>
    public override bool Build(MetadataBase parent, List<string> errors)
    {
      this.parent = parent as Resource;

      bool success = BeforeBuilding(errors);

      if (searchHelpField != null)
      {
        foreach (SearchHelp obj in searchHelpField)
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
  [XmlType(AnonymousType=true, TypeName="SearchHelp")]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class SearchHelp : MetadataItem
  {
    private string metadataEntryIDField;

    private string searchHelpIDField;

    private string valueField;

    private METADATASEARCH_HELP parent;

    #region Construction
    /// <remarks/>
    public SearchHelp() { }

    /// <remarks/>
    public SearchHelp(string metadataEntryID, string searchHelpID, string value)
    {
      this.metadataEntryIDField = metadataEntryID;

      this.searchHelpIDField = searchHelpID;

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
    [XmlElement(ElementName="SearchHelpID")]
    public string SearchHelpID
    {
      get { return searchHelpIDField; }
      set
      {
        if (searchHelpIDField != value)
        {
          searchHelpIDField = value;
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
    public override string _Name { get { return SearchHelpID; } }

    /// <remarks/>
    [XmlIgnore]
    public Resource Parent { get { return (parent == null) ? null : parent.Container; } }

    /// <remarks/>
    [XmlIgnore]
    public METADATASEARCH_HELP Container { get { return parent; } }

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
        yield return searchHelpIDField;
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
        yield return "SearchHelpID";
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
        case "SearchHelpID":
          return searchHelpIDField;
        case "Value":
          return valueField;
        default:
          return null;
      }
    }

    /// <remarks/>
    public override bool Build(MetadataBase parent, List<string> errors)
    {
      this.parent = parent as METADATASEARCH_HELP;

      bool success = BeforeBuilding(errors);

      return AfterBuilding(errors) && success;
    }
  }
}
