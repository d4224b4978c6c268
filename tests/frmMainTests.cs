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
		return (T)form.Controls.Find(name, true).Single();
	}

	static string WriteFile(string text)
	{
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
			Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is frmMain));
			if (dialog == null) {
				return;
			}
			tmrAnswer.Stop();
			Control lblFileName = dialog.Controls.Cast<Control>().Single(c => c is Label && c.Text == "File name:");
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

			AnswerDialog(path, "Open");
			Find<Button>(form, "btnChoose").PerformClick();
			Assert.Equal(path, txtFile.Text);
			Assert.Equal("Please click Compute", lblStatus.Text);

			AnswerDialog(WriteFile("other"), "Cancel");
			Find<Button>(form, "btnChoose").PerformClick();
			Assert.Equal(path, txtFile.Text);
		}
	}
}
