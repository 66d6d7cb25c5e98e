namespace Zendavan.Rets.Metadata {
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, TypeName="RETSMetadata")]
    [System.Xml.Serialization.XmlRootAttribute("RETS", Namespace="", IsNullable=false)]
    [Serializable()]
    [DesignerCategory("code")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.832")]
    public class RETSMetadata: MetadataBase {
        private METADATA metadata;

        public RETSMetadata() { }

        // Convenient constructor.
        public RETSMetadata(METADATA metadata) {
            this.metadata = metadata;
        }

        /// <remarks/>
        [XmlElement(ElementName = "METADATA")]
        public METADATA Metadata {
            get { return metadata; }
            set {
                if(metadata != value) {
                    metadata = value;
                }
            }
        }

        public METADATA Parent { get { return null; } }

        public override MetadataBase Ancestor { get { return null; } }

        public override string _Name { get { return ""; } }

        public override bool Build(MetadataBase parent, List<string> errors) {
            if(metadata == null) {
                errors.Add("No metadata");
            } else {
                metadata.Build(null, errors);
            }
            return errors.Count == 0;
        }

        public bool Build(List<string> errors) {
            return Build(null, errors);
        }

        public static METADATA From(string filename, List<string> errors) {
            using (var reader = System.IO.File.OpenRead(filename)) {
                return From(reader, errors);
            }
        }

        public static METADATA From(string filename) {
            using (var reader = System.IO.File.OpenRead(filename)) {
                return From(reader);
            }
        }

        public static METADATA From(System.IO.Stream input) {
            return From(input, new List<string>());
        }

        public static METADATA From(System.IO.Stream input, List<string> errors) {
            try {
                var retsMetadata =
                    new XmlSerializer(typeof(RETSMetadata)).Deserialize(input) as RETSMetadata;
                retsMetadata.Build(errors);
                return retsMetadata.Metadata;
            } catch(Exception x) {
                throw new RetsMetadataException(x.Message, x);
            }
        }

        public static METADATA From(System.IO.TextReader input, List<string> errors) {
            try {
                var retsMetadata =
                    new XmlSerializer(typeof(RETSMetadata)).Deserialize(input) as RETSMetadata;
                retsMetadata.Build(errors);
                return retsMetadata.Metadata;
            } catch(Exception x) {
                throw new RetsMetadataException(x.Message, x);
            }
        }

        public static METADATA From(System.IO.TextReader input) {
            return From(input, new List<string>());
        }

        #region write
        public void To(string filename) {
            using(var F = System.IO.File.CreateText(filename)) {
                To(F.BaseStream);
            }
        }

        public void To(string filename, System.Xml.XmlWriterSettings settings) {
            using(var F = System.IO.File.CreateText(filename)) {
                To(F.BaseStream, settings);
            }
        }

        public void To(System.IO.StreamWriter output) {
            To(output.BaseStream);
        }

        public void To(System.IO.StreamWriter output, System.Xml.XmlWriterSettings settings) {
            To(output.BaseStream, settings);
        }

        public void To(System.IO.Stream output) {
            To(output, defaultXmlWriterSettings);
        }

        public void To(System.IO.Stream output, System.Xml.XmlWriterSettings settings) {
            using (var writer = System.Xml.XmlWriter.Create(output, settings)) {
                To(writer);
            }
        }

        public void To(System.Xml.XmlWriter output) {
            new XmlSerializer(typeof(RETSMetadata)).Serialize(output, this);
        }

        private static System.Xml.XmlWriterSettings defaultXmlWriterSettings {
            get {
                return new System.Xml.XmlWriterSettings {
                    CheckCharacters = false, // may be other issues, but MLS producers often leave illegal values in data.
                    Indent = true,
                    IndentChars = "  ",
                    NewLineHandling = System.Xml.NewLineHandling.Entitize,
                    NewLineOnAttributes = false
                };
            }
        }
        #endregion write
    }
}
