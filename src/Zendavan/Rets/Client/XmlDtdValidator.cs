using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace Zendavan.Rets.Client
{
    /// <summary>
    /// Members are ordered from best to worst, and AddError relies on this order to keep the worst
    /// result seen. Do not reorder them.
    /// </summary>
    public enum XmlValidationResult { OK = 0, Warnings, NotValid, NotWellFormed,
        // RetsRequest's names for the same results.
        Valid = OK, Errors = NotValid, Invalid = NotWellFormed }

    /// <summary>
    /// This object will validate a string containing the response from the RETS server against a DTD.
    /// </summary>
    public class XmlDtdValidator
    {
        private List<string> validationErrors = new List<string>();
        private XmlValidationResult result;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="text">raw text that was received from RETS server</param>
        /// <param name="DocTypeName">"RETS" or "RETS_STATUS" as appropriate for the text</param>
        /// <param name="dtd">URL of the DTD</param>
        public XmlDtdValidator(string text, string DocTypeName, string dtd)
        {
            Validate(text, DocTypeName, dtd);
        }

        private void Validate(string text, string DocTypeName, string dtd)
        {
            // The list is reset and the result starts at OK, so a fresh run reports only its own
            // problems.
            validationErrors.Clear();
            result = XmlValidationResult.OK;

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(text);
            }
            catch (XmlException xe)
            {
                // Text that cannot be parsed stops here, so no validation messages are added after
                // the parse error.
                AddError(xe.Message, XmlValidationResult.NotWellFormed);
                return;
            }

            try
            {
                // With no document type present, one naming the given DTD is inserted so the
                // reader has a DTD to validate against.
                if (xmlDoc.DocumentType == null)
                {
                    XmlDocumentType docType = xmlDoc.CreateDocumentType(DocTypeName, null, dtd, null);
                    // This matches elements with this name anywhere in the document, and the type
                    // is inserted before the first match.
                    XmlNodeList root = xmlDoc.GetElementsByTagName(DocTypeName);
                    if (root == null || root.Count < 1)
                    {
                        AddError("Document does not contain a " + DocTypeName + " element", XmlValidationResult.NotValid);
                        return;
                    }
                    else
                        xmlDoc.InsertBefore(docType, root[0]);
                }
                else if (xmlDoc.DocumentElement.Name != DocTypeName)
                {
                    AddError("Document type is " + xmlDoc.DocumentElement.Name + " rather than " + DocTypeName, XmlValidationResult.NotValid);
                    return;
                }

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Parse;
                // Without a resolver the DTD is never read and every element is reported undeclared.
                settings.XmlResolver = new XmlUrlResolver();
                settings.ValidationType = ValidationType.DTD;
                settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);

                using (Stream stream = new MemoryStream(Encoding.ASCII.GetBytes(xmlDoc.InnerXml)))
                {
                    XmlReader xmlReader = XmlReader.Create(stream, settings);
                    // Validation happens as the reader advances, with problems reported through
                    // ValidationCallBack. The loop only needs to read to the end.
                    while (xmlReader.Read())
                    {
                        string discard = xmlReader.Name; // eat it
                    }
                }
            }
            catch (Exception ee)
            {
                // Any other failure during setup or reading is recorded as NotValid, with this
                // prefix on the message.
                AddError("Cannot validate XML: " + ee.Message, XmlValidationResult.NotValid);
                return;
            }
        }

        private void ValidationCallBack(object sender, ValidationEventArgs e)
        {
            AddError(e.Message, e.Severity == XmlSeverityType.Warning ? XmlValidationResult.Warnings : XmlValidationResult.NotValid);
        }

        private void AddError(string message, XmlValidationResult res)
        {
            validationErrors.Add(message);
            // A milder result never replaces a worse one. For example, a Warnings entry after
            // NotValid leaves NotValid.
            if (result < res)
                result = res;
        }

        /// <summary>
        /// Returns a collection of errors
        /// </summary>
        public List<string> ErrorList { get { return validationErrors; } }

        /// <summary>
        /// Constructs a single string containing all the validation errors
        /// </summary>
        /// <param name="delimiter">String to put between different error messages</param>
        /// <returns></returns>
        public string Errors(string delimiter)
        {
            // With no messages, the result is an empty string and never just the delimiter.
            if (validationErrors.Count == 0)
                return "";
            else
            {
                StringBuilder sb = new StringBuilder();
                // Delimiters go only between messages, so "a", "b" with "; " gives "a; b".
                sb.Append(validationErrors[0]);
                for (int i = 1; i < validationErrors.Count; i++)
                {
                    sb.Append(delimiter).Append(validationErrors[i]);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns the number of validation errors that occurred
        /// </summary>
        public int ErrorCount { get { return validationErrors.Count; } }

        /// <summary>
        /// Return how well the XML document matches the DTD. If this method returns OK,
        /// ErrorCount will be zero.
        /// </summary>
        public XmlValidationResult Result { get { return result; } }

        /// <summary>
        /// Returns true if the result was worse than a warning
        /// </summary>
        public bool Failed { get { return result > XmlValidationResult.Warnings; } }
    }
}
