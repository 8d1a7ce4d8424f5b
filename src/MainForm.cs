/*
 * Converts a point code between plain decimal and dash-separated bit-field formats, where each
 * number in a format such as "3-4-7" is a field width in bits and the widths must sum to 14. The
 * two arrow buttons run the same pipeline in opposite directions: convertToDec parses the text by
 * the source format into a long, and convertToFormated renders that long in the target format. A
 * failed parse yields -1, which the formatter turns into an error string. The format lists are
 * loaded from formats.txt on form load and on Re-read, with Dec and 7-7 as the fallback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace PCconverter
{
	/// <summary>
	/// Description of Form1.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.ComboBox InputcomboBox;
		private System.Windows.Forms.Button convertbutton1;
		private System.Windows.Forms.Button convertbutton2;
		private System.Windows.Forms.ComboBox outputcomboBox;
		private System.Windows.Forms.TextBox InputTextBox;
		private System.Windows.Forms.TextBox OutputTextBox;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.Label label1;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MainMenu mainMenu1;

		public MainForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// The format items added here are replaced when the form loads, because read_formats
		/// clears both lists.
		/// </summary>
		void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.InputcomboBox = new System.Windows.Forms.ComboBox();
			this.InputTextBox = new System.Windows.Forms.TextBox();
			this.convertbutton1 = new System.Windows.Forms.Button();
			this.convertbutton2 = new System.Windows.Forms.Button();
			this.OutputTextBox = new System.Windows.Forms.TextBox();
			this.outputcomboBox = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.label2 = new System.Windows.Forms.Label();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.menuItem4);
			this.menuItem1.MenuItems.Add(this.menuItem2);
			this.menuItem1.MenuItems.Add(this.menuItem3);
			this.menuItem1.Text = "File";
			// 
			// menuItem4
			// 
			this.menuItem4.MenuItems.Add(this.menuItem5);
			this.menuItem4.MenuItems.Add(this.menuItem6);
			this.menuItem4.Text = "PC formats";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "About";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "Exit";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// InputcomboBox
			// 
			this.InputcomboBox.Items.Add("7-7");
			this.InputcomboBox.Items.Add("Dec");
			this.InputcomboBox.Items.Add("6-8");
			this.InputcomboBox.Items.Add("8-6");
			this.InputcomboBox.Items.Add("3-4-7");
			this.InputcomboBox.Location = new System.Drawing.Point(8, 88);
			this.InputcomboBox.Size = new System.Drawing.Size(96, 21);
			// 
			// InputTextBox
			// 
			this.InputTextBox.Location = new System.Drawing.Point(8, 120);
			this.InputTextBox.Size = new System.Drawing.Size(96, 20);
			this.InputTextBox.Text = "";
			// 
			// convertbutton1
			// 
			this.convertbutton1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.convertbutton1.Location = new System.Drawing.Point(112, 88);
			this.convertbutton1.Size = new System.Drawing.Size(16, 24);
			this.convertbutton1.Text = ">";
			this.convertbutton1.Click += new System.EventHandler(this.convertbutton1_Click);
			// 
			// convertbutton2
			// 
			this.convertbutton2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.convertbutton2.Location = new System.Drawing.Point(112, 120);
			this.convertbutton2.Size = new System.Drawing.Size(16, 24);
			this.convertbutton2.Text = "<";
			this.convertbutton2.Click += new System.EventHandler(this.convertbutton2_Click);
			// 
			// OutputTextBox
			// 
			this.OutputTextBox.Location = new System.Drawing.Point(144, 120);
			this.OutputTextBox.Size = new System.Drawing.Size(88, 20);
			this.OutputTextBox.Text = "";
			// 
			// outputcomboBox
			// 
			this.outputcomboBox.Items.Add("7-7");
			this.outputcomboBox.Items.Add("Dec");
			this.outputcomboBox.Location = new System.Drawing.Point(144, 88);
			this.outputcomboBox.Size = new System.Drawing.Size(88, 21);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold);
			this.label1.Size = new System.Drawing.Size(240, 40);
			this.label1.Text = "Point Code ";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.label1.ParentChanged += new System.EventHandler(this.label1_ParentChanged);
			// 
			// inputPanel1
			// 
			this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(0, 40);
			this.label2.Size = new System.Drawing.Size(248, 32);
			this.label2.Text = "Converter";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "Edit";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "Re-read";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// MainForm
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.OutputTextBox);
			this.Controls.Add(this.outputcomboBox);
			this.Controls.Add(this.convertbutton2);
			this.Controls.Add(this.convertbutton1);
			this.Controls.Add(this.InputTextBox);
			this.Controls.Add(this.InputcomboBox);
			this.Menu = this.mainMenu1;
			this.Text = "PCconverter";
			this.Load += new System.EventHandler(this.MainForm_Load);
		}
		
		private static void Main()
		{
			Application.Run(new MainForm());
		}
		
		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}
		void convertbutton1_Click(object sender, System.EventArgs e)
		{
			long lPC;
			string sPC;
			sPC=InputTextBox.Text;
			// SelectedItem must not be null here; read_formats selects an entry in both boxes, so
			// after load it always has a value.
			lPC=convertToDec(sPC,InputcomboBox.SelectedItem.ToString());
			
			sPC=convertToFormated(lPC,outputcomboBox.SelectedItem.ToString());
			OutputTextBox.Text=sPC;
		}
		
		void convertbutton2_Click(object sender, System.EventArgs e)
		{
			long lPC;
			string sPC;
			sPC=OutputTextBox.Text;
			lPC=convertToDec(sPC,outputcomboBox.SelectedItem.ToString());
			
			sPC=convertToFormated(lPC,InputcomboBox.SelectedItem.ToString());
			InputTextBox.Text=sPC;
		}
		
		/// <summary>
		/// Each field is shifted left by the sum of the widths after it, so the first field ends up
		/// highest. Example with 3-4-7 and "1-2-3": (1&lt;&lt;11) + (2&lt;&lt;7) + 3 = 2307. A
		/// parse error, a field-count mismatch or a format whose widths do not sum to 14 returns
		/// -1.
		/// </summary>
		long convertToDec(string sPC, string sPCformat) {
			long lPC=-1;
			try {
				//Decimal convertion
				if(sPCformat=="Dec") 
					return Convert.ToInt32(sPC);	
				
				//check input format
				if(!checkPCformat(sPCformat)) {
					MessageBox.Show("Wrong input format!");
					return lPC;
				}
				
				//convert from formated to Dec
				
				lPC=0;
				
				string[] sPCformatParts=sPCformat.Split('-');
				string[] sPCparts=sPC.Split('-');
				
				// A field-count mismatch, such as "5" entered for 7-7, returns -1 without showing
				// a message.
				if(sPCparts.Length!=sPCformatParts.Length) return -1;
				
				int iShift;
				
				//for each format part calc shifding
				for(int i=0;i<sPCformatParts.Length;i++) {
					iShift=0;
					for(int j=i+1;j<sPCformatParts.Length;j++) {
						iShift+=Convert.ToInt32(sPCformatParts[j]);
					}
					
					// A part that does not fit its width, or is negative, would spill into the others.
					if(Convert.ToInt64(sPCparts[i])>>Convert.ToInt32(sPCformatParts[i])!=0) return -1;
					lPC+=Convert.ToInt64(sPCparts[i])<<iShift;
				}
				
			} catch {
				return -1;
			}		
			
			return lPC;
		}
		
		/// <summary>
		/// Reverses convertToDec by masking out each field at its shift and shifting it back down.
		/// Example: 2307 as 7-7 gives 2307&gt;&gt;7 = 18 and 2307&amp;127 = 3, so "18-3". Bits
		/// above the 14 covered by the format are dropped.
		/// </summary>
		string convertToFormated(long lPC, string sPCformat) {
			string sPC="--errror--";
			if(lPC==-1) return sPC;
			
			try {
				//decimal
				if(sPCformat=="Dec") 
					sPC=Convert.ToString(lPC);	
				//check input format
				else if(!checkPCformat(sPCformat)) {
					MessageBox.Show("Wrong input format!");
					return sPC;
				}
				else {
					//convert from Dec to formated
					
					string[] sPCformatParts=sPCformat.Split('-');
					sPC="";
					
					//for each format part calc shifding
					int iShift;
					long mask;
					for(int i=0;i<sPCformatParts.Length;i++) {
						iShift=0;
						for(int j=i+1;j<sPCformatParts.Length;j++) {
							iShift+=Convert.ToInt32(sPCformatParts[j]);
						}
						
						// 2^width minus one is the all-ones mask for the field, e.g. width 4 gives
						// 15, before it is moved into position.
						mask=(long)(Math.Pow(2.0,Convert.ToInt32(sPCformatParts[i]))-1)<<iShift;

						sPC+=Convert.ToString((lPC&mask)>>iShift)+"-";
					}
					// Removes the separator appended after the last field.
					sPC=sPC.TrimEnd('-');
				}
				
			} catch {
				sPC="--error--";
			}	
			
			return sPC;
		}
		
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(">> PC CONVERTER <<\nversion 1.0\nJan Kowal\nExample Corp Dept 1\nSample City 2005");
		}
		
		void MainForm_Load(object sender, System.EventArgs e)
		{
			read_formats();
		}
		
		
		
		/// <summary>
		/// Any format whose widths sum to 14 is accepted. A non-numeric part throws, and both
		/// callers catch that and return their error result.
		/// </summary>
		bool checkPCformat(string sPCformat) 
		{
			
			string[] sPCformatParts=sPCformat.Split('-');
			
			int total=0;
			for(int i=0;i<sPCformatParts.Length;i++) {
				total+=Convert.ToInt16(sPCformatParts[i]);
			}
			if(total==14) 
				return true;
			return false;
		}
		
		void menuItem4_Click(object sender, System.EventArgs e)
		{
			
		}
		
		void label1_ParentChanged(object sender, System.EventArgs e)
		{
			
		}
		
		void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
		{
			
		}
		
		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Edit formats.txt file");
		}
		
		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			read_formats();
		}

		private void read_formats() {
			// Clearing first lets Re-read replace the lists instead of appending duplicates.
			InputcomboBox.Items.Clear();
			outputcomboBox.Items.Clear();

			try {
                // formats.txt is read from the folder holding the executable, one format per line,
                // and each line is added to both boxes.
                string path = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
				using (StreamReader sr = new StreamReader(path + "\\formats.txt")) {
					string line;
					while ((line = sr.ReadLine()) != null)
					{
						InputcomboBox.Items.Add(line);
						outputcomboBox.Items.Add(line);
					}
					
				}
				// An empty file leaves nothing to select, so it falls back as an unreadable one does.
				if(InputcomboBox.Items.Count==0) throw new IOException();
			} catch (Exception) {
				System.Windows.Forms.MessageBox.Show("Can't read 'formats.txt'");
				InputcomboBox.Items.Add("Dec");
				InputcomboBox.Items.Add("7-7");
				
				outputcomboBox.Items.Add("Dec");
				outputcomboBox.Items.Add("7-7");
			}
			InputcomboBox.SelectedIndex=0;
			// A file with a single format selects it on both sides.
			outputcomboBox.SelectedIndex=Math.Min(1,outputcomboBox.Items.Count-1);
		}
	}
}
