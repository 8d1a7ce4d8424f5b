// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the .NET Compact Framework's soft-keyboard
// panel of a Windows CE device. There is no such panel here, so its state never changes and
// EnabledChanged is never raised; it only lets MainForm build and run.
using System;
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel : Component
	{
		public event EventHandler EnabledChanged { add { } remove { } }
	}
}
