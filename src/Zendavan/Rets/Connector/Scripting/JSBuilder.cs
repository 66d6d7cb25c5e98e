/*
 * Generates a Windows Script Host JScript program that runs a RETS download task through a COM
 * client, writing its text through the indented builder base class. The constructor that takes a
 * task stores the increment marker and then appends the whole script. The script has a header of
 * echoed run details, then a try block that creates a FileSystemObject and the client, logs in and
 * emits one search block per task step, then catch and finally sections. Each stage of the script
 * sets posInScript first, so the catch block can report where a failure happened.
 */
using CYLATRA.Utils;
using System;
using System.IO;

namespace Zendavan.Rets.Connector.Scripting {
	public class JSBuilder : IndentedStringBuilder {
		/// <summary>
		/// Null means a non-incremental run. When it is set, the header echoes it and status 20208
		/// is no longer treated as success.
		/// </summary>
		private string incrementSince;

		/// <summary>
		/// Backslashes are escaped first so the backslashes added for quotes and control characters
		/// are not doubled; for example a"b becomes "a\"b" with the quotes included.
		/// </summary>
		public String Quote(String data) { return "\"" + data.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t") + "\""; }

		public JSBuilder() : base("    ") { }

		/// <summary>
		/// The marker must be stored before Append runs, because Append reads it while emitting the
		/// header and every step's status switch.
		/// </summary>
		public JSBuilder(Task task, String incrementSince) : this() {
			this.incrementSince = incrementSince;
			Append(task);
		}

		private JSBuilder Append(Task task) {
			// Username and password are emitted only as commented-out declarations; the echo and
			// login lines that follow refer to these names.
			Line("//var username={0};", Quote(task.UserName));
			Line("//var password={0};", Quote("PASSWORD"));
			Line();
			OutLine("\"Running script \"+{0}", Quote(Path.GetFileNameWithoutExtension(task.Name)));
			OutLine("\"Server Url: \"+{0}", Quote(task.LoginUrl));
			OutLine("\"User Name: \"+username");
			if(incrementSince!=null) {
				// The marker is placed inside the literal as it is, without going through Quote.
				OutLine("\"Incrementing since: {0}\"", incrementSince);
			}
			OutLine("\"Client Start Time: \"+new Date()");
			Line("var posInScript = \"starting script\";");
			Line("var fso = null;");
			Line("try {").Indent();
			Line("posInScript = \"creating FileSystemObject\";");
			Line("fso = new ActiveXObject(\"Scripting.FileSystemObject\");");
			Line("posInScript = \"creating CalvolixRetsClient\";");
			Line("var client = new ActiveXObject({0})", Quote("CALVOLIX.RETS.Client.ComClient.CalvolixRetsClient"));
			Line("posInScript = \"logging into the server\";");
			// The doubled braces are String.Format escapes and come out as a single opening brace
			// in the script.
			Line("if(client.Login({0},username,password)) {{", Quote(task.LoginUrl)).Indent();
			OutLine("\"Server login time: \"+client.HttpHeaderValue(\"Date\")");
			Line();
			// Each step's block is followed by a blank line.
			foreach(TaskStep step in task) {
				Append(step).Line();
			}
			Indent(false).Line("} else {").Indent();
			OutLine("\"ERROR: Unable to log into server. \"+client.LoginText");
			Indent(false).Line("}");
			Indent(false).Line("} catch(ex) {").Indent();
			// When the caught value's string form is the generic "[object Error]" text, its
			// message is echoed instead.
			OutLine("\"ERROR while \"+posInScript+\": \"+(ex.toString()==\"[object Error]\" ? ex.message : ex)");
			Indent(false).Line("} finally {").Indent();
			Line("client = null;");
			Line("fso = null;");
			Indent(false).Line("}");
			return this;
		}

		private JSBuilder Append(TaskStep step) {
			string data = step.DataFileName;
			bool doMedia = step.DoMedia;
			// Line-by-line saving is used only for tabular output with a load requested and a
			// non-empty data file name.
			bool incrementallySaving = step.LoadData && data.Length > 0 && step.OutFormat == SearchOutputFormat.TABULAR;

			OutLine("\"Running step \"+{0}", Quote(step.Name));
			Line("posInScript = \"preparing step \"+{0};", Quote(step.Name));

			Line("client.SelectTransaction(\"SEARCH\");");
			Line("client.SetParameter(\"SearchType\",{0});", Quote(step.MetadataResourceName));
			Line("client.SetParameter(\"Class\",{0});", Quote(step.MetadataClassName));
			Line("client.SetParameter(\"Select\",{0});", Quote(TaskStep.MakeString(step.DownloadFieldsList(), FieldNameOption.STANDARDNAME)));
			Line("client.SetParameter(\"Format\",{0});", Quote(step.SearchFormat()));
			Line("client.SetParameter(\"QueryType\",\"DMQL2\");");
			Line("client.SetParameter(\"Query\",{0});", Quote(step.QueriesString(null, FieldNameOption.STANDARDNAME)));
			String limit = step.LimitString(false);
			if(limit.Length > 0) {
				Line("client.SetParameter(\"Limit\",{0});", Quote(limit));
			}
			// -1 means no offset, and then no Offset parameter is sent.
			if(step.Offset != -1) {
				Line("client.SetParameter(\"Offset\",{0});", Quote(step.Offset.ToString()));
			}
			if(step.OutputWithCount) {
				Line("client.SetParameter(\"Count\",\"1\");");
			}
			Line("posInScript = \"requesting data in step \"+{0};", Quote(step.Name));
			Line("if(client.Run()) {").Indent();

			// Without media or incremental saving, the client writes the whole response itself, so
			// no read loop is generated.
			if(!doMedia && !incrementallySaving) {
				Line("posInScript = \"reading and saving data in step \"+{0};", Quote(step.Name));
				Line("client.SaveResponse({0});", Quote(data));
			} else {
				Line("posInScript = \"creating output file in step \"+{0};", Quote(step.Name));
				// The file mode number comes from the write option: APPEND gives 2, OVERWRITE 1,
				// ONE_FILE_PER_MODIFIED_DATE_DAY 3 and any other option 0.
				Line("currentFileName = client.CreateTextFile({0},{1})", Quote(step.DataFileName),
					step.DataFileOptions == FileWriteOptions.APPEND ? 2 : step.DataFileOptions == FileWriteOptions.OVERWRITE ? 1 : step.DataFileOptions == FileWriteOptions.ONE_FILE_PER_MODIFIED_DATE_DAY ? 3 : 0);
				Line("if(currentFileName.length==\"\") {").Indent();
				OutLine("\"ERROR: Unable to create data file \"+{0}", Quote(step.DataFileName));
				Indent(false).Line("} else {").Indent();
				// In FileSystemObject terms, 8 opens for appending, true creates the file if it is
				// missing, and -1 selects Unicode.
				Line("var f = fso.OpenTextFile(currentFileName,8,true,-1);");
				Line("var line;");
				Line("posInScript = \"reading server data in step \"+{0};", Quote(step.Name));
				Line("while((line = client.ReadLine()) != null) {").Indent();
				Line("posInScript = \"processing data in step \"+{0};", Quote(step.Name));
				if(!doMedia) {
					// Compact lines are classified with a tab delimiter. The column header line is
					// written only when headers are requested, data lines are always written, and
					// any other line type is skipped.
					Line("switch(client.CompactLineType(line,\"\\t\")) {").Indent();
					Line("case \"COLUMNS\":").Indent();
					if(step.TextOutputWithHeaders) {
						Line("f.WriteLine(client.TranslateCompactLine(line,{0}));", step.DataDelimiter);
					}
					Line("break;");
					Indent(false).Line("case \"DATA\":").Indent();
					Line("f.WriteLine(client.TranslateCompactLine(line,{0}));", step.DataDelimiter);
					Line("break;");
					Indent(false).Line("default:").Indent();
					Line("break;");
					// Two dedents are needed here, one for the last case label and one for the
					// switch body.
					Indent(false).Indent(false).Line("}");
				}
				Line("posInScript = \"reading server data in step \"+{0};", Quote(step.Name));
				Indent(false).Line("}");
				Line("posInScript = \"closing output file in step \"+{0};", Quote(step.Name));
				Line("f.Close();", Quote(step.Name));
				OutLine("\"Data file: \"+{0}", Quote(data));
				Line("posInScript = \"checking status code in step \"+{0};", Quote(step.Name));
				Line("switch(client.RetsStatusCode) {").Indent();
				Line("case 0:");       // RETS_STATUS_OK
				Line("case 20201: ");     // "RETS_STATUS_NO_RECORDS_FOUND"
				// In incremental runs 20208 is left out, so it falls through to the default error
				// branch.
				if(incrementSince == null) {
					Line("case 20208:");
				}
				Indent();
				OutLine("\"Data downloaded. RETS Status code = \"+client.RetsStatusCode");
				Line("break;");
				Indent(false);
				Line("default: ");
				Indent();
				OutLine("\"ERROR downloading data: RETS Status code = \"+client.RetsStatusCode");
				Line("break;");
				Indent(false);
				Indent(false).Line("}");
				OutLine("\"RETS Status text: \"+client.RetsStatusText");
			}
			Indent(false).Line("}");
			Indent(false).Line("} else {").Indent();
			Line("posInScript = \"reporting failure in step \"+{0};", Quote(step.Name));
			OutLine("\"ERROR in step \"+{0}+\". Client failed: \"+client.ResponseError", Quote(step.Name));
			Indent(false).Line("}");
			Line("posInScript = \"closing step \"+{0};", Quote(step.Name));

			return this;
		}

		/// <summary>
		/// Maps the output format to a RETS Format value. TABULAR uses COMPACT-DECODED or COMPACT
		/// depending on TextOutputDecoded, and any unlisted format falls back to COMPACT.
		/// </summary>
		private static String SearchFormat(TaskStep step) {
			switch(step.OutFormat) {
				case SearchOutputFormat.STANDARD_XML: return "STANDARD-XML";
				case SearchOutputFormat.COMPACT: return "COMPACT";
				case SearchOutputFormat.COMPACT_DECODED: return "COMPACT-DECODED";
				case SearchOutputFormat.TABULAR: return step.TextOutputDecoded ? "COMPACT-DECODED" : "COMPACT";
				default: return "COMPACT";
			}
		}

		/// <summary>
		/// The format arguments are inserted as raw JavaScript expressions, so callers must pass
		/// literal text through Quote themselves.
		/// </summary>
		protected JSBuilder OutLine(String format, params String[] data) { Line("WScript.Echo({0});", String.Format(format, data)); return this; }
	}
}
