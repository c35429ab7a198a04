/*
 * Drives the Console form end to end through reflection. Each test points the device backend,
 * through an environment variable, at a fresh temporary directory. There it writes plain-text
 * device lists and a camera-in-use marker file, then reads the form's private controls and calls
 * its private handlers. SetUp clears the registry subtree and the saved setup XML, so each test
 * starts with no remembered choices. It also starts a UI timer that closes modal message boxes and
 * keeps their text in messages. Media inputs are hand-built RIFF files written into the same
 * directory, and all waits pump the message loop so that timers and form events run on the test
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NUnit.Framework;

namespace FileCam_Console.Tests
{
    /// <summary>
    /// Drives the real Console form, shown as Program shows it, against the backend stand-in,
    /// whose hardware is a fresh DORVERIO_STUB_DIR for each test.
    /// </summary>
    [TestFixture]
    public class ConsoleTests
    {
        /// <summary>
        /// Registry key holding another application's device lists and current indices; the console
        /// reads it, InstallDalmevelDesktop writes it, and SetUp deletes its parent subtree.
        /// </summary>
        private const string DalmevelKey = @"Software\Dalmevel\Dalmevel Desktop\2.0";
        /// <summary>
        /// Covers private instance and static members, so Get and Call reach form fields and
        /// handlers and RunMain reaches the static Main.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Temporary directory the device backend reads through the environment variable; the
        /// generated media files are written here too.
        /// </summary>
        private string hardware;
        private Console console;
        private List<string> messages;
        /// <summary>
        /// A WinForms timer ticks on the UI thread only while messages are pumped: during DoEvents,
        /// WaitFor, or a modal dialog's own message loop.
        /// </summary>
        private System.Windows.Forms.Timer messageCloser;

        [SetUp]
        public void SetUp()
        {
            hardware = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(hardware);
            Environment.SetEnvironmentVariable("DORVERIO_STUB_DIR", hardware);
            // Order matters, because tests pick devices by combo index: index 1 is the first name
            // here and index 2 the second, since None sits at index 0.
            WriteDevices("video-devices", "Cam A", "Caméra intégrée");
            WriteDevices("audio-devices", "Mic One");
            // Tests start with the camera marked in use, so the console connects as soon as it
            // opens.
            SetCameraInUse(true);
            // Passing false makes the delete a no-op when the subtree is absent.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Dalmevel", false);
            // Removes the remembered combo indices so a fresh Open falls back to the registry or
            // None; File.Delete does nothing when the file is missing.
            File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/VDMPSetup.xml");

            // A MessageBox is modal: this closes each one as it opens and keeps its text.
            messages = new List<string>();
            messageCloser = new System.Windows.Forms.Timer();
            messageCloser.Interval = 50;
            messageCloser.Tick += delegate
            {
                // ToList copies the open-form collection first, because Close changes it during
                // the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    // A form counts as a message box only if it has a private field with this
                    // name; its text is read before the form is closed.
                    FieldInfo text = form.GetType().GetField("msgbox_text", Private);
                    if (text != null)
                    {
                        messages.Add((string)text.GetValue(form));
                        form.Close();
                    }
                }
            };
            messageCloser.Start();
        }

        [TearDown]
        public void TearDown()
        {
            // Tests that use RunMain never set console, and others close it themselves, so both
            // null and disposed consoles are skipped.
            if (console != null && !console.IsDisposed)
            {
                console.Close();
            }
            // Disposing stops the timer so it cannot fire into the next test.
            messageCloser.Dispose();
            Directory.Delete(hardware, true);
        }

        [Test]
        public void StartRefusesWithoutDalmevelDesktopOrWhenAlreadyRunningElseOpensTheConsole()
        {
            // Program.Main returns when its Console closes: this closes each one that opens.
            List<string> opened = new List<string>();
            // Records each console's title before closing it, so the test can tell whether Main
            // opened a window and which one.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
            closer.Interval = 200;
            closer.Tick += delegate
            {
                foreach (Console form in Application.OpenForms.OfType<Console>().ToList())
                {
                    opened.Add(form.Text);
                    form.Close();
                }
            };
            closer.Start();

            // The registry subtree was deleted in SetUp, so this run shows the not-installed
            // message and opens no console.
            RunMain();
            Assert.That(messages, Has.Some.StartsWith("DalmevelDesktop Media Player requires DalmevelDesktop to be installed."));

            InstallDalmevelDesktop(0, 0);
            // held tells the test thread that the mutex is owned before Main runs; release keeps
            // it owned until Main has returned.
            ManualResetEvent held = new ManualResetEvent(false), release = new ManualResetEvent(false);
            Thread otherInstance = new Thread(delegate()
            {
                // A mutex can be reacquired by the thread that owns it, so it is held on another
                // thread for Main to find it taken.
                using (Mutex mutex = new Mutex(false, "VDMPConsole"))
                {
                    mutex.WaitOne();
                    held.Set();
                    release.WaitOne();
                    // ReleaseMutex must run on the owning thread, so it stays inside the same
                    // delegate.
                    mutex.ReleaseMutex();
                }
            });
            otherInstance.Start();
            held.WaitOne();
            RunMain();
            release.Set();
            otherInstance.Join();
            Assert.That(messages, Has.Some.EqualTo("DalmevelDesktop Media Player is alraedy running."));
            // Neither refused start may have shown a console.
            Assert.IsEmpty(opened);

            // Installed and with the mutex free, Main opens one console, and the closer timer
            // closes it so Main returns.
            RunMain();
            closer.Dispose();
            CollectionAssert.AreEqual(new[] { "DalmevelDesktop Media Player Console" }, opened);
        }

        [Test]
        public void ConnectsWhileTheCameraIsInUseAndTearsDownOnTheDisconnectSignal()
        {
            Open();
            // Connected at once because SetUp created the camera-in-use marker.
            Assert.AreEqual("Connected", Status);
            // Index 1 is Cam A, the first device after None.
            Webcams.SelectedIndex = 1;
            Drop(MakeWav(5));
            Click("btnPlay");
            Assert.IsTrue(Get<Button>("btnStop").Enabled);

            // Removing the marker file is the disconnect signal; WaitFor pumps messages so the
            // console's timers can notice it within 3 s.
            SetCameraInUse(false);
            Assert.IsTrue(WaitFor(() => Status == "Not connected", 3000));
            Assert.IsFalse(Get<Button>("btnStop").Enabled, "the file stops");
            Assert.AreEqual(LiveState.NotLive, Get<LiveState>("liveState"), "the devices unplug");

            // Every 3 s while unconnected with a device chosen, it connects again and goes live.
            SetCameraInUse(true);
            // 4000 ms leaves room for one 3 s retry cycle plus pumping delay.
            Assert.IsTrue(WaitFor(() => Status == "Connected", 4000));
            Assert.AreEqual(LiveState.Live, Get<LiveState>("liveState"));
        }

        [Test]
        public void ListsTheCaptureDevicesAfterNoneAndRefreshes()
        {
            Open();
            // Items are compared in order: None first, then the file's lines as written, accents
            // kept.
            CollectionAssert.AreEqual(new[] { "None", "Cam A", "Caméra intégrée" }, Webcams.Items);
            CollectionAssert.AreEqual(new[] { "None", "Mic One" }, Microphones.Items);

            // Rewriting the list changes nothing by itself; only the Refresh click rescans.
            WriteDevices("audio-devices", "Mic One", "Mic Two");
            Click("btnRefresh");
            CollectionAssert.AreEqual(new[] { "None", "Mic One", "Mic Two" }, Microphones.Items);
        }

        [Test]
        public void ChoosingADeviceGoesLiveNoneUnplugsAndAnUnpluggedDeviceFails()
        {
            Open();
            // The first webcam is unplugged since the scan; the second is device 1 still.
            WriteDevices("video-devices", "Cam X", "Caméra intégrée");
            // Index 2 is Caméra intégrée, which the new list still has at the same position, so
            // going live succeeds.
            Webcams.SelectedIndex = 2;
            Assert.AreEqual(LiveState.Live, Get<LiveState>("liveState"));
            // Another choice while live unplugs the live devices before going live again.
            Microphones.SelectedIndex = 1;
            Assert.AreEqual(LiveState.Live, Get<LiveState>("liveState"));
            Assert.IsEmpty(messages);

            // The microphone goes to None first, then the camera, and only then is NotLive
            // checked.
            Microphones.SelectedIndex = 0;
            Webcams.SelectedIndex = 0;
            Assert.AreEqual(LiveState.NotLive, Get<LiveState>("liveState"));

            // The combo still offers Cam A from the first scan, but the backend now lists Cam X
            // there, so connecting fails with a message and the state stays not live.
            Webcams.SelectedIndex = 1;
            Assert.That(messages, Has.Some.EqualTo("Error occurred when connecting to devices"));
            Assert.AreEqual(LiveState.NotLive, Get<LiveState>("liveState"));
        }

        [Test]
        public void LoadsAMediaFileWarnsOfAHalfSupportedOneAndRefusesAnUnsupportedOne()
        {
            Open();
            Drop(MakeWav(2));
            // The label reads position over length in minutes and seconds, so a 2 s WAV at the
            // start gives 0:00 / 0:02.
            Assert.AreEqual("0:00 / 0:02", Get<Label>("lblPlayTime").Text);
            Assert.IsTrue(Get<Button>("btnPlay").Enabled);
            Assert.IsTrue(Get<PictureBox>("pbScrubber").Enabled);

            // Half supported: a message, then loaded as the rest of the file allows.
            string avi = MakeAviWithUndecodableVideo(3);
            // Drop calls the drag-drop handler directly, as if a user had dropped the file.
            Drop(avi);
            Assert.That(messages, Has.Some.StartsWith("The video in the file " + avi + " is not a supported format."));
            Assert.AreEqual("0:00 / 0:03", Get<Label>("lblPlayTime").Text);
            Assert.IsTrue(Get<Button>("btnPlay").Enabled);

            // A text file with no media headers at all.
            string text = Path.Combine(hardware, "notes.txt");
            File.WriteAllText(text, "not media\n");
            Drop(text);
            Assert.That(messages, Has.Some.EqualTo("The file " + text + " is not a supported format."));
            // After the refusal, Play is disabled even though a playable file was loaded before.
            Assert.IsFalse(Get<Button>("btnPlay").Enabled);
            Assert.IsTrue(Get<Label>("lblFileUnsupported").Visible);
        }

        [Test]
        public void PlaysPausesStopsAndStopsByItselfAtTheEnd()
        {
            Open();
            Drop(MakeWav(2));
            // With the camera not in use, Play shows a message and does not start, so Stop stays
            // disabled.
            SetCameraInUse(false);
            Click("btnPlay");
            Assert.That(messages, Has.Some.StartsWith("The FileCam virtual camera is not currently in use."));
            Assert.IsFalse(Get<Button>("btnStop").Enabled);

            SetCameraInUse(true);
            Click("btnPlay");
            Label time = Get<Label>("lblPlayTime");
            // The label must reach one second within 1900 ms; on failure its current text becomes
            // the assertion message.
            Assert.IsTrue(WaitFor(() => time.Text == "0:01 / 0:02", 1900), time.Text);

            Click("btnPause");
            int knob = Get<PictureBox>("pbScrubber").Left;
            // A condition that is always false just pumps messages for 400 ms, time in which the
            // position would advance if pause did not hold it.
            WaitFor(() => false, 400);
            // Runs the update tick by hand, so the knob is placed from the current time before it
            // is compared.
            Call("playTimeUpdate_Tick", null, EventArgs.Empty);
            Assert.AreEqual(knob, Get<PictureBox>("pbScrubber").Left, "pause holds the time");

            Click("btnStop");
            // Stop rewinds the time to zero.
            Assert.AreEqual("0:00 / 0:02", time.Text);

            Click("btnPlay");
            // A 2 s file ends by itself: Stop becomes disabled, the indicator hides and the time
            // resets.
            Assert.IsTrue(WaitFor(() => !Get<Button>("btnStop").Enabled, 3000), "stops at the end");
            Assert.IsFalse(Get<Label>("lblPlayIndicator").Visible);
            Assert.AreEqual("0:00 / 0:02", time.Text);
        }

        [Test]
        public void DroppingTheKnobHalfwaySeeksToHalfTheLength()
        {
            Open();
            Drop(MakeWav(4));
            PictureBox knob = Get<PictureBox>("pbScrubber");
            Label track = Get<Label>("lblScrubber");
            Panel panel = Get<Panel>("panelControl");
            // The grab offset is the knob's centre in its own coordinates, so the knob's centre
            // should land under the cursor.
            MouseEventArgs grab = new MouseEventArgs(MouseButtons.Left, 1, knob.Width / 2, knob.Height / 2, 0);

            // The knob is grabbed at its centre and dragged a little past the track's middle.
            int halfway = track.Left + track.Width / 2 + 2;
            Call("pbScrubber_MouseDown", knob, grab);
            // The drag target is the real cursor position, converted from panel to screen
            // coordinates; the event args carry only the grab offset.
            Cursor.Position = console.PointToScreen(new Point(panel.Left + halfway, panel.Top + track.Top));
            WaitFor(() => false, 200);
            Call("pbScrubber_MouseMove", knob, grab);
            int dropped = knob.Left;
            // ±1 px allows for rounding when the knob is centred on the cursor.
            Assert.That(dropped + knob.Width / 2, Is.InRange(halfway - 1, halfway + 1));
            WaitFor(() => false, 200);
            // Worked case: a 4 s file with the knob centre at the track's middle reads 0:02.
            Assert.AreEqual("0:02 / 0:04", Get<Label>("lblPlayTime").Text, "the time under the knob");

            Call("pbScrubber_MouseUp", knob, grab);
            Assert.AreEqual("0:02 / 0:04", Get<Label>("lblPlayTime").Text);
            // After the seek, the knob is placed from the seeked time and must stay within 2 px of
            // where it was dropped.
            Assert.That(knob.Left, Is.InRange(dropped - 2, dropped + 2), "the knob follows the seeked time");
        }

        [Test]
        public void RemembersTheCameraAndMicrophoneFirstFromDalmevelDesktop()
        {
            // Registry indices leave out None, so camera 1 becomes combo index 2 (Caméra intégrée)
            // and microphone 0 becomes combo index 1 (Mic One).
            InstallDalmevelDesktop(1, 0);
            Open();
            Assert.AreEqual("Caméra intégrée", Webcams.SelectedItem);
            Assert.AreEqual("Mic One", Microphones.SelectedItem);

            // These choices differ from the registry's, so after reopening, 1 and 0 can only come
            // from what the close saved.
            Webcams.SelectedIndex = 1;
            Microphones.SelectedIndex = 0;
            console.Close();
            Open();
            Assert.AreEqual(1, Webcams.SelectedIndex);
            Assert.AreEqual(0, Microphones.SelectedIndex);
        }

        [Test]
        public void ChoicesThatNoLongerMatchTheDevicesFallBackToNone()
        {
            // Dalmevel Desktop's current camera is one this machine doesn't list.
            WriteDevices("video-devices", "Cam A");
            // Registry camera 1 names Caméra intégrée, which the one-device list lacks, so the
            // camera falls back to 0; microphone 0 matches Mic One at combo 1.
            InstallDalmevelDesktop(1, 0);
            Open();
            Assert.AreEqual(0, Webcams.SelectedIndex);
            Assert.AreEqual(1, Microphones.SelectedIndex);

            // The saved microphone was unplugged since the last start.
            console.Close();
            // No names writes an empty file, so no microphone is listed.
            WriteDevices("audio-devices");
            Open();
            Assert.AreEqual(0, Microphones.SelectedIndex);
            Assert.AreEqual(0, Webcams.SelectedIndex);
        }

        /// <summary>
        /// These read the form's fields on each access, so they follow the current console after a
        /// reopen.
        /// </summary>
        private ComboBox Webcams { get { return Get<ComboBox>("comboWebcams"); } }
        private ComboBox Microphones { get { return Get<ComboBox>("comboMicrophone"); } }
        private string Status { get { return Get<ToolStripStatusLabel>("lblConnectionStatus").Text; } }

        /// <summary>
        /// DoEvents lets Load and Shown handlers run before the test reads any controls.
        /// </summary>
        private void Open()
        {
            console = new Console();
            console.Show();
            Application.DoEvents();
        }

        private static void RunMain()
        {
            // Main is found as a non-public static method and invoked with no arguments.
            typeof(Console).Assembly.GetType("FileCam_Console.Program").GetMethod("Main", Private).Invoke(null, null);
        }

        private T Get<T>(string field)
        {
            // GetField returns null for an unknown name, so a misspelt field throws
            // NullReferenceException here.
            return (T)typeof(Console).GetField(field, Private).GetValue(console);
        }

        private void Call(string method, params object[] args)
        {
            typeof(Console).GetMethod(method, Private).Invoke(console, args);
        }

        private void Click(string button)
        {
            // PerformClick raises Click only when the button is enabled and visible; DoEvents then
            // runs any posted work.
            Get<Button>(button).PerformClick();
            Application.DoEvents();
        }

        private void Drop(string path)
        {
            // Wraps the path as a one-file FileDrop payload, with Link as both the allowed and the
            // current effect.
            DataObject data = new DataObject(DataFormats.FileDrop, new[] { path });
            Call("txtFile_DragDrop", null, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link));
        }

        private static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            // Wall-clock deadline; a condition that becomes true on the last pass still returns
            // true, and 3000 ms allows about 150 polls of 20 ms.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        private void WriteDevices(string file, params string[] names)
        {
            // One name per line; no names gives an empty file, meaning no devices.
            File.WriteAllLines(Path.Combine(hardware, file), names);
        }

        private void SetCameraInUse(bool inUse)
        {
            string path = Path.Combine(hardware, "camera-in-use");
            if (inUse)
            {
                // Only the file's existence matters, not its content.
                File.WriteAllText(path, "");
            }
            else
            {
                // File.Delete does nothing if the file is absent, so marking not in use twice does
                // not fail.
                File.Delete(path);
            }
        }

        private static void InstallDalmevelDesktop(int currentCamera, int currentMicrophone)
        {
            // CreateSubKey opens the key if it exists, so repeated calls overwrite the values.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(DalmevelKey);
            // A string array is stored as a multi-string value, and the ints as DWORDs.
            key.SetValue("Cameras", new[] { "Cam A", "Caméra intégrée" });
            key.SetValue("Current Camera", currentCamera);
            key.SetValue("Microphones", new[] { "Mic One" });
            key.SetValue("Current Microphone", currentMicrophone);
            key.Close();
        }

        /// <summary>
        /// A silent 8 kHz, 8-bit mono PCM WAV file of the given length.
        /// </summary>
        private string MakeWav(int seconds)
        {
            // Worked size for 2 s: the body is 4 bytes of WAVE, 24 of fmt and 16008 of data, so
            // the RIFF length is 16036 and the file is 16044 bytes.
            return WriteMedia("clip" + seconds + ".wav", Chunk("RIFF", "WAVE", PcmFormat(), Silence(seconds)));
        }

        /// <summary>
        /// An AVI file of the given length: MakeWav's audio beside a 16x16 video stream whose
        /// codec "XXXX" has no decoder.
        /// </summary>
        private string MakeAviWithUndecodableVideo(int seconds)
        {
            byte[] videoHeader = Chunk("LIST", "strl",
                Chunk("strh", "vidsXXXX", new[] { 0, 0, 0, 1, 1, 0, seconds, 0, 0, 0, 0, 0 }),
                Chunk("strf", new[] { 40, 16, 16, 1 | 24 << 16 }, "XXXX", new[] { 0, 0, 0, 0, 0 }));
            byte[] audioHeader = Chunk("LIST", "strl",
                Chunk("strh", "auds\0\0\0\0", new[] { 0, 0, 0, 1, 8000, 0, 8000 * seconds, 0, 0, 1, 0, 0 }),
                PcmFormat("strf"));
            byte[] mainHeader = Chunk("avih", new[] { 1000000, 0, 0, 0, seconds, 0, 2, 0, 0, 0, 0, 0, 0, 0 });
            // The movi list holds a single chunk tagged for stream 1, the second strl (audio); no
            // video data is written.
            return WriteMedia("clip" + seconds + ".avi", Chunk("RIFF", "AVI ",
                Chunk("LIST", "hdrl", mainHeader, videoHeader, audioHeader),
                Chunk("LIST", "movi", Silence(seconds, "01wb"))));
        }

        /// <summary>
        /// Each int packs two 16-bit fields in little-endian order, so 1 | 8 &lt;&lt; 16 writes 1
        /// and then 8.
        /// </summary>
        private static byte[] PcmFormat(string id = "fmt ")
        {
            return Chunk(id, new[] { 1 | 1 << 16, 8000, 8000, 1 | 8 << 16 });
        }

        private static byte[] Silence(int seconds, string id = "data")
        {
            // 128 is the midpoint of unsigned 8-bit PCM, i.e. silence; at one byte per sample,
            // 8000 bytes make a second.
            return Chunk(id, Enumerable.Repeat((byte)128, 8000 * seconds).ToArray());
        }

        /// <summary>
        /// A RIFF chunk: its id, its length, then its parts (four-character codes, ints or bytes).
        /// </summary>
        private static byte[] Chunk(string id, params object[] parts)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            foreach (object part in parts)
            {
                if (part is string)
                {
                    // A char array is written without a length prefix, one byte per ASCII
                    // character or "\0".
                    writer.Write(((string)part).ToCharArray());
                }
                else if (part is int[])
                {
                    // Each int becomes four little-endian bytes.
                    Array.ForEach((int[])part, writer.Write);
                }
                else
                {
                    // Any other part is cast to byte[], so an unexpected type throws
                    // InvalidCastException.
                    writer.Write((byte[])part);
                }
            }
            MemoryStream chunk = new MemoryStream();
            BinaryWriter header = new BinaryWriter(chunk);
            header.Write(id.ToCharArray());
            // The length counts the body only, not the 8-byte id and length header.
            header.Write((int)body.Length);
            header.Write(body.ToArray());
            return chunk.ToArray();
        }

        private string WriteMedia(string name, byte[] content)
        {
            // Written into the hardware directory so TearDown removes it; the same length gives
            // the same name and overwrites the file.
            string path = Path.Combine(hardware, name);
            File.WriteAllBytes(path, content);
            return path;
        }
    }
}
