/*
 * Helpers for showing WinForms windows over a native host window. WindowWrapper turns a raw handle
 * into an owner, and ShowModeless brings forward a form that is already visible instead of showing
 * it twice. Progress is a dialog that runs on its own STA thread and can be told to close from any
 * thread, even before its window exists.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Jaltazo.Common.Win32;

namespace Jaltazo.Common.Win32
{
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle) => Handle = handle;

        public IntPtr Handle { get; }
    }
}

namespace Jaltazo.Common.GUI.WinForms
{
    public static class FormExtensions
    {
        public static void ShowModeless(this Form form, IntPtr owner)
        {
            if (form.Visible)
            {
                form.Activate();
                return;
            }
            // Owned by the host window, the form stays above it and minimises with it.
            form.Show(new WindowWrapper(owner));
        }
    }
}

namespace Jaltazo.Common.GUI
{
    public class Progress : Form
    {
        /// <summary>
        /// Marked volatile because End writes it on the caller's thread while Shown reads it on the
        /// dialog's thread.
        /// </summary>
        volatile bool ended;

        public Progress(bool marquee, bool topMost, string title, string text)
        {
            Text = title;
            TopMost = topMost;
            var bar = new ProgressBar { Dock = DockStyle.Bottom };
            Controls.Add(bar);
            Controls.Add(new Label { Dock = DockStyle.Fill, Text = text });
            // Set on the dialog's thread, where the marquee's timer must run.
            Load += (s, e) => bar.Style = marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
            Shown += (s, e) =>
            {
                // Handles End being called before the handle existed, when End could not post
                // Close: the dialog then closes itself as soon as it appears.
                if (ended)
                {
                    Close();
                }
            };
        }

        public void ShowDialogAsync()
        {
            // ShowDialog blocks and runs its own message loop, so the caller returns at once. The
            // thread is a background thread, so an open dialog does not keep the process alive,
            // and WinForms needs STA.
            var thread = new Thread(() => ShowDialog()) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public void End()
        {
            ended = true;
            if (IsHandleCreated)
            {
                // BeginInvoke posts Close to the dialog's own thread, because a form must be
                // closed on the thread that created it.
                BeginInvoke(new Action(Close));
            }
        }
    }
}
