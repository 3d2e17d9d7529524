// Stand-in for the Android-only parts of outside packages (there is no Android here): Serilog's Android
// log sink (Serilog.Sinks.Xamarin's AndroidLog()), writing to Android.Util.Log, and ModernHttpClient's
// NativeMessageHandler, which hands every request to .NET's own HttpClientHandler (none while the
// device's network is off).
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;

namespace Serilog
{
	public static class AndroidLoggerConfigurationExtensions
	{
		/// <summary>
		/// Writes events to the Android log, tagged with their SourceContext.
		/// </summary>
		public static LoggerConfiguration AndroidLog(this LoggerSinkConfiguration sinkConfiguration) =>
			sinkConfiguration.Sink(new AndroidLogSink(new MessageTemplateTextFormatter("{Message:lj}{NewLine}{Exception}")));

		private sealed class AndroidLogSink : ILogEventSink
		{
			private readonly MessageTemplateTextFormatter _formatter;

			public AndroidLogSink(MessageTemplateTextFormatter formatter) => _formatter = formatter;

			public void Emit(LogEvent logEvent)
			{
				using var writer = new StringWriter();
				_formatter.Format(logEvent, writer);
				var tag = logEvent.Properties.TryGetValue("SourceContext", out var context) && context is ScalarValue { Value: string name } ? name : "Serilog";
				var priority = logEvent.Level switch
				{
					LogEventLevel.Verbose => Android.Util.LogPriority.Verbose,
					LogEventLevel.Debug => Android.Util.LogPriority.Debug,
					LogEventLevel.Information => Android.Util.LogPriority.Info,
					LogEventLevel.Warning => Android.Util.LogPriority.Warn,
					_ => Android.Util.LogPriority.Error
				};
				Android.Util.Log.WriteLine(priority, tag, writer.ToString().TrimEnd());
			}
		}
	}
}

namespace ModernHttpClient
{
	public class NativeMessageHandler : HttpClientHandler
	{
		/// <summary>
		/// The device's network switch: while off, every request fails as the platform's stack fails on a phone without a connection.
		/// </summary>
		public static bool NetworkOff { get; set; }

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
			NetworkOff ? Task.FromException<HttpResponseMessage>(new Java.Net.UnknownHostException($"Unable to resolve host \"{request.RequestUri?.Host}\": No address associated with hostname")) : base.SendAsync(request, cancellationToken);
	}
}
