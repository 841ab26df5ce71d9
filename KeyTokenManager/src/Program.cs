using System;
using System.Windows.Forms;

namespace KeyTokenManager
{
	static class Program
	{
		/// <summary>
		/// The program's entry point: runs the main window until it closes.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new frmMain());
		}
	}
}
