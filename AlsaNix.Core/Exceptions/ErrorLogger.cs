/*
 * Exception types for an unknown staff member, no logged-in user and an invalid configuration,
 * plus ErrorLogger. ErrorLogger writes exceptions to the Logger and maps them to text keys for
 * messages. LogError is the default handler of the app's async commands; GetErrorKey picks the key
 * by exception type and splits API errors further by HTTP status.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.EntityModel;
using SQLite;

namespace AlsaNix.Core.Exceptions
{
	public class UnknownStaffException : Exception
	{
		public UnknownStaffException(string message) : base(message)
		{
		}
	}

	public class NoUserLoggedInException : Exception
	{
		public NoUserLoggedInException() { }
	}

	class InvalidConfigurationException : Exception
	{
		public InvalidConfigurationException(string message) : base(message) { }
	}

	public static class ErrorLogger
	{
		public static void LogError(Exception exception)
		{
			switch (exception)
			{
				case ApiException apiException:
					// Reading the response body is asynchronous, so it is started without awaiting
					// and LogError stays a synchronous Action<Exception>.
					LogApiException(apiException).FireAndForget();
					break;
				case SQLiteException dbException:
					Logger.Error($"Database Exception, result {dbException.Result}! {dbException}");
					break;
				case UniqueConstraintViolationException dbException:
					Logger.Error($"Tried to replace unique field in Database! {dbException}");
					break;
				default:
					Logger.Error($"Exception in Task! {exception}");
					break;
			}
		}

		/// <summary>
		/// Logs up to three lines: the status code, reason and request URI; then the trimmed
		/// response body, only when it is non-empty; then the exception itself.
		/// </summary>
		static async Task LogApiException(ApiException api)
		{
			var errorDetails = await api.Response.Content.ReadAsStringAsync().AnyContext();
			errorDetails = errorDetails.Trim();

			Logger.Error(
				$"API Error '{(int) api.Response.StatusCode}' reason '{api.Response.ReasonPhrase}' when calling '{api.Response.RequestMessage.RequestUri}'!");

			if (!string.IsNullOrEmpty(errorDetails))
			{
				Logger.Error($"API Error Response {errorDetails}");
			}

			Logger.Error($"API Error Exception {api}");
		}

		public static string GetErrorKey(Exception exception)
		{
			switch (exception)
			{
				case ApiException apiException:
					switch (apiException.Response.StatusCode)
					{
						case HttpStatusCode.Unauthorized:
							return "error_unauthorized";
						case HttpStatusCode.RequestTimeout:
							return "error_timeout";
						default:
							return "error_server";
					}
				// TaskCanceledException derives from OperationCanceledException, so either kind of
				// cancellation maps to error_cancelled.
				case TaskCanceledException cancelException:
				case OperationCanceledException operationCanceledException:
					return "error_cancelled";
				case SQLiteException dbException:
					return "error_database";
				case UniqueConstraintViolationException dbException:
					return "error_database";
				case UnknownStaffException staffException:
					return "error_staffunknown";
				case OfflineLoginFailedException offlineLoginException:
					return "error_offlineloginfailed";
				default:
					// Matches by simple type name rather than by type, so only a runtime class
					// named exactly IOException or UnknownHostException counts as no internet.
					// Subclasses such as FileNotFoundException fall through to error_unknown.
					if(exception.GetType().Name == "IOException") return "error_nointernet";
					if(exception.GetType().Name == "UnknownHostException") return "error_nointernet";
					return "error_unknown";
			}
		}
	}
}
