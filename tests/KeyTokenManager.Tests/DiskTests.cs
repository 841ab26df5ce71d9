/*
 * Covers how the form lists certificates found on a hard disk and a removable disk, and how
 * checking rows sets up the copy and delete controls. It also covers copying to a removable disk,
 * with its questions before overwriting, and the colouring of the PIN fields. Disks writes the
 * test's folders under ui.Dir and lists them through updateLvHardUSB. It then registers a copy
 * target by hand, so the tests need no real removable drive.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KeyTokenManager.Tests
{
    public class DiskTests
    {
        /// <summary>
        /// Picks the row whose name column, subitem 3, matches. Single throws if no row or more
        /// than one row matches, so the names written by Disks must differ.
        /// </summary>
        static ListViewItem Row(ListView lv, string sName)
        {
            return lv.Items.Cast<ListViewItem>().Single(lvi => lvi.SubItems[3].Text == sName);
        }

        /// <summary>
        /// A hard disk with two NPKI certificates and a removable disk with an RAAdmin one; the
        /// removable disk is offered as a copy target at usbDir.
        /// </summary>
        static Npki Disks(Ui ui, string usbDir)
        {
            Npki valid = new Npki(1, "홍길동", new DateTime(2040, 12, 31, 0, 0, 0, DateTimeKind.Utc));
            valid.WriteNpki(Path.Combine(ui.Dir, "hd"), "cn=valid");
            // Seed 2 and an expiry already in the past give a second certificate that the form
            // marks as expired.
            new Npki(2, "김철수", new DateTime(2021, 6, 30, 0, 0, 0, DateTimeKind.Utc)).WriteNpki(Path.Combine(ui.Dir, "hd"), "cn=expired");
            string ra = Path.Combine(ui.Dir, "usb", "login", "RAAdmin");
            Directory.CreateDirectory(ra);
            // This folder holds the certificate and the bare PKCS#1 key under file names different
            // from the NPKI ones.
            File.WriteAllBytes(Path.Combine(ra, "cert0.der"), valid.Certificate);
            File.WriteAllBytes(Path.Combine(ra, "decdSignPri0.key"), valid.RsaPrivateKey);

            ui.Tick();
            // Only the test's own disks are listed, whatever the scan found on this machine.
            ui.List("lvHard").Items.Clear();
            ui.Call("updateLvHardUSB", ui.List("lvHard"), ui.Dir + "/hd\\NPKI");
            ui.Call("updateLvHardUSB", ui.List("lvUSB"), ui.Dir + "/usb\\login\\RAAdmin");
            // A path added to this list together with the enabled group stands in for a detected
            // removable drive as the copy destination.
            ui.Get<ArrayList>("m_arrlstUSB").Add(usbDir);
            ui.Get<Control>("gbUSB").Enabled = true;
            return valid;
        }

        [Fact]
        public void TickScansAndListsDiskCertificates()
        {
            using (Ui ui = new Ui())
            {
                Disks(ui, ui.Dir);

                // The tick scanned drives, so the list is no longer empty.
                Assert.NotEqual("", ui.Get<string>("m_sDriveList"));
                Assert.Contains("연결된 KeyToken이 없습니다", ui.Get<Label>("lblKeyTokenState").Text);

                ListView lvHard = ui.List("lvHard");
                // Both certificate folders under hd give a row each.
                Assert.Equal(2, lvHard.Items.Count);
                ListViewItem valid = Row(lvHard, "홍길동");
                // Subitems 1, 4, 5 and 6 are status, type, issuer and expiry. Subitem 2 is the
                // folder and subitem 3 is the name.
                Assert.Equal(new[] { "유효", "개인 금융", "yessign", "2040-12-31" },
                    new[] { valid.SubItems[1].Text, valid.SubItems[4].Text, valid.SubItems[5].Text, valid.SubItems[6].Text });
                Assert.EndsWith("cn=valid", valid.SubItems[2].Text);
                ListViewItem expired = Row(lvHard, "김철수");
                Assert.Equal("만료", expired.SubItems[1].Text);
                Assert.Equal("2021-06-30", expired.SubItems[6].Text);

                // The single folder under usb gives the only row in lvUSB.
                ListViewItem ra = Assert.Single(ui.List("lvUSB").Items.Cast<ListViewItem>());
                Assert.EndsWith("RAAdmin", ra.SubItems[2].Text);
                Assert.Equal("홍길동", ra.SubItems[3].Text);
            }
        }

        [Fact]
        public void CheckingCertificatesArmsThePanel()
        {
            using (Ui ui = new Ui())
            {
                string usbDir = Path.Combine(ui.Dir, "stick");
                Disks(ui, usbDir);
                ListView lvHard = ui.List("lvHard");

                // Checking one valid hard-disk row sets the current list to 1 and enables the
                // removable-disk destination. The token destination stays off with no token
                // plugged. The combo shows the registered target, and one entry appears in
                // m_arrlstLine.
                Row(lvHard, "홍길동").Checked = true;
                Assert.Equal(1, ui.Get<int>("m_iCurrentListView"));
                Assert.Contains("복사하거나 삭제할 수 있습니다", ui.Get<Label>("lblCertState").Text);
                Assert.True(ui.Get<RadioButton>("rbUSB").Enabled);
                Assert.False(ui.Get<RadioButton>("rbHSM").Enabled);
                Assert.Equal(usbDir, ui.Get<ComboBox>("cbDrive").Text);
                Assert.True(ui.Get<Button>("btnDelete").Enabled);
                Assert.Single(ui.Get<ArrayList>("m_arrlstLine"));

                // With an expired certificate also checked, deleting stays possible while copying
                // is withdrawn: the destination is disabled and both the combo and the line list
                // are emptied.
                Row(lvHard, "김철수").Checked = true;
                Assert.Contains("공인인증서들은 삭제할 수 있습니다", ui.Get<Label>("lblCertState").Text);
                Assert.False(ui.Get<RadioButton>("rbUSB").Enabled);
                Assert.Empty(ui.Get<ComboBox>("cbDrive").Items);
                Assert.Empty(ui.Get<ArrayList>("m_arrlstLine"));

                // Checking in another list unchecks this one.
                ui.List("lvUSB").Items[0].Checked = true;
                Assert.Empty(lvHard.CheckedItems);
                Assert.Equal(2, ui.Get<int>("m_iCurrentListView"));

                // With nothing checked in any list, the current list goes back to 0 and Delete is
                // disabled.
                ui.List("lvUSB").Items[0].Checked = false;
                Assert.Equal(0, ui.Get<int>("m_iCurrentListView"));
                Assert.False(ui.Get<Button>("btnDelete").Enabled);
            }
        }

        [Fact]
        public void CopyToRemovableDiskAsksBeforeOverwriting()
        {
            using (Ui ui = new Ui())
            {
                string usbDir = Path.Combine(ui.Dir, "stick");
                Npki valid = Disks(ui, usbDir);
                Row(ui.List("lvHard"), "홍길동").Checked = true;
                ui.Get<RadioButton>("rbUSB").Checked = true;
                // Setting Checked from code does not raise Click in Windows Forms, so the handler
                // is called directly.
                ui.Click("rbUSB_Click");

                // The copy keeps the source's folder path below NPKI on the target.
                Assert.Equal(new[] { "공인인증서를 성공적으로 복사하였습니다." }, ui.Answer(DialogResult.Yes, "btnCopy_Click"));
                string copied = Path.Combine(usbDir, "NPKI", "yessign", "USER", "cn=valid");
                Assert.Equal(valid.Certificate, File.ReadAllBytes(Path.Combine(copied, "signCert.der")));
                // Only the key file's presence is checked here.
                Assert.True(File.Exists(Path.Combine(copied, "signPri.key")));

                // A one-byte certificate makes the target differ from the source, while the key
                // file stays identical.
                File.WriteAllBytes(Path.Combine(copied, "signCert.der"), new byte[] { 1 });
                var asked = ui.Answer(DialogResult.No, "btnCopy_Click");
                // Answering No gives one question about the differing certificate and one about
                // the identical key, and the changed file is left as it was.
                Assert.Equal(2, asked.Count);
                Assert.Contains(asked, m => m.Contains("같은 이름의 'signCert.der'"));
                Assert.Contains(asked, m => m.Contains("동일한 'signPri.key'"));
                Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Path.Combine(copied, "signCert.der")));
            }
        }

        /// <summary>
        /// The colour follows the PIN's length in bytes: 7 and 17 bytes show red, and 8 bytes shows
        /// green. The confirm field turns green only when it equals txtPIN, and it is judged again
        /// when txtPIN changes.
        /// </summary>
        [Fact]
        public void PinFieldsColourTheirByteLength()
        {
            using (Ui ui = new Ui())
            {
                TextBox txtPIN = ui.Get<TextBox>("txtPIN");
                TextBox txtPINConfirm = ui.Get<TextBox>("txtPINConfirm");

                txtPIN.Text = "1234567";
                Assert.Equal(Color.DarkRed, txtPIN.ForeColor);
                // Four Korean characters are eight bytes.
                txtPIN.Text = "가나다라";
                Assert.Equal(Color.DarkGreen, txtPIN.ForeColor);
                txtPIN.Text = "12345678901234567";
                Assert.Equal(Color.DarkRed, txtPIN.ForeColor);

                txtPIN.Text = "12345678";
                txtPINConfirm.Text = "12345679";
                Assert.Equal(Color.DarkRed, txtPINConfirm.ForeColor);
                txtPINConfirm.Text = "12345678";
                Assert.Equal(Color.DarkGreen, txtPINConfirm.ForeColor);
                txtPIN.Text = "123456789";
                Assert.Equal(Color.DarkRed, txtPINConfirm.ForeColor);
            }
        }
    }
}
