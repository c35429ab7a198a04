/*
 * Drives a media-player console form that connects to a backend through the static Backend class,
 * lists webcams and microphones, and either streams the chosen devices live or plays a loaded
 * file. Changing a device selection unplugs any live session and calls GoLive, and a 3-second
 * timer retries connecting and going live while unconnected. Play, pause and stop buttons control
 * file playback, a 200 ms timer refreshes the time label, and a draggable scrubber seeks through
 * Backend.FileScrubTo when the mouse is released. Camera and microphone choices persist as combo
 * indices in an XML file, seeded from registry values on first run.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace FileCam_Console
{
    public partial class Console : Form
    {
        private const string LIVE_BUTTON_START_TEXT = "Stream Live Camera+Microphone";
        private const string LIVE_BUTTON_STOP_TEXT = "Stop Live Streaming";

        /// <summary>
        /// Set to Live only after Backend.GoLive succeeds and cleared by Unplug, so selection
        /// changes know whether a session must be unplugged first.
        /// </summary>
        private LiveState liveState = LiveState.NotLive;
        private ConnectionState connectionState = ConnectionState.Unconnected;
        /// <summary>
        /// The settings file sits in the user's Personal folder and holds only the two combo
        /// indices, not device names.
        /// </summary>
        private string VDMP_SETUP_FILENAME = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\VDMPSetup.xml";
        /// <summary>
        /// Set while a connection attempt or connection is active, so the static disconnect
        /// callback can find the form; null means further signals are ignored.
        /// </summary>
        private static Console mainInstance = null;
        private delegate void updateTimeDelegateType(Label target, Button stopButton);
        private updateTimeDelegateType updateTimeDelegate;
        private static webcamDisconnectDelegateType webcamDisconnectDelegate = webcamRequestedDisconnect;
        private delegate void webcamDisconnectDelegateType(Console formInstance);
        private static Backend.DisconnectCallbackType webcamSignaledDisconnectCallback = webcamSignaledDisconnect;
        /// <summary>
        /// The two timers share one tick handler: playTimeUpdate refreshes every 200 ms during
        /// playback, and scrubTimer refreshes every 66 ms while the scrubber is dragged.
        /// </summary>
        private System.Windows.Forms.Timer playTimeUpdate = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer scrubTimer = new System.Windows.Forms.Timer();
        private bool scrubDrag = false;
        /// <summary>
        /// Horizontal offset of the mouse inside the scrubber thumb at MouseDown, so the same point
        /// of the thumb stays under the cursor while dragging.
        /// </summary>
        private int scrubGrabX = 0;

        public Console()
        {
            InitializeComponent();
            updateTimeDelegate = updateTime;
        }

        /// <summary>
        /// Runs after refreshDevices has filled the combos; each assignment to SelectedIndex fires
        /// comboDevices_SelectedIndexChanged and may start a live session.
        /// </summary>
        private void LoadCameraMicSetup()
        {	
            XmlSerializer serializer = new XmlSerializer (typeof (PersistedSetup));
		    PersistedSetup ps;

            using (TextReader reader = new StreamReader(VDMP_SETUP_FILENAME))
            {
                ps = (PersistedSetup)serializer.Deserialize(reader);
            }

            // A saved index beyond the current device list falls back to 0, the "None" entry; for
            // example, a saved 3 with only 2 items selects None.
            if (ps.cameraSelection < comboWebcams.Items.Count)
            {
                comboWebcams.SelectedIndex = ps.cameraSelection;
            }
            else
            {
                // Saved selection doesn't exist anymore
                comboWebcams.SelectedIndex = 0;
            }

            if (ps.microphoneSelection < comboMicrophone.Items.Count)
            {
                comboMicrophone.SelectedIndex = ps.microphoneSelection;
            }
            else
            {
                // Saved selection doesn't exist anymore
                comboMicrophone.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// With firstTimeCreate the indices come from registry values instead of the combos, and
        /// any failure reading them leaves both at 0.
        /// </summary>
        private void SaveCameraMicSetup(bool firstTimeCreate)
        {	
		    PersistedSetup ps = new PersistedSetup();

            if (firstTimeCreate)
            {
                ps.cameraSelection = 0;
                ps.microphoneSelection = 0;

                RegistryKey rkDalmevelSetup;

                string[] Microphones = null;
                int iCurrentMic = -1;
                string[] Cameras = null;
                int iCurrentCamera = -1;

                try
                {
                    rkDalmevelSetup = Registry.CurrentUser.OpenSubKey(@"Software\Dalmevel\Dalmevel Desktop\2.0");
                    if (rkDalmevelSetup != null)
                    {
                        iCurrentMic = (int)rkDalmevelSetup.GetValue("Current Microphone");
                        iCurrentCamera = (int)rkDalmevelSetup.GetValue("Current Camera");

                        Cameras = (string[])rkDalmevelSetup.GetValue("Cameras");
                        Microphones = (string[])rkDalmevelSetup.GetValue("Microphones");
                        rkDalmevelSetup.Close();

                        // Registry entries are matched by name against the combo items, because
                        // the combo indices are shifted by the leading "None" entry; a name that
                        // is not found gives -1, which is reset to 0.
                        ps.cameraSelection = comboWebcams.Items.IndexOf(Cameras[iCurrentCamera]);
                        if (-1 == ps.cameraSelection)
                        {
                            ps.cameraSelection = 0;
                        }

                        ps.microphoneSelection = comboMicrophone.Items.IndexOf(Microphones[iCurrentMic]);
                        if (-1 == ps.microphoneSelection)
                        {
                            ps.microphoneSelection = 0;
                        }
                    }
                }
                catch (Exception) 
                {
                    // Ignoring when Registry said there was a value for iCurrentMic and a value for iCurrentCamera
                    // but the actual array didn't contain valid values
            }
        }
        else
        {
            ps.cameraSelection = comboWebcams.SelectedIndex;
            ps.microphoneSelection = comboMicrophone.SelectedIndex;
        }

            XmlSerializer serializer = new XmlSerializer(typeof(PersistedSetup));
            // Writes the file fresh, replacing any earlier settings.
            TextWriter writer = new StreamWriter(VDMP_SETUP_FILENAME);
            serializer.Serialize(writer, ps);
            writer.Close();
        }

        /// <summary>
        /// Order matters: connect, then fill the device lists, then start the retry timer, and only
        /// then restore saved selections, which need the combos filled.
        /// </summary>
        private void Console_Load(object sender, EventArgs e)
        {
            panelControl.Enabled = true;
            panelDevices.Enabled = true;
            btnStop.Enabled = false;
            btnPlay.Enabled = false;
            btnPause.Enabled = false;
            lblPlayIndicator.Visible = false;
            lblPauseIndicator.Visible = false;
            lblFileUnsupported.Visible = false;
            lblPlayTime.Visible = false;
            SetScrubberEnabled(false);
            playTimeUpdate.Interval = 200;
            playTimeUpdate.Tick += new System.EventHandler(playTimeUpdate_Tick);
            scrubTimer.Interval = 66;
            scrubTimer.Tick += new System.EventHandler(playTimeUpdate_Tick);

            attemptWebcamConnect();
            refreshDevices();

            ConnectionSequenceTimer.Enabled = true;

            try
            {
                // A missing file is created from the registry and read back; any other failure
                // picks index 1, the first real device when one exists, else 0 ("None") when the
                // list holds only that entry.
                LoadCameraMicSetup();
            }
            catch (FileNotFoundException)
            {
                // No settings file, just write it from the devices
                SaveCameraMicSetup(true);
                LoadCameraMicSetup();
            }
            catch (Exception)
            {
                // Something bad happened, just write default values.
                comboWebcams.SelectedIndex = Math.Min(1, comboWebcams.Items.Count - 1);
                comboMicrophone.SelectedIndex = Math.Min(1, comboMicrophone.Items.Count - 1);
            }
        }

        /// <summary>
        /// Invoke runs updateTime on the thread that owns the label.
        /// </summary>
        private void playTimeUpdate_Tick(object sender, EventArgs e) {
            lblPlayTime.Invoke(updateTimeDelegate, lblPlayTime, btnStop);
        }

        private void btnGoLive_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Saves the current selections before the backend is torn down, then unloads the file,
        /// unplugs live devices and disconnects.
        /// </summary>
        private void Console_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveCameraMicSetup(false);

            Backend.UnloadFile();
            Unplug();
            webcamDisconnect();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            refreshDevices();
        }

        /// <summary>
        /// Connects again before playing, because the connection may have dropped; playback starts
        /// only when StartFile returns 0.
        /// </summary>
        private void btnPlay_Click(object sender, EventArgs e)
        {
            if (attemptWebcamConnect()) {
                if (Backend.StartFile() == 0)
                {
                    btnPlay.Enabled = false;
                    lblPlayIndicator.Visible = true;
                    btnStop.Enabled = true;
                    btnPause.Enabled = true;
                    lblPauseIndicator.Visible = false;
                    // The file path and chooser stay locked while playing and are re-enabled by
                    // btnStop_Click.
                    txtFile.Enabled = false;
                    btnChooseFile.Enabled = false;
                    playTimeUpdate.Start();
                }
            } else {
                MessageBox.Show("The FileCam virtual camera is not currently in use.\r\nThe camera must be in use by an external application to send video to it", "Failed connecting to virtual camera", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            UpdateScrubberPlaying();
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            Backend.PauseFile();
            btnPlay.Enabled = true;
            btnPause.Enabled = false;
            lblPauseIndicator.Visible = true;
            playTimeUpdate.Stop();
            // The timer is stopped, so the label is refreshed once here to show the paused
            // position.
            updateTime(lblPlayTime, btnStop);

            UpdateScrubberPlaying();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            Backend.StopFile();
            btnStop.Enabled = false;
            lblPlayIndicator.Visible = false;
            lblPauseIndicator.Visible = false;
            // Play is re-enabled only when a file was loaded and not marked unsupported.
            btnPlay.Enabled = !lblFileUnsupported.Visible && txtFile.Text.Length > 0;
            btnPause.Enabled = false;
            txtFile.Enabled = true;
            btnChooseFile.Enabled = true;
            playTimeUpdate.Stop();
            updateTime(lblPlayTime, btnStop);

            UpdateScrubberPlaying();
        }

        /// <summary>
        /// Backend.LoadFile returns a negative value on failure, 0 on full success, 1 when only the
        /// audio failed and 2 when only the video failed.
        /// </summary>
        private void LoadFile(string pathname) {
            //Filename has changed, attempt to reload the file.
            txtFile.Text = pathname;
            int iResult = Backend.LoadFile(txtFile.Text);
            if (iResult >= 0)
            {
                lblFileUnsupported.Visible = false;
                btnPlay.Enabled = true;
                updateTime(lblPlayTime, btnStop);
                lblPlayTime.Visible = true;

                if (iResult == 1)
                {
                    MessageBox.Show("The audio in the file " + txtFile.Text + " is not a supported format.\r\nThe video loaded successfully and will play without audio. The file contains an\r\naudio track, but it could not be loaded.", "Part of the file could not be loaded");
                }
                else if (iResult == 2)
                {
                    MessageBox.Show("The video in the file " + txtFile.Text + " is not a supported format.\r\nThe audio loaded successfully and will play without video. The file contains a\r\nvideo track, but it could not be loaded.", "Part of the file could not be loaded");
                }

                SetScrubberEnabled(true);

                // Manually invoke the refresh now, instead of waiting for the timer to tick off.
                playTimeUpdate_Tick(null, null);
            }
            else
            {
                SetScrubberEnabled(false);
                // Disable any usable controls
                lblFileUnsupported.Visible = true;
                btnPlay.Enabled = false;
                lblPlayTime.Visible = false;

                MessageBox.Show("The file " + txtFile.Text + " is not a supported format.", "Unable to load file");
            }
        }

        private void btnChooseFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                LoadFile(ofd.FileName);
            }
        }

        /// <summary>
        /// Choosing a real device in either combo (index above 0) replaces any live session with a
        /// new one; with both on "None" the session is only unplugged.
        /// </summary>
        private void comboDevices_SelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            if (comboWebcams.SelectedIndex > 0 || comboMicrophone.SelectedIndex > 0)
            {
                if (liveState == LiveState.Live) Unplug();

                GoLive();
            }
            else
            {
                if (liveState == LiveState.Live) Unplug();
            }
        }

        /// <summary>
        /// The callback is registered and mainInstance set before Connect; on failure
        /// webcamDisconnect clears both and resets the play controls.
        /// </summary>
        private bool attemptWebcamConnect()
        {
            mainInstance = this;
            Backend.SetDisconnectCallback(webcamSignaledDisconnectCallback);
            if (Backend.Connect() == 0)
            {
                lblConnectionStatus.Text = "Connected";
                lblConnectionStatus.BackColor = System.Drawing.Color.LightGreen;
                connectionState = ConnectionState.Connected;
                return true;
            }
            else
            {
                webcamDisconnect();
                return false;
            }
        }

        private static void webcamRequestedDisconnect(Console formInstance) {
            formInstance.webcamDisconnect();
        }

        /// <summary>
        /// Clearing the callback and mainInstance first makes a disconnect signal during teardown
        /// do nothing; btnStop_Click then stops playback and resets the buttons before the backend
        /// disconnects.
        /// </summary>
        private void webcamDisconnect()
        {
            Backend.SetDisconnectCallback(null);
            mainInstance = null;
            btnStop_Click(null, null);
            Unplug();
            Backend.Disconnect();
            lblConnectionStatus.Text = "Not connected";
            lblConnectionStatus.BackColor = statusStrip1.BackColor;
            connectionState = ConnectionState.Unconnected;
        }

        /// <summary>
        /// Copies mainInstance once so the null check and the call use the same form, and marshals
        /// the disconnect onto the form's thread through Invoke.
        /// </summary>
        private static void webcamSignaledDisconnect() {
            Console instance = mainInstance;
            if (null != instance) {
                instance.Invoke(webcamDisconnectDelegate, instance);
            }
        }

        /// <summary>
        /// The form is disabled with a wait cursor during the scan; both lists restart with "None"
        /// at index 0, and the explicit selection-change call unplugs any live session.
        /// </summary>
        private void refreshDevices()
        {
            Cursor oldCursor = Cursor;

            Cursor = Cursors.WaitCursor;
            Enabled = false;

            comboWebcams.Items.Clear();
            comboWebcams.Items.Add("None");
            comboWebcams.SelectedIndex = 0;

            comboMicrophone.Items.Clear();
            comboMicrophone.Items.Add("None");
            comboMicrophone.SelectedIndex = 0;

            comboDevices_SelectedIndexChanged(null, null);
 
            if (Backend.ScanAVDevices() == 0)
            {
                string name = null;
                uint index = 0;
                // Device names are requested by index until the backend returns null, so item i+1
                // in a combo is backend device i; when ScanAVDevices fails, only "None" remains.
                do
                {
                    name = Backend.GetVideoDeviceName(index);
                    if (name != null) comboWebcams.Items.Add(name);
                    ++index;
                }
                while (name != null);

                index = 0;
                do
                {
                    name = Backend.GetAudioDeviceName(index);
                    if (name != null) comboMicrophone.Items.Add(name);
                    ++index;
                }
                while (name != null);
            }

            Enabled = true;
            Cursor = oldCursor;
        }

        /// <summary>
        /// Combo indices are converted to backend indices by dropping the "None" offset; for
        /// example, webcam item 2 becomes device 1, and item 0 ("None") is sent as 0xffffffff.
        /// </summary>
        private void GoLive()
        {
            if (comboWebcams.SelectedIndex < 0 || comboMicrophone.SelectedIndex < 0)
            {
                MessageBox.Show("A Microphone or Webcam must be selected", "Invalid settings");
                return;
            }

                Cursor oldCursor = Cursor;
                Cursor = Cursors.WaitCursor;

                uint nVideoDeviceIndex = (uint)comboWebcams.SelectedIndex;
                if (nVideoDeviceIndex == 0)
                    nVideoDeviceIndex = 0xffffffff;
                else
                    --nVideoDeviceIndex;

                uint nAudioDeviceIndex = (uint)comboMicrophone.SelectedIndex;
                if (nAudioDeviceIndex == 0)
                    nAudioDeviceIndex = 0xffffffff;
                else
                    --nAudioDeviceIndex;

            int result = Backend.GoLive(nVideoDeviceIndex, nAudioDeviceIndex);

            Cursor = oldCursor;

            if (result != 0)
            {
                // On failure the state stays NotLive and the device panel is re-enabled so another
                // choice can be made.
                MessageBox.Show("Error occurred when connecting to devices", "Connection Failed, the webcam or audio device may not be supported.");

                panelDevices.Enabled = true;
                }
                else
                {
                    liveState = LiveState.Live;
                }
            }

        /// <summary>
        /// Re-enables and repaints the form after the backend unplugs the devices.
        /// </summary>
        private void Unplug()
        {
            Backend.Unplug();
            Enabled = true;
            Invalidate();
            // Clearing the live state tells the next device change that nothing is live to unplug.
            liveState = LiveState.NotLive;
        }

        /// <summary>
        /// relativeTime is the position in thousandths of the file: 1000 is the end, and reaching
        /// it while Stop is enabled clicks Stop automatically.
        /// </summary>
        private void updateTime(Label target, Button stopButton)
        {
            uint playTime = 0;
            uint totalTime = 0;
            uint relativeTime = 0;
            
            Backend.GetFileTime(out playTime, out totalTime, out relativeTime);
            if (scrubDrag) {
                // While dragging, the label shows the time under the thumb rather than the backend
                // position; for example, with a total of 120 s and an offset of 238 of a range of
                // 476, it shows 1:00.
                playTime = (uint)(totalTime * ScrubberXOffset) / (uint)ScrubberRange;
            }

            uint playMinutes = playTime / 60;
            uint playSeconds = playTime % 60;
            uint totalMinutes = totalTime / 60;
            uint totalSeconds = totalTime % 60;

            if (!scrubDrag) {
                // With the designer sizes, XMin is 5 and the range is 476, so relativeTime 500
                // puts the thumb at X 243.
                pbScrubber.Location = new Point(ScrubberXMin + ScrubberRange * (int)relativeTime / 1000, ScrubberYPos);
            }

            // Seconds are padded to two digits, so 125 s shows as 2:05.
            target.Text = playMinutes + ":" + playSeconds.ToString("D2") + " / " + totalMinutes + ":" + totalSeconds.ToString("D2");
            if (relativeTime == 1000 && stopButton.Enabled) {
                stopButton.PerformClick();
            }
        }

        /// <summary>
        /// Acts only when the state actually changes; disabling cancels any drag and parks the
        /// thumb at the start with the disabled image.
        /// </summary>
        private void SetScrubberEnabled(bool enable) {
            if (enable && !pbScrubber.Enabled) {
                pbScrubber.Enabled = true;
                UpdateScrubberPlaying();
            } else if (!enable && pbScrubber.Enabled) {
                scrubDrag = false;
                pbScrubber.Enabled = false;
                pbScrubber.Image = global::FileCam_Console.Properties.Resources.ScrubberDisabled;
                pbScrubber.Location = new Point(ScrubberXMin, ScrubberYPos);
            }
        }

        /// <summary>
        /// The playing image is shown only while playing, not paused and not dragging; otherwise
        /// the stopped image is shown.
        /// </summary>
        private void UpdateScrubberPlaying() {
            if (pbScrubber.Enabled) {
                if (!scrubDrag && lblPlayIndicator.Visible && !lblPauseIndicator.Visible) {
                    pbScrubber.Image = global::FileCam_Console.Properties.Resources.Scrubber;
                } else {
                    pbScrubber.Image = global::FileCam_Console.Properties.Resources.ScrubberStopped;
                }
            }
        }

        /// <summary>
        /// scrubTimer keeps the time label following the thumb during the drag, while updateTime
        /// leaves the thumb position alone.
        /// </summary>
        private void pbScrubber_MouseDown(object sender, MouseEventArgs e)
        {
            scrubGrabX = e.X;

            scrubDrag = true;
            UpdateScrubberPlaying();
            scrubTimer.Start();
        }

        private void pbScrubber_MouseUp(object sender, MouseEventArgs e)
        {
            scrubTimer.Stop();

            Cursor oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;
            // The thumb offset is converted to thousandths of the file, for example 238 of 476
            // seeks to 500; the wait cursor covers the seek.
            Backend.FileScrubTo((uint)(ScrubberXOffset * 1000) / (uint)ScrubberRange);
            Cursor = oldCursor;

            scrubDrag = false;
            UpdateScrubberPlaying();
            playTimeUpdate_Tick(null, null);
        }

        /// <summary>
        /// Thumb positions are in panelControl coordinates; half the thumb width is subtracted so
        /// its centre lines up with the track ends (11 and 487 with the designer sizes).
        /// </summary>
        private int ScrubberXMin {
            get {
                return lblScrubber.Location.X - pbScrubber.Size.Width / 2;
            }
        }
        private int ScrubberXMax {
            get {
                return lblScrubber.Location.X + lblScrubber.Size.Width - pbScrubber.Size.Width / 2;
            }
        }
        private int ScrubberRange {
            get {
                return ScrubberXMax - ScrubberXMin;
            }
        }
        private int ScrubberXOffset {
            get {
                return pbScrubber.Location.X - ScrubberXMin;
            }
        }
        /// <summary>
        /// Centres the thumb vertically on the track: 77 + 5/2 - 24/2 gives 67, the designer Y.
        /// </summary>
        private int ScrubberYPos {
            get {
                return lblScrubber.Location.Y + lblScrubber.Size.Height / 2 - pbScrubber.Size.Height / 2;
            }
        }

        private void pbScrubber_MouseMove(object sender, MouseEventArgs e)
        {
            if (scrubDrag) {
                // The cursor is converted to form coordinates, then shifted by the panel origin
                // and the grab offset, and clamped to the track, so the thumb never leaves it.
                Point cursorPos = this.PointToClient(Cursor.Position);
                cursorPos.X -= panelControl.Location.X + scrubGrabX;
                cursorPos.Y = ScrubberYPos;
                if (cursorPos.X < ScrubberXMin) {
                    cursorPos.X = ScrubberXMin;
                }
                if (cursorPos.X > ScrubberXMax) {
                    cursorPos.X = ScrubberXMax;
                }
                pbScrubber.Location = cursorPos;
            }
        }

        /// <summary>
        /// Every 3000 ms (the designer interval), while unconnected and a real device is selected,
        /// retries the connection and goes live on success.
        /// </summary>
        private void ConnectionSequenceTimer_Tick(object sender, EventArgs e)
        {
            if (connectionState == ConnectionState.Unconnected)
            {
                if (comboWebcams.SelectedIndex > 0 || comboMicrophone.SelectedIndex > 0)
                {
                    if (attemptWebcamConnect()) GoLive();
                }
            }
        }

        private void txtFile_DragOver(object sender, DragEventArgs e)
        {
            // Every drag over the box is accepted; the dropped data is checked only in DragDrop.
            e.Effect = DragDropEffects.Link;
        }

        private void txtFile_DragDrop(object sender, DragEventArgs e)
        {
            String[] fileDrop = (String[])e.Data.GetData(DataFormats.FileDrop);
            // Only the first dropped file is loaded; drops without file data are ignored.
            if (fileDrop != null && fileDrop.Length > 0) {
                LoadFile(fileDrop[0]);
            }
        }
    }
}
