using System;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;

namespace SkinnedControls {
	/// <summary>
	/// Provides support for creating and rendering animated Bitmap.
	/// </summary>
	/// <remarks>
	/// <p> 
	/// To animate a Bitmap in a Control, pass the Bitmap to 
	/// StartAnimating(Image image, EventHandler onFrameChangedHandler). In the event handler, 
	/// invalidate the part of the Control where the Bitmap is drawn. Then 
	/// call SyncImageFrame(Image image) when you are ready to advance the frame.
	/// This must be called after StartAnimating.
	/// </p>
	/// Example:
	/// <code>
	/// private Bitmap animatedImage = (Bitmap)Image.FromFile("animated.gif")
	/// 
	/// private void StartAnimation()
	/// {
	///		// Begin the animation only once.
	///		FrameAnimator.StartAnimating(animatedImage, new EventHandler(OnFrameChanged));
	///	}
	///	
	///	private void OnFrameChanged(object o, EventArgs e)
	///	{
	///		// Force a call to Paint.
	///		Invalidate();
	///	}
	///	
	///	protected override void OnPaint(PaintEventArgs e)
	///	{
	///		 // Advance the frame in the animation if necessary.
	///		FrameAnimator.SyncActiveFrames();
	///
	///		e.Graphics.DrawImage(animatedImage, this.ClientRectangle);
	///	}
	///	</code>
	/// </remarks>
	[Author("Lee Carter")]
	public sealed class FrameAnimator
	{
		/// <summary>
		/// Set when a frame changed and the images need to be updated.
		/// </summary>
		static bool running = false;

		/// <summary>
		/// Holds all images that are being animated.
		/// </summary>
		static ArrayList itemArray = null;

		static ReaderWriterLock rwl = new ReaderWriterLock();
		static Thread Master = null;

		static FrameAnimator()
		{
		}

		private FrameAnimator(){}

		/// <summary>
		/// Animates the specifed Image that has time-based frames that uses the specified EventHandler.
		/// </summary>
		public static void StartAnimating(Image image, EventHandler onFrameChangedHandler) 
		{
			// Any earlier entry for the same image and handler is removed first, so calling this
			// twice does not add two entries.
			FrameState item = new FrameState(image);
			
			RemoveAnimation(image, onFrameChangedHandler);
   
			if (item.IsAnimated)
			{
				// add this to the list of items
				LockCookie lc = rwl.UpgradeToWriterLock(-1);
            
				try 
				{
					if (itemArray == null)
					{
						itemArray = new ArrayList();
					}
               
					// set up item info
					item.FrameChangedHandler = onFrameChangedHandler;
               
					// add item
					itemArray.Add(item);
               
					// Start thread
					if (Master == null)
					{
						// One background thread serves every image and is never stopped, so it
						// does not keep the process alive.
						Master = new Thread(new ThreadStart(Resume));
						Master.Name = typeof(ImageAnimator).Name;
						Master.IsBackground = true;
						Master.Start();
					}
				}
				finally 
				{
					rwl.DowngradeFromWriterLock(ref lc);
				}
			}
		}

		/// <summary>
		/// Called every 25 ms under the reader lock, it adds 5 to each tick count (one tick per 5 ms),
		/// so GIF delays in hundredths of a second are doubled into ticks: a delay of 10 (0.1 s) takes
		/// four passes, or 100 ms.
		/// </summary>
		private static void Advance() {
			for (int i = 0; i < itemArray.Count; i++) 
			{
				FrameState info = (FrameState)itemArray[i];
				info.FrameTick = info.FrameTick + 5;

				if (info.FrameTick >= info.GetFrameDelay(info.CurrentFrame) * 2)
				{
					info.FrameTick = 0;
					
					if (info.CurrentFrame + 1 < info.FrameCount)
					{
						info.CurrentFrame = info.CurrentFrame + 1;
					}
					else
					{
						info.CurrentFrame = 0;
					}
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified Bitmap has time-based frames.
		/// </summary>
		/// <remarks>
		/// Example:
		/// <code>
		/// // Create a Bitmap.
		/// Bitmap myImage = new Bitmap("animation.gif");
		///
		/// // Determine if the Bitmap has more than one frame.
		/// if (FrameAnimator.HasTimeDimension(myImage))
		///     FrameAnimator.StartAnimating(myImage, new EventHandler(this.OnFrameChanged));
		/// </code>
		/// </remarks>
		public static bool HasTimeDimension(Image image) 
		{
			// Loop through the frame dimensions.
			foreach (Guid guid in image.FrameDimensionsList) 
			{
				FrameDimension dimension = new FrameDimension(guid);

				if (dimension.Equals(FrameDimension.Time)) 
				{
					// This is a frame dimension that specifies time.
					return (image.GetFrameCount(FrameDimension.Time) > 1);
				}
			}

			// Found no time dimension; this means the Bitmap has no frames that
			// are supposed to be animated.
			return false;
		}

		/// <summary>
		/// Stops the animation of the specified Bitmap.
		/// </summary>
		public static void RemoveAnimation(Image image, EventHandler onFrameChangedHandler) 
		{
			// Reading itemArray before the lock is a quick skip for the case where nothing was
			// ever started.
			if (itemArray != null)
			{
				LockCookie lc = rwl.UpgradeToWriterLock(-1);
            
				try 
				{
					for (int i = 0; i < itemArray.Count; i ++) 
					{
						FrameState info = (FrameState)itemArray[i];

						// Both image and handler must match; the handler is compared with Equals,
						// so a null handler argument throws NullReferenceException.
						if (image == info.TargetImage && onFrameChangedHandler.Equals(info.FrameChangedHandler))
						{
							// remove item
							itemArray.Remove(info);
							break;
						}
					}
				}
				finally 
				{
					rwl.DowngradeFromWriterLock(ref lc);
				}
			}
		}
		
		private static void Resume()
		{
			while (true) 
			{
				rwl.AcquireReaderLock(-1);
				try 
				{
					// advance the frame timers
					Advance();
				}
				finally 
				{
					rwl.ReleaseReaderLock();
				} 
				
				Thread.Sleep(25);
			}
		}

		/// <summary>
		/// Advances the frame in all Bitmap with time-based frames.
		/// </summary>
		/// <remarks>
		/// After you call StartAnimating to begin the animation, 
		/// you must call SyncActiveFrames to advance the frame. Use the 
		/// EventHandler delegate to determine when to call SyncActiveFrames. 
		/// The EventHandler delegate is specified when you call StartAnimating.
		/// </remarks>
		/// <example>
		/// <code>
		/// protected void OnFrameChanged(Object o, EventArgs e)
		/// {
		///     FrameAnimator.SyncActiveFrames();
		///}
		/// </code>
		/// </example>
		public static void SyncActiveFrames() 
		{
			// running is set by any frame change and cleared once every image has been brought to
			// its current frame.
			if (running)
			{
				if (itemArray != null) 
				{
					rwl.AcquireReaderLock(-1);

					try 
					{
						foreach (FrameState info in itemArray)
						{
							info.ApplyActiveFrame();
						}

						// everyone is up-to-date
						running = false;
					}
					finally 
					{
						rwl.ReleaseReaderLock();
					}
				}
			}
		}

		/// <summary>
		/// Advances the frame in the specified Bitmap.
		/// </summary>
		public static void SyncImageFrame(Image image) 
		{
			if (running)
			{
				if (image != null && itemArray != null) 
				{
					rwl.AcquireReaderLock(-1);

					try 
					{
						bool dirty = false;
						bool itemUpdated = false;

						foreach (FrameState info in itemArray) 
						{
							// found our item so update
							if (info.TargetImage == image)
							{
								info.ApplyActiveFrame();
								itemUpdated = true;
							}

							if (info.IsFrameDirty)
							{
								dirty = true;
							}

							if (dirty && itemUpdated) 
							{
								//
								// We're done since:
								//
								// 1) the item in need of updating was found.
								// 2) dirty was already set.
								//
								break;
							}
						}
	
						// running stays set while any image still has a frame it has not applied.
						running = dirty;
					}
					finally 
					{
						rwl.ReleaseReaderLock();
					}
				}
			}
		}

		#region FrameState
		private class FrameState 
		{
			private bool animated;
			private int frame;
			private int frameCount;
			private int[] frameDelay;
			private bool frameDirty;
			private int frameTimer;
			private Image image;
			private EventHandler onFrameChangedHandler;

			public FrameState(Image image) 
			{
				this.image = image;
				// frameCount comes from the time dimension, and each delay is read from the frame
				// delay property as a little-endian 4 byte value per frame.
				animated = ImageAnimator.CanAnimate(image);

				if (animated) 
				{
					// get information
					frameCount = this.TargetImage.GetFrameCount(FrameDimension.Time); // gets # of frames

					// get frame delays
					int propid=0x5100;
					PropertyItem frameDelayItem = this.TargetImage.GetPropertyItem(propid);

					if (frameDelayItem != null)
					{
						byte[] values = frameDelayItem.Value;
						// libgdiplus (Mono) holds only the active frame's delay: read each frame's own.
						if (values.Length < this.FrameCount * 4)
							values = ReadFrameDelays(propid);
						frameDelay = new int[this.FrameCount];

						for (int i = 0; i < this.FrameCount; i++) 
						{
							// Four bytes per frame form the delay, for example bytes 0A 00 00 00
							// give 10.
							frameDelay[i] = (int)((int)values[i*4] + 256*(int)values[i*4+1] + 65536*(int)values[i*4+2] + 16777216*(int)values[i*4+3])  ;
						}
					}
				}
				else 
				{
					frameCount = 1;
				}

				if (frameDelay == null) 
				{
					// Images that are not animated get one frame with a delay of zero.
					frameDelay = new int[FrameCount];
				}
			}

			/// <summary>
			/// The delay property of every frame in turn, 4 bytes each; frame 0 is left active.
			/// </summary>
			private byte[] ReadFrameDelays(int propid)
			{
				byte[] values = new byte[this.FrameCount * 4];
				for (int i = 0; i < this.FrameCount; i++)
				{
					this.TargetImage.SelectActiveFrame(FrameDimension.Time, i);
					Array.Copy(this.TargetImage.GetPropertyItem(propid).Value, 0, values, i * 4, 4);
				}
				this.TargetImage.SelectActiveFrame(FrameDimension.Time, 0);
				return values;
			}

			public int GetFrameDelay(int frame) 
			{
				return frameDelay[frame];
			}

			protected void RaiseFrameChanged(EventArgs e)
			{
				onFrameChangedHandler(frame, e);
			}

			internal void ApplyActiveFrame() 
			{
				if (frameDirty)
				{
					lock(this) 
					{
						if (frameDirty) 
						{
							// the extra double-check is a small optimization
							this.TargetImage.SelectActiveFrame(FrameDimension.Time, frame);
							frameDirty = false;
						}
					}
				}
			}

			public bool IsAnimated
			{
				get { return animated; }
			}

			public int CurrentFrame
			{
				get
				{
					return frame;
				}
				set
				{
					// Frame index must be in 0..FrameCount-1; setting the current value again does
					// nothing, and the handler runs on the animator thread outside the locks.
					if (frame != value)
					{
						if (value < 0 || value >= FrameCount) 
						{
							throw new ArgumentException("InvalidFrame", "value");
						}

						if (IsAnimated) 
						{
							// needed because frames operate on the same image object
							lock(typeof(ImageAnimator))
							{
								lock(this) 
								{
									frame = value;
									frameDirty = true;
									running = true;
								}
							}

							this.RaiseFrameChanged(EventArgs.Empty);
						}
					}
				}
			}

			public EventHandler FrameChangedHandler
			{
				get { return onFrameChangedHandler; }
				set { onFrameChangedHandler = value; }
			}

			public int FrameCount
			{
				get { return frameCount; }
			}

			public bool IsFrameDirty
			{
				get { return frameDirty; }
			}

			internal int FrameTick
			{
				get { return frameTimer; }
				set { frameTimer = value; }
			}

			internal Image TargetImage
			{
				get { return image; }
			}
		}
		#endregion
	}
}
