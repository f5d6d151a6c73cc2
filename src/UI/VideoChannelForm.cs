/*
 * Shows one video channel in an always-on-top tool window without a control box. The image fills
 * the window and can be dragged with the left button to move the window unless it is locked. The
 * display controller is created on Load and disposed on FormClosed. Position and display options
 * persist under a child storage named after the channel id.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Mallenom;
using Verify = Mallenom.Verify;
using Mallenom.Windows.Forms;
using Mallenom.Imaging;
using Mallenom.Diagnostics;
using Mallenom.Diagnostics.Logs;
using Mallenom.Storage;

namespace Recar2.UI {
  internal sealed class VideoChannelForm : Form {

    private readonly FrameImage _image;
    private readonly VideoChannel _videoChannel;
    /// <summary>
    /// Cursor position inside the image when the left button went down. MouseMove shifts the window
    /// by the cursor's distance from this point.
    /// </summary>
    private int _mdX, _mdY;
    private bool _windowLocked;
    private bool _mouseButtonPressed;
    private FrameImageVideoDisplayController _displayController;
    private readonly FrameImageVideoDisplayControllerConfiguration _displayControllerConfiguration;

    private System.ComponentModel.IContainer components = null;

    public VideoChannelForm(VideoChannel videoChannel) {
      Verify.Argument.IsNotNull(videoChannel, "videoChannel");
      _videoChannel = videoChannel;
      InitializeComponent();
      _displayControllerConfiguration = new FrameImageVideoDisplayControllerConfiguration();
      FrameImage image = new FrameImage();
      image.FastDraw = false;
      image.SizeMode = ImageSizeMode.ZoomToFit;
      image.DoubleBuffer = true;
      image.Size = ClientSize;
      image.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      image.Parent = this;
      _image = image;
      _image.MouseDown += _image_MouseDown;
      _image.MouseUp += _image_MouseUp;
      _image.MouseMove += _image_MouseMove;
    }

    /// <summary>
    /// Locking pins MinimumSize and MaximumSize to the current size, which blocks resizing, and the
    /// mouse handlers also stop dragging. Unlocking sets both to Size.Empty, which removes the
    /// limits.
    /// </summary>
    public void SetWindowLocked(bool value) {
      _windowLocked = value;
      if (value) {
        MinimumSize = Size;
        MaximumSize = Size;
      } else {
        MinimumSize = Size.Empty;
        MaximumSize = Size.Empty;
      }
    }

    public void LoadConfiguration(IObjectStorageReader reader) {
      Verify.Argument.IsNotNull(reader, "reader");
      // With no storage for this channel, bounds and display settings stay unchanged. Missing
      // coordinates default to 20 pixels per channel id, so channel 3 opens at (60, 60), and a
      // missing size defaults to 384 by 288.
      IObjectStorageReader storage = reader.TryGetChildStorage(String.Format("VideoChannelForm{0}", _videoChannel.Id));
      if (storage != null) {
        IObjectStorageReader positionStorage = storage.TryGetChildStorage("Position");
        if (positionStorage != null) {
          int x = positionStorage.TryReadAttribute("X", 20 * _videoChannel.Id);
          int y = positionStorage.TryReadAttribute("Y", 20 * _videoChannel.Id);
          int width = positionStorage.TryReadAttribute("Width", 384);
          int height = positionStorage.TryReadAttribute("Height", 288);
          SetBounds(x, y, width, height);
        }
        _displayControllerConfiguration.Load(storage);
        // _displayController exists only after VideoChannelForm_Load has run, so this call needs
        // the form to be loaded first, or ApplyTo receives null.
        _displayControllerConfiguration.ApplyTo(_displayController);
      }
    }

    public void SaveConfiguration(IObjectStorageWriter writer) {
      Verify.Argument.IsNotNull(writer, "writer");
      IObjectStorageWriter storage = writer.BeginChildObject(String.Format("VideoChannelForm{0}", _videoChannel.Id));
      IObjectStorageWriter positionStorage = storage.BeginChildObject("Position");
      positionStorage.WriteAttribute("X", Location.X);
      positionStorage.WriteAttribute("Y", Location.Y);
      positionStorage.WriteAttribute("Width", Width);
      positionStorage.WriteAttribute("Height", Height);
      storage.EndChildObject(positionStorage);
      // The live controller settings are copied into the configuration first, so Save writes what
      // is currently shown.
      _displayControllerConfiguration.FetchFrom(_displayController);
      _displayControllerConfiguration.Save(storage);
      writer.EndChildObject(storage);
    }

    #region UI controller

    private void VideoChannelForm_Load(object sender, EventArgs args) {
      _displayController = new FrameImageVideoDisplayController(_image) {
        VideoChannel = _videoChannel,
        ShowContextMenu = true
      };
    }

    private void VideoChannelForm_FormClosed(object sender, FormClosedEventArgs args) {
      _displayController.Dispose();
    }

    private void _image_MouseDown(object sender, MouseEventArgs e) {
      if (_windowLocked == false && e.Button == MouseButtons.Left) {
        _mdX = e.X;
        _mdY = e.Y;
        _mouseButtonPressed = true;
      }
    }

    private void _image_MouseUp(object sender, MouseEventArgs e) {
      if (_windowLocked == false && e.Button == MouseButtons.Left) {
        _mouseButtonPressed = false;
      }
    }

    private void _image_MouseMove(object sender, MouseEventArgs e) {
      if (_windowLocked == false && _mouseButtonPressed && e.Button == MouseButtons.Left) {
        // The window follows the cursor: pressing at (10, 10) and moving to (15, 12) shifts the
        // window 5 right and 2 down.
        Left += e.X - _mdX;
        Top += e.Y - _mdY;
      }
    }

    #endregion
    #region Windows Form Designer generated code

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      SuspendLayout();
      AutoScaleMode = AutoScaleMode.None;
      ClientSize = new Size(284, 264);
      ControlBox = false;
      FormBorderStyle = FormBorderStyle.SizableToolWindow;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "VideoChannelForm";
      ShowIcon = false;
      ShowInTaskbar = false;
      TopMost = true;
      Load += VideoChannelForm_Load;
      FormClosed += VideoChannelForm_FormClosed;
      ResumeLayout(false);
    }

    #endregion

  }
}
