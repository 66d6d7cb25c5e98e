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
  [XmlType(AnonymousType=true, TypeName="METADATAOBJECT")]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class METADATAOBJECT : MetadataContainer
  {
    private List<MdObject> objectField;

    private string dateField;
    private string resourceField;
    private string systemField;
    private string versionField;

    private Resource parent;

    private Dictionary<string, MdObject> dictionary = new Dictionary<string, MdObject>(StringComparer.CurrentCultureIgnoreCase);

    #region Construction
    /// <remarks/>
    public METADATAOBJECT() { }

    /// <remarks/>
    public METADATAOBJECT(List<MdObject> @object, string date, string resource, string system, string version)
    {
      this.objectField = @object;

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
    [XmlElement(ElementName="Object")]
    public List<MdObject> Object
    {
      get { return objectField; }
      set
      {
        if (objectField != value)
        {
          objectField = value;
        }
      }
    }

    /// <remarks/>
    [XmlIgnore]
    public MdObject this[string name] { get { return (name == null) ? null : (dictionary.ContainsKey(name) ? dictionary[name] : null); } }

    /// <remarks/>
    [XmlIgnore]
    public MdObject this[int index] { get { return (index < 0) ? null : (index < objectField.Count) ? objectField[index] : null; } }

    /// <remarks/>
    public override MetadataItem Sub(string name) { return (name == null) ? null : (dictionary.ContainsKey(name)) ? dictionary[name] : null; }

    /// <remarks/>
    public override MetadataItem Sub(int index) { return (index < 0) ? null : (index < objectField.Count) ? objectField[index] : null; }

    /// <remarks/>
    public override int Count { get { return objectField.Count; } }

    /// <remarks/>
    [XmlIgnore]
    public override string _Name { get { return "Object"; } }

    /// <remarks/>
    [XmlIgnore]
    public Resource Container { get { return parent; } }

    /// <remarks/>
    [XmlIgnore]
    public override MetadataBase Ancestor { get { return parent; } }

    /// <remarks/>
    [XmlIgnore]
    public override IEnumerable<object> MetadataContents { get { if (objectField != null) { foreach (object obj in objectField) { yield return obj; } } } }

    /// <remarks/>
    public override bool Build(MetadataBase parent, List<string> errors)
    {
      this.parent = parent as Resource;

      bool success = BeforeBuilding(errors);

      if (objectField != null)
      {
        foreach (MdObject obj in objectField)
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
}
