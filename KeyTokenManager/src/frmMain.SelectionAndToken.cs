/*
 * Event handlers for the main form's certificate panel and KeyToken security chip. Checking items
 * in the removable-disk, token or backup list records the source in m_iCurrentListView and enables
 * the matching delete button, password fields and copy-destination radio buttons. A later click on
 * a destination radio button reads that value to pick the connecting line, the prompt text and
 * which passwords are needed, then enables copy. m_iCurrentListView doubles as a guard: while a
 * handler rebuilds the panel it holds -1, so ItemChecked events raised in the meantime do nothing.
 * Chip initialisation and PIN change check input lengths in m_KorEncoding bytes before calling
 * m_KeyToken, and exit the application if the call throws.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;

namespace KeyTokenManager
{
	public partial class frmMain : Form
	{
		/// <summary>
		/// Identify which list holds the selected source. m_iCurrentListView is KeyToken_IDLE when
		/// nothing is checked and -1 while a handler is rebuilding the panel.
		/// </summary>
		private const int KeyToken_IDLE = 0;
		private const int KeyToken_HARD = 1;
		private const int KeyToken_USB = 2;
		private const int KeyToken_TOKEN = 3;
		/// <summary>
		/// Besides naming the source, this value makes rbUSB_Click ask for the KeyToken password,
		/// because reading the backup area needs it.
		/// </summary>
		private const int KeyToken_BACKUP = 4;


		/// <summary>
		/// Sets up the panel for certificates checked on removable disks. One checked item allows
		/// copy and delete, and several allow delete only.
		/// </summary>
		private void lvUSB_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
            // Any ItemChecked raised while the panel is rebuilt, for example by resetPanelCert,
            // sees -1 and returns. Every branch below ends by setting a value other than -1, which
            // re-arms the handler.
            if (m_iCurrentListView != -1)
            {
                m_iCurrentListView = -1;
                this.resetPanelCert(lvUSB);

                if (lvUSB.CheckedItems.Count > 0)
                {
                    if (lvUSB.CheckedItems.Count == 1)
                    {
                        // Copying needs a destination: either a second removable drive or the
                        // enabled KeyToken group. With neither, the message offers only deletion.
                        if (m_arrlstUSB.Count > 1 || gbKeyToken.Enabled)
                        {
                            lblCertState.ForeColor = Color.Red;
                            lblCertState.Text = "※ 선택한 이동식 디스크의 공인인증서는 복사하거나 삭제할 수 있습니다.\r\n\r\n복사하려면 아래의 복사할 위치를 선택하십시오.";
                        }
                        else
                        {
                            lblCertState.ForeColor = SystemColors.ControlText;
                            lblCertState.Text = "※ 선택한 이동식 디스크의 공인인증서는 삭제할 수 있습니다.";
                        }

                        if (gbKeyToken.Enabled)
                        {
                            rbHSM.Enabled = true;
                            rbBackup.Enabled = true;

                            this.drawLineUSBToHSM();
                            this.drawLineUSBToBackup();
                        }

                        // A second drive in m_arrlstUSB makes disk-to-disk copy possible, and the
                        // drive combo box is filled with the possible targets.
                        if (m_arrlstUSB.Count > 1)
                        {
                            rbUSB.Enabled = true;
                            this.drawLineUSBToUSB();

                            for (int i = 0; i < m_arrlstUSB.Count; i++)
                            {
                                // Column 2 holds the certificate path, and its first two
                                // characters are compared with each drive entry so the source
                                // drive is left out. For example, with entries "E:" and "F:" and a
                                // path starting "E:\", only "F:" is added. The path text must be
                                // at least two characters long, or Substring throws.
                                if (string.Compare(lvUSB.CheckedItems[0].SubItems[2].Text.Substring(0, 2), (string)m_arrlstUSB[i]) != 0)
                                    cbDrive.Items.Add(m_arrlstUSB[i]);
                            }
                            // Index 0 needs at least one added entry. With two or more distinct
                            // drives listed, at least one differs from the source.
                            cbDrive.SelectedIndex = 0;
                            cbDrive.Enabled = true;
                        }
                    }
                    else if (lvUSB.CheckedItems.Count > 1)
                    {
                        lblCertState.ForeColor = SystemColors.ControlText;
                        lblCertState.Text = "※ 선택한 이동식 디스크의 공인인증서들은 삭제할 수 있습니다.";
                    }

                    // Deletion is offered for any number of checked certificates, not just one.
                    btnDelete.Enabled = true;
                    m_iCurrentListView = KeyToken_USB;
                }
                else
                {
                    lblCertState.ForeColor = SystemColors.ControlText;
                    m_iCurrentListView = KeyToken_IDLE;
                }
            }
		}

		/// <summary>
		/// Sets up the panel for certificates checked in the token list. No copy destination is
		/// enabled here, so token certificates can only be deleted, and the KeyToken password field
		/// is opened because deletion needs it.
		/// </summary>
		private void lvHSM_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if ( m_iCurrentListView != -1 )
			{
				m_iCurrentListView = -1 ;
				this.resetPanelCert(lvHSM) ;

				if ( lvHSM.CheckedItems.Count > 0 )
				{
					lblCertState.ForeColor = SystemColors.ControlText ;

					if ( lvHSM.CheckedItems.Count == 1 )
						lblCertState.Text = "※ 선택한 보안토큰의 공인인증서는 외부로 복사할 수 없으며, 삭제만 할 수 있습니다.\r\n\r\nKeyToken 비밀번호를 입력하십시오." ;
					else
						lblCertState.Text = "※ 선택한 보안토큰의 공인인증서들은 삭제할 수 있습니다.\r\n\r\nKeyToken 비밀번호를 입력하십시오." ;

					lblKeyTokenPW.Enabled = true ;
					pnlKeyTokenPW.BackColor = Color.White ;
					txtKeyTokenPW.Enabled = true ;

					btnDelete.Enabled = true ;

					m_iCurrentListView = KeyToken_TOKEN ;
					txtKeyTokenPW.Focus() ;
				}
				else
				{
					lblCertState.ForeColor = SystemColors.ControlText ;
					m_iCurrentListView = KeyToken_IDLE ;
				}
			}
		}

		/// <summary>
		/// Sets up the panel for certificates checked in the backup area. Copying to the token is
		/// always offered, copying to a removable disk only when the disk group is enabled, and the
		/// KeyToken password is always asked for.
		/// </summary>
		private void lvBackup_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if ( m_iCurrentListView != -1 )
			{
				m_iCurrentListView = -1 ;
				this.resetPanelCert(lvBackup) ;

				if ( lvBackup.CheckedItems.Count > 0 )
				{
					lblCertState.ForeColor = Color.Red ;
					lblCertState.Text = "※ 선택한 백업영역의 공인인증서는 복사하거나 삭제할 수 있습니다.\r\n\r\n복사하려면 아래의 복사할 위치를 선택하십시오." ;
					rbHSM.Enabled = true ;
					this.drawLineBackupToHSM() ;

					if ( gbUSB.Enabled )
					{
						rbUSB.Enabled = true ;
						this.drawLineBackupToUSB() ;

						// Every drive is added because the source is not a drive, so there is
						// nothing to exclude.
						for ( int i=0; i<m_arrlstUSB.Count; i++ )
						{
							cbDrive.Items.Add(m_arrlstUSB[i]);
						}

						// Needs at least one entry in m_arrlstUSB, because SelectedIndex 0 on an
						// empty combo box throws.
						cbDrive.SelectedIndex = 0 ;
						cbDrive.Enabled = true ;
					}

					lblKeyTokenPW.Enabled = true ;
					pnlKeyTokenPW.BackColor = Color.White ;
					txtKeyTokenPW.Enabled = true ;

					btnDelete.Enabled = true ;
					m_iCurrentListView = KeyToken_BACKUP ;
					txtKeyTokenPW.Focus() ;
				}
				else
				{
					lblCertState.ForeColor = SystemColors.ControlText ;
					m_iCurrentListView = KeyToken_IDLE ;
				}
			}
		}

		/// <summary>
		/// Chooses the token as copy destination. It depends on m_iCurrentListView having been set
		/// by an earlier ItemChecked handler.
		/// </summary>
		private void rbHSM_Click(object sender, EventArgs e)
		{
			string sCertPWPrompt ;

			// No certificate password is asked for when the checked disk path contains "RAAdmin"
			// or the backup item's column 6 is "*". Only the first checked item is examined. Each
			// list is read only when m_iCurrentListView names it, so the list has a checked item.
			if ( ( m_iCurrentListView == KeyToken_USB && lvUSB.CheckedItems[0].SubItems[2].Text.IndexOf("RAAdmin") >= 0 ) ||
				( m_iCurrentListView == KeyToken_BACKUP && string.Compare(lvBackup.CheckedItems[0].SubItems[6].Text, "*") == 0 ) )
			{
				lblCertPW.Enabled = false ;
				pnlCertPW.BackColor = SystemColors.Control ;
				txtCertPW.Enabled = false ;
				// sCertPWPrompt is inserted before the PIN prompt, so the prompt mentions the
				// certificate password only when one is asked for.
				sCertPWPrompt = "" ;
			}
			else
			{
				lblCertPW.Enabled = true ;
				pnlCertPW.BackColor = Color.White ;
				txtCertPW.Enabled = true ;
				sCertPWPrompt = "공인인증서 비밀번호와 " ;
			}

			lblKeyTokenPW.Enabled = true ;
			pnlKeyTokenPW.BackColor = Color.White ;
			txtKeyTokenPW.Enabled = true ;
			btnCopy.Enabled = true ;

			this.resetLine() ;

			// Any value other than HARD or USB falls through to the backup-to-token line.
			if ( m_iCurrentListView == KeyToken_HARD )
				this.drawLineHardToHSM() ;
			else if ( m_iCurrentListView == KeyToken_USB )
				this.drawLineUSBToHSM() ;
			else
				this.drawLineBackupToHSM() ;

			lblCertState.ForeColor = Color.Blue ;

			if ( m_iCurrentListView == KeyToken_HARD )
				lblCertState.Text = "※ 선택한 하드 디스크의 공인인증서를 보안토큰으로 복사할 수 있습니다.\r\n\r\n" + sCertPWPrompt + "KeyToken 비밀번호를 입력하십시오." ;
			else if ( m_iCurrentListView == KeyToken_USB )
				lblCertState.Text = "※ 선택한 이동식 디스크의 공인인증서를 보안토큰으로 복사할 수 있습니다.\r\n\r\n" + sCertPWPrompt + "KeyToken 비밀번호를 입력하십시오." ;
			else if ( m_iCurrentListView == KeyToken_BACKUP )
				lblCertState.Text = "※ 선택한 백업영역의 공인인증서를 보안토큰으로 복사할 수 있습니다.\r\n\r\n" + sCertPWPrompt + "KeyToken 비밀번호를 입력하십시오." ;

			// Once a copy destination is chosen, delete is switched off, so only one operation is
			// armed at a time.
			btnDelete.Enabled = false ;
			txtCertPW.Focus() ;
		}

		/// <summary>
		/// Chooses the backup area as copy destination. The certificate password is never asked for
		/// here, only the KeyToken password.
		/// </summary>
		private void rbBackup_Click(object sender, EventArgs e)
		{
			lblCertPW.Enabled = false ;
			pnlCertPW.BackColor = SystemColors.Control ;
			txtCertPW.Enabled = false ;

			lblKeyTokenPW.Enabled = true ;
			pnlKeyTokenPW.BackColor = Color.White ;
			txtKeyTokenPW.Enabled = true ;
			btnCopy.Enabled = true ;

			this.resetLine() ;

			// Every source other than the hard disk draws the disk-to-backup line.
			if ( m_iCurrentListView == KeyToken_HARD )
				this.drawLineHardToBackup() ;
			else
                this.drawLineUSBToBackup();

			lblCertState.ForeColor = Color.Blue ;

			if ( m_iCurrentListView == KeyToken_HARD )
				lblCertState.Text = "※ 선택한 하드 디스크의 공인인증서를 백업영역으로 복사할 수 있습니다.\r\n\r\nKeyToken 비밀번호를 입력하십시오." ;
			else if ( m_iCurrentListView == KeyToken_USB )
				lblCertState.Text = "※ 선택한 이동식 디스크의 공인인증서를 백업영역으로 복사할 수 있습니다.\r\n\r\nKeyToken 비밀번호를 입력하십시오." ;
			else if ( m_iCurrentListView == KeyToken_BACKUP )
				lblCertState.Text = "※ 선택한 백업영역의 공인인증서를 백업영역으로 복사할 수 있습니다.\r\n\r\nKeyToken 비밀번호를 입력하십시오." ;

			btnDelete.Enabled = false ;
			txtKeyTokenPW.Focus() ;
		}

		/// <summary>
		/// Chooses a removable disk as copy destination. The certificate password is never asked
		/// for, and the KeyToken password only when copying out of the backup area, which the
		/// prompt text also reflects.
		/// </summary>
		private void rbUSB_Click(object sender, EventArgs e)
		{
			lblCertPW.Enabled = false ;
			pnlCertPW.BackColor = SystemColors.Control ;
			txtCertPW.Enabled = false ;

			if ( m_iCurrentListView == KeyToken_BACKUP )
			{
				lblKeyTokenPW.Enabled = true ;
				pnlKeyTokenPW.BackColor = Color.White ;
				txtKeyTokenPW.Enabled = true ;
			}
			else
			{
				lblKeyTokenPW.Enabled = false ;
				pnlKeyTokenPW.BackColor = SystemColors.Control ;
				txtKeyTokenPW.Enabled = false ;
			}

			btnCopy.Enabled = true ;

			this.resetLine() ;

			if ( m_iCurrentListView == KeyToken_HARD )
				this.drawLineHardToUSB() ;
			else if ( m_iCurrentListView == KeyToken_USB )
				this.drawLineUSBToUSB() ;
			else
				this.drawLineBackupToUSB() ;

			lblCertState.ForeColor = Color.Blue ;

			if ( m_iCurrentListView == KeyToken_HARD )
				lblCertState.Text = "※ 선택한 하드 디스크의 공인인증서를 이동식 디스크로 복사할 수 있습니다." ;
			else if ( m_iCurrentListView == KeyToken_USB )
				lblCertState.Text = "※ 선택한 이동식 디스크의 공인인증서를 이동식 디스크로 복사할 수 있습니다." ;
			else if ( m_iCurrentListView == KeyToken_BACKUP )
				lblCertState.Text = "※ 선택한 백업영역의 공인인증서를 이동식 디스크로 복사할 수 있습니다.\r\n\r\nKeyToken 비밀번호를 입력하십시오." ;

			btnDelete.Enabled = false ;
			txtKeyTokenPW.Focus() ;
		}

		/// <summary>
		/// Checks the label and the new PIN, asks for confirmation, then initialises the chip
		/// through m_KeyToken.InitToken.
		/// </summary>
		private void btnInitToken_Click(object sender, EventArgs e)
		{
			int iRetVal = 0 ;
			int iLabelLength ;
			int iPINLength ;
			int iConfirmPINLength ;

			// Lengths are counted in m_KorEncoding bytes, not characters. Sixteen characters of 2
			// bytes each give 32 and pass, while 17 such characters give 34 and are refused.
			iLabelLength = m_KorEncoding.GetByteCount(txtLabel.Text) ;
			if ( iLabelLength > 32 )
			{
				MessageBox.Show("라벨은 32자이하의 문자 또는 숫자이어야 합니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation) ;
				return ;
			}

			iPINLength = m_KorEncoding.GetByteCount(txtPIN.Text) ;
			iConfirmPINLength = m_KorEncoding.GetByteCount(txtPINConfirm.Text) ;

			// Both the PIN and its confirmation must each be 8 to 16 bytes before they are
			// compared.
			if ( iPINLength < 8 || iPINLength > 16 || iConfirmPINLength < 8 || iConfirmPINLength > 16 )
			{
				MessageBox.Show("비밀번호는 8자이상 16자이하의 문자 또는 숫자이어야 합니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation) ;
				return ;
			}

			if ( string.Compare(txtPIN.Text, txtPINConfirm.Text) != 0 )
			{
				MessageBox.Show("사용하실 비밀번호가 서로 다릅니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation) ;
				return ;
			}

			// No is the default button, so pressing Enter cancels the initialisation.
			if ( DialogResult.No == MessageBox.Show("KeyToken의 보안칩이 초기화됩니다.\r\n\r\n보안토큰과 백업영역 안의 모든 데이터는 삭제됩니다.\r\n\r\n단, KeyToken MSD의 microSD나 KeyToken USB의 USB 메모리 안의\r\n\r\n데이터는 삭제되지 않습니다. 계속하시겠습니까?", "KeyToken Manager", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) )
				return ;

			// When bLifeCycle is 1, a second confirmation is required before going on.
			if ( m_KeyToken.bLifeCycle == 1 )
				if ( DialogResult.No == MessageBox.Show("보안토큰과 백업영역 안의 모든 공인인증서들이 삭제됩니다.\r\n\r\n정말로 계속하시겠습니까?", "KeyToken Manager", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) )
					return ;

			this.Cursor = Cursors.WaitCursor ;
			try
			{
				iRetVal = m_KeyToken.InitToken(m_KorEncoding.GetBytes(txtLabel.Text), m_KorEncoding.GetBytes(txtPIN.Text)) ;
			}
			catch ( Exception ex )
			{
				// An exception from the device stops the timer and exits the application, after
				// putting the cursor back so the message box is not shown under a wait cursor.
				this.Cursor = Cursors.Default ;
				tmKeyTokenManager.Stop() ;
				MessageBox.Show("KeyToken을 초기화하던 중에 아래의 에러가 발생하였습니다. KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n" + ex.Message, "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
				Application.Exit() ;
				return ;
			}
			this.Cursor = Cursors.Default ;

			// A non-zero return is reported, but the application stays open.
			if ( iRetVal != 0 )
			{
				MessageBox.Show("KeyToken을 초기화하던 중에 에러가 발생하였습니다. KeyToken을 분리후 다시 연결하십시오.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
				return ;
			}

			// The session is closed after a successful initialisation.
			m_KeyToken.Close() ;
			MessageBox.Show("KeyToken의 보안칩을 성공적으로 초기화하였습니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Information) ;
		}

		/// <summary>
		/// Checks the current and new PINs and the chip state, calls ChangeUserPIN, and maps its
		/// return code to a message.
		/// </summary>
		private void btnChangePIN_Click(object sender, EventArgs e)
		{
			int iRetVal = 0 ;
			int iCurrentPINLength ;
			int iPINLength ;
			int iConfirmPINLength ;

			iCurrentPINLength = m_KorEncoding.GetByteCount(txtPINCurrent.Text) ;
			iPINLength = m_KorEncoding.GetByteCount(txtPINToBeChanged.Text) ;
			iConfirmPINLength = m_KorEncoding.GetByteCount(txtPINToBeChangedConfirm.Text) ;

			// All three fields must be 8 to 16 encoded bytes. Only the new PIN and its
			// confirmation are compared with each other below.
			if ( iCurrentPINLength < 8 || iCurrentPINLength > 16 || iPINLength < 8 || iPINLength > 16 || iConfirmPINLength < 8 || iConfirmPINLength > 16 )
			{
				MessageBox.Show("비밀번호는 8자이상 16자이하의 문자 또는 숫자이어야 합니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation) ;
				return ;
			}

			if ( string.Compare(txtPINToBeChanged.Text, txtPINToBeChangedConfirm.Text) != 0 )
			{
				MessageBox.Show("변경하실 비밀번호가 서로 다릅니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation) ;
				return ;
			}

			// For bLifeCycle 0 or 3 the chip is not called at all, and the user is told to
			// initialise it first.
			if ( m_KeyToken.bLifeCycle == 0 )
			{
				MessageBox.Show("KeyToken의 보안칩이 초기화되어 있지 않습니다.\r\n\r\n먼저 초기화하십시오.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation) ;
				return ;
			}
			else if ( m_KeyToken.bLifeCycle == 3 )
			{
				MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다.\r\n\r\n먼저 초기화하십시오.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation) ;
				return ;
			}

			this.Cursor = Cursors.WaitCursor ;
			try
			{
				iRetVal = m_KeyToken.ChangeUserPIN(m_KorEncoding.GetBytes(txtPINCurrent.Text), m_KorEncoding.GetBytes(txtPINToBeChanged.Text)) ;
			}
			catch ( Exception ex )
			{
				this.Cursor = Cursors.Default ;
				tmKeyTokenManager.Stop() ;
				MessageBox.Show("KeyToken 비밀번호를 변경하던 중에 아래의 에러가 발생하였습니다. KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n" + ex.Message, "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
				Application.Exit() ;
				return ;
			}
			this.Cursor = Cursors.Default ;

			// Return codes 7 to 10 mean a wrong current PIN, with 4, 3, 2 and then 1 tries left
			// before the chip locks. Code 11 means it has just locked, 12 means it was already
			// locked, and any other code gives a generic error.
			if ( iRetVal != 0 )
			{
				if ( iRetVal == 7 )
				{
					MessageBox.Show("현재의 KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n이후 [4]회 연속으로 잘못 입력하시면,\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n공인인증서들은 더 이상 사용하실 수 없게 됩니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
					// Only the current-PIN field is cleared, so the user can retype it while
					// keeping the new PIN entries.
					txtPINCurrent.Text = "" ;
					txtPINCurrent.Focus() ;
					return ;
				}
				else if ( iRetVal == 8 )
				{
					MessageBox.Show("현재의 KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n이후 [3]회 연속으로 잘못 입력하시면,\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n공인인증서들은 더 이상 사용하실 수 없게 됩니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
					txtPINCurrent.Text = "" ;
					txtPINCurrent.Focus() ;
					return ;
				}
				else if ( iRetVal == 9 )
				{
					MessageBox.Show("현재의 KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n이후 [2]회 연속으로 잘못 입력하시면,\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n공인인증서들은 더 이상 사용하실 수 없게 됩니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
					txtPINCurrent.Text = "" ;
					txtPINCurrent.Focus() ;
					return ;
				}
				else if ( iRetVal == 10 )
				{
					MessageBox.Show("현재의 KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n다음에도 잘못 입력하시면,\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n공인인증서들은 더 이상 사용하실 수 없게 됩니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
					txtPINCurrent.Text = "" ;
					txtPINCurrent.Focus() ;
					return ;
				}
				else if ( iRetVal == 11 )
				{
					MessageBox.Show("현재의 KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\nKeyToken의 보안칩이 잠겼습니다. 보안토큰과 백업영역의\r\n\r\n공인인증서들은 더 이상 사용하실 수 없습니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
					// The session is closed once the chip has locked, so later operations start
					// from a new connection.
					m_KeyToken.Close();
					return ;
				}
				else if ( iRetVal == 12 )
				{
					MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다. 먼저 초기화하십시오.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
					return ;
				}
				else
				{
					MessageBox.Show("KeyToken 비밀번호를 변경하던 중에 에러가 발생하였습니다. KeyToken을 분리후 다시 연결하십시오.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error) ;
					return ;
				}
			}
			else
			{
				// The session is closed before the success message, as it is after initialisation.
				m_KeyToken.Close();
				MessageBox.Show("KeyToken 비밀번호가 성공적으로 변경되었습니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Information) ;
			}
		}
	}
}
