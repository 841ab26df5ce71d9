/*
 * Watches the machine's ready drives and a connected hardware token on a timer, and mirrors what
 * it finds in the main form's certificate lists, device labels and input panels. Each tick
 * rebuilds the hard-disk and removable-drive lists only when the set of ready drives has changed,
 * using updateLvHardUSB to walk certificate folders. It then asks m_KeyToken.UpdateState for the
 * token's status and, on a change, reloads the token's certificate slots and backup record. Fields
 * such as m_sDriveList, m_arrlstUSB, m_arrlstHSM and m_arrlstHSMIndex carry state between ticks
 * and into lvHard_ItemChecked, which fills cbDrive from the removable-drive list. The remaining
 * handlers manage selection, colour feedback and a fixed focus cycle through the PIN fields and
 * buttons.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace KeyTokenManager
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Works in three stages: rebuild the drive lists if the drives changed, poll the token,
        /// then refresh or clear the token panels according to the status code. Every certificate
        /// row in every list starts with a 1-based number and a green or red status sub-item.
        /// </summary>
        void tmKeyTokenManager_Tick(object sender, EventArgs e)
        {
            // Stopping here and starting again only at the end keeps ticks from overlapping. A
            // modal MessageBox keeps pumping messages, so a running timer could otherwise start a
            // second tick inside this one.
            this.tmKeyTokenManager.Stop();
            
            // 모든 디스크 드라이브를 찾는다.
            string sDriveList = "";
            // sDriveList is the concatenation of the names of ready drives, for example
            // "C:\D:\E:\". It is the only thing compared between ticks to decide whether the disk
            // lists need rebuilding.
            DriveInfo[] di = DriveInfo.GetDrives();
            foreach(DriveInfo d in di)
            {
                if(d.IsReady == true)
                {
                    sDriveList += d.Name;
                }
            }
            
            // The whole string is compared, so only a change in which drives are ready, or in
            // their order, triggers a rebuild. New certificate folders on a drive that stays ready
            // are not picked up until the drive list itself changes.
            if(string.Compare(m_sDriveList, sDriveList) != 0)
            // 모든 디스크 드라이브에 대한 변화가 생겼을 때
            {
                this.Cursor = Cursors.WaitCursor;
                // gbUSB is switched on before scanning and switched off again below if no
                // removable drive turns up.
                this.gbUSB.Enabled = true;

                this.lvHard.BeginUpdate();
                this.lvUSB.BeginUpdate();
                
                // Rows and m_arrlstUSB are cleared together, so the drive letters kept for cbDrive
                // always come from this same scan.
                this.lvHard.Items.Clear();
                this.lvUSB.Items.Clear();

                int nUSBCount = 0;
                m_arrlstUSB.Clear();
                
                // The same DriveInfo array as the first loop is reused, so the stored drive string
                // and the rebuilt lists describe one snapshot.
                foreach(DriveInfo d in di)
                {
                    if(d.IsReady == true)
                    {
                        // SystemDirectory starts with the system root, for example
                        // "C:\Windows\system32" gives "C:\". This matches the DriveInfo.Name
                        // format, so only the system drive is searched in the per-user and Program
                        // Files locations. Under Mono SystemDirectory is "", and the separator
                        // added makes its root "/".
                        if(string.Compare(d.Name, Path.GetPathRoot(System.Environment.SystemDirectory + Path.DirectorySeparatorChar)) == 0)
                        // 시스템이 설치된 디스크 드라이브
                        {
							// The Folder for XP/Vista/7 
                            updateLvHardUSB(this.lvHard, d.Name + "Program Files\\NPKI");
							// The Folder for XP/Vista/7 64 bit
                            updateLvHardUSB(this.lvHard, d.Name + "Program Files (x86)\\NPKI");
							// The Folder for Vista/7 (ex) "C:\Users\{user name}\AppData\LocalLow\NPKI"
                            updateLvHardUSB(this.lvHard, d.Name + "Users\\" + System.Environment.UserName + "\\AppData\\LocalLow\\NPKI");
                        }
                        else if(d.DriveType == DriveType.Fixed)
                        // 로컬 디스크 드라이브
                        {
                            // Fixed drives other than the system drive are searched only in an
                            // NPKI folder at their root.
                            updateLvHardUSB(this.lvHard, d.Name + "NPKI");
                        }
                        else if(d.DriveType == DriveType.Removable)
                        // 이동식 디스크 드라이브
                        {
                            // nUSBCount counts ready removable drives.
                            nUSBCount++;
                            // Substring(0, 2) keeps the drive letter and colon, so "E:\" becomes
                            // "E:". This is the text that cbDrive later shows.
                            m_arrlstUSB.Add(d.Name.Substring(0, 2));

                            // Removable drives are searched in two places. updateLvHardUSB chooses
                            // the folder layout to expect from how each path ends.
                            updateLvHardUSB(this.lvUSB, d.Name + "NPKI");
                            updateLvHardUSB(this.lvUSB, d.Name + "login\\RAAdmin");
                        }
                    }
                }
                
                this.lvHard.EndUpdate();
                this.lvUSB.EndUpdate();
                
                // With no removable drive found, the USB group is disabled. lvHard_ItemChecked
                // relies on this before selecting index 0 of cbDrive.
                if(nUSBCount == 0)
                {
                    this.gbUSB.Enabled = false;
                }

                // The new drive string is stored only after both lists are rebuilt, so the next
                // tick compares against what is on screen.
                m_sDriveList = sDriveList;
                this.Cursor = Cursors.Default;
            }
            
            // iRet starts at 1. If UpdateState throws, the value stays 1, which is neither 4 nor
            // 3, so the disconnected branch below clears the token panels.
            int iRet = 1;
            try
            {
                iRet = m_KeyToken.UpdateState();
            }
            catch(Exception ex)
            {
                MessageBox.Show("KeyToken의 상태를 업데이트하던 중에 아래의 에러가 발생하였습니다. KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n" + ex.Message, "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Application.Exit returns to this method, so the rest of this tick still runs
                // after the message box.
                Application.Exit();
            }
            
            // A status of 4 means connected and unchanged, so nothing on screen is touched and
            // only the timer restart follows.
            if(iRet == 4)
            // KeyToken이 연결되어있으며 KeyToken의 상태에 대한 변화가 없을 때
            {
            }
            else
            {
                this.Cursor = Cursors.WaitCursor;
                
                // Only 3 reloads the token panels. Every other code, including the 1 left after an
                // exception, takes the clearing branch.
                if(iRet == 3)
                // KeyToken이 연결되어있으며 KeyToken의 상태에 대한 변화가 생겼을 때
                {
                    this.lvHSM.BeginUpdate();
                    this.lvBackup.BeginUpdate();
                        
                    this.lvHSM.Items.Clear();
                    this.lvBackup.Items.Clear();

                    // m_arrlstHSM and m_arrlstHSMIndex run parallel to the rows of lvHSM: entry k
                    // of each belongs to row k+1. Slots that fail to read or parse add neither a
                    // row nor entries. So with abCertState {2,0,3}, slots 0 and 2 are read; if
                    // both load, rows "1" and "2" map to slots 0 and 2, and m_arrlstHSMIndex
                    // becomes {0,2}.
                    m_arrlstHSM.Clear();
                    m_arrlstHSMIndex.Clear();
                   
                    // /HSM 영역
                    for(int i = 0;i < m_KeyToken.abCertState.Length;i++)
                    {
                        // Only slots whose state byte has the bit value 2 set are read.
                        if((m_KeyToken.abCertState[i] & 2) != 0)
                        {
                            byte[] abCert = null;
                            try
                            {
                                // iRet is reused from here on. Its value 3 is no longer needed
                                // once this branch has been chosen.
                                iRet = m_KeyToken.GetCert(out abCert, i);
                            }
                            catch(Exception ex)
                            {
                                this.Cursor = Cursors.Default;

                                MessageBox.Show("KeyToken 보안토큰의 공인인증서 정보를 읽어오던 중에 아래의 에러가 발생하였습니다. KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n" + ex.Message, "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Application.Exit();
                                // Returning here skips the timer restart at the end of the method,
                                // so no further tick runs.
                                return;
                            }
                            
                            if(iRet == 0)
                            {
                                ASN1Tree asn1Tree = new ASN1Tree();
                                
                                // A slot whose bytes fail to parse, or whose fields cannot be
                                // extracted, is skipped without a message.
                                iRet = asn1Tree.LoadData(abCert);
                                if(iRet == 0)
                                {
                                    string[] asInfo;
                                    iRet = asn1Tree.GetCertInfo(out asInfo);
                                    if(iRet == 0)
                                    {
                                        // The number column is the row count plus one at the time
                                        // of adding, so rows are numbered 1, 2, 3 in the order
                                        // added.
                                        ListViewItem lvi = new ListViewItem(string.Format("{0}", this.lvHSM.Items.Count+1));
                                        // With item style turned off, the status sub-item keeps
                                        // its own green or red colour instead of taking the item's
                                        // colours.
                                        lvi.UseItemStyleForSubItems = false;

                                        // Validity is decided by a string comparison, not by
                                        // parsing. The current local time is turned into text and
                                        // cut to 10 characters. If that text sorts at or before
                                        // asInfo[3], the row is marked valid; equality also counts
                                        // as valid.
                                        string sTime = System.DateTime.Now.ToString().Substring(0, 10);
                                        if(string.Compare(sTime, asInfo[3]) <= 0)
                                        {
                                            lvi.SubItems.Add("유효", Color.Green, SystemColors.Window, SystemFonts.DefaultFont);
                                        }
                                        else
                                        {
                                            lvi.SubItems.Add("만료", Color.Red, SystemColors.Window, SystemFonts.DefaultFont);
                                        }
                                        // Token rows carry asInfo[0] to asInfo[3] directly after
                                        // the status, with no path column, unlike the disk rows.
                                        lvi.SubItems.Add(asInfo[0]);
                                        lvi.SubItems.Add(asInfo[1]);
                                        lvi.SubItems.Add(asInfo[2]);
                                        lvi.SubItems.Add(asInfo[3]);

                                        this.lvHSM.Items.Add(lvi);

                                        m_arrlstHSM.Add(abCert);
                                        m_arrlstHSMIndex.Add(i);
                                    }
                                }
                            }
                        }
                    }
                    
                    // /Backup 영역
                    byte[] abCertInfo = null;
                    try
                    {
                        // The backup area is read as one byte array holding a single
                        // comma-separated record, so at most one backup row exists.
                        iRet = m_KeyToken.GetBackupInfo(out abCertInfo);
                    }
                    catch(Exception ex)
                    {
                        this.Cursor = Cursors.Default;

                        MessageBox.Show("KeyToken 백업영역의 공인인증서 정보를 읽어오던 중에 아래의 에러가 발생하였습니다. KeyToken Manager가 종료됩니다. KeyToken을 분리후 다시 연결하십시오.\r\n\r\n" + ex.Message, "KeyToken Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Application.Exit();
                        return;
                    }
                    
                    if(iRet == 0)
                    {
                        // The record is decoded with m_KorEncoding and split on commas. At least
                        // five fields are required because asInfo[4] is read. For "a,b,c,d,e", the
                        // columns are b, c, d, e, then a last, and the status comes from e.
                        string[] asInfo = m_KorEncoding.GetString(abCertInfo).Split(',');
                        if(asInfo.Length > 4)
                        {
                            ListViewItem lvi = new ListViewItem(string.Format("{0}", this.lvBackup.Items.Count + 1));
                            lvi.UseItemStyleForSubItems = false;

                            string sTime = System.DateTime.Now.ToString().Substring(0, 10);
                            if(string.Compare(sTime, asInfo[4]) <= 0)
                            {
                                lvi.SubItems.Add("유효", Color.Green, SystemColors.Window, SystemFonts.DefaultFont);
                            }
                            else
                            {
                                lvi.SubItems.Add("만료", Color.Red, SystemColors.Window, SystemFonts.DefaultFont);
                            }
                            lvi.SubItems.Add(asInfo[1]);
                            lvi.SubItems.Add(asInfo[2]);
                            lvi.SubItems.Add(asInfo[3]);
                            lvi.SubItems.Add(asInfo[4]);
                            lvi.SubItems.Add(asInfo[0]);

                            this.lvBackup.Items.Add(lvi);
                        }
                    }

                    this.lvHSM.EndUpdate();
                    this.lvBackup.EndUpdate();
                    
                    // Enabling the groups and whitening the input panels marks the token controls
                    // as usable. The clearing branch reverses exactly these settings.
                    this.gbKeyToken.Enabled = true;
                    this.gbInfo.Enabled = true;
                    this.gbInitToken.Enabled = true;
                    this.gbChangePIN.Enabled = true;

                    this.pnlLabel.BackColor = Color.White;
                    this.pnlPIN.BackColor = Color.White;
                    this.pnlPINConfirm.BackColor = Color.White;
                    this.pnlPINCurrent.BackColor = Color.White;
                    this.pnlPINToBeChanged.BackColor = Color.White;
                    this.pnlPINToBeChangedConfirm.BackColor = Color.White;

                    // Device text fields are decoded with Encoding.Default and trimmed. The serial
                    // number is shown without trimming.
                    this.lblManufacturer.Text = Encoding.Default.GetString(m_KeyToken.abManufacturer).Trim();
                    this.lblModel.Text = Encoding.Default.GetString(m_KeyToken.abModel).Trim();
                    // Each version is shown as two bytes joined by a dot, so {1, 2} is shown as
                    // "1.2".
                    this.lblHardwareVersion.Text = m_KeyToken.abHardwareVersion[0] + "." + m_KeyToken.abHardwareVersion[1];
                    this.lblFirmwareVersion.Text = m_KeyToken.abFirmwareVersion[0] + "." + m_KeyToken.abFirmwareVersion[1];
                    this.lblSerialNumber.Text = Encoding.Default.GetString(m_KeyToken.abSerialNumber);
                    // bLifeCycle 0 asks for initialisation, 1 reports normal operation and 3
                    // reports a locked token. Any other value shows a life-cycle error text.
                    if(m_KeyToken.bLifeCycle == 0)
                    {
                        this.lblState.Text = "초기화되어있지 않습니다. 초기화하십시오.";
                    }
                    else if(m_KeyToken.bLifeCycle == 1)
                    {
                        this.lblState.Text = "정상적으로 동작중입니다.";
                    }
                    else if(m_KeyToken.bLifeCycle == 3)
                    {
                        this.lblState.Text = "잠겨있습니다. 초기화하십시오.";
                    }
                    else
                    {
                        this.lblState.Text = "Life Cycle 오류";
                    }
                    
                    // The model is identified only when the label is non-empty. Each literal is
                    // exactly 12 characters, so the comparison checks a prefix: a model text that
                    // merely starts with "KeyToken HSM" still matches. A model matching none of
                    // the three keeps the generic picture and message.
                    if(string.Compare(this.lblModel.Text, "")!=0)
                    {
                        if(string.Compare(this.lblModel.Text, 0, "KeyToken HSM", 0, 12)==0)
                        {
                            this.pbKeyToken.Visible = false;
                            this.pbHSM.Visible = true;
                            this.lblConnectedModel.Text = "KeyToken HSM의 구성도";
                            this.lblConnectedModel.Visible = true;
                            this.lblKeyTokenState.Text = "※ USB 포트에 KeyToken HSM이 연결되어 있습니다.";
                        }
                        else if(string.Compare(this.lblModel.Text, 0, "KeyToken MSD", 0, 12)==0)
                        {
                            this.pbKeyToken.Visible = false;
                            this.pbMSD.Visible = true;
                            this.lblConnectedModel.Text = "KeyToken MSD의 구성도";
                            this.lblConnectedModel.Visible = true;
                            this.lblKeyTokenState.Text = "※ USB 포트에 KeyToken MSD가 연결되어 있습니다.";
                        }
						else if(string.Compare(this.lblModel.Text, 0, "KeyToken USB", 0, 12) == 0)
                        {
                            this.pbKeyToken.Visible = false;
                            this.pbUSB.Visible = true;
                            this.lblConnectedModel.Text = "KeyToken USB의 구성도";
                            this.lblConnectedModel.Visible = true;
                            this.lblKeyTokenState.Text = "※ USB 포트에 KeyToken USB가 연결되어 있습니다.";
                        }
                        else
                        {
                            this.lblKeyTokenState.Text = "※ USB 포트에 KeyToken이 연결되어 있습니다.";
                        }
                    }
                    
                    // Setting the label text raises txtLabel_TextChanged, which colours it
                    // according to its byte length.
                    this.txtLabel.Text = Encoding.Default.GetString(m_KeyToken.abLabel).Trim();
                }
                else
                {
                    // Every status code other than 3 and 4 lands here: the token lists are emptied
                    // and all token controls are disabled.
                    this.lvHSM.Items.Clear();
                    this.lvBackup.Items.Clear();
                    
                    this.gbKeyToken.Enabled = false;
                    this.gbInfo.Enabled = false;
                    this.gbInitToken.Enabled = false;
                    this.gbChangePIN.Enabled = false;
                    
                    this.pnlLabel.BackColor = SystemColors.Control;
                    this.pnlPIN.BackColor = SystemColors.Control;
                    this.pnlPINConfirm.BackColor = SystemColors.Control;
                    this.pnlPINCurrent.BackColor = SystemColors.Control;
                    this.pnlPINToBeChanged.BackColor = SystemColors.Control;
                    this.pnlPINToBeChangedConfirm.BackColor = SystemColors.Control;
                    
                    this.lblManufacturer.Text = "";
                    this.lblModel.Text = "";
                    this.lblHardwareVersion.Text = "";
                    this.lblFirmwareVersion.Text = "";
                    this.lblSerialNumber.Text = "";
                    this.lblState.Text = "";
                    
                    this.pbKeyToken.Visible = true;
                    this.pbHSM.Visible = false;
                    this.pbMSD.Visible = false;
                    this.pbUSB.Visible = false;
                    this.lblConnectedModel.Visible = false;

                    // Clearing these boxes raises their TextChanged handlers. An empty PIN box has
                    // 0 bytes, which is below 8, so it turns dark red. The empty label has 0
                    // bytes, which is not above 32, so it turns dark green.
                    this.txtLabel.Text = "";
                    this.txtPIN.Text = "";
                    this.txtPINConfirm.Text = "";
                    this.txtPINCurrent.Text = "";
                    this.txtPINToBeChanged.Text = "";
                    this.txtPINToBeChangedConfirm.Text = "";

                    // Codes 5, 6 and 7 show messages that no token is connected, that two or more
                    // are connected, or that the connected token has changed. Any other code
                    // leaves the previous status text in place.
                    if(iRet == 5)
                    {
                        this.lblKeyTokenState.Text = "※ USB 포트에 연결된 KeyToken이 없습니다. KeyToken을 연결하십시오.";
                    }
                    else if(iRet == 6)
                    {
                        this.lblKeyTokenState.Text = "※ USB 포트에 2개 이상의 KeyToken이 연결되어 있습니다. 하나의 KeyToken만 연결하십시오.";
                    }
                    else if(iRet == 7)
                    {
                        this.lblKeyTokenState.Text = "※ USB 포트에 연결되어 있던 KeyToken이 바뀌었습니다. KeyToken을 분리후 다시 연결하십시오.";
                    }
                }
                // resetPanelCert is called with null after either branch, so any token status
                // change resets the certificate panel.
                resetPanelCert(null);
                
                this.Cursor = Cursors.Default;
            }
            
            this.tmKeyTokenManager.Start();
        }

        /// <summary>
        /// Appends one row to lv for each usable certificate found under sDir; a missing folder
        /// adds nothing. The last 4 or 7 characters of the path select which layout to expect:
        /// "NPKI" or "RAAdmin". Each row holds the number, the status, the certificate folder path,
        /// then asInfo[0] to asInfo[3].
        /// </summary>
        void updateLvHardUSB(ListView lv, string sDir)
        {
            if(Directory.Exists(sDir))
            {
                if(string.Compare(sDir.Substring(sDir.Length - 4, 4), "NPKI")==0)
                {
                    // In the NPKI layout certificates sit two levels down, as NPKI\<any
                    // folder>\USER\<certificate folder>. A certificate folder counts only if it
                    // holds both signCert.der and signPri.key and the certificate parses.
                    string[] asDir = Directory.GetDirectories(sDir);
                    foreach(string sTempDir in asDir)
                    {
                        if(Directory.Exists(sTempDir + "\\USER"))
                        {
                            string[] asCertDir = Directory.GetDirectories(sTempDir + "\\USER");
                            foreach(string sCertDir in asCertDir)
                            {
                                if(File.Exists(sCertDir + "\\signCert.der"))
                                {
                                    if(File.Exists(sCertDir + "\\signPri.key"))
                                    {
                                        ASN1Tree asn1Tree = new ASN1Tree();
                                        // Parse or field-extraction failures skip the folder
                                        // without a message.
                                        int iRet = asn1Tree.LoadFile(sCertDir + "\\signCert.der");
                                        if(iRet == 0)
                                        {
                                            string[] asInfo;
                                            iRet = asn1Tree.GetCertInfo(out asInfo);
                                            if(iRet == 0)
                                            {
                                                ListViewItem lvi = new ListViewItem(string.Format("{0}", lv.Items.Count + 1));
                                                lvi.UseItemStyleForSubItems = false;

                                                // Same validity rule as the token rows: today's
                                                // 10-character text at or before asInfo[3] is shown
                                                // as valid.
                                                string sTime = System.DateTime.Now.ToString().Substring(0, 10);
                                                if(string.Compare(sTime, asInfo[3])<=0)
                                                {
                                                    lvi.SubItems.Add("유효", Color.Green, SystemColors.Window, SystemFonts.DefaultFont);
                                                }
                                                else
                                                {
                                                    lvi.SubItems.Add("만료", Color.Red, SystemColors.Window, SystemFonts.DefaultFont);
                                                }
                                                // The path column holds the certificate folder, so
                                                // rows from different NPKI subfolders can be told
                                                // apart.
                                                lvi.SubItems.Add(sCertDir);
                                                lvi.SubItems.Add(asInfo[0]);
                                                lvi.SubItems.Add(asInfo[1]);
                                                lvi.SubItems.Add(asInfo[2]);
                                                lvi.SubItems.Add(asInfo[3]);

                                                lv.Items.Add(lvi);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if(string.Compare(sDir.Substring(sDir.Length - 7, 7), "RAAdmin") == 0)
                {
					// The RAAdmin folder holds its certificate directly, as the pair cert0.der and
					// decdSignPri0.key, so at most one row comes from it.
					if(File.Exists(sDir + "\\cert0.der") && File.Exists(sDir + "\\decdSignPri0.key") == true)
					{
						ASN1Tree asn1Tree = new ASN1Tree();
						int iRet = asn1Tree.LoadFile(sDir + "\\cert0.der");
						if(iRet == 0)
						{
							string[] asInfo;
							iRet = asn1Tree.GetCertInfo(out asInfo);
							if(iRet == 0)
							{
								ListViewItem lvi = new ListViewItem(string.Format("{0}", lv.Items.Count + 1));
								lvi.UseItemStyleForSubItems = false;

								string sTime = System.DateTime.Now.ToString().Substring(0, 10);
								if(string.Compare(sTime, asInfo[3])<=0)
								{
									lvi.SubItems.Add("유효", Color.Green, SystemColors.Window, SystemFonts.DefaultFont);
								}
								else
								{
									lvi.SubItems.Add("만료", Color.Red, SystemColors.Window, SystemFonts.DefaultFont);
								}
								lvi.SubItems.Add(sDir);
								lvi.SubItems.Add(asInfo[0]);
								lvi.SubItems.Add(asInfo[1]);
								lvi.SubItems.Add(asInfo[2]);
								lvi.SubItems.Add(asInfo[3]);

								lv.Items.Add(lvi);
							}
						}
					}
                }
            }
        }
        
        void llblKISA_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
			// Opens a fixed web address through the shell's default handler.
			System.Diagnostics.Process.Start("http://rootca.kisa.or.kr");
        }
        
        /// <summary>
        /// This and the seven Enter handlers below are identical. Each selects all text and keeps
        /// the selection visible while focused. The matching Leave handlers undo this. They cast
        /// sender to TextBox, so they must be wired only to text boxes.
        /// </summary>
        void txtCertPW_Enter(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.SelectAll();
            txtBox.HideSelection = false;
        }
        
        void txtKeyTokenPW_Enter(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.SelectAll();
            txtBox.HideSelection = false;
        }
        
        void txtLabel_Enter(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.SelectAll();
            txtBox.HideSelection = false;
        }
        
        void txtPIN_Enter(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.SelectAll();
            txtBox.HideSelection = false;
        }
        
        void txtPINConfirm_Enter(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.SelectAll();
            txtBox.HideSelection = false;
        }
        
        void txtPINCurrent_Enter(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.SelectAll();
            txtBox.HideSelection = false;
        }
        
        void txtPINToBeChanged_Enter(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.SelectAll();
            txtBox.HideSelection = false;
        }
        
        void txtPINToBeChangedConfirm_Enter(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.SelectAll();
            txtBox.HideSelection = false;
        }

        /// <summary>
        /// Length is counted in bytes of m_KorEncoding, not in characters. 8 to 16 bytes inclusive
        /// shows dark green, anything else dark red: 7 bytes is red, 8 green, 17 red. Only the
        /// colour changes; input is not blocked.
        /// </summary>
        void txtKeyTokenPW_TextChanged(object sender, System.EventArgs e)
        {
            int iBytes = this.m_KorEncoding.GetByteCount(this.txtKeyTokenPW.Text);

            if(iBytes < 8 || iBytes > 16)
            {
                this.txtKeyTokenPW.ForeColor = Color.DarkRed;
            }
            else
            {
                this.txtKeyTokenPW.ForeColor = Color.DarkGreen;
            }
        }

        void txtLabel_TextChanged(object sender, System.EventArgs e)
        {
            // The label may be up to 32 bytes of m_KorEncoding; an empty label counts as within
            // range.
            int iBytes = this.m_KorEncoding.GetByteCount(this.txtLabel.Text);

            if(iBytes > 32)
            {
                this.txtLabel.ForeColor = Color.DarkRed;
            }
            else
            {
                this.txtLabel.ForeColor = Color.DarkGreen;
            }
        }

        void txtPIN_TextChanged(object sender, System.EventArgs e)
        {
            // Same 8 to 16 byte range as the other PIN boxes.
            int iBytes = this.m_KorEncoding.GetByteCount(this.txtPIN.Text);

            if(iBytes < 8 || iBytes > 16)
            {
                this.txtPIN.ForeColor = Color.DarkRed;
            }
            else
            {
                this.txtPIN.ForeColor = Color.DarkGreen;
            }

            // The confirm box is recoloured here as well, because whether it matches depends on
            // this box's text too; equal texts have the same length, so the range applies alike.
            if(iBytes < 8 || iBytes > 16 || string.Compare(this.txtPIN.Text, this.txtPINConfirm.Text) != 0)
            {
                this.txtPINConfirm.ForeColor = Color.DarkRed;
            }
            else
            {
                this.txtPINConfirm.ForeColor = Color.DarkGreen;
            }
        }

        void txtPINConfirm_TextChanged(object sender, System.EventArgs e)
        {
            int iBytes = this.m_KorEncoding.GetByteCount(this.txtPINConfirm.Text);

            // The confirm box is green only when it is within 8 to 16 bytes and its text equals
            // txtPIN exactly. txtPIN_TextChanged recolours it too when txtPIN changes.
            if(iBytes < 8 || iBytes > 16 || string.Compare(this.txtPIN.Text, this.txtPINConfirm.Text)!=0)
            {
                this.txtPINConfirm.ForeColor = Color.DarkRed;
            }
            else
            {
                this.txtPINConfirm.ForeColor = Color.DarkGreen;
            }
        }

        void txtPINCurrent_TextChanged(object sender, System.EventArgs e)
        {
            // The current PIN is only checked for range, since it has no confirm box.
            int iBytes = this.m_KorEncoding.GetByteCount(this.txtPINCurrent.Text);

            if(iBytes < 8 || iBytes > 16)
            {
                this.txtPINCurrent.ForeColor = Color.DarkRed;
            }
            else
            {
                this.txtPINCurrent.ForeColor = Color.DarkGreen;
            }
        }

        void txtPINToBeChanged_TextChanged(object sender, System.EventArgs e)
        {
            int iBytes = this.m_KorEncoding.GetByteCount(this.txtPINToBeChanged.Text);

            if(iBytes < 8 || iBytes > 16)
            {
                this.txtPINToBeChanged.ForeColor = Color.DarkRed;
            }
            else
            {
                this.txtPINToBeChanged.ForeColor = Color.DarkGreen;
            }

            // Same pairing as txtPIN and txtPINConfirm: a change here recolours the confirm box,
            // whose result depends on both texts.
            if(iBytes < 8 || iBytes > 16 || string.Compare(this.txtPINToBeChanged.Text, this.txtPINToBeChangedConfirm.Text) != 0)
            {
                this.txtPINToBeChangedConfirm.ForeColor = Color.DarkRed;
            }
            else
            {
                this.txtPINToBeChangedConfirm.ForeColor = Color.DarkGreen;
            }
        }

        void txtPINToBeChangedConfirm_TextChanged(object sender, System.EventArgs e)
        {
            int iBytes = this.m_KorEncoding.GetByteCount(this.txtPINToBeChangedConfirm.Text);

            // Green only when within range and identical to txtPINToBeChanged.
            if(iBytes < 8 || iBytes > 16 || string.Compare(this.txtPINToBeChanged.Text, this.txtPINToBeChangedConfirm.Text) != 0)
            {
                this.txtPINToBeChangedConfirm.ForeColor = Color.DarkRed;
            }
            else
            {
                this.txtPINToBeChangedConfirm.ForeColor = Color.DarkGreen;
            }
        }

        /// <summary>
        /// This and the seven Leave handlers below clear the selection and hide it again, undoing
        /// the Enter handlers.
        /// </summary>
        void txtCertPW_Leave(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.DeselectAll();
            txtBox.HideSelection = true;
        }
        
        void txtKeyTokenPW_Leave(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.DeselectAll();
            txtBox.HideSelection = true;
        }

        void txtLabel_Leave(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.DeselectAll();
            txtBox.HideSelection = true;
        }

        void txtPIN_Leave(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.DeselectAll();
            txtBox.HideSelection = true;
        }

        void txtPINConfirm_Leave(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.DeselectAll();
            txtBox.HideSelection = true;
        }

        void txtPINCurrent_Leave(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.DeselectAll();
            txtBox.HideSelection = true;
        }

        void txtPINToBeChanged_Leave(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.DeselectAll();
            txtBox.HideSelection = true;
        }

        void txtPINToBeChangedConfirm_Leave(object sender, System.EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            txtBox.DeselectAll();
            txtBox.HideSelection = true;
        }

        void txtCertPW_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // Tab or Return moves focus to the next field in the group.
            if(e.KeyCode == Keys.Tab || e.KeyCode == Keys.Return)
            {
                this.txtKeyTokenPW.Focus();
            }
        }

        void txtKeyTokenPW_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if(e.KeyCode == Keys.Tab)
            {
                // In the last field of a group, Tab sends an Enter keystroke. The field's KeyDown
                // handler turns that into focus on the action button, so Tab and Return end in the
                // same place.
                SendKeys.Send("{Enter}");
            }
        }

        void txtLabel_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if(e.KeyCode == Keys.Tab || e.KeyCode == Keys.Return)
            {
                this.txtPIN.Focus();
            }
        }

        void txtPIN_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if(e.KeyCode == Keys.Tab || e.KeyCode == Keys.Return)
            {
                this.txtPINConfirm.Focus();
            }
        }

        void txtPINConfirm_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // Tab here leads, through the sent Enter and txtPINConfirm_KeyDown, to btnInitToken.
            if(e.KeyCode == Keys.Tab)
            {
                SendKeys.Send("{Enter}");
            }
        }

        void txtPINCurrent_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if(e.KeyCode == Keys.Tab || e.KeyCode == Keys.Return)
            {
                this.txtPINToBeChanged.Focus();
            }
        }

        void txtPINToBeChanged_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if(e.KeyCode == Keys.Tab || e.KeyCode == Keys.Return)
            {
                this.txtPINToBeChangedConfirm.Focus();
            }
        }

        void txtPINToBeChangedConfirm_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // Tab here leads, through the sent Enter and txtPINToBeChangedConfirm_KeyDown, to
            // btnChangePIN.
            if(e.KeyCode == Keys.Tab)
            {
                SendKeys.Send("{Enter}");
            }
        }

        /// <summary>
        /// These button handlers close the focus cycle: txtLabel, txtPIN, txtPINConfirm,
        /// btnInitToken, txtPINCurrent, txtPINToBeChanged, txtPINToBeChangedConfirm, btnChangePIN,
        /// btnExit and back to txtLabel.
        /// </summary>
        void btnInitToken_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if(e.KeyCode == Keys.Tab)
            {
                this.txtPINCurrent.Focus();
            }
        }

        void btnChangePIN_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if(e.KeyCode == Keys.Tab)
            {
                this.btnExit.Focus();
            }
        }

        void btnExit_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if(e.KeyCode == Keys.Tab)
            {
                this.txtLabel.Focus();
            }
        }

        void txtKeyTokenPW_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Enter goes to btnCopy when copying is possible, otherwise to btnDelete.
            if(e.KeyCode == Keys.Return)
            {
                if(this.btnCopy.Enabled == true)
                {
                    this.btnCopy.Focus();
                }
                else
                {
                    this.btnDelete.Focus();
                }
            }
        }

        void txtPINConfirm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Return)
            {
                this.btnInitToken.Focus();
            }
        }

        void txtPINToBeChangedConfirm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Return)
            {
                this.btnChangePIN.Focus();
            }
        }

        /// <summary>
        /// m_iCurrentListView set to -1 works as a re-entry guard. It is set before resetPanelCert,
        /// so any ItemChecked events raised while the panel resets are ignored. It ends as
        /// KeyToken_HARD when lvHard has checked items and KeyToken_IDLE otherwise.
        /// </summary>
        void lvHard_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
        {
            if(this.m_iCurrentListView != -1)
            {
                this.m_iCurrentListView = -1;
                resetPanelCert(this.lvHard);

                if(this.lvHard.CheckedItems.Count > 0)
                {
                    if(this.lvHard.CheckedItems.Count == 1)
                    {
                        // With exactly one certificate checked, the message offers copying only if
                        // a destination group (USB or token) is enabled; otherwise it offers
                        // deletion only.
                        if(this.gbUSB.Enabled == true || this.gbKeyToken.Enabled == true)
                        {
                            this.lblCertState.ForeColor = Color.Red;
                            this.lblCertState.Text = "※ 선택한 하드 디스크의 공인인증서는 복사하거나 삭제할 수 있습니다.\r\n\r\n복사하려면 아래의 복사할 위치를 선택하십시오.";
                        }
                        else
                        {
                            this.lblCertState.ForeColor = SystemColors.ControlText;
                            this.lblCertState.Text = "※ 선택한 하드 디스크의 공인인증서는 삭제할 수 있습니다.";
                        }
                        // Each enabled destination turns on its radio button and draws its
                        // connecting line from the hard-disk list.
                        if(this.gbKeyToken.Enabled == true)
                        {
                            this.rbHSM.Enabled = true;
                            this.rbBackup.Enabled = true;
                            drawLineHardToHSM();
                            drawLineHardToBackup();
                        }
                        if(this.gbUSB.Enabled == true)
                        {
                            this.rbUSB.Enabled = true;
                            drawLineHardToUSB();
                            // cbDrive is filled from the drive letters of the last drive scan.
                            // That scan leaves gbUSB enabled only when m_arrlstUSB has at least
                            // one entry, so selecting index 0 has an item to select.
                            for(int i=0;i < m_arrlstUSB.Count;i++)
                            {
                                this.cbDrive.Items.Add(m_arrlstUSB[i]);
                            }
                            this.cbDrive.SelectedIndex = 0;
                            this.cbDrive.Enabled = true;
                        }
                    }
                    else
                    {
                        // With several certificates checked, only deletion is offered and no copy
                        // destination is enabled.
                        if(this.lvHard.CheckedItems.Count > 1)
                        {
                            this.lblCertState.ForeColor = SystemColors.ControlText;
                            this.lblCertState.Text = "※ 선택한 하드 디스크의 공인인증서들은 삭제할 수 있습니다.";
                        }
                    }

                    // Delete is available for any number of checked certificates from one upward.
                    this.btnDelete.Enabled = true;

                    this.m_iCurrentListView = KeyToken_HARD;
                }
                else
                {
                    // With nothing checked, the message colour returns to normal and the list
                    // state goes back to idle.
                    this.lblCertState.ForeColor = SystemColors.ControlText;
                    this.m_iCurrentListView = KeyToken_IDLE;
                }
            }
            
        }
    }
}
