/*
 * Copies the certificate checked in the list that m_iCurrentListView names, from the hard disk, a
 * removable disk or the KeyToken backup area, to a removable disk (rbUSB), the backup area
 * (rbBackup) or a token slot (rbHSM). A backup-area source goes only to a disk or a slot. Disk
 * sources are found through column 2 of the checked row, and backup sources are read with
 * GetBackup. Each token route checks the KeyToken password length and bLifeCycle, makes its token
 * calls and maps return codes 7 to 12 onto one shared set of messages. Slot use is kept in
 * m_arrlstHSM, m_arrlstHSMIndex and m_KeyToken.abCertState.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

namespace KeyTokenManager
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Copies the certificate checked in the active list (KeyToken_HARD, KeyToken_USB or
		/// KeyToken_BACKUP) to the destination chosen by rbUSB, rbBackup or rbHSM. Any other list
		/// value does nothing. Only CheckedItems[0] is used, so at least one item must be checked
		/// in that list. A token call that throws stops the timer and exits the application, while
		/// a non-zero return code is reported and the method returns.
		/// </summary>
		private void btnCopy_Click(object sender, System.EventArgs e)
		{
			// The hard-disk source always uses signCert.der and signPri.key. Unlike the
			// removable-disk branch, it has no RAAdmin variant.
			if ( m_iCurrentListView == KeyToken_HARD )	// 하드 디스크 공인인증서를 복사하고자 하는 경우
			{
				// CheckedItems[0] throws if no row is checked in lvHard. Column 2 holds the
				// certificate's directory, and both file paths are built from it.
				string sSourceDirectory = lvHard.CheckedItems[0].SubItems[2].Text;	// 선택한 공인인증서들이 존재하는 하드 디스크 위치
				string sHardDiskCert = Path.Combine(sSourceDirectory, "signCert.der");
				string sHardDiskPri = Path.Combine(sSourceDirectory, "signPri.key");
				// The directory and both files must exist before any destination is touched. On a
				// miss, the line selection is reset and m_sDriveList cleared, the same cleanup the
				// disk-copy branch does when it finishes.
				if ( !Directory.Exists(sSourceDirectory) ||
					!File.Exists(sHardDiskCert) ||
					!File.Exists(sHardDiskPri) )
				{
					MessageBox.Show("선택한 공인인증서가 하드 디스크에 존재하지 않습니다.",
						"KeyToken Manager", MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					resetLine();
					m_sDriveList = "";
					return;
				}

				if ( rbUSB.Checked == true )
				{
					// Keeps the part of the source path from \NPKI onward and appends it to the
					// drive text in cbDrive. With cbDrive text E: and source D:\NPKI\CA\USER\cn,
					// the target is E:\NPKI\CA\USER\cn. If the path had no \NPKI, IndexOf would
					// return -1 and Substring would throw.
					string sUsbTargetDirectory = cbDrive.Text + sSourceDirectory.Substring(sSourceDirectory.IndexOf("\\NPKI"));
					bool bResult = true;
					// Every file in the source directory is copied, not only the certificate and
					// key pair checked above.
					string[] arrsFileName = Directory.GetFiles(sSourceDirectory);
					foreach ( string s in arrsFileName )
					{
						// Starts as Yes so that a file with no counterpart on the target is copied
						// without asking.
						DialogResult dlg_result = DialogResult.Yes;
						string sFileName = Path.GetFileName(s);
						string sFullName = Path.Combine(sUsbTargetDirectory, sFileName);
						if ( File.Exists(sFullName) == true )
						{
							string sMessage;
							// The comparison only chooses between the "identical file" and "same
							// name" wording. Either way the user is asked before the file is
							// overwritten.
							if ( TwoFilesAreSame(s, sFullName) == true )
								sMessage = "복사될 이동식 디스크에 동일한 '"+sFileName+"' 파일이 존재합니다.\r\n\r\n"
									+"덮어쓰시겠습니까?";
							else
								sMessage = "복사될 이동식 디스크에 같은 이름의 '"+sFileName+"' 파일이 존재합니다.\r\n\r\n"
									+"덮어쓰시겠습니까?";
							// Button2 makes No the default, so pressing Enter keeps the existing
							// file.
							dlg_result = MessageBox.Show(sMessage, "KeyToken Manager",
								MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
						}
						if ( dlg_result == DialogResult.Yes )
						{
							// The target folder is created on the first file that is actually
							// written. If every file is declined, no new folder is made.
							if ( !Directory.Exists(sUsbTargetDirectory) )
								Directory.CreateDirectory(sUsbTargetDirectory);
							// The overwrite flag is needed because an existing target file only
							// reaches this line after the user answered Yes.
							File.Copy(s, sFullName, true);
						}
						else
							bResult = false;
					}
					// Cleanup runs whether or not files were declined. The success box appears
					// only when no overwrite was refused; otherwise nothing is shown.
					resetLine();
					m_sDriveList = "";
					if ( bResult == true )
						MessageBox.Show("공인인증서를 성공적으로 복사하였습니다.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else if ( rbBackup.Checked == true )	// KeyToken 백업영역에 저장할 경우
				{
					// The KeyToken password is measured in bytes of m_KorEncoding, not in
					// characters, and must be 8 to 16 bytes inclusive. A character that encodes to
					// two bytes counts twice toward that range.
					int iByteCount = m_KorEncoding.GetByteCount(txtKeyTokenPW.Text);
					if ( iByteCount < 8 || iByteCount > 16 )
					{
						MessageBox.Show("KeyToken 비밀번호는 8자이상 16자이하의\r\n\r\n문자 또는 숫자이어야 합니다.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					// bLifeCycle 0 and 3 stop here with the not-initialized and locked messages.
					// Every other value goes on to the token calls.
					if ( m_KeyToken.bLifeCycle == 0 )
					{
						MessageBox.Show("KeyToken의 보안칩이 초기화되어 있지 않습니다.\r\n\r\n먼저 초기화하십시오.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
						return;
					}
					if ( m_KeyToken.bLifeCycle == 3 )
					{
						MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다.\r\n\r\n먼저 초기화하십시오.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
						return;
					}
						
					int ret = 0;
					// The existing backup is read only when lvBackup shows entries, so the user
					// can be warned before it is replaced. With an empty list, ret stays 0 and
					// control goes straight to PutBackup.
					if ( lvBackup.Items.Count > 0 )
					{
						Cursor = Cursors.WaitCursor;
						List<byte[]> lstbyteData = null;
						try
						{
							// GetBackup takes the KeyToken password, so a wrong password already
							// comes back here as one of the codes handled after PutBackup.
							ret = m_KeyToken.GetBackup( out lstbyteData, m_KorEncoding.GetBytes(txtKeyTokenPW.Text) );
						}
						catch ( Exception ex )
						{
							Cursor = Cursors.Default;
							// Stopping tmKeyTokenManager first keeps its Tick from running while
							// the modal box pumps messages. Application.Exit only asks the message
							// loops to end, so the return after it is what stops this handler.
							tmKeyTokenManager.Stop();
							MessageBox.Show("KeyToken 백업영역의 공인인증서를 확인하던 중에 아래의 에러가 발생하였습니다."
								+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
								+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							Application.Exit();
							return;
						}
						Cursor = Cursors.Default;
						// A non-zero code from GetBackup skips both the prompt and PutBackup and
						// falls through to the shared code handling below.
						if ( ret == 0 )
						{
							string sMessage;
							// As used here, the backup list holds the certificate bytes at index 1
							// and the key bytes at index 2. A match on either one selects the
							// "same certificate" wording.
							if ( DataFileAreSame(lstbyteData[1], sHardDiskCert) == true || DataFileAreSame(lstbyteData[2], sHardDiskPri) == true )
							{
								sMessage = "백업영역에 동일한 공인인증서가 존재합니다.\r\n\r\n"
									+"덮어쓰시겠습니까?";
							}
							else
							{
								sMessage = "백업영역에 다른 공인인증서가 존재합니다.\r\n\r\n"
									+"덮어쓰시겠습니까?";
							}
							// No returns with the backup area unchanged. Yes clears the area
							// before the new data is written, and a non-zero ClearBackup code
							// skips PutBackup.
							DialogResult dlg_result = MessageBox.Show(sMessage, "KeyToken Manager",
								MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
							if ( dlg_result == DialogResult.Yes )
							{
								Cursor = Cursors.WaitCursor;
								try
								{
									ret = m_KeyToken.ClearBackup(m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
								}
								catch ( Exception ex )
								{
									Cursor = Cursors.Default;
									tmKeyTokenManager.Stop();
									MessageBox.Show("KeyToken 백업영역의 기존 공인인증서를 삭제하던 중에 아래의 에러가 발생하였습니다."
										+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
										+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
										MessageBoxIcon.Error);
									Application.Exit();
									return;
								}
								Cursor = Cursors.Default;
							}
							else
								return;
						}
					}
					if ( ret == 0 )
					{
						Cursor = Cursors.WaitCursor;
						// PutBackup receives four entries in this order: a comma-separated
						// description, the directory name, the certificate bytes and the key
						// bytes.
						List<byte[]> lstbyteData = new List<byte[]>();
						// The description starts with "-" for an ordinary certificate (the
						// removable-disk branch writes "*" for RAAdmin). It is followed by columns
						// 3 to 6 of the checked row, each ending in a comma.
						string s = "-,"+lvHard.CheckedItems[0].SubItems[3].Text+","+lvHard.CheckedItems[0].SubItems[4].Text
							+","+lvHard.CheckedItems[0].SubItems[5].Text+","+lvHard.CheckedItems[0].SubItems[6].Text+",";
						lstbyteData.Add(m_KorEncoding.GetBytes(s));
						// Adding 6 skips the five characters of \NPKI and the separator after
						// them. For D:\NPKI\CA\USER\cn, IndexOf gives 2, the substring starts at
						// 8, and the stored name is CA\USER\cn.
						string sDirName = sSourceDirectory.Substring(sSourceDirectory.IndexOf("\\NPKI")+6);
						lstbyteData.Add(m_KorEncoding.GetBytes(sDirName));
						// Each file is read into a buffer sized to the stream's Length with a
						// single Read call. A zero-length file still adds an empty array, so the
						// list keeps four entries.
						using ( FileStream fs = new FileStream(sHardDiskCert, FileMode.Open, FileAccess.Read) )
						{
							byte[] byteData = new byte[fs.Length];
							fs.Read(byteData, 0, (int) fs.Length);
							lstbyteData.Add(byteData);
						}
						using ( FileStream fs = new FileStream(sHardDiskPri, FileMode.Open, FileAccess.Read) )
						{
							byte[] byteData = new byte[fs.Length];
							fs.Read(byteData, 0, (int) fs.Length);
							lstbyteData.Add(byteData);
						}
						try
						{
							ret = m_KeyToken.PutBackup(lstbyteData, m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
						}
						catch ( Exception ex )
						{
							Cursor = Cursors.Default;
							tmKeyTokenManager.Stop();
							MessageBox.Show("KeyToken 백업영역에 공인인증서를 저장하던 중에 아래의 에러가 발생하였습니다."
								+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
								+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							Application.Exit();
							return;
						}
						Cursor = Cursors.Default;
					}

					// Codes 7, 8, 9 and 10 each report a wrong KeyToken password, naming 4, 3, 2
					// and then one more failure before the chip locks, and clear and refocus the
					// password box. Code 11 reports the chip has just locked, and code 12 that it
					// is locked. Any other code gets a generic message. Here the code may come
					// from GetBackup, ClearBackup or PutBackup, and every case returns before
					// resetLine.
					if ( ret != 0 )
					{
						if ( ret == 7 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [4]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 8 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [3]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 9 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [2]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 10 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"다음에도 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 11 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"KeyToken의 보안칩이 잠겼습니다. 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							// Only this case closes m_KeyToken; the other codes leave the token
							// connection open.
							m_KeyToken.Close();
							return;
						}
						else if ( ret == 12 )
						{
							MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다. 먼저 초기화하십시오.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}
						MessageBox.Show("KeyToken 백업영역에 공인인증서를 저장하던 중에 에러가 발생하였습니다."
							+" KeyToken을 분리후 다시 연결하십시오.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// On success the selection is reset and the token is closed before the
					// confirmation box. Unlike the disk-copy branch, m_sDriveList is left as it
					// is.
					resetLine();
					m_KeyToken.Close();
					MessageBox.Show("공인인증서를 성공적으로 복사하였습니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else if ( rbHSM.Checked == true )	// 보안토큰에 저장할 경우
				{
					// A certificate password is required because the private key file is decrypted
					// below. An empty box gives a byte count of 0.
					if ( m_KorEncoding.GetByteCount(txtCertPW.Text) <= 0 )
					{
						MessageBox.Show("먼저 공인인증서 비밀번호를 입력하십시오.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
						return;
					}

					int iByteCount = m_KorEncoding.GetByteCount(txtKeyTokenPW.Text);
					if ( iByteCount < 8 || iByteCount > 16 )
					{
						MessageBox.Show("KeyToken 비밀번호는 8자이상 16자이하의\r\n\r\n문자 또는 숫자이어야 합니다.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					if ( m_KeyToken.bLifeCycle == 0 )
					{
						MessageBox.Show("KeyToken의 보안칩이 초기화되어 있지 않습니다.\r\n\r\n먼저 초기화하십시오.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
						return;
					}
					if ( m_KeyToken.bLifeCycle == 3 )
					{
						MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다.\r\n\r\n먼저 초기화하십시오.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
						return;
					}

					// The key is decrypted before the token is inspected or changed. A bad file or
					// a wrong certificate password therefore returns before any slot is cleared.
					int ret = 0;
					byte[] pri_data = null;
					using ( FileStream fs = new FileStream(sHardDiskPri, FileMode.Open, FileAccess.Read) )
					{
						byte[]	pri_encd_data = new byte[fs.Length];
						fs.Read(pri_encd_data, 0, (int) fs.Length);
						// LoadData parses the encrypted key file, and any non-zero result is
						// reported as a damaged certificate.
						ASN1Tree	asn1_tree = new ASN1Tree();
						ret = asn1_tree.LoadData(pri_encd_data);
						if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
						// On success, pri_data receives the decrypted key bytes, which asn1_tree2
						// parses later in the store step.
						ret = asn1_tree.GetDecryptedData(out pri_data, txtCertPW.Text);
						// ERR_PASSWORD from GetDecryptedData is a wrong certificate password; any
						// other non-zero code is treated as a damaged certificate.
						if ( ret == ASN1Tree.ERR_PASSWORD )
						{
							MessageBox.Show("공인인증서 비밀번호를 잘못 입력하셨습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtCertPW.Text = "";
							txtCertPW.Focus();
							return;
						}
						else if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
					}

					// Set to 0 explicitly so the store step runs when no duplicate is found.
					ret = 0;
					int j;
					// Finds the first token entry that DataFileAreSame reports equal to
					// signCert.der. When none match, j ends equal to Count.
					for ( j = 0; j < m_arrlstHSM.Count; j++ )
					{
						if ( DataFileAreSame((byte[]) m_arrlstHSM[j], sHardDiskCert) == true )
							break;
					}
					// With an empty list the loop never runs and j is 0, which also equals Count,
					// so both tests agree that there is no match.
					if ( m_arrlstHSM.Count > 0 && j != m_arrlstHSM.Count )
					{
						DialogResult dlg_result = MessageBox.Show("보안토큰에 동일한 공인인증서가 존재합니다.\r\n\r\n"
							+"덮어쓰시겠습니까?", "KeyToken Manager",
							MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
						if ( dlg_result == DialogResult.Yes )
						{
							// m_arrlstHSM and m_arrlstHSMIndex are parallel lists, so the same j
							// is removed from both once ClearCert has cleared the slot. The slot
							// number is read first because it is still needed after the removal.
							int index = (int) m_arrlstHSMIndex[j];
							Cursor = Cursors.WaitCursor;
							try
							{
								// ClearCert receives the slot number taken from m_arrlstHSMIndex,
								// not the list position j.
								ret = m_KeyToken.ClearCert(index, m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
							}
							catch ( Exception ex )
							{
								Cursor = Cursors.Default;
								tmKeyTokenManager.Stop();
								MessageBox.Show("KeyToken 보안토큰의 기존 공인인증서를 삭제하던 중에 아래의 에러가 발생하였습니다."
									+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
									+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
									MessageBoxIcon.Error);
								Application.Exit();
								return;
							}
							Cursor = Cursors.Default;
							// The lists and abCertState are updated only when the token reports
							// success. A non-zero code skips PutCert and goes to the code handling
							// below.
							if ( ret == 0 )
							{
								m_arrlstHSM.RemoveAt(j);
								m_arrlstHSMIndex.RemoveAt(j);
								// Marking the slot 0 makes it available to the free-slot scan
								// below, so the replacement can land in the slot just cleared. For
								// abCertState {1,1,1,0} with slot 1 cleared, the array becomes
								// {1,0,1,0} and the scan picks 1.
								m_KeyToken.abCertState[index] = 0;
							}
						}
						else
							return;
					}

					if ( ret == 0 )
					{
						// A quick capacity test: as many listed certificates as there are slots
						// means there is no room.
						if ( m_arrlstHSM.Count >= m_KeyToken.abCertState.Length )
						{
							MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장할 공간이 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}

						byte[] der_data = null;
						List<byte[]> cert_der = null;
						// der_data keeps the whole certificate file. It is passed to PutCert
						// together with the parts that GetSignCertDerData extracts into cert_der.
						using ( FileStream fs = new FileStream(sHardDiskCert, FileMode.Open, FileAccess.Read) )
						{
							der_data = new byte[fs.Length];
							fs.Read(der_data, 0, (int) fs.Length);
							ASN1Tree	asn1_tree = new ASN1Tree();
							ret = asn1_tree.LoadData(der_data);
							if ( ret != 0 )
							{
								MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
									"KeyToken Manager", MessageBoxButtons.OK,
									MessageBoxIcon.Warning);
								return;
							}
							ret = asn1_tree.GetSignCertDerData(out cert_der);
							if ( ret != 0 )
							{
								MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
									"KeyToken Manager", MessageBoxButtons.OK,
									MessageBoxIcon.Warning);
								return;
							}
						}
						// A second tree parses the decrypted key from pri_data. GetSignPriKeyData
						// then returns the key parts as a list for PutCert.
						ASN1Tree	asn1_tree2 = new ASN1Tree();
						ret = asn1_tree2.LoadData(pri_data);
						if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
						List<byte[]> pri_key = null;
						ret = asn1_tree2.GetSignPriKeyData(out pri_key);
						if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
	
						// Picks the lowest slot whose abCertState is 0; for {1,0,0}, i is 1. If no
						// entry is 0, i ends equal to Length and the store is refused.
						int i;
						for ( i = 0; i < m_KeyToken.abCertState.Length; i++ )
						{
							if ( m_KeyToken.abCertState[i] == 0 )
								break;
						}
						if ( i == m_KeyToken.abCertState.Length )
						{
							MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장할 공간이 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}

						Cursor = Cursors.WaitCursor;
						try
						{
							// Stores the certificate in slot i under the KeyToken password. The
							// return code goes through the same 7 to 12 mapping as the backup
							// route.
							ret = m_KeyToken.PutCert(der_data, cert_der, pri_key, i, m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
						}
						catch ( Exception ex )
						{
							Cursor = Cursors.Default;
							tmKeyTokenManager.Stop();
							MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장하던 중에 아래의 에러가 발생하였습니다."
								+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
								+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							Application.Exit();
							return;
						}
						Cursor = Cursors.Default;
					}

					// Same code mapping as the backup route. Here the code comes from ClearCert or
					// PutCert.
					if ( ret != 0 )
					{
						if ( ret == 7 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [4]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 8 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [3]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 9 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [2]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 10 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"다음에도 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 11 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"KeyToken의 보안칩이 잠겼습니다. 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							m_KeyToken.Close();
							return;
						}
						else if ( ret == 12 )
						{
							MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다. 먼저 초기화하십시오.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}
						MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장하던 중에 에러가 발생하였습니다."
							+" KeyToken을 분리후 다시 연결하십시오.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// On success the selection is reset and the token is closed before the
					// confirmation box.
					resetLine();
					m_KeyToken.Close();
					MessageBox.Show("공인인증서를 성공적으로 복사하였습니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			else if ( m_iCurrentListView == KeyToken_USB )	// 이동식 디스크 공인인증서를 복사하고자 하는 경우
			{
				// Column 2 of the checked removable-disk row gives the source directory.
				// CheckedItems[0] requires a checked row in lvUSB.
				string sSourceDirectory = lvUSB.CheckedItems[0].SubItems[2].Text;
				string sUsbCert;
				string sUsbPri;
				// A path containing RAAdmin selects cert0.der and decdSignPri0.key instead of
				// signCert.der and signPri.key. The same IndexOf test is repeated wherever the
				// branch must tell the two kinds apart.
				if ( sSourceDirectory.IndexOf("RAAdmin") >= 0 )	// 가져오려는 공인인증서가 RAAdmin 공인인증서이면
				{
					sUsbCert = Path.Combine(sSourceDirectory, "cert0.der");
					sUsbPri = Path.Combine(sSourceDirectory, "decdSignPri0.key");
				}
				else	// 일반 공인인증서이면
				{
					sUsbCert = Path.Combine(sSourceDirectory, "signCert.der");
					sUsbPri = Path.Combine(sSourceDirectory, "signPri.key");
				}
				if ( !Directory.Exists(sSourceDirectory) ||
					!File.Exists(sUsbCert) ||
					!File.Exists(sUsbPri) )
				{
					MessageBox.Show("선택한 공인인증서가 이동식 디스크에 존재하지 않습니다.",
						"KeyToken Manager", MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					resetLine();
					m_sDriveList = "";
					return;
				}

				if ( rbUSB.Checked == true )
				{
					string sUsbTargetDirectory;
					// RAAdmin paths are rebased from \login onward and others from \NPKI onward.
					// The chosen marker must occur in the path, or Substring throws.
					if ( sSourceDirectory.IndexOf("RAAdmin") >= 0 )	// 가져오려는 공인인증서가 RAAdmin 공인인증서이면
						sUsbTargetDirectory = cbDrive.Text + sSourceDirectory.Substring(sSourceDirectory.IndexOf("\\login"));
					else
						sUsbTargetDirectory = cbDrive.Text + sSourceDirectory.Substring(sSourceDirectory.IndexOf("\\NPKI"));
					bool bResult = true;
					string[] arrsFileName = Directory.GetFiles(sSourceDirectory);
					// Same per-file loop as the hard-disk branch: every file in the directory is
					// copied, conflicts default to No, and the folder is created only on the first
					// write.
					foreach ( string s in arrsFileName )
					{
						DialogResult dlg_result = DialogResult.Yes;
						string sFileName = Path.GetFileName(s);
						string sFullName = Path.Combine(sUsbTargetDirectory, sFileName);
						if ( File.Exists(sFullName) == true )
						{
							string sMessage;
							if ( TwoFilesAreSame(s, sFullName) == true )
								sMessage = "복사될 이동식 디스크에 동일한 '"+sFileName+"' 파일이 존재합니다.\r\n\r\n"
									+"덮어쓰시겠습니까?";
							else
								sMessage = "복사될 이동식 디스크에 같은 이름의 '"+sFileName+"' 파일이 존재합니다.\r\n\r\n"
									+"덮어쓰시겠습니까?";
							dlg_result = MessageBox.Show(sMessage, "KeyToken Manager",
								MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
						}
						if ( dlg_result == DialogResult.Yes )
						{
							if ( !Directory.Exists(sUsbTargetDirectory) )
								Directory.CreateDirectory(sUsbTargetDirectory);
							File.Copy(s, sFullName, true);
						}
						else
							bResult = false;
					}
					resetLine();
					m_sDriveList = "";
					if ( bResult == true )
						MessageBox.Show("공인인증서를 성공적으로 복사하였습니다.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else if ( rbBackup.Checked == true )	// KeyToken 백업영역에 저장할 경우
				{
					// Same KeyToken password byte-range and bLifeCycle checks as the other token
					// routes.
					int iByteCount = m_KorEncoding.GetByteCount(txtKeyTokenPW.Text);
					if ( iByteCount < 8 || iByteCount > 16 )
					{
						MessageBox.Show("KeyToken 비밀번호는 8자이상 16자이하의\r\n\r\n문자 또는 숫자이어야 합니다.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					if ( m_KeyToken.bLifeCycle == 0 )
					{
						MessageBox.Show("KeyToken의 보안칩이 초기화되어 있지 않습니다.\r\n\r\n먼저 초기화하십시오.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
						return;
					}
					if ( m_KeyToken.bLifeCycle == 3 )
					{
						MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다.\r\n\r\n먼저 초기화하십시오.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
						return;
					}

					int ret = 0;
					// Same read, compare and clear sequence as the hard-disk backup route, here
					// comparing against sUsbCert and sUsbPri.
					if ( lvBackup.Items.Count > 0 )
					{
						Cursor = Cursors.WaitCursor;
						List<byte[]> lstbyteData = null;
						try
						{
							ret = m_KeyToken.GetBackup(out lstbyteData, m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
						}
						catch ( Exception ex )
						{
							Cursor = Cursors.Default;
							tmKeyTokenManager.Stop();
							MessageBox.Show("KeyToken 백업영역의 공인인증서를 확인하던 중에 아래의 에러가 발생하였습니다."
								+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
								+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							Application.Exit();
							return;
						}
						Cursor = Cursors.Default;
						if ( ret == 0 )
						{
							string sMessage;
							if ( DataFileAreSame(lstbyteData[1], sUsbCert) == true || DataFileAreSame(lstbyteData[2], sUsbPri) == true )
							{
								sMessage = "백업영역에 동일한 공인인증서가 존재합니다.\r\n\r\n"
									+"덮어쓰시겠습니까?";
							}
							else
							{
								sMessage = "백업영역에 다른 공인인증서가 존재합니다.\r\n\r\n"
									+"덮어쓰시겠습니까?";
							}
							DialogResult dlg_result = MessageBox.Show(sMessage, "KeyToken Manager",
								MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
							if ( dlg_result == DialogResult.Yes )
							{
								Cursor = Cursors.WaitCursor;
								try
								{
									ret = m_KeyToken.ClearBackup(m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
								}
								catch ( Exception ex )
								{
									Cursor = Cursors.Default;
									tmKeyTokenManager.Stop();
									MessageBox.Show("KeyToken 백업영역의 기존 공인인증서를 삭제하던 중에 아래의 에러가 발생하였습니다."
										+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
										+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
										MessageBoxIcon.Error);
									Application.Exit();
									return;
								}
								Cursor = Cursors.Default;
							}
							else
								return;
						}
					}
					if ( ret == 0 )
					{
						Cursor = Cursors.WaitCursor;
						List<byte[]> lstbyteData = new List<byte[]>();
						string s;
						// The first field marks the kind: "*" for RAAdmin and "-" otherwise. The
						// backup-source branch later tests column 6 of lvBackup for "*".
						if ( sSourceDirectory.IndexOf("RAAdmin") >= 0 )	// 가져오려는 공인인증서가 RAAdmin 공인인증서이면
							s = "*,"+lvUSB.CheckedItems[0].SubItems[3].Text+","+lvUSB.CheckedItems[0].SubItems[4].Text
								+","+lvUSB.CheckedItems[0].SubItems[5].Text+","+lvUSB.CheckedItems[0].SubItems[6].Text+",";
						else	// 일반 공인인증서인 경우
							s = "-,"+lvUSB.CheckedItems[0].SubItems[3].Text+","+lvUSB.CheckedItems[0].SubItems[4].Text
								+","+lvUSB.CheckedItems[0].SubItems[5].Text+","+lvUSB.CheckedItems[0].SubItems[6].Text+",";
						lstbyteData.Add(m_KorEncoding.GetBytes(s));
						string sDirName;
						// RAAdmin backups store the fixed name RAAdmin rather than a path
						// fragment. The backup-to-disk route later places "*" entries under
						// \login\.
						if ( sSourceDirectory.IndexOf("RAAdmin") >= 0 )	// 가져오려는 공인인증서가 RAAdmin 공인인증서이면
							sDirName = "RAAdmin";
						else
							sDirName = sSourceDirectory.Substring(sSourceDirectory.IndexOf("\\NPKI")+6);
						lstbyteData.Add(m_KorEncoding.GetBytes(sDirName));
						using ( FileStream fs = new FileStream(sUsbCert, FileMode.Open, FileAccess.Read) )
						{
							byte[] byteData = new byte[fs.Length];
							fs.Read(byteData, 0, (int) fs.Length);
							lstbyteData.Add(byteData);
						}
						using ( FileStream fs = new FileStream(sUsbPri, FileMode.Open, FileAccess.Read) )
						{
							byte[] byteData = new byte[fs.Length];
							fs.Read(byteData, 0, (int) fs.Length);
							lstbyteData.Add(byteData);
						}
						try
						{
							ret = m_KeyToken.PutBackup(lstbyteData, m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
						}
						catch ( Exception ex )
						{
							Cursor = Cursors.Default;
							tmKeyTokenManager.Stop();
							MessageBox.Show("KeyToken 백업영역에 공인인증서를 저장하던 중에 아래의 에러가 발생하였습니다."
								+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
								+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							Application.Exit();
							return;
						}
						Cursor = Cursors.Default;
					}

					if ( ret != 0 )
					{
						if ( ret == 7 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [4]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 8 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [3]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 9 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [2]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 10 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"다음에도 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 11 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"KeyToken의 보안칩이 잠겼습니다. 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							m_KeyToken.Close();
							return;
						}
						else if ( ret == 12 )
						{
							MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다. 먼저 초기화하십시오.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}
						MessageBox.Show("KeyToken 백업영역에 공인인증서를 저장하던 중에 에러가 발생하였습니다."
							+" KeyToken을 분리후 다시 연결하십시오.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					resetLine();
					m_KeyToken.Close();
					MessageBox.Show("공인인증서를 성공적으로 복사하였습니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else if ( rbHSM.Checked == true )	// 보안토큰에 저장할 경우
				{
					// RAAdmin certificates skip the certificate-password check because their key
					// file is used without decryption.
					if ( sSourceDirectory.IndexOf("RAAdmin") < 0 )	// 가져오려는 공인인증서가 RAAdmin 공인인증서가 아니면
					{
						if ( m_KorEncoding.GetByteCount(txtCertPW.Text) <= 0 )
						{
							MessageBox.Show("먼저 공인인증서 비밀번호를 입력하십시오.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
					}

					int iByteCount = m_KorEncoding.GetByteCount(txtKeyTokenPW.Text);
					if ( iByteCount < 8 || iByteCount > 16 )
					{
						MessageBox.Show("KeyToken 비밀번호는 8자이상 16자이하의\r\n\r\n문자 또는 숫자이어야 합니다.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					if ( m_KeyToken.bLifeCycle == 0 )
					{
						MessageBox.Show("KeyToken의 보안칩이 초기화되어 있지 않습니다.\r\n\r\n먼저 초기화하십시오.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
						return;
					}
					if ( m_KeyToken.bLifeCycle == 3 )
					{
						MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다.\r\n\r\n먼저 초기화하십시오.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
						return;
					}

					int ret = 0;
					byte[] pri_data = null;
					using ( FileStream fs = new FileStream(sUsbPri, FileMode.Open, FileAccess.Read) )
					{
						// The RAAdmin key file is taken into pri_data as it is. Ordinary keys are
						// parsed and decrypted with the certificate password, as in the hard-disk
						// branch.
						if ( sSourceDirectory.IndexOf("RAAdmin") >= 0 )	// 가져오려는 공인인증서가 RAAdmin 공인인증서이면
						{
							pri_data = new byte[fs.Length];
							fs.Read(pri_data, 0, (int) fs.Length);
						}
						else
						{
							byte[]	pri_encd_data = new byte[fs.Length];
							fs.Read(pri_encd_data, 0, (int) fs.Length);
							ASN1Tree	asn1_tree = new ASN1Tree();
							ret = asn1_tree.LoadData(pri_encd_data);
							if ( ret != 0 )
							{
								MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
									"KeyToken Manager", MessageBoxButtons.OK,
									MessageBoxIcon.Warning);
								return;
							}
							ret = asn1_tree.GetDecryptedData(out pri_data, txtCertPW.Text);
							if ( ret == ASN1Tree.ERR_PASSWORD )
							{
								MessageBox.Show("공인인증서 비밀번호를 잘못 입력하셨습니다.",
									"KeyToken Manager", MessageBoxButtons.OK,
									MessageBoxIcon.Error);
								txtCertPW.Text = "";
								txtCertPW.Focus();
								return;
							}
							else if ( ret != 0 )
							{
								MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
									"KeyToken Manager", MessageBoxButtons.OK,
									MessageBoxIcon.Warning);
								return;
							}
						}
					}

					ret = 0;
					int j;
					for ( j = 0; j < m_arrlstHSM.Count; j++ )
					{
						// The duplicate search compares token entries with the removable-disk
						// certificate file, either cert0.der or signCert.der.
						if ( DataFileAreSame((byte[]) m_arrlstHSM[j], sUsbCert) == true )
							break;
					}
					if ( m_arrlstHSM.Count > 0 && j != m_arrlstHSM.Count )
					{
						DialogResult dlg_result = MessageBox.Show("보안토큰에 동일한 공인인증서가 존재합니다.\r\n\r\n"
							+"덮어쓰시겠습니까?", "KeyToken Manager",
							MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
						if ( dlg_result == DialogResult.Yes )
						{
							int index = (int) m_arrlstHSMIndex[j];
							Cursor = Cursors.WaitCursor;
							try
							{
								ret = m_KeyToken.ClearCert(index, m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
							}
							catch ( Exception ex )
							{
								Cursor = Cursors.Default;
								tmKeyTokenManager.Stop();
								MessageBox.Show("KeyToken 보안토큰의 기존 공인인증서를 삭제하던 중에 아래의 에러가 발생하였습니다."
									+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
									+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
									MessageBoxIcon.Error);
								Application.Exit();
								return;
							}
							Cursor = Cursors.Default;
							if ( ret == 0 )
							{
								m_arrlstHSM.RemoveAt(j);
								m_arrlstHSMIndex.RemoveAt(j);
								m_KeyToken.abCertState[index] = 0;
							}
						}
						else
							return;
					}

					// The store step is the same as in the hard-disk branch, with the certificate
					// read from sUsbCert.
					if ( ret == 0 )
					{
						if ( m_arrlstHSM.Count >= m_KeyToken.abCertState.Length )
						{
							MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장할 공간이 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}

						byte[] der_data = null;
						List<byte[]> cert_der = null;
						using ( FileStream fs = new FileStream(sUsbCert, FileMode.Open, FileAccess.Read) )
						{
							der_data = new byte[fs.Length];
							fs.Read(der_data, 0, (int) fs.Length);
							ASN1Tree	asn1_tree = new ASN1Tree();
							ret = asn1_tree.LoadData(der_data);
							if ( ret != 0 )
							{
								MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
									"KeyToken Manager", MessageBoxButtons.OK,
									MessageBoxIcon.Warning);
								return;
							}
							ret = asn1_tree.GetSignCertDerData(out cert_der);
							if ( ret != 0 )
							{
								MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
									"KeyToken Manager", MessageBoxButtons.OK,
									MessageBoxIcon.Warning);
								return;
							}
						}
						ASN1Tree	asn1_tree2 = new ASN1Tree();
						ret = asn1_tree2.LoadData(pri_data);
						if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
						List<byte[]> pri_key = null;
						ret = asn1_tree2.GetSignPriKeyData(out pri_key);
						if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
	
						int i;
						for ( i = 0; i < m_KeyToken.abCertState.Length; i++ )
						{
							if ( m_KeyToken.abCertState[i] == 0 )
								break;
						}
						if ( i == m_KeyToken.abCertState.Length )
						{
							MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장할 공간이 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}

						Cursor = Cursors.WaitCursor;
						try
						{
							ret = m_KeyToken.PutCert(der_data, cert_der, pri_key, i, m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
						}
						catch ( Exception ex )
						{
							Cursor = Cursors.Default;
							tmKeyTokenManager.Stop();
							MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장하던 중에 아래의 에러가 발생하였습니다."
								+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
								+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							Application.Exit();
							return;
						}
						Cursor = Cursors.Default;
					}

					if ( ret != 0 )
					{
						if ( ret == 7 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [4]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 8 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [3]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 9 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [2]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 10 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"다음에도 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 11 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"KeyToken의 보안칩이 잠겼습니다. 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							m_KeyToken.Close();
							return;
						}
						else if ( ret == 12 )
						{
							MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다. 먼저 초기화하십시오.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}
						MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장하던 중에 에러가 발생하였습니다."
							+" KeyToken을 분리후 다시 연결하십시오.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					resetLine();
					m_KeyToken.Close();
					MessageBox.Show("공인인증서를 성공적으로 복사하였습니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			else if ( m_iCurrentListView == KeyToken_BACKUP )	// KeyToken 백업영역 공인인증서를 복사하고자 하는 경우
			{
				// For a backup source, the certificate password is required only when the
				// destination is a token slot and the row is not marked "*". Copying to a
				// removable disk never decrypts anything.
				if ( rbHSM.Checked == true )	// 보안토큰에 저장할 경우
				{
					// string.Compare without options is case-sensitive and culture-sensitive. Any
					// text other than exactly "*" is treated as an ordinary certificate.
					if ( string.Compare(lvBackup.CheckedItems[0].SubItems[6].Text, "*") != 0 )	// RAAdmin 공인인증서가 아니면
					{
						if ( m_KorEncoding.GetByteCount(txtCertPW.Text) <= 0 )
						{
							MessageBox.Show("먼저 공인인증서 비밀번호를 입력하십시오.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
					}
				}

				// Unlike the disk sources, these checks run for every destination, because reading
				// the backup area itself needs the KeyToken password.
				int iByteCount = m_KorEncoding.GetByteCount(txtKeyTokenPW.Text);
				if ( iByteCount < 8 || iByteCount > 16 )
				{
					MessageBox.Show("KeyToken 비밀번호는 8자이상 16자이하의\r\n\r\n문자 또는 숫자이어야 합니다.", "KeyToken Manager",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				if ( m_KeyToken.bLifeCycle == 0 )
				{
					MessageBox.Show("KeyToken의 보안칩이 초기화되어 있지 않습니다.\r\n\r\n먼저 초기화하십시오.",
						"KeyToken Manager", MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return;
				}
				if ( m_KeyToken.bLifeCycle == 3 )
				{
					MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다.\r\n\r\n먼저 초기화하십시오.",
						"KeyToken Manager", MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return;
				}

				// The backup is read once, before the destination is examined, and both the disk
				// route and the slot route work from this one list.
				Cursor = Cursors.WaitCursor;
				int ret = 0;
				List<byte[]>	lstbyteData = null;
				try
				{
					ret = m_KeyToken.GetBackup(out lstbyteData, m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
				}
				catch ( Exception ex )
				{
					Cursor = Cursors.Default;
					tmKeyTokenManager.Stop();
					MessageBox.Show("KeyToken 백업영역의 공인인증서를 읽어오던 중에 아래의 에러가 발생하였습니다."
						+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
						+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					Application.Exit();
					return;
				}
				Cursor = Cursors.Default;
				// Read failures go through the same 7 to 12 mapping. Every one of these paths
				// returns, so the code below only runs after GetBackup returned 0.
				if ( ret != 0 )
				{
					if ( ret == 7 )
					{
						MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
							+"이후 [4]회 연속으로 잘못 입력하시면,"
							+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
							+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						txtKeyTokenPW.Text = "";
						txtKeyTokenPW.Focus();
						return;
					}
					else if ( ret == 8 )
					{
						MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
							+"이후 [3]회 연속으로 잘못 입력하시면,"
							+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
							+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						txtKeyTokenPW.Text = "";
						txtKeyTokenPW.Focus();
						return;
					}
					else if ( ret == 9 )
					{
						MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
							+"이후 [2]회 연속으로 잘못 입력하시면,"
							+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
							+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						txtKeyTokenPW.Text = "";
						txtKeyTokenPW.Focus();
						return;
					}
					else if ( ret == 10 )
					{
						MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
							+"다음에도 잘못 입력하시면,"
							+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
							+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						txtKeyTokenPW.Text = "";
						txtKeyTokenPW.Focus();
						return;
					}
					else if ( ret == 11 )
					{
						MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
							+"KeyToken의 보안칩이 잠겼습니다. 보안토큰과 백업영역의\r\n\r\n"
							+"공인인증서들은 더 이상 사용하실 수 없습니다.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						m_KeyToken.Close();
						return;
					}
					else if ( ret == 12 )
					{
						MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다. 먼저 초기화하십시오.",
							"KeyToken Manager", MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						return;
					}
					MessageBox.Show("KeyToken 백업영역의 공인인증서를 읽어오던 중에 에러가 발생하였습니다."
						+" KeyToken을 분리후 다시 연결하십시오.", "KeyToken Manager",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				// In this list, index 0 holds the directory name, index 1 the certificate and
				// index 2 the key.
				if ( rbUSB.Checked == true )
				{
					bool bResult = true;
					// bResult records whether every file was written. bWriteFile gates only the
					// current file and is reset before the key file.
					bool bWriteFile = true;
					string sUsbTargetDirectory;
					string sCertFileName;
					if ( string.Compare(lvBackup.CheckedItems[0].SubItems[6].Text, "*") == 0 )	// RAAdmin 공인인증서이면
					{
						// RAAdmin entries go under \login\ on the chosen drive and others under
						// \NPKI\. With cbDrive text E: and stored name CA\USER\cn, the target is
						// E:\NPKI\CA\USER\cn.
						sUsbTargetDirectory = cbDrive.Text + "\\login\\" + m_KorEncoding.GetString(lstbyteData[0]);
						sCertFileName = "cert0.der";
					}
					else
					{
						sUsbTargetDirectory = cbDrive.Text + "\\NPKI\\" + m_KorEncoding.GetString(lstbyteData[0]);
						sCertFileName = "signCert.der";
					}
					// Unlike the disk sources, only the two files held in the backup are written,
					// each with its own overwrite prompt.
					string sFullName = Path.Combine(sUsbTargetDirectory, sCertFileName);
					if ( File.Exists(sFullName) == true )
					{
						string sMessage;
						if ( DataFileAreSame(lstbyteData[1], sFullName) == true )
							sMessage = "복사될 이동식 디스크에 동일한 '"+sCertFileName+"' 파일이 존재합니다.\r\n\r\n"
								+"덮어쓰시겠습니까?";
						else
							sMessage = "복사될 이동식 디스크에 같은 이름의 '"+sCertFileName+"' 파일이 존재합니다.\r\n\r\n"
								+"덮어쓰시겠습니까?";
						DialogResult dlg_result = MessageBox.Show(sMessage, "KeyToken Manager",
							MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
						if ( dlg_result == DialogResult.No )
						{
							bResult = false;
							bWriteFile = false;
						}
					}
					if ( bWriteFile == true )
					{
						if ( !Directory.Exists(sUsbTargetDirectory) )
							Directory.CreateDirectory(sUsbTargetDirectory);
						// File.Create truncates any existing file, so reaching here after a Yes
						// replaces it.
						using ( FileStream fs = File.Create(sFullName) )
						{
							fs.Write(lstbyteData[1], 0, lstbyteData[1].Length);
						}
					}
					bWriteFile = true;
					if ( string.Compare(lvBackup.CheckedItems[0].SubItems[6].Text, "*") == 0 )	// RAAdmin 공인인증서이면
						sCertFileName = "decdSignPri0.key";
					else
						sCertFileName = "signPri.key";
					sFullName = Path.Combine(sUsbTargetDirectory, sCertFileName);
					if ( File.Exists(sFullName) == true )
					{
						string sMessage;
						if ( DataFileAreSame(lstbyteData[2], sFullName) == true )
							sMessage = "복사될 이동식 디스크에 동일한 '"+sCertFileName+"' 파일이 존재합니다.\r\n\r\n"
								+"덮어쓰시겠습니까?";
						else
							sMessage = "복사될 이동식 디스크에 같은 이름의 '"+sCertFileName+"' 파일이 존재합니다.\r\n\r\n"
								+"덮어쓰시겠습니까?";
						DialogResult dlg_result = MessageBox.Show(sMessage, "KeyToken Manager",
							MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
						if ( dlg_result == DialogResult.No )
						{
							bResult = false;
							bWriteFile = false;
						}
					}
					if ( bWriteFile == true )
					{
						// The directory test is repeated because the certificate file may have
						// been declined, leaving the folder uncreated.
						if ( !Directory.Exists(sUsbTargetDirectory) )
							Directory.CreateDirectory(sUsbTargetDirectory);
						using ( FileStream fs = File.Create(sFullName) )
						{
							fs.Write(lstbyteData[2], 0, lstbyteData[2].Length);
						}
					}

					// As in the disk-copy branches, cleanup runs either way. The success box
					// appears only if neither file was declined.
					resetLine();
					m_sDriveList = "";
					if ( bResult == true )
						MessageBox.Show("공인인증서를 성공적으로 복사하였습니다.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else if ( rbHSM.Checked == true )	// 보안토큰에 저장할 경우
				{
					// For "*" rows the stored key bytes are copied into a new array and used
					// undecrypted. Other rows decrypt lstbyteData[2] with the certificate
					// password.
					byte[] pri_data;
					if ( string.Compare(lvBackup.CheckedItems[0].SubItems[6].Text, "*") == 0 )	// RAAdmin 공인인증서이면
					{
						pri_data = new byte[lstbyteData[2].Length];
						Buffer.BlockCopy(lstbyteData[2], 0, pri_data, 0, lstbyteData[2].Length);
					}
					else
					{
						ASN1Tree	asn1_tree = new ASN1Tree();
						ret = asn1_tree.LoadData(lstbyteData[2]);
						if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
						ret = asn1_tree.GetDecryptedData(out pri_data, txtCertPW.Text);
						if ( ret == ASN1Tree.ERR_PASSWORD )
						{
							MessageBox.Show("공인인증서 비밀번호를 잘못 입력하셨습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtCertPW.Text = "";
							txtCertPW.Focus();
							return;
						}
						else if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
					}

					ret = 0;
					int j;
					for ( j = 0; j < m_arrlstHSM.Count; j++ )
					{
						// Here the duplicate test compares two byte arrays, the token entry and
						// the backup certificate, because there is no source file.
						if ( TwoDataAreSame((byte[]) m_arrlstHSM[j], lstbyteData[1]) == true )
							break;
					}
					// Yes clears the matching slot before the store step. No returns with the
					// token unchanged.
					if ( m_arrlstHSM.Count > 0 && j != m_arrlstHSM.Count )
					{
						DialogResult dlg_result = MessageBox.Show("보안토큰에 동일한 공인인증서가 존재합니다.\r\n\r\n"
							+"덮어쓰시겠습니까?", "KeyToken Manager",
							MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
						if ( dlg_result == DialogResult.Yes )
						{
							int index = (int) m_arrlstHSMIndex[j];
							Cursor = Cursors.WaitCursor;
							try
							{
								ret = m_KeyToken.ClearCert(index, m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
							}
							catch ( Exception ex )
							{
								Cursor = Cursors.Default;
								tmKeyTokenManager.Stop();
								MessageBox.Show("KeyToken 보안토큰의 기존 공인인증서를 삭제하던 중에 아래의 에러가 발생하였습니다."
									+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
									+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
									MessageBoxIcon.Error);
								Application.Exit();
								return;
							}
							Cursor = Cursors.Default;
							if ( ret == 0 )
							{
								m_arrlstHSM.RemoveAt(j);
								m_arrlstHSMIndex.RemoveAt(j);
								m_KeyToken.abCertState[index] = 0;
							}
						}
						else
							return;
					}

					if ( ret == 0 )
					{
						if ( m_arrlstHSM.Count >= m_KeyToken.abCertState.Length )
						{
							MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장할 공간이 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}

						// The certificate is parsed from the backup bytes, which are also passed
						// whole to PutCert in place of a file read.
						ASN1Tree	asn1_tree = new ASN1Tree();
						ret = asn1_tree.LoadData(lstbyteData[1]);
						if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
						List<byte[]> cert_der = null;
						ret = asn1_tree.GetSignCertDerData(out cert_der);
						if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
						ASN1Tree	asn1_tree2 = new ASN1Tree();
						ret = asn1_tree2.LoadData(pri_data);
						if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}
						List<byte[]> pri_key = null;
						ret = asn1_tree2.GetSignPriKeyData(out pri_key);
						if ( ret != 0 )
						{
							MessageBox.Show("선택한 공인인증서의 내부에 오류가 있습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
							return;
						}

						int i;
						// Same lowest-free-slot scan as in the disk branches.
						for ( i = 0; i < m_KeyToken.abCertState.Length; i++ )
						{
							if ( m_KeyToken.abCertState[i] == 0 )
								break;
						}
						if ( i == m_KeyToken.abCertState.Length )
						{
							MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장할 공간이 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}

						Cursor = Cursors.WaitCursor;
						try
						{
							ret = m_KeyToken.PutCert(lstbyteData[1], cert_der, pri_key, i, m_KorEncoding.GetBytes(txtKeyTokenPW.Text));
						}
						catch ( Exception ex )
						{
							Cursor = Cursors.Default;
							tmKeyTokenManager.Stop();
							MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장하던 중에 아래의 에러가 발생하였습니다."
								+" KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n"
								+ex.Message, "KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							Application.Exit();
							return;
						}
						Cursor = Cursors.Default;
					}

					// Same code mapping as the other token routes, covering ClearCert and PutCert.
					if ( ret != 0 )
					{
						if ( ret == 7 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [4]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 8 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [3]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 9 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"이후 [2]회 연속으로 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 10 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"다음에도 잘못 입력하시면,"
								+"\r\n\r\nKeyToken의 보안칩은 자동으로 잠겨서 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없게 됩니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							txtKeyTokenPW.Text = "";
							txtKeyTokenPW.Focus();
							return;
						}
						else if ( ret == 11 )
						{
							MessageBox.Show("KeyToken 비밀번호를 잘못 입력하셨습니다.\r\n\r\n"
								+"KeyToken의 보안칩이 잠겼습니다. 보안토큰과 백업영역의\r\n\r\n"
								+"공인인증서들은 더 이상 사용하실 수 없습니다.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							m_KeyToken.Close();
							return;
						}
						else if ( ret == 12 )
						{
							MessageBox.Show("KeyToken의 보안칩이 잠겨있습니다. 먼저 초기화하십시오.",
								"KeyToken Manager", MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}
						MessageBox.Show("KeyToken 보안토큰에 공인인증서를 저장하던 중에 에러가 발생하였습니다."
							+" KeyToken을 분리후 다시 연결하십시오.", "KeyToken Manager",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// On success the selection is reset and the token is closed before the
					// confirmation box, as in the other token routes.
					resetLine();
					m_KeyToken.Close();
					MessageBox.Show("공인인증서를 성공적으로 복사하였습니다.", "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}
	}
}
