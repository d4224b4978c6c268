/*
 * Drives frmMain through its public controls, located by name, to check file choosing, hash
 * computing, input validation and the home link. Each test opens the form on the test thread, then
 * uses PumpUntil to run posted messages until the background work reports back through the status
 * label. File dialogs are modal, so AnswerDialog arms a timer before the click that opens one, and
 * the timer fills in and closes the dialog from inside its message loop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using hashverify;
using Xunit;

// Mono's WinForms does not drive forms from two threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class frmMainTests
{
	// The form as Program creates it, shown, with the completion of its worker posted to this thread.
	static frmMain Open()
	{
		SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
		frmMain form = new frmMain();
		form.Show();
		return form;
	}

	static T Find<T>(Form form, string name) where T : Control
	{
		// The true argument searches nested containers too, and Single throws unless exactly one
		// control has that name.
		return (T)form.Controls.Find(name, true).Single();
	}

	static void PumpUntil(Func<bool> done)
	{
		Stopwatch sw = Stopwatch.StartNew();
		// DoEvents lets completions posted to this thread run, so the condition can change; the
		// test fails after twenty seconds.
		while (!done()) {
			Assert.True(sw.Elapsed < TimeSpan.FromSeconds(20), "timed out");
			Application.DoEvents();
			Thread.Sleep(10);
		}
	}

	static string WriteFile(string text)
	{
		// GetTempFileName creates an empty file, which WriteAllText then overwrites.
		string path = Path.GetTempFileName();
		File.WriteAllText(path, text);
		return path;
	}

	// Answers the file dialog as a user would: types the path into the box beside "File name:"
	// and clicks the named button.
	static void AnswerDialog(string path, string button)
	{
		System.Windows.Forms.Timer tmrAnswer = new System.Windows.Forms.Timer { Interval = 100 };
		tmrAnswer.Tick += (sender, e) => {
			// The dialog is any open form other than frmMain; ticks before it appears do nothing.
			Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is frmMain));
			if (dialog == null) {
				return;
			}
			// Stopped first so a later tick cannot answer a second dialog.
			tmrAnswer.Stop();
			Label lblFileName = dialog.Controls.OfType<Label>().Single(l => l.Text == "File name:");
			// The file name box is the combo box whose vertical span overlaps that label.
			dialog.Controls.OfType<ComboBox>().Single(c => c.Top < lblFileName.Bottom && c.Bottom > lblFileName.Top).Text = path;
			dialog.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
		};
		tmrAnswer.Start();
	}

	[Fact]
	public void ChoosePutsTheChosenPathInTheFileBoxAndCancelKeepsIt()
	{
		string path = WriteFile("abc");
		using (frmMain form = Open()) {
			TextBox txtFile = Find<TextBox>(form, "txtFile");
			Label lblStatus = Find<Label>(form, "lblStatus");

			// Armed before the click, because the click blocks until the dialog closes.
			AnswerDialog(path, "Open");
			Find<Button>(form, "btnChoose").PerformClick();
			Assert.Equal(path, txtFile.Text);
			Assert.Equal("Please click Compute", lblStatus.Text);

			// A different file is offered and then cancelled, so the box must still hold the first
			// path.
			AnswerDialog(WriteFile("other"), "Cancel");
			Find<Button>(form, "btnChoose").PerformClick();
			Assert.Equal(path, txtFile.Text);
		}
	}

	[Fact]
	public void ComputeShowsBothDigestsAndLocksTheInputsWhileItRuns()
	{
		using (frmMain form = Open()) {
			Button btnCompute = Find<Button>(form, "btnCompute");
			CheckBox chkComputeMD5 = Find<CheckBox>(form, "chkComputeMD5");
			CheckBox chkComputeSHA1 = Find<CheckBox>(form, "chkComputeSHA1");
			Label lblStatus = Find<Label>(form, "lblStatus");
			Find<TextBox>(form, "txtFile").Text = WriteFile("abc");

			btnCompute.PerformClick();
			// Checked right after the click, before any pumping, while the work is still running.
			Assert.False(btnCompute.Enabled || chkComputeMD5.Enabled || chkComputeSHA1.Enabled);
			PumpUntil(() => lblStatus.Text != "Calculating Hash ");

			Assert.Equal("Hash complete ", lblStatus.Text);
			// These are the standard MD5 and SHA-1 digests of "abc", in uppercase hex.
			Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Find<TextBox>(form, "txtMD5").Text);
			Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", Find<TextBox>(form, "txtSHA1").Text);
			Assert.True(btnCompute.Enabled && chkComputeMD5.Enabled && chkComputeSHA1.Enabled);
		}
	}

	[Fact]
	public void ComputeWithMD5AloneLeavesTheSHA1BoxEmpty()
	{
		using (frmMain form = Open()) {
			Label lblStatus = Find<Label>(form, "lblStatus");
			Find<TextBox>(form, "txtFile").Text = WriteFile("abc");
			Find<CheckBox>(form, "chkComputeSHA1").Checked = false;

			Find<Button>(form, "btnCompute").PerformClick();
			PumpUntil(() => lblStatus.Text != "Calculating Hash ");

			Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Find<TextBox>(form, "txtMD5").Text);
			// With SHA1 unchecked, its box stays empty.
			Assert.Equal("", Find<TextBox>(form, "txtSHA1").Text);
		}
	}

	[Fact]
	public void ComputeAsksForAFileThenForAnAlgorithmAndReportsAFileItCannotRead()
	{
		using (frmMain form = Open()) {
			Button btnCompute = Find<Button>(form, "btnCompute");
			Label lblStatus = Find<Label>(form, "lblStatus");

			btnCompute.PerformClick();
			Assert.Equal("Please Choose a File, and then click Compute", lblStatus.Text);

			Find<TextBox>(form, "txtFile").Text = WriteFile("abc");
			Find<CheckBox>(form, "chkComputeMD5").Checked = false;
			Find<CheckBox>(form, "chkComputeSHA1").Checked = false;
			btnCompute.PerformClick();
			Assert.Equal("Please select MD5 or SHA1 above to calculate a Hash", lblStatus.Text);

			// A random name in the temp folder that is never created, so reading it fails.
			string missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Find<TextBox>(form, "txtFile").Text = missing;
			Find<CheckBox>(form, "chkComputeMD5").Checked = true;
			btnCompute.PerformClick();
			PumpUntil(() => lblStatus.Text != "Calculating Hash ");
			Assert.Contains(missing, lblStatus.Text);
			// After the failure the button is enabled again, so the user can retry.
			Assert.True(btnCompute.Enabled);
		}
	}

	[Fact]
	public void HomeLinkStartsTheBrowserOnTheHomeAddress()
	{
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		string opened = Path.Combine(dir, "opened");
		string recorder = Path.Combine(dir, "iexplore.exe");
		// The script writes to a side file and then renames it, so PumpUntil never reads a
		// half-written result.
		File.WriteAllText(recorder, "#!/bin/sh\necho \"$1\" > \"" + opened + ".tmp\" && mv \"" + opened + ".tmp\" \"" + opened + "\"\n");
		Process.Start("chmod", "+x " + recorder).WaitForExit();
		string path = Environment.GetEnvironmentVariable("PATH");
		// The recorder comes first on PATH, so a program started as iexplore.exe runs the script
		// and records the address it was given.
		Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
		try {
			using (frmMain form = Open()) {
				LinkLabel llHome = Find<LinkLabel>(form, "llHome");
				// LinkLabel offers no public way to raise a click, so its protected handler is
				// invoked with the first link.
				typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(llHome, new object[] { new LinkLabelLinkClickedEventArgs(llHome.Links[0]) });
				PumpUntil(() => File.Exists(opened));
				Assert.Equal("http://www.hashtools.example/", File.ReadAllText(opened).Trim());
			}
		} finally {
			// Restored in finally so later tests see the original PATH even if this one fails.
			Environment.SetEnvironmentVariable("PATH", path);
		}
	}
}
