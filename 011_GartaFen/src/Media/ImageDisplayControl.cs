using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using GartaFen.Core;
using System.Threading;
using GartaFen.Core.Interfaces;

namespace GartaFen.Media
{
    /// <summary>
    /// Shows one image loaded on a thread-pool thread, scaled into a back buffer that is swapped
    /// with the screen buffer under a lock on this control. Taps are mapped back to image pixel
    /// space and passed to the owner.
    /// </summary>
    public class ImageDisplayControl : Control
    {
        //owner player object
        private Images _player = null;
        //label used to write errors
        private Label _errorLabel;
        //currently loading an image?
        private bool _threadRunning = false;
        //full res screen buffer
        private Bitmap _screenBuffer = null;
        //backbuffer for loading, this gets "flipped" to look like the screen buffer
        private Bitmap _drawBuffer = null;
        //object to hold the original scaled bitmap that was loaded
        private Bitmap _currentImage = null;
        
        private string _errorText = "";
        //each time the image needs to be updated this gets set to the new image
        private string _nextFile = "";
        //this gets set when the thread is finished and has actully "loaded" the current image
        private string _currentFile = "";
        //keep track of the original size of the image
        private Rectangle _fullImageRect = new Rectangle(0,0,0,0);
        //when the image is scale to fit into the window it renders only on part of the original image. This
        // shows the part that it's drawing.
        private Rectangle _drawnImageRect = new Rectangle(0, 0, 0, 0);
        private bool _disposed = false;
        private Rectangle _selectedHotSpot = new Rectangle(0, 0, 0, 0);

        /// <summary>
        /// New image display control
        /// </summary>
        public ImageDisplayControl(Images theOwner)
        {
            _player = theOwner;
            //create the error label
            _errorLabel = new Label();
            _errorLabel.Location = new Point(0, 0);
            _errorLabel.Size = Size;
            _errorLabel.Text = "";
            _errorLabel.Hide();
            _errorLabel.ForeColor = Color.White;
            Controls.Add(_errorLabel);
            //turn on flicker prevention
            this.BackColor = Color.Black;
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;
                _player = null;
                lock (this)
                {
                    if (_screenBuffer != null)
                    {
                        _screenBuffer.Dispose();
                        _screenBuffer = null;
                    }
                    if (_drawBuffer != null)
                    {
                        _drawBuffer.Dispose();
                        _drawBuffer = null;
                    }
                    if (_currentImage != null)
                    {
                        _currentImage.Dispose();
                        _currentImage = null;
                    }
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Display a new image from disk
        /// </summary>
        /// <param name="filename">name of file to load and display</param>
        public void DisplayImage(string filename)
        {
            //clear any previous hotspot selection
            _selectedHotSpot = new Rectangle( 0, 0, 0, 0 );
 
            
            //store the "next image to display" info
            NextFile = filename;
            //launch the thread job to load this image and
            //start thread only if we don't have the currentfile yet
            if (ThreadRunning == false)
            {
                // Only one loader runs at a time. A running loader picks up the new NextFile in
                // its while loop, so a second worker is not queued.
                ThreadPool.QueueUserWorkItem(LoadImage);
            }

            if (_player != null)
            {
                EaselEvents.RefreshScriptObject(_player);
            }
        }

        public void ClearRegion(int x, int y, int height, int width)
        {
            Rectangle fullImageRect;
            Rectangle drawnImageRect;
            lock(this) {
                fullImageRect = _fullImageRect;
                drawnImageRect = _drawnImageRect;
            }
            // Before any image is scaled the rectangles are empty, and the scaling below would
            // divide by zero.
            if (fullImageRect.Width == 0 || fullImageRect.Height == 0)
            {
                return;
            }
            // Converts a region from image pixels to drawn pixels. Example: a 1000 px wide image
            // drawn 500 px wide turns width 40 into 20 and x 100 into 50.
            height = drawnImageRect.Height * height / fullImageRect.Height;
            width = drawnImageRect.Width * width / fullImageRect.Width;
            x = x * drawnImageRect.Width / fullImageRect.Width;
            y = y * drawnImageRect.Height / fullImageRect.Height;

            // Clear the request region, note the adjustment for the image blit offset and if Draw/Clear is called prior to an image being loaded
            Rectangle invalidateRect = new Rectangle(
                        x + drawnImageRect.X ,
                        y + drawnImageRect.Y , 
                        width +1 , 
                        height +1  ); 

            // Both dimensions are grown by one pixel so the outline's right and bottom edges are
            // repainted too.
            Invalidate(invalidateRect);
        }

		/// <summary>
		/// Invalidates the old hotspot first, so its outline is erased on the next paint, then
		/// stores the new one in screen coordinates. Nothing is invalidated for the new rectangle
		/// here.
		/// </summary>
		public void DrawRegion(int x, int y, int height, int width)
		{
            // HACK -+1  This always leaves off a pixel or two when called repeatedly
            Invalidate(new Rectangle(
                _selectedHotSpot.X,
                _selectedHotSpot.Y,
                _selectedHotSpot.Width+1,
                _selectedHotSpot.Height+1)); 

            Rectangle fullImageRect;
            Rectangle drawnImageRect;
            // Resize the hotspot according to the image
            lock(this) {
                fullImageRect = _fullImageRect;
                drawnImageRect = _drawnImageRect;
            }
            if (fullImageRect.Width == 0 || fullImageRect.Height == 0)
            {
                return;
            }
            height = drawnImageRect.Height * height / fullImageRect.Height;
            width = drawnImageRect.Width * width / fullImageRect.Width;
            x = x * drawnImageRect.Width / fullImageRect.Width;
            y = y * drawnImageRect.Height / fullImageRect.Height;

            // Draw the requests region, note the adjustment for the image blit offset and if Draw/Clear is called prior to an image being loaded
            _selectedHotSpot = new Rectangle(
                x + drawnImageRect.X ,
                y + drawnImageRect.Y , 
                width , 
                height ); 
		}


        /// <summary>
        /// Handle mouse tap events
        /// </summary>
        /// <param name="e">default mouse event</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (_player == null)
            {
                return;
            }

            //convert from screen to image space, only when scaled
            Rectangle fullImageRect;
            Rectangle drawnImageRect;
            lock (this)
            {
                fullImageRect = _fullImageRect;
                drawnImageRect = _drawnImageRect;
            }

            Point pos = new Point(e.X,e.Y);
            // Screen to image: remove the centring offset, then scale by full/drawn. Example:
            // offset 50, drawn width 400, full width 800, tap x 250 gives (250-50)*2 = 400.
            pos.X -= drawnImageRect.X;
            pos.Y -= drawnImageRect.Y;
            pos.X = (int)((float)pos.X * (float)fullImageRect.Width / (float)drawnImageRect.Width);
            pos.Y = (int)((float)pos.Y * (float)fullImageRect.Height / (float)drawnImageRect.Height);
            //tell owner about this tap
            _player.ImageTapped(pos.X, pos.Y);
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Draw method
        /// </summary>
        /// <param name="e">default paint event</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            //draw screen buffer
            lock (this)
            {
                // The buffer is drawn only once the loader has finished the most recently
                // requested file, so a stale image is not shown mid-load.
                if (_currentFile == _nextFile)
                {
                    if (_screenBuffer != null)
                    {
                        g.DrawImage(_screenBuffer, 0, 0);
                    }
                }
            }

            // If there is a hotspot selected then draw it
            //   do this after the image so it is drawn on top in the same graphics context
            Pen pen = new Pen( Color.Blue );
            g.DrawRectangle( pen , _selectedHotSpot );
            pen.Dispose();

            base.OnPaint(e);
        }

        /// <summary>
        /// Respond to resize events
        /// </summary>
        /// <param name="e">default event</param>
        protected override void OnResize(EventArgs e)
        {
            lock (this)
            {
                if (_screenBuffer != null)
                {
                    _screenBuffer.Dispose();
                    _screenBuffer = null;
                }
                if (_drawBuffer != null)
                {
                    _drawBuffer.Dispose();
                    _drawBuffer = null;
                }
                // Both buffers are recreated at the new size. A bitmap of zero width or height
                // raises ArgumentException, so each side is kept at least one pixel.
                _screenBuffer = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
                _drawBuffer = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            }
            _errorLabel.Size = Size;

            base.OnResize(e);
            //if the window actually exists we should do something about the size
            if (Handle != IntPtr.Zero)
            {
                ScaleToBuffer();
                Invalidate();
            }
        }

        /// <summary>
        /// Only references are exchanged. The screen buffer now holds the freshly scaled frame, and
        /// the old one is reused as the next draw target.
        /// </summary>
        private void SwapBuffers()
        {
            //do the actual ownership swap
            Bitmap temp;
            lock (this)
            {
                temp = _screenBuffer;
                _screenBuffer = _drawBuffer;
                _drawBuffer = temp;
            }
        }

        #region loading threader stuff
        //the thread callback that does all of the loading stuff
        private void LoadImage(object stateInfo)
        {
            try
            {
                // The flag is set inside the worker, so a DisplayImage call made between the
                // queueing and this line can queue a second worker.
                ThreadRunning = true;
                //local var, could be changed while we are running, we'll check below
                bool success = true;
                //only re-do the resizing if this image is already loaded
                if (NextFile == CurrentFile)
                {
                    ScaleToBuffer();
                }

                //keep going till we've displayed the last requested image
                while (NextFile != CurrentFile)
                {
                    //local var that we'll load image into, this way if we change to another image before loading the next
                    //one is done we won't have to spend the load time
                    string thisfilename = NextFile;
                    Bitmap bmp = null;
                    success = true;
                    lock (this)
                    {
                        // The previous bitmap is released before the load so two full images are
                        // not held in memory together. If the load fails, no image remains.
                        if (_currentImage != null)
                        {
                            _currentImage.Dispose();
                            _currentImage = null;
                        }
                    }
                    try
                    {
                        Tracer.VerboseDebug("Starting to load image into memory called: " + thisfilename);
                        bmp = new Bitmap(thisfilename);
                        Tracer.VerboseDebug("Loaded image into memory");
                    }
                    catch (OutOfMemoryException)
                    {
                        ErrorText = "Unable to load image: " + thisfilename;
                        ErrorText += "\r\nNot enough memory on the device to load this image.";
                        Tracer.Error("Unable to load image: " + thisfilename + ". Out of Memory exception.");
                        success = false;
                    }
                    catch (System.IO.FileNotFoundException )
                    {
                        ErrorText = "Unable to load image: " + thisfilename;
                        ErrorText += "\r\nCould not find file.";
                        Tracer.Error("Unable to load image: " + thisfilename + ". Could not file file.");
                        success = false;
                    }
                    catch (ArgumentException )
                    {
                        ErrorText = "Unable to load image: " + thisfilename;
                        ErrorText += "\r\nArgument Exception, probably a bad filename.";
                        Tracer.Error("Unable to load image: " + thisfilename + ". Argument exception.");
                        success = false;
                    }
                    catch (SystemException e)
                    {
                        ErrorText = "Unable to load image: " + thisfilename;
                        ErrorText += "\r\nSystem Exception: " + e.Message;
                        Tracer.Error("Unable to load image: " + thisfilename + ". System exception");
                        success = false;
                    }
                    catch (Exception e)
                    {
                        ErrorText = "Unable to load image: " + thisfilename;
                        ErrorText += "\r\n" + e.Message;
                        ErrorText += "\r\n" + e.GetType().ToString();
                        // GetLastWin32Error is read without any P/Invoke here, so it may report an
                        // unrelated earlier error.
                        ErrorText += "\r\nError Code: " + Marshal.GetLastWin32Error();
                        ErrorText += "\r\nIf the above information does not help you then try using a smaller image or a differnt image format.";
                        Tracer.Error("Unable to load image: " + thisfilename);
                        success = false;
                    }
                    if (success)
                    {
                        ErrorText = "";
                        //any exceptions above won't set the current bitmap
                        //bmp is null if the last try caught an error we just use the old one
                        //another new image loaded while we were busy ignore this one
                        if (bmp != null && thisfilename == NextFile)
                        {
                            CurrentImage = bmp;
                            ScaleToBuffer();
                        }
                        else if (bmp != null)
                        {
                            bmp.Dispose();
                        }
                    }

                    // Set the surface image name, so the draw functions know what image they are on
                    CurrentFile = thisfilename;

                    //update our display
                    if(!_disposed)
                        Invoke(new EventHandler(Loaded));
                    //if some other thread sets the NextFile while we are winding down we need to 
                    //keep running
                }
                // If an exception leaves the loop, this line is skipped and the catch below
                // clears ThreadRunning instead.
                ThreadRunning = false;
            }
            catch (Exception )
            {
                // Any failure in the loop, including an Invoke on a disposed control, ends up
                // here.
                Core.Tracer.Error("Thread tries to access owner object after it has been disposed");
                ThreadRunning = false;
            }
        }

        /// <summary>
        /// Read and written across threads without the lock.
        /// </summary>
        public bool ThreadRunning
        {
            get
            {
                return _threadRunning;
            }
            set
            {
                _threadRunning = value;
            }
        }

        private Bitmap ScreenBuffer
        {
            get
            {
                lock (this)
                {
                    return _screenBuffer;
                }
            }
            set
            {
                lock (this)
                {
                    _screenBuffer = value;
                }
            }
        }

        private Bitmap DrawBuffer
        {
            get
            {
                lock (this)
                {
                    return _drawBuffer;
                }
            }
            set
            {
                lock (this)
                {
                    _drawBuffer = value;
                }
            }
        }

        private string NextFile
        {
            get
            {
                lock (this)
                {
                    return _nextFile;
                }
            }
            set
            {
                lock (this)
                {
                    _nextFile = value;
                }
            }
        }

        internal string CurrentFile
        {
            get
            {
                lock (this)
                {
                    return _currentFile;
                }
            }
            set
            {
                lock (this)
                {
                    _currentFile = value;
                }
            }
        }

        private string ErrorText
        {
            get
            {
                lock (this)
                {
                    return _errorText;
                }
            }
            set
            {
                lock (this)
                {
                    _errorText = value;
                }
            }
        }

        private Bitmap CurrentImage
        {
            get
            {
                lock (this)
                {
                    return _currentImage;
                }
            }
            set
            {
                lock (this)
                {
                    _currentImage = value;
                }
            }
        }

        /// <summary>
        /// Callback for the main thread to process the render
        /// </summary>
        /// <param name="sender">sender does not matter</param>
        /// <param name="e">event does not matter</param>
        private void Loaded(object sender, EventArgs e)
        {
            //tell the owner that loading has completed
            if (_player != null)
            {
                _player.LoadCompleted();
            }

            //show error text
            if (ErrorText != null)
            {
                if (ErrorText.Length > 0)
                {
                    _errorLabel.Text = ErrorText;
                    _errorLabel.Show();
                }
                else
                {
                    _errorLabel.Hide();
                }
            }
            Invalidate();
        }
        #endregion

        /// <summary>
        /// Width and Height are fetched through Invoke so ScaleToBuffer can be called from the
        /// loader thread.
        /// </summary>
        private delegate int IntEventHandler();
        private int Thread_GetWidth()
        {
            return Width;
        }
        private int Thread_GetHeight()
        {
            return Height;
        }
        /// <summary>
        /// Resize the bitmap and show it on the screen
        /// </summary>
        private void ScaleToBuffer()
        {
            // Make sure that this control hasn't been deleted
            if (_disposed == true)
                return;

            //get the size we play in
            int width = (int)Invoke(new IntEventHandler(Thread_GetWidth));
            int height = (int)Invoke(new IntEventHandler(Thread_GetHeight));

            Graphics gB;

            //draw into drawBuffer
            lock (this)
            {
                // If there is no image then just clear the layer and return (this happens when everything is off)
                if (_currentImage == null || _player == null)
                {
                    _drawnImageRect.X = 0;
                    _drawnImageRect.Y = 0;
                    _drawnImageRect.Width = 0;
                    _drawnImageRect.Height = 0;
                    return;
                }
                gB = Graphics.FromImage(_drawBuffer);

                //shrink and stretch to fit is active, shrink/stretch to the window size
                if (_player.ShrinkToFit || _player.StretchToFit)
                {
                    // the image we're drawing, full size
                    int gotW = _currentImage.Width;
                    int gotH = _currentImage.Height;

                    //width shrink
                    if (_player.ShrinkToFit && (_currentImage.Width > width))
                    {
                        gotW = width;
                    }
                    //width stretch
                    if (_player.StretchToFit && (_currentImage.Width < width))
                    {
                        gotW = width;
                    }
                    //height shrink
                    if (_player.ShrinkToFit && (_currentImage.Height > height))
                    {
                        gotH = height;
                    }
                    //height stretch
                    if (_player.StretchToFit && (_currentImage.Height < height))
                    {
                        gotH = height;
                    }
                    if (_player.MaintainAspectRatio)
                    {
                        // The axis that would overshoot the source aspect is reduced. Example: a
                        // 400x300 window and an 800x400 image give ratio 0.75 > 0.5, so gotH =
                        // 400*0.5 = 200.
                        if (((float)gotH / (float)gotW) > ((float)_currentImage.Height / (float)_currentImage.Width))
                        {
                            //rescale because we are too wide
                            gotH = (int)(gotW * ((float)_currentImage.Height / (float)_currentImage.Width));
                        }
                        else
                        {
                            //rescale because we are too tall
                            gotW = (int)(gotH * ((float)_currentImage.Width / (float)_currentImage.Height));
                        }
                    }
                    _fullImageRect = new Rectangle(0, 0, _currentImage.Width, _currentImage.Height);
                    _drawnImageRect = new Rectangle(0, 0, gotW, gotH);
                    if (_drawBuffer == null)
                    {
                        return;
                    }
                    //clear the background, looks nice
                    gB.Clear(Color.Black);
                    if (gotW != width || gotH != height)
                    {
                        // Centres the image. Negative offsets happen when the image is larger than
                        // the window and not shrunk.
                        int x = (width - gotW) / 2;
                        int y = (height - gotH) / 2;
                        _drawnImageRect.X = x;
                        _drawnImageRect.Y = y;
                    }
                }
                else
                {
                    if (_drawBuffer == null)
                    {
                        return;
                    }
                    gB.Clear(Color.Black);
                    //don't scale anything, don't stretch, just center it if it's not center already
                    if (_currentImage.Width != width || _currentImage.Height != height)
                    {
                        int x = (width - _currentImage.Width) / 2;
                        int y = (height - _currentImage.Height) / 2;
                        _drawnImageRect = new Rectangle(x, y, _currentImage.Width, _currentImage.Height);
                        _fullImageRect = new Rectangle(0, 0, _currentImage.Width, _currentImage.Height);
                    }
                    else
                    {
                        _drawnImageRect = new Rectangle(0, 0, _currentImage.Width, _currentImage.Height);
                        _fullImageRect = new Rectangle(0, 0, _currentImage.Width, _currentImage.Height);
                    }
                }

                // Draws the whole source into the drawn rectangle, which scales it. The stale
                // pixels outside are cleared above on both paths.
                gB.DrawImage(_currentImage, _drawnImageRect, _fullImageRect, GraphicsUnit.Pixel);
            }
            //done scaling the buffer, swap it
            SwapBuffers();
        }
    }
}
