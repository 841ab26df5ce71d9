using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KeyTokenManager.Tests
{
    /// <summary>
    /// Drives frmMain as a user would: the form is shown, its handlers are called by name, every
    /// message box is answered and its text kept. Each test gets its own folder and its own
    /// token folder (KEYTOKEN_DIR of the winscard stand-in), empty until a test plugs a token.
    /// </summary>
    class Ui : IDisposable
    {
        public const string PIN = "11112222";
        public static readonly Encoding Kor = Encoding.GetEncoding("ks_c_5601-1987");

        public readonly string Dir;
        public readonly string TokenDir;
        public readonly frmMain Form;

        public Ui()
        {
            Dir = Path.Combine(Path.GetTempPath(), "ktm-" + Guid.NewGuid().ToString("N"));
            TokenDir = Path.Combine(Dir, "tokens");
            Directory.CreateDirectory(TokenDir);
            Environment.SetEnvironmentVariable("KEYTOKEN_DIR", TokenDir);
            Form = new frmMain();
            Get<Timer>("tmKeyTokenManager").Stop();
            Form.Show();
        }

        public void Dispose()
        {
            Form.Dispose();
            Directory.Delete(Dir, true);
        }

        public T Get<T>(string sName)
        {
            return (T)typeof(frmMain).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public object Call(string sName, params object[] args)
        {
            try
            {
                return typeof(frmMain).GetMethod(sName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// One tick of the form's timer; the timer that the tick restarts is stopped again.
        /// </summary>
        public List<string> Tick()
        {
            List<string> messages = Answer(DialogResult.OK, () => Call("tmKeyTokenManager_Tick", null, EventArgs.Empty));
            Get<Timer>("tmKeyTokenManager").Stop();
            return messages;
        }

        public void Click(string sHandler)
        {
            Call(sHandler, null, EventArgs.Empty);
        }

        /// <summary>
        /// Runs act and answers every message box it opens with answer; returns their texts.
        /// </summary>
        public static List<string> Answer(DialogResult answer, Action act)
        {
            List<string> messages = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 20;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null && f.Visible)
                    {
                        messages.Add((string)text.GetValue(f));
                        f.DialogResult = answer;
                        f.Close();
                        break;
                    }
                }
            };
            timer.Start();
            try
            {
                act();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return messages;
        }

        public List<string> Answer(DialogResult answer, string sHandler)
        {
            return Answer(answer, () => Click(sHandler));
        }

        /// <summary>
        /// Plugs in a new token file; an empty file is a new token.
        /// </summary>
        public string Plug(string sName)
        {
            string sPath = Path.Combine(TokenDir, sName);
            File.WriteAllBytes(sPath, new byte[0]);
            return sPath;
        }

        /// <summary>
        /// Plugs a new token and initialises it through the form, as a user does.
        /// </summary>
        public void PlugInitialised(string sName, string sPIN)
        {
            Plug(sName);
            Tick();
            Initialise(sPIN);
        }

        public void Initialise(string sPIN)
        {
            Get<TextBox>("txtLabel").Text = "label";
            Get<TextBox>("txtPIN").Text = sPIN;
            Get<TextBox>("txtPINConfirm").Text = sPIN;
            Answer(DialogResult.Yes, "btnInitToken_Click");
            Tick();
        }

        public ListView List(string sName)
        {
            return Get<ListView>(sName);
        }

        public KeyToken Token
        {
            get { return Get<KeyToken>("m_KeyToken"); }
        }
    }
}
