using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace IrasBasic.Tests
{
	/// <summary>The app started as the device starts it: MainActivity with its AlarmFragment and the background service.</summary>
	public class DeviceStartTests
	{
		[Fact]
		public void MainActivityStartsWithAlarmFragmentAndBackgroundService()
		{
			// The device runs in a process of its own, as the app does on a phone: the app's
			// singletons start fresh there.
			var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Device.dll"));
			start.ArgumentList.Add("--data");
			start.ArgumentList.Add(Path.Combine(Path.GetTempPath(), "iras-device-" + Guid.NewGuid().ToString("N")));
			using var device = Process.Start(start);
			device.ErrorDataReceived += (s, e) => { };
			device.BeginErrorReadLine();
			device.StandardInput.WriteLine("quit");
			device.StandardInput.Close();
			string screen = device.StandardOutput.ReadToEnd();
			Assert.True(device.WaitForExit(60000));

			Assert.Equal(0, device.ExitCode);
			Assert.Contains("* foreground IrasBackgroundService", screen);
			int main = screen.IndexOf("== MainActivity ==");
			int frame = screen.IndexOf("FrameLayout #root_frame", Math.Max(main, 0));
			Assert.True(main >= 0 && frame > main, screen);
			// AlarmFragment's own layout stands inside root_frame, before the drawer's project bar.
			int fragment = screen.IndexOf("#connection_bar", frame);
			Assert.True(fragment > frame && fragment < screen.IndexOf("#projectbar", frame), screen);
		}
	}
}
