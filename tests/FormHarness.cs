using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace PelvaRix.Tests
{
    /// <summary>
    /// Runs the real window on the test's thread, with a data folder of its own (XDG_DATA_HOME).
    /// Under Mono a message box is modal and blocks: a timer records its text and closes it.
    /// </summary>
    public sealed class FormHarness : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "pelvarix-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Messages = new List<string>();
        public FormPrincipal Form;
        readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };

        public FormHarness()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
            Directory.CreateDirectory(DataDir);
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            closer.Start();
        }

        public string DataDir => Path.Combine(Home, "PelvaRix", "data");

        public string Folder(string name) => Directory.CreateDirectory(Path.Combine(Home, name)).FullName;

        public void Save(string file, string xml) => File.WriteAllText(Path.Combine(DataDir, file), xml);

        public string Read(string file) => File.ReadAllText(Path.Combine(DataDir, file));

        public void Open()
        {
            Form = new FormPrincipal();
            Form.Show();
            Application.DoEvents();
        }

        public T Get<T>(string name) where T : Control => (T)Form.Controls.Find(name, true).Single();

        /// <summary>Presses a button and returns the first message box that follows it.</summary>
        public string Press(string button)
        {
            int seen = Messages.Count;
            Get<Button>(button).PerformClick();
            return WaitFor(() => Messages.Count > seen) ? Messages[seen] : null;
        }

        /// <summary>Runs the message loop until the condition holds, or 30 seconds.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public void Dispose()
        {
            closer.Dispose();
            Form?.Dispose();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
