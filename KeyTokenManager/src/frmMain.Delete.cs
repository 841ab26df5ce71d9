using System;
using System.IO;
using System.Windows.Forms;

namespace KeyTokenManager
{
	public partial class frmMain : Form
	{
		/// <summary>
		/// Deletes the certificates checked in the active list: their folders for a disk list, their
		/// slots for the token list, or the whole backup area. The token needs its PIN, checked as
		/// btnCopy_Click checks it.
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			if ( m_iCurrentListView == KeyToken_HARD || m_iCurrentListView == KeyToken_USB )
			{
				ListView lv = ( m_iCurrentListView == KeyToken_HARD ) ? lvHard : lvUSB ;
				if ( DialogResult.No == MessageBox.Show("선택한 공인인증서를 삭제하시겠습니까?", "KeyToken Manager",
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) )
					return ;

				foreach ( ListViewItem lvi in lv.CheckedItems )
				{
					// Column 2 is the certificate's own folder, so the whole folder goes.
					if ( Directory.Exists(lvi.SubItems[2].Text) )
						Directory.Delete(lvi.SubItems[2].Text, true) ;
				}
				resetLine() ;
				m_sDriveList = "" ;
				MessageBox.Show("공인인증서를 성공적으로 삭제하였습니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Information) ;
				return ;
			}

			if ( m_iCurrentListView != KeyToken_TOKEN && m_iCurrentListView != KeyToken_BACKUP )
				return ;

			int iByteCount = m_KorEncoding.GetByteCount(txtKeyTokenPW.Text) ;
			if ( iByteCount < 8 || iByteCount > 16 )
			{
				MessageBox.Show("KeyToken 비밀번호는 8자이상 16자이하의\r\n\r\n문자 또는 숫자이어야 합니다.", "KeyToken Manager",
					MessageBoxButtons.OK, MessageBoxIcon.Warning) ;
				return ;
			}
			if ( m_KeyToken.bLifeCycle == 0 )
			{
				MessageBox.Show("KeyToken의 보안칩이 초기화되어 있지 않습니다.\r\n\r\n먼저 초기화하십시오.",
					"KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning) ;
				return ;
			}
			if ( m_KeyToken.bLifeCycle == 3 )
			{
				MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다.\r\n\r\n먼저 초기화하십시오.",
					"KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning) ;
				return ;
			}

			string sArea = ( m_iCurrentListView == KeyToken_TOKEN ) ? "보안토큰" : "백업영역" ;
			if ( DialogResult.No == MessageBox.Show(sArea+"의 선택한 공인인증서를 삭제하시겠습니까?", "KeyToken Manager",
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) )
				return ;

			int ret = 0 ;
			Cursor = Cursors.WaitCursor ;
			try
			{
				if ( m_iCurrentListView == KeyToken_TOKEN )
				{
					// Row n of lvHSM holds the certificate of slot m_arrlstHSMIndex[n].
					foreach ( ListViewItem lvi in lvHSM.CheckedItems )
					{
						ret = m_KeyToken.ClearCert((int) m_arrlstHSMIndex[lvi.Index], m_KorEncoding.GetBytes(txtKeyTokenPW.Text)) ;
						if ( ret != 0 )
							break ;
					}
				}
				else
					ret = m_KeyToken.ClearBackup(m_KorEncoding.GetBytes(txtKeyTokenPW.Text)) ;
			}
			catch ( Exception ex )
			{
				Cursor = Cursors.Default ;
				tmKeyTokenManager.Stop() ;
				MessageBox.Show("KeyToken "+sArea+"의 공인인증서를 삭제하던 중에 아래의 에러가 발생하였습니다."
					+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
					+ex.Message, "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
				Application.Exit() ;
				return ;
			}
			Cursor = Cursors.Default ;

			if ( ret != 0 )
			{
				showKeyTokenPWError(ret, "KeyToken "+sArea+"의 공인인증서를 삭제하던 중에 에러가 발생하였습니다."
					+" KeyToken을 분리후 다시 연결하십시오.") ;
				return ;
			}

			resetLine() ;
			m_KeyToken.Close() ;
			MessageBox.Show("공인인증서를 성공적으로 삭제하였습니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Information) ;
		}

		/// <summary>
		/// Reports a failed token call as btnCopy_Click does: 7 to 10 a wrong PIN with 4 to 1 tries
		/// left, 11 the PIN that locked the chip, 12 an already locked chip, anything else
		/// sMessage.
		/// </summary>
		private void showKeyTokenPWError(int ret, string sMessage)
		{
			if ( ret >= 7 && ret <= 10 )
			{
				string sTries = ( ret == 10 ) ? "다음에도 잘못 입력하시면," : "이후 ["+(11-ret)+"]회 연속으로 잘못 입력하시면," ;
				MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
					+sTries
					+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
					+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
					"KeyToken Manager", MessageBoxButtons.OK,
					MessageBoxIcon.Error) ;
				txtKeyTokenPW.Text = "" ;
				txtKeyTokenPW.Focus() ;
			}
			else if ( ret == 11 )
			{
				MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
					+"KeyToken의 보안칩이 잠겼습니다. 보안토큰과 백업영역의\r\n\r\n"
					+"공인인증서들은 더 이상 사용하실 수 없습니다.",
					"KeyToken Manager", MessageBoxButtons.OK,
					MessageBoxIcon.Error) ;
				m_KeyToken.Close() ;
			}
			else if ( ret == 12 )
			{
				MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다. 먼저 초기화하십시오.",
					"KeyToken Manager", MessageBoxButtons.OK,
					MessageBoxIcon.Error) ;
			}
			else
				MessageBox.Show(sMessage, "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
		}
	}
}
