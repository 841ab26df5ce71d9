using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace KeyTokenManager
{
	public partial class frmMain : Form
	{
		/// <summary>
		/// Ready drive names as last scanned by the tick; "" forces a rescan on the next tick.
		/// </summary>
		private string m_sDriveList = "";

		/// <summary>
		/// Removable drives as "E:", rebuilt by every scan.
		/// </summary>
		private ArrayList m_arrlstUSB = new ArrayList();

		/// <summary>
		/// The certificates read from the token (byte[]) and their slots (int), one entry per lvHSM
		/// row.
		/// </summary>
		private ArrayList m_arrlstHSM = new ArrayList();
		private ArrayList m_arrlstHSMIndex = new ArrayList();

		private KeyToken m_KeyToken = new KeyToken();

		private Encoding m_KorEncoding = Encoding.GetEncoding("ks_c_5601-1987");

		private int m_iCurrentListView = KeyToken_IDLE;

		/// <summary>
		/// Lines from a source list to a copy destination, each a pair of points in form
		/// coordinates. frmMain_Paint draws them until resetLine clears them.
		/// </summary>
		private ArrayList m_arrlstLine = new ArrayList();

		public frmMain()
		{
			InitializeComponent();
			resetPanelCert(null);
		}

		/// <summary>
		/// Unchecks every list but lvCurrent (all of them for null) and returns the copy and delete
		/// panel to its idle state.
		/// </summary>
		private void resetPanelCert(ListView lvCurrent)
		{
			if ( lvCurrent == null )
				m_iCurrentListView = -1 ;

			ListView[] alv = { lvHard, lvUSB, lvHSM, lvBackup } ;
			foreach ( ListView lv in alv )
			{
				if ( lv != lvCurrent )
				{
					foreach ( ListViewItem lvi in lv.Items )
						lvi.Checked = false ;
				}
			}

			cbDrive.Items.Clear() ;
			cbDrive.Enabled = false ;

			rbHSM.Checked = false ;
			rbHSM.Enabled = false ;
			rbBackup.Checked = false ;
			rbBackup.Enabled = false ;
			rbUSB.Checked = false ;
			rbUSB.Enabled = false ;

			txtCertPW.Text = "" ;
			txtCertPW.Enabled = false ;
			lblCertPW.Enabled = false ;
			pnlCertPW.BackColor = SystemColors.Control ;
			txtKeyTokenPW.Text = "" ;
			txtKeyTokenPW.Enabled = false ;
			lblKeyTokenPW.Enabled = false ;
			pnlKeyTokenPW.BackColor = SystemColors.Control ;

			btnCopy.Enabled = false ;
			btnDelete.Enabled = false ;

			this.resetLine() ;

			lblCertState.ForeColor = SystemColors.ControlText ;
			lblCertState.Text = "※ 복사하거나 삭제할 공인인증서를 선택하십시오." ;

			if ( lvCurrent == null )
				m_iCurrentListView = KeyToken_IDLE ;
		}

		private void resetLine()
		{
			m_arrlstLine.Clear() ;
			this.Invalidate() ;
		}

		/// <summary>
		/// Adds a line from the right edge of the source list's group, at the list's height, to the
		/// left edge of the copy panel, at the destination's height.
		/// </summary>
		private void drawLine(ListView lvSource, RadioButton rbTarget)
		{
			Control gbSource = lvSource.Parent ;
			Point ptFrom = new Point(gbSource.Right, gbSource.Top + lvSource.Top + lvSource.Height / 2) ;
			Point ptTo = new Point(gbCert.Left, gbCert.Top + rbTarget.Top + rbTarget.Height / 2) ;
			m_arrlstLine.Add(new Point[] { ptFrom, ptTo }) ;
			this.Invalidate() ;
		}

		private void drawLineHardToHSM() { this.drawLine(lvHard, rbHSM) ; }
		private void drawLineHardToBackup() { this.drawLine(lvHard, rbBackup) ; }
		private void drawLineHardToUSB() { this.drawLine(lvHard, rbUSB) ; }
		private void drawLineUSBToHSM() { this.drawLine(lvUSB, rbHSM) ; }
		private void drawLineUSBToBackup() { this.drawLine(lvUSB, rbBackup) ; }
		private void drawLineUSBToUSB() { this.drawLine(lvUSB, rbUSB) ; }
		private void drawLineBackupToHSM() { this.drawLine(lvBackup, rbHSM) ; }
		private void drawLineBackupToUSB() { this.drawLine(lvBackup, rbUSB) ; }

		private void frmMain_Paint(object sender, PaintEventArgs e)
		{
			using ( Pen pen = new Pen(Color.Red, 2) )
			{
				foreach ( Point[] aptLine in m_arrlstLine )
					e.Graphics.DrawLine(pen, aptLine[0], aptLine[1]) ;
			}
		}

		private bool TwoFilesAreSame(string sFileName1, string sFileName2)
		{
			return this.TwoDataAreSame(File.ReadAllBytes(sFileName1), File.ReadAllBytes(sFileName2)) ;
		}

		private bool DataFileAreSame(byte[] abData, string sFileName)
		{
			return this.TwoDataAreSame(abData, File.ReadAllBytes(sFileName)) ;
		}

		private bool TwoDataAreSame(byte[] abData1, byte[] abData2)
		{
			return abData1.SequenceEqual(abData2) ;
		}

		private void btnExit_Click(object sender, EventArgs e)
		{
			this.Close() ;
		}
	}
}
