/*
 * Drives the converter window end to end through reflection. Each test builds a fresh MainForm,
 * sets its private text and combo boxes, clicks buttons or menu items, and checks the text, the
 * selections and any message boxes. formats.txt beside the assembly is saved when the instance is
 * created and written back in Dispose, so a test may delete or rewrite it. Message boxes are
 * modal, so CloseBoxes runs on Application.Idle to record and close them, which lets each click
 * return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PCconverter.Tests
{
	/// <summary>
	/// Drives MainForm as Main creates it. The controls are private fields, reached by name; each
	/// message box is closed as soon as it shows, and its text kept in boxes.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		/// <summary>
		/// Resolved from the assembly's CodeBase URI, so the file next to the built assembly is
		/// used whatever the current directory is.
		/// </summary>
		static readonly string Formats = Path.Combine(Path.GetDirectoryName(new Uri(typeof(MainForm).Assembly.CodeBase).LocalPath), "formats.txt");
		/// <summary>
		/// Read before the form exists, so a missing file makes construction fail.
		/// </summary>
		readonly string savedFormats = File.ReadAllText(Formats);
		readonly List<string> boxes = new List<string>();
		readonly MainForm form = new MainForm();

		public MainFormTests()
		{
			Application.Idle += CloseBoxes;
		}

		public void Dispose()
		{
			// Detached first because Application.Idle is static, and would otherwise keep adding
			// boxes to this disposed instance's list.
			Application.Idle -= CloseBoxes;
			form.Dispose();
			File.WriteAllText(Formats, savedFormats);
		}

		void CloseBoxes(object sender, EventArgs e)
		{
			// ToList copies the matches first, because Close changes OpenForms during the loop.
			foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList()) {
				boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
				box.Close();
			}
		}

		T Field<T>(string name)
		{
			return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		void AssertFormats(string[] formats, string left, string right)
		{
			Assert.Equal(formats, Field<ComboBox>("InputcomboBox").Items.Cast<string>());
			Assert.Equal(formats, Field<ComboBox>("outputcomboBox").Items.Cast<string>());
			Assert.Equal(left, Field<ComboBox>("InputcomboBox").SelectedItem);
			Assert.Equal(right, Field<ComboBox>("outputcomboBox").SelectedItem);
		}

		[Fact]
		public void Start_FillsBothFormatBoxesFromFormatsTxt()
		{
			form.Show();
			Assert.Empty(boxes);
			// The file as it ships is expected to select Dec on the left and 7-7 on the right.
			AssertFormats(File.ReadAllLines(Formats), "Dec", "7-7");
		}

		[Fact]
		public void Start_WithUnreadableFormatsTxt_SaysSoAndFallsBackToDecAnd77()
		{
			File.Delete(Formats);
			form.Show();
			Assert.Equal(new[] { "Can't read 'formats.txt'" }, boxes);
			AssertFormats(new[] { "Dec", "7-7" }, "Dec", "7-7");
		}

		[Fact]
		public void ConvertRight_ReadsTheLeftBoxInTheLeftFormat()
		{
			form.Show();
			Field<TextBox>("InputTextBox").Text = "2307";
			Field<Button>("convertbutton1").PerformClick();
			// 2307 in Dec becomes 18-3 in 7-7, because 18 × 128 + 3 = 2307.
			Assert.Equal("18-3", Field<TextBox>("OutputTextBox").Text);

			Field<TextBox>("InputTextBox").Text = "";
			Field<Button>("convertbutton1").PerformClick();
			Assert.Equal("--errror--", Field<TextBox>("OutputTextBox").Text);
		}

		[Fact]
		public void ConvertLeft_ReadsTheRightBoxInTheRightFormat()
		{
			form.Show();
			Field<ComboBox>("InputcomboBox").SelectedItem = "3-4-7";
			Field<TextBox>("OutputTextBox").Text = "18-3";
			Field<Button>("convertbutton2").PerformClick();
			// 18-3 read as 7-7 is 2307, which is 1 × 2048 + 2 × 128 + 3 written as 3-4-7.
			Assert.Equal("1-2-3", Field<TextBox>("InputTextBox").Text);
		}

		[Fact]
		public void Convert_RefusesFormatsNotOf14BitsAndValuesWithTheWrongPartCount()
		{
			// The right box takes the second line, 7-6, which has only 13 bits, so both directions
			// are refused with a message.
			File.WriteAllLines(Formats, new[] { "Dec", "7-6", "7-7" });
			form.Show();
			Field<TextBox>("InputTextBox").Text = "2307";
			Field<Button>("convertbutton1").PerformClick();
			Assert.Equal("--errror--", Field<TextBox>("OutputTextBox").Text);

			Field<TextBox>("OutputTextBox").Text = "1-2";
			Field<Button>("convertbutton2").PerformClick();
			Assert.Equal("--errror--", Field<TextBox>("InputTextBox").Text);
			Assert.Equal(new[] { "Wrong input format!", "Wrong input format!" }, boxes);

			Field<ComboBox>("outputcomboBox").SelectedItem = "7-7";
			Field<TextBox>("OutputTextBox").Text = "1-2-3";
			Field<TextBox>("InputTextBox").Text = "";
			Field<Button>("convertbutton2").PerformClick();
			Assert.Equal("--errror--", Field<TextBox>("InputTextBox").Text);
			// Three parts for the two-part 7-7 format fail too, but they show no further message
			// box.
			Assert.Equal(2, boxes.Count);
		}

		[Fact]
		public void ReRead_ReplacesBothListsWithFormatsTxt()
		{
			form.Show();
			File.WriteAllLines(Formats, new[] { "Dec", "4-10", "7-7" });
			Field<MenuItem>("menuItem6").PerformClick();
			// After a re-read, the left box selects the first format and the right box the second;
			// a one-line file selects that line on both sides.
			AssertFormats(new[] { "Dec", "4-10", "7-7" }, "Dec", "4-10");

			File.WriteAllLines(Formats, new[] { "3-4-7" });
			Field<MenuItem>("menuItem6").PerformClick();
			AssertFormats(new[] { "3-4-7" }, "3-4-7", "3-4-7");

			// An empty file counts as unreadable, which brings back the Dec and 7-7 fallback.
			File.WriteAllText(Formats, "");
			Field<MenuItem>("menuItem6").PerformClick();
			Assert.Equal(new[] { "Can't read 'formats.txt'" }, boxes);
			AssertFormats(new[] { "Dec", "7-7" }, "Dec", "7-7");
		}

		[Theory]
		[InlineData("menuItem5", "Edit formats.txt file")]
		[InlineData("menuItem2", ">> PC CONVERTER <<\nversion 1.0\nJan Kowal\nExample Corp Dept 1\nSample City 2005")]
		public void EditAndAbout_ShowTheirBox(string menuItem, string text)
		{
			form.Show();
			Field<MenuItem>(menuItem).PerformClick();
			Assert.Equal(new[] { text }, boxes);
		}

		[Fact]
		public void Exit_ClosesTheWindow()
		{
			form.Show();
			Field<MenuItem>("menuItem3").PerformClick();
			// DoEvents lets the pending close run before OpenForms is checked.
			Application.DoEvents();
			Assert.DoesNotContain(form, Application.OpenForms.Cast<Form>());
		}
	}
}
