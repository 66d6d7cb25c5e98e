namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Members are stored by numeric value, so append rather than reorder.
	/// </summary>
	public enum TaskStatus
	{
		Success,
		MDchange,
		Failed,
		SuccesWithMd,
		FailureWithMd,
		New,
		Running,
		// The same statuses under the names the Runner, the Scheduler and the task list use.
		Succeeded = Success,
		SucceededWithChanges = SuccesWithMd,
		FailedWithChanges = FailureWithMd,
		MetadataChanged = MDchange,
		Working = Running,
		Scheduled = New
	}

	/// <summary>
	/// Text is last, so a value of 0 means Xml_Standard.
	/// </summary>
	public enum SearchOutputFormat
	{
		Xml_Standard,
		Xml_Compact,
		Xml_Decoded,
		Text,
		// Xml is the format saved as the server sends it (STANDARD-XML); the others are the names
		// the task windows and the script builder use.
		Xml = Xml_Standard,
		XMLstd = Xml_Standard,
		XMLcompact = Xml_Compact,
		XMLdecoded = Xml_Decoded,
		Delimited = Text,
		STANDARD_XML = Xml_Standard,
		COMPACT = Xml_Compact,
		COMPACT_DECODED = Xml_Decoded,
		TABULAR = Text
	}

	public enum CriteriaType
	{
		Unknown,
		Lookup,
		LookupMulti,
		Boolean,
		Number,
		DateTime,
		Text,
		Time,
		Date,
		Combined,
		// Names used by the search criteria controls.
		Combo = Combined,
		LOOKUP = Lookup,
		LOOKUP_MULTI = LookupMulti,
		NUMBER = Number,
		DATETIME = DateTime,
		TIME = Time,
		DATE = Date
	}

	public enum Frequency
	{
		hourly,
		daily,
		weekly,
		monthly,
		yearly,
		a5min,
		a10min,
		a15min,
		a20min,
		a30min,
		a3hrs,
		a6hrs,
		a12hrs,
		// Names used by the task list.
		Hourly = hourly,
		Daily = daily,
		Weekly = weekly,
		Monthly = monthly,
		Yearly = yearly,
		Every5Minute = a5min,
		Every10Minute = a10min,
		Every15Minute = a15min,
		Every20Minute = a20min,
		Every30Minute = a30min,
		Every3Hour = a3hrs,
		Every6Hour = a6hrs,
		TwiceDaily = a12hrs
	}

	/// <summary>
	/// Overwite is the default, value 0; do not rename stored members.
	/// </summary>
	public enum FileWriteOptions
	{
		Overwite,
		Append,
		UniqueFile,
		// Names used by the task runner, the task windows and the script builder.
		Overwrite = Overwite,
		MultipleFiles = UniqueFile,
		UniqueFilename = UniqueFile,
		OVERWRITE = Overwite,
		APPEND = Append,
		ONE_FILE_PER_MODIFIED_DATE_DAY = UniqueFile
	}

	public enum FieldNameOption
	{
		Long,
		Short,
		Standard,
		System,
		Db,
		// Names used by the criteria control and the script builder.
		StandardName = Standard,
		STANDARDNAME = Standard
	}
}
