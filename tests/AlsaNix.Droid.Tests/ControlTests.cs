/*
 * Unit tests of the Android controls, converters and providers, run on an Android host whose
 * resources and system log the whole process shares. Touch events, picker times and clicks are fed
 * to the controls directly, and the callbacks, picker values or group state are checked.
 * Converters are called with the invariant culture. The version test writes a manifest into a
 * temporary folder and points Resources there, then resets the path.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android;
using Prinonor.Common.Debugging;
using Prinonor.Common.MvvmCross.Droid;
using Prinonor.Common.MvvmCross.Droid.Providers;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;
using AlsaNix.Core.Services.Questionnaire;
using AlsaNix.Droid.Controls;
using AlsaNix.Droid.Controls.RadioButton;
using AlsaNix.Droid.Controls.RecyclerView;
using AlsaNix.Droid.Converter;
using Xunit;

// The Android host's resources and system log are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlsaNix.Droid.Tests
{
	public class ControlTests
	{
		/// <summary>
		/// The questionnaire hands next to a swipe to the left and back to one to the right.
		/// </summary>
		[Theory]
		[InlineData(-300, 20, 200, "next")]
		[InlineData(300, 20, 200, "back")]
		[InlineData(300, 20, 5000, "")]
		[InlineData(200, 400, 200, "")]
		public void SwipeListenerTurnsOnlyFastHorizontalFlingsIntoNextOrBack(float dx, float dy, long millis, string expected)
		{
			// Callbacks append to called in order, so an empty string means that neither fired.
			var called = "";
			var listener = new SwipeListener(Application.Context, () => called += "next", () => called += "back");
			var view = new View(Application.Context);

			// Each gesture is a down, a midpoint move and an up from 500,500. A 300 pixel fling in
			// 200 ms counts, with left meaning next; the same distance over 5 s does not, and
			// neither does a move of 200 across by 400 down.
			listener.OnTouch(view, MotionEvent.Obtain(0, 0, MotionEventActions.Down, 500, 500, MetaKeyStates.None));
			listener.OnTouch(view, MotionEvent.Obtain(0, millis / 2, MotionEventActions.Move, 500 + dx / 2, 500 + dy / 2, MetaKeyStates.None));
			listener.OnTouch(view, MotionEvent.Obtain(0, millis, MotionEventActions.Up, 500 + dx, 500 + dy, MetaKeyStates.None));

			Assert.Equal(expected, called);
		}

		[Fact]
		public void RangeTimePickerDialogKeepsTheLastTimeWithinTheMaximum()
		{
			// Starts at 10:00 in 24-hour mode, with the maximum set to 12:30.
			var dialog = new RangeTimePickerDialog(Application.Context, null, 10, 0, true);
			dialog.SetMax(12, 30);
			var picker = (TimePicker)dialog.ContentView;

			// A time past the maximum is refused and the picker goes back to the last accepted
			// time: first 10:00, then 12:30, then 11:45. The title shows the accepted time.
			picker.SetTime(13, 0);
			Assert.Equal((10, 0), (picker.Hour, picker.Minute));

			picker.SetTime(12, 30);
			picker.SetTime(12, 31);
			Assert.Equal((12, 30), (picker.Hour, picker.Minute));

			picker.SetTime(11, 45);
			picker.SetTime(13, 0);
			Assert.Equal((11, 45), (picker.Hour, picker.Minute));
			Assert.Equal("11:45", dialog.Title);
		}

		[Fact]
		public void TallevioRadioButtonUnchecksOnASecondTap()
		{
			var group = new RadioGroup(Application.Context);
			var first = new TallevioRadioButton(Application.Context) { Id = 1 };
			var second = new TallevioRadioButton(Application.Context) { Id = 2 };
			group.AddView(first);
			group.AddView(second);

			// A second tap on the checked button clears the group to NoId.
			first.PerformClick();
			Assert.Equal(1, group.CheckedRadioButtonId);
			first.PerformClick();
			Assert.Equal(View.NoId, group.CheckedRadioButtonId);

			// Unchecked by another button, it is checked again by its next tap.
			first.PerformClick();
			second.PerformClick();
			first.PerformClick();
			Assert.Equal(1, group.CheckedRadioButtonId);
		}

		[Fact]
		public void QuestionnaireTemplateSelectorPicksTheLayoutOfEachItemType()
		{
			var selector = new QuestionnaireTemplateSelector();
			// The two text inputs differ only in the multiline flag, and that flag alone picks the
			// layout.
			QuestionnaireTextInput TextInput(bool isMultiline) => new QuestionnaireTextInput(new Question(), new Answer(), AnswerSource.Wert, () => { }, null, isMultiline);

			Assert.Equal(Resource.Layout.item_questionnaire_sequencialheader_output, selector.GetItemViewType(new SequentialHeader(1, null)));
			Assert.Equal(Resource.Layout.item_questionnaire_text_input, selector.GetItemViewType(TextInput(false)));
			Assert.Equal(Resource.Layout.item_questionnaire_multilinetext_input, selector.GetItemViewType(TextInput(true)));
			// An object of an unknown type falls back to the no-content layout.
			Assert.Equal(Resource.Layout.item_nocontent, selector.GetItemViewType(new object()));
		}

		/// <summary>
		/// Pending and Unfinished forms get no icon (0); Finished and Locked forms get the
		/// cloud-done icon.
		/// </summary>
		[Theory]
		[InlineData(FormState.Pending, 0)]
		[InlineData(FormState.Unfinished, 0)]
		[InlineData(FormState.Finished, Resource.Drawable.ic_cloud_done)]
		[InlineData(FormState.Locked, Resource.Drawable.ic_cloud_done)]
		public void FormStateToIconConverterShowsTheCloudForFinishedAndLockedForms(FormState state, int icon)
			=> Assert.Equal(icon, (int)new FormStateToIconConverter().Convert(state, typeof(int), null, CultureInfo.InvariantCulture));

		/// <summary>
		/// Counts from zero as a letter with a dot: 0 gives a., 2 gives c.
		/// </summary>
		[Theory]
		[InlineData(0, "a.")]
		[InlineData(2, "c.")]
		public void SubSequentialNumberConverterCountsInLetters(int number, string text)
			=> Assert.Equal(text, new SubSequentialNumberConverter().Convert(number, typeof(string), null, CultureInfo.InvariantCulture));

		/// <summary>
		/// The first two numbers of the version name, then the version code.
		/// </summary>
		[Theory]
		[InlineData("2.5.1", 42, "2.5.42")]
		[InlineData("beta", 7, "0.0.7")]
		public void DeviceInfoProviderTakesTheVersionFromThePackagesVersionName(string versionName, int versionCode, string version)
		{
			// The manifest with the given version name and code goes into a Properties folder
			// beside the Resources path set below.
			var folder = Directory.CreateTempSubdirectory().FullName;
			Directory.CreateDirectory(Path.Combine(folder, "Properties"));
			File.WriteAllText(Path.Combine(folder, "Properties", "AndroidManifest.xml"),
				$"<manifest xmlns:android=\"{XmlAttributeSet.AndroidNamespace}\" package=\"alsanix.droid\" android:versionCode=\"{versionCode}\" android:versionName=\"{versionName}\" />");
			// A fresh container gets a globals object that answers with the application context,
			// for the provider to use.
			MvxIoCProvider.Initialize().RegisterSingleton<IMvxAndroidGlobals>(new Globals());
			Resources.ResourcesPath = Path.Combine(folder, "Resources");
			try
			{
				// For 2.5.1 the first two numbers are 2.5 and the code 42 is added; beta has no
				// numbers, so it gives 0.0.7.
				Assert.Equal(Version.Parse(version), new DeviceInfoProvider().Version);
			}
			finally
			{
				// Resetting the path keeps later tests on the host's own resources.
				Resources.ResourcesPath = null;
			}
		}

		[Fact]
		public void AndroidLogTargetWritesTheMappedSeveritiesToTheSystemLog()
		{
			// A unique tag lets the test pick out its own entries from the shared system log.
			var target = new AndroidLogTarget("test-" + Guid.NewGuid());
			Logger.AddTarget(target);
			try
			{
				Logger.Info("started");
				Logger.Trace("dropped");
				Logger.Error("failed");
			}
			finally
			{
				Logger.RemoveTarget(target);
			}

			// Trace is not written, so only the info and error entries are expected, and the info
			// message ends with its text after a colon.
			var records = Log.Entries.Where(r => r.Tag == target.LogTag).ToList();
			Assert.Equal(new[] { LogPriority.Info, LogPriority.Error }, records.Select(r => r.Priority));
			Assert.EndsWith(": started", records[0].Message);
		}

		private class Globals : IMvxAndroidGlobals
		{
			public Context ApplicationContext => Application.Context;
		}
	}
}
