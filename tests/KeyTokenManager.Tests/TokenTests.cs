/*
 * Exercises class KeyToken both directly and through the form. The tests follow UpdateState as
 * tokens come and go, then cover initialising, PIN changes and locking, certificate slots and the
 * backup area. They also copy certificates from disk and from the backup area into the token or
 * onto a removable disk. Tests that call the token directly close it before the form's next tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace KeyTokenManager.Tests
{
    public class TokenTests
    {
        const string PIN = Ui.PIN;
        static readonly Encoding Kor = Ui.Kor;
        /// <summary>
        /// Seed 1 fixes the certificate and key bytes used here.
        /// </summary>
        static readonly Npki Data = new Npki(1, "홍길동", new DateTime(2040, 12, 31, 0, 0, 0, DateTimeKind.Utc));

        static string Text(Ui ui, string sLabel)
        {
            return ui.Get<Label>(sLabel).Text;
        }

        /// <summary>
        /// The backup entries as btnCopy_Click makes them for a hard-disk certificate.
        /// </summary>
        static List<byte[]> Backup()
        {
            return new List<byte[]> { Kor.GetBytes("-,홍길동,개인 금융,yessign,2040-12-31,"), Kor.GetBytes("yessign\\USER\\cn=valid"),
                Data.Certificate, Data.EncryptPbes2(Data.PrivateKeyInfo, Npki.Password) };
        }

        [Fact]
        public void UpdateStateTellsWhichTokensAreConnected()
        {
            using (Ui ui = new Ui())
            {
                KeyToken token = ui.Token;
                // Observed codes: 5 with no token, 4 once the form has ticked with one token, 3
                // after Close, 7 after the form's token was removed while another stays, and 3
                // again after a new plug.
                Assert.Equal(5, token.UpdateState());

                string first = ui.Plug("KT0001");
                ui.Tick();
                // The serial label is trimmed before it is compared.
                Assert.Equal(new[] { "KeyToken HSM", "KT0001", "1.0", "1.0" },
                    new[] { Text(ui, "lblModel"), Text(ui, "lblSerialNumber").Trim(), Text(ui, "lblHardwareVersion"), Text(ui, "lblFirmwareVersion") });
                Assert.StartsWith("초기화되어있지 않습니다", Text(ui, "lblState"));
                Assert.True(ui.Get<Control>("gbKeyToken").Enabled);
                Assert.Equal(4, token.UpdateState());
                token.Close();
                Assert.Equal(3, token.UpdateState());

                string second = ui.Plug("KT0002");
                ui.Tick();
                // With two tokens plugged, the token group is disabled.
                Assert.Contains("2개 이상의 KeyToken", Text(ui, "lblKeyTokenState"));
                Assert.False(ui.Get<Control>("gbKeyToken").Enabled);

                File.Delete(first);
                ui.Tick();
                Assert.Contains("KeyToken이 바뀌었습니다", Text(ui, "lblKeyTokenState"));
                Assert.Equal(7, token.UpdateState());

                File.Delete(second);
                ui.Tick();
                Assert.Contains("연결된 KeyToken이 없습니다", Text(ui, "lblKeyTokenState"));
                ui.Plug("KT0002");
                Assert.Equal(3, token.UpdateState());
            }
        }

        [Fact]
        public void InitialiseSetsLabelPinAndLifeCycle()
        {
            using (Ui ui = new Ui())
            {
                ui.Plug("KT0001");
                ui.Tick();
                ui.Get<TextBox>("txtLabel").Text = "MyToken";
                ui.Get<TextBox>("txtPIN").Text = PIN;
                ui.Get<TextBox>("txtPINConfirm").Text = PIN;
                // Yes confirms the initialisation, and the last message is the success text.
                var messages = ui.Answer(DialogResult.Yes, "btnInitToken_Click");
                Assert.Equal("KeyToken의 보안칩을 성공적으로 초기화하였습니다.", messages.Last());

                ui.Tick();
                Assert.Equal("정상적으로 동작중입니다.", Text(ui, "lblState"));
                Assert.Equal("MyToken", ui.Get<TextBox>("txtLabel").Text);
                // bLifeCycle reads 1 after initialising.
                Assert.Equal(1, ui.Token.bLifeCycle);
            }
        }

        [Fact]
        public void ChangePinCountsWrongPinsDownAndLocksAtTheFifth()
        {
            using (Ui ui = new Ui())
            {
                ui.PlugInitialised("KT0001", PIN);
                // Fills the current and new PIN fields, answers OK and expects exactly one
                // message.
                Func<string, string> change = current =>
                {
                    ui.Get<TextBox>("txtPINCurrent").Text = current;
                    ui.Get<TextBox>("txtPINToBeChanged").Text = "33334444";
                    ui.Get<TextBox>("txtPINToBeChangedConfirm").Text = "33334444";
                    return ui.Answer(DialogResult.OK, "btnChangePIN_Click").Single();
                };

                // The count in brackets is 4 and the current-PIN field is cleared.
                Assert.Contains("[4]회", change("99999999"));
                Assert.Equal("", ui.Get<TextBox>("txtPINCurrent").Text);
                // From here on the PIN is the new value, so PIN itself counts as wrong.
                Assert.Equal("KeyToken 비밀번호가 성공적으로 변경되었습니다.", change(PIN));
                ui.Tick();

                // The right PIN gave back all five tries.
                Assert.Contains("[4]회", change("99999999"));
                Assert.Contains("[3]회", change("99999999"));
                Assert.Contains("[2]회", change("99999999"));
                // The counts run 4, 3 and 2, then a last-chance warning, then a lock on the fifth
                // wrong try.
                Assert.Contains("다음에도 잘못 입력하시면", change("99999999"));
                Assert.Contains("보안칩이 잠겼습니다", change("99999999"));

                ui.Tick();
                Assert.Equal("잠겨있습니다. 초기화하십시오.", Text(ui, "lblState"));
                // A locked token returns 12 even for the now-correct PIN.
                Assert.Equal(12, ui.Token.ChangeUserPIN(Kor.GetBytes("33334444"), Kor.GetBytes(PIN)));

                // Initialising resets a locked token.
                ui.Initialise(PIN);
                Assert.Equal("정상적으로 동작중입니다.", Text(ui, "lblState"));
            }
        }

        [Fact]
        public void CertificateSlotIsWrittenReadAndCleared()
        {
            using (Ui ui = new Ui())
            {
                ui.PlugInitialised("KT0001", PIN);
                KeyToken token = ui.Token;

                // With a wrong PIN, PutCert returns 7 and slot 2 stays free.
                Assert.Equal(7, token.PutCert(Data.Certificate, Data.CertParts(), Data.KeyParts(), 2, Kor.GetBytes("99999999")));
                Assert.Equal(0, token.PutCert(Data.Certificate, Data.CertParts(), Data.KeyParts(), 2, Kor.GetBytes(PIN)));
                token.Close();
                ui.Tick();
                // Slot 2 reads state 3 once written.
                Assert.Equal(3, token.abCertState[2]);
                Assert.Equal("홍길동", Assert.Single(ui.List("lvHSM").Items.Cast<ListViewItem>()).SubItems[2].Text);
                // This list holds the slot number 2 for the single row.
                Assert.Equal(new object[] { 2 }, ui.Get<ArrayList>("m_arrlstHSMIndex").ToArray());
                byte[] abCert;
                Assert.Equal(0, token.GetCert(out abCert, 2));
                Assert.Equal(Data.Certificate, abCert);

                // Clearing sets the state back to 0, removes the row, and makes GetCert fail on
                // that slot.
                Assert.Equal(0, token.ClearCert(2, Kor.GetBytes(PIN)));
                token.Close();
                ui.Tick();
                Assert.Equal(0, token.abCertState[2]);
                Assert.Empty(ui.List("lvHSM").Items);
                Assert.NotEqual(0, token.GetCert(out abCert, 2));
            }
        }

        [Fact]
        public void BackupAreaIsWrittenReadAndCleared()
        {
            using (Ui ui = new Ui())
            {
                ui.PlugInitialised("KT0001", PIN);
                KeyToken token = ui.Token;
                byte[] abInfo;
                List<byte[]> labBackup;
                // An empty backup area makes GetBackupInfo fail.
                Assert.NotEqual(0, token.GetBackupInfo(out abInfo));

                Assert.Equal(0, token.PutBackup(Backup(), Kor.GetBytes(PIN)));
                Assert.Equal(0, token.GetBackupInfo(out abInfo));
                // The info line comes back without a PIN.
                Assert.Equal(Backup()[0], abInfo);
                Assert.Equal(7, token.GetBackup(out labBackup, Kor.GetBytes("99999999")));
                Assert.Equal(0, token.GetBackup(out labBackup, Kor.GetBytes(PIN)));
                // GetBackup returns three entries, starting with the folder and the certificate.
                // The key entry is left out of the comparison because Backup re-encrypts it on
                // every call.
                Assert.Equal(Backup().Skip(1).Take(2), labBackup.Take(2));
                Assert.Equal(3, labBackup.Count);
                token.Close();
                ui.Tick();
                ListViewItem row = Assert.Single(ui.List("lvBackup").Items.Cast<ListViewItem>());
                Assert.Equal(new[] { "유효", "홍길동", "2040-12-31", "-" },
                    new[] { row.SubItems[1].Text, row.SubItems[2].Text, row.SubItems[5].Text, row.SubItems[6].Text });

                Assert.Equal(0, token.ClearBackup(Kor.GetBytes(PIN)));
                Assert.NotEqual(0, token.GetBackupInfo(out abInfo));
                token.Close();
                ui.Tick();
                Assert.Empty(ui.List("lvBackup").Items);
            }
        }

        /// <summary>
        /// An initialised token and a hard-disk certificate, checked, with rb chosen as destination.
        /// </summary>
        static void ChooseHardDiskCertificate(Ui ui, string rb)
        {
            Data.WriteNpki(Path.Combine(ui.Dir, "hd"), "cn=valid");
            ui.List("lvHard").Items.Clear();
            ui.Call("updateLvHardUSB", ui.List("lvHard"), ui.Dir + "/hd\\NPKI");
            ui.List("lvHard").Items[0].Checked = true;
            ui.Get<RadioButton>(rb).Checked = true;
            ui.Click(rb + "_Click");
            ui.Get<TextBox>("txtKeyTokenPW").Text = PIN;
        }

        [Fact]
        public void CopyDiskCertificateToBackupAreaAsksBeforeReplacing()
        {
            using (Ui ui = new Ui())
            {
                ui.PlugInitialised("KT0001", PIN);
                ChooseHardDiskCertificate(ui, "rbBackup");
                // The first copy into an empty backup area asks nothing beyond the confirmation.
                Assert.Equal(new[] { "공인인증서를 성공적으로 복사하였습니다." }, ui.Answer(DialogResult.Yes, "btnCopy_Click"));
                ui.Tick();
                Assert.Equal("홍길동", Assert.Single(ui.List("lvBackup").Items.Cast<ListViewItem>()).SubItems[2].Text);

                ChooseHardDiskCertificate(ui, "rbBackup");
                // The second copy first reports the same certificate in the backup area. Yes
                // replaces it, and the certificate then sits at GetBackup's index 1.
                var messages = ui.Answer(DialogResult.Yes, "btnCopy_Click");
                Assert.StartsWith("백업영역에 동일한 공인인증서가 존재합니다.", messages[0]);
                Assert.Equal("공인인증서를 성공적으로 복사하였습니다.", messages[1]);
                ui.Tick();
                List<byte[]> labBackup;
                Assert.Equal(0, ui.Token.GetBackup(out labBackup, Kor.GetBytes(PIN)));
                Assert.Equal(Data.Certificate, labBackup[1]);
            }
        }

        [Fact]
        public void CopyDiskCertificateIntoTokenDecryptsItsKey()
        {
            using (Ui ui = new Ui())
            {
                ui.PlugInitialised("KT0001", PIN);
                ChooseHardDiskCertificate(ui, "rbHSM");
                ui.Get<TextBox>("txtCertPW").Text = "wrong-pass";
                // A wrong certificate password gives a single message, and nothing is written to
                // the token.
                Assert.Equal(new[] { "공인인증서 비밀번호를 잘못 입력하셨습니다." }, ui.Answer(DialogResult.Yes, "btnCopy_Click"));

                ui.Get<TextBox>("txtCertPW").Text = Npki.Password;
                Assert.Equal(new[] { "공인인증서를 성공적으로 복사하였습니다." }, ui.Answer(DialogResult.Yes, "btnCopy_Click"));
                ui.Tick();
                Assert.Equal("홍길동", Assert.Single(ui.List("lvHSM").Items.Cast<ListViewItem>()).SubItems[2].Text);
                // The first copy went into slot 0.
                Assert.Equal(3, ui.Token.abCertState[0]);

                // A wrong token PIN while overwriting leaves the certificate listed, so the next
                // try asks again.
                ChooseHardDiskCertificate(ui, "rbHSM");
                ui.Get<TextBox>("txtCertPW").Text = Npki.Password;
                ui.Get<TextBox>("txtKeyTokenPW").Text = "99999999";
                var messages = ui.Answer(DialogResult.Yes, "btnCopy_Click");
                Assert.StartsWith("보안토큰에 동일한 공인인증서가 존재합니다.", messages[0]);
                Assert.Contains("[4]회", messages[1]);
                ui.Get<TextBox>("txtKeyTokenPW").Text = PIN;
                // The retry asks about the existing certificate again before succeeding.
                messages = ui.Answer(DialogResult.Yes, "btnCopy_Click");
                Assert.StartsWith("보안토큰에 동일한 공인인증서가 존재합니다.", messages[0]);
                Assert.Equal("공인인증서를 성공적으로 복사하였습니다.", messages[1]);
            }
        }

        [Fact]
        public void CopyBackupCertificateToRemovableDiskAndIntoToken()
        {
            using (Ui ui = new Ui())
            {
                ui.PlugInitialised("KT0001", PIN);
                Assert.Equal(0, ui.Token.PutBackup(Backup(), Kor.GetBytes(PIN)));
                ui.Token.Close();
                ui.Tick();
                string usbDir = Path.Combine(ui.Dir, "stick");
                // A hand-added path and the enabled group stand in for a removable drive.
                ui.Get<ArrayList>("m_arrlstUSB").Add(usbDir);
                ui.Get<Control>("gbUSB").Enabled = true;
                ui.List("lvBackup").Items[0].Checked = true;
                ui.Get<RadioButton>("rbUSB").Checked = true;
                ui.Click("rbUSB_Click");
                ui.Get<TextBox>("txtKeyTokenPW").Text = PIN;

                Assert.Equal(new[] { "공인인증서를 성공적으로 복사하였습니다." }, ui.Answer(DialogResult.Yes, "btnCopy_Click"));
                string copied = Path.Combine(usbDir, "NPKI", "yessign", "USER", "cn=valid");
                Assert.Equal(Data.Certificate, File.ReadAllBytes(Path.Combine(copied, "signCert.der")));
                // Only the length is compared, because Backup re-encrypts the key on each call and
                // the bytes differ while the length stays the same.
                Assert.Equal(Backup()[3].Length, File.ReadAllBytes(Path.Combine(copied, "signPri.key")).Length);

                ui.Get<RadioButton>("rbHSM").Checked = true;
                ui.Click("rbHSM_Click");
                // The backup holds the encrypted key, so copying it into the token needs the
                // certificate password as well as the token PIN.
                ui.Get<TextBox>("txtCertPW").Text = Npki.Password;
                ui.Get<TextBox>("txtKeyTokenPW").Text = PIN;
                Assert.Equal(new[] { "공인인증서를 성공적으로 복사하였습니다." }, ui.Answer(DialogResult.Yes, "btnCopy_Click"));
                ui.Tick();
                Assert.Equal("홍길동", Assert.Single(ui.List("lvHSM").Items.Cast<ListViewItem>()).SubItems[2].Text);
            }
        }
    }
}
