namespace Zendavan.Rets.Connector
{


	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/XMLSchema.xsd")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/XMLSchema.xsd", IsNullable = false)]
	public partial class EmailSettings
	{
		private string smtpHostField;

		private int smtpPortField;

		private bool smtpSslField;

		private string smtpUserNameField;

		private string smtpPasswordField;

		private string smtpSenderField;

		private string successEmailSubjectField;

		private string successEmailBodyField;

		private string failureEmailSubjectField;

		private string failureEmailBodyField;

		private string metadataEmailSubjectField;

		private string metadataEmailBodyField;

		private string metadataSuccessEmailSubjectField;

		private string metadataSuccessEmailBodyField;

		public EmailSettings()
		{
			this.smtpHostField = "";
			this.smtpPortField = 0;
			this.smtpSslField = false;
			this.smtpUserNameField = "";
			this.smtpPasswordField = "";
			this.smtpSenderField = "";
			this.successEmailSubjectField = "";
			this.successEmailBodyField = "";
			this.failureEmailSubjectField = "";
			this.failureEmailBodyField = "";
			this.metadataEmailSubjectField = "";
			this.metadataEmailBodyField = "";
		}

		public string SmtpHost
		{
			get
			{
				return this.smtpHostField;
			}
			set
			{
				this.smtpHostField = value;
			}
		}

		public int SmtpPort
		{
			get
			{
				return this.smtpPortField;
			}
			set
			{
				this.smtpPortField = value;
			}
		}

		public bool SmtpSsl
		{
			get
			{
				return this.smtpSslField;
			}
			set
			{
				this.smtpSslField = value;
			}
		}

		public string SmtpUserName
		{
			get
			{
				return this.smtpUserNameField;
			}
			set
			{
				this.smtpUserNameField = value;
			}
		}

		public string SmtpPassword
		{
			get
			{
				return this.smtpPasswordField;
			}
			set
			{
				this.smtpPasswordField = value;
			}
		}

		public string SmtpSender
		{
			get
			{
				return this.smtpSenderField;
			}
			set
			{
				this.smtpSenderField = value;
			}
		}

		public string SuccessEmailSubject
		{
			get
			{
				return this.successEmailSubjectField;
			}
			set
			{
				this.successEmailSubjectField = value;
			}
		}

		public string SuccessEmailBody
		{
			get
			{
				return this.successEmailBodyField;
			}
			set
			{
				this.successEmailBodyField = value;
			}
		}

		public string FailureEmailSubject
		{
			get
			{
				return this.failureEmailSubjectField;
			}
			set
			{
				this.failureEmailSubjectField = value;
			}
		}

		public string FailureEmailBody
		{
			get
			{
				return this.failureEmailBodyField;
			}
			set
			{
				this.failureEmailBodyField = value;
			}
		}

		public string MetadataEmailSubject
		{
			get
			{
				return this.metadataEmailSubjectField;
			}
			set
			{
				this.metadataEmailSubjectField = value;
			}
		}

		public string MetadataEmailBody
		{
			get
			{
				return this.metadataEmailBodyField;
			}
			set
			{
				this.metadataEmailBodyField = value;
			}
		}

		public string MetadataSuccessEmailSubject
		{
			get
			{
				return this.metadataSuccessEmailSubjectField;
			}
			set
			{
				this.metadataSuccessEmailSubjectField = value;
			}
		}

		public string MetadataSuccessEmailBody
		{
			get
			{
				return this.metadataSuccessEmailBodyField;
			}
			set
			{
				this.metadataSuccessEmailBodyField = value;
			}
		}
	}
}
