/*
 * Wraps the log JSON; JsonRequired makes deserialization fail when "data" is absent.
 */
using RouterGuard.Model.HTTP.Responses;
using System.Text.Json.Serialization;

namespace RouterGuard.Model.FirmwareStrategy_7_10
{
	public class LogResponse_7_10 : DataLuaResponse
	{
		[JsonRequired]
		[JsonPropertyName("data")]
		public LogData_7_10 Data {  get; set; }
	}
}
