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
		Running
	}

	/// <summary>
	/// Text is last, so a value of 0 means Xml_Standard.
	/// </summary>
	public enum SearchOutputFormat
	{
		Xml_Standard,
		Xml_Compact,
		Xml_Decoded,
		Text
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
		Combined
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
		a12hrs
	}

	/// <summary>
	/// Overwite is the default, value 0; do not rename stored members.
	/// </summary>
	public enum FileWriteOptions
	{
		Overwite,
		Append,
		UniqueFile
	}

	public enum FieldNameOption
	{
		Long,
		Short,
		Standard,
		System,
		Db
	}
}
