using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prinonor.MvvmCross.Plugins.Localisation;
using AlsaNix.Backend;
using AlsaNix.Device;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace AlsaNix.Droid.Jobs.Tests
{
	/// <summary>
	/// The device stand-in, booted once for the test run (the host is the process's) in a temporary
	/// data folder, against the backend stand-in started in-process. The tests use it as a user does:
	/// a command, then the settled screen.
	/// </summary>
	public static class Phone
	{
		public static BackendServer Server { get; } = BackendServer.Start();

		private static VirtualDevice Handset { get; } = Boot();

		/// <summary>
		/// Runs the command and returns the settled screen, once it shows the text if one is given;
		/// fails when the command cannot be done or the text does not show in time.
		/// </summary>
		public static string Run(string line, string shows = null)
		{
			Handset.Do(line);
			return shows == null ? Handset.Settle() : Handset.WaitFor(shows);
		}

		/// <summary>
		/// Runs the command and returns at once, for a screen that is read while it works.
		/// </summary>
		public static void Do(string line) => Handset.Do(line);

		public static string WaitFor(string text) => Handset.WaitFor(text);

		public static string Settle() => Handset.Settle();

		public static string Shows(string handle) => Handset.Text(handle);

		/// <summary>
		/// The app's text for a key, as its screens show it.
		/// </summary>
		public static string Text(string key) => EventedLanguageBinder.Default.GetText(key);

		private static VirtualDevice Boot()
		{
			var data = Path.Combine(Path.GetTempPath(), "alsanix-device-" + Guid.NewGuid().ToString("N"));
			var device = VirtualDevice.Boot(data, Server.RegistryUrl);
			device.Quiet = TimeSpan.FromMilliseconds(250);
			device.Timeout = TimeSpan.FromSeconds(20);
			return device;
		}
	}

	/// <summary>
	/// Runs a class's tests in the order they are written: each job starts where the one before left
	/// the device.
	/// </summary>
	public class WrittenOrder : ITestCaseOrderer
	{
		public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
			=> testCases.OrderBy(c => c.TestMethod.Method.ToRuntimeMethod().MetadataToken);
	}
}
