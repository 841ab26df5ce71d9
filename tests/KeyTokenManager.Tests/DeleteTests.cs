/*
 * Runs the form's delete handler on each of its three sources: certificate folders on disk, a
 * certificate slot in the token, and the token's backup area. Each test sets up its data with Npki
 * and the token, lets the form list it, checks rows and answers the confirmation with Yes or No.
 * It then checks what is left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KeyTokenManager.Tests
{
    public class DeleteTests
    {
        const string PIN = Ui.PIN;
        /// <summary>
        /// Seed 4 fixes this class's key and certificate bytes.
        /// </summary>
        static readonly Npki Data = new Npki(4, "홍길동", new DateTime(2040, 12, 31, 0, 0, 0, DateTimeKind.Utc));

        [Fact]
        public void DeleteRemovesTheCheckedDiskFolders()
        {
            using (Ui ui = new Ui())
            {
                string valid = Data.WriteNpki(Path.Combine(ui.Dir, "hd"), "cn=valid");
                string other = Data.WriteNpki(Path.Combine(ui.Dir, "hd"), "cn=other");
                ui.Tick();
                // The list is cleared and then filled from the test's own folder alone, so nothing
                // else on the machine gets checked and deleted.
                ui.List("lvHard").Items.Clear();
                ui.Call("updateLvHardUSB", ui.List("lvHard"), ui.Dir + "/hd\\NPKI");
                foreach (ListViewItem lvi in ui.List("lvHard").Items)
                    lvi.Checked = true;

                // Answering No gives back only the question and leaves the folder in place.
                Assert.Single(ui.Answer(DialogResult.No, "btnDelete_Click"));
                Assert.True(Directory.Exists(valid));

                // The last message is the success text, and both checked folders are gone.
                Assert.Equal("공인인증서를 성공적으로 삭제하였습니다.", ui.Answer(DialogResult.Yes, "btnDelete_Click").Last());
                Assert.False(Directory.Exists(valid));
                Assert.False(Directory.Exists(other));
                // The drive list field ends up as an empty string after the deletion.
                Assert.Equal("", ui.Get<string>("m_sDriveList"));
            }
        }

        [Fact]
        public void DeleteFreesTheCheckedTokenSlot()
        {
            using (Ui ui = new Ui())
            {
                ui.PlugInitialised("KT0001", PIN);
                // Slots 0 and 1 both receive the same certificate and key.
                for (int iSlot = 0; iSlot < 2; iSlot++)
                    Assert.Equal(0, ui.Token.PutCert(Data.Certificate, Data.CertParts(), Data.KeyParts(), iSlot, Ui.Kor.GetBytes(PIN)));
                ui.Token.Close();
                ui.Tick();

                // Row 1 is the certificate in slot 1.
                ui.List("lvHSM").Items[1].Checked = true;
                ui.Get<TextBox>("txtKeyTokenPW").Text = "99999999";
                // The wrong PIN leaves four tries, shown in brackets, and the handler stops before
                // anything is cleared.
                Assert.Contains("[4]회", ui.Answer(DialogResult.Yes, "btnDelete_Click").Last());
                ui.Get<TextBox>("txtKeyTokenPW").Text = PIN;
                Assert.Equal("공인인증서를 성공적으로 삭제하였습니다.", ui.Answer(DialogResult.Yes, "btnDelete_Click").Last());

                ui.Tick();
                Assert.Single(ui.List("lvHSM").Items);
                // Slot 0 keeps state 3 and slot 1 drops to 0, the same values TokenTests sees
                // after a write and after a clear.
                Assert.Equal(new byte[] { 3, 0 }, ui.Token.abCertState.Take(2));
            }
        }

        [Fact]
        public void DeleteEmptiesTheBackupArea()
        {
            using (Ui ui = new Ui())
            {
                ui.PlugInitialised("KT0001", PIN);
                // The backup takes four entries: a comma-separated info line, the relative
                // certificate folder, the certificate and the key.
                Assert.Equal(0, ui.Token.PutBackup(new List<byte[]> { Ui.Kor.GetBytes("-,홍길동,개인 금융,yessign,2040-12-31,"),
                    Ui.Kor.GetBytes("yessign\\USER\\cn=valid"), Data.Certificate, Data.PrivateKeyInfo }, Ui.Kor.GetBytes(PIN)));
                ui.Token.Close();
                ui.Tick();

                ui.List("lvBackup").Items[0].Checked = true;
                ui.Get<TextBox>("txtKeyTokenPW").Text = PIN;
                Assert.Equal("공인인증서를 성공적으로 삭제하였습니다.", ui.Answer(DialogResult.Yes, "btnDelete_Click").Last());

                ui.Tick();
                // After the tick the backup list has no rows, so the area was emptied.
                Assert.Empty(ui.List("lvBackup").Items);
            }
        }
    }
}
