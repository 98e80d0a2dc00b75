using System;
using System.Threading;

namespace GartaFen.Core
{
	#region AudioManager - class initializes FMOD and manages the object lock

	/// <summary>
	/// Class that initializes FMOD and manages the object lock.
	/// </summary>
	/// <remarks>This class <b>must</b> persist as long as any <see cref="AudioSample"/> instances are in use. When an 
	/// instance of this class is created, FMOD will be initialized.  When the instance is destroyed, FMOD 
	/// will be shut down.  The instance can be created independently but AudioSample objects are dependent 
	/// on it.  It is the resposibility of the client application to create and persist an instance of this 
	/// class.</remarks>
	public class AudioManager : IDisposable
	{
		#region Member Variables

		private bool _disposed = false;	// indicate if we've been disposed
		private bool _fmodInit = false;	// has FMOD been initialized?
		private object _fmodLock = new object();	// new thread locking object

		#endregion

		#region Constructors / Desctructor

		/// <summary>
		/// Class constructor - initializes FMOD.
		/// </summary>
		public AudioManager()
		{
			// init FMOD
			this.OpenFmod();
		}

		/// <summary>
		/// Class destructor - shuts down FMOD.
		/// </summary>
		~AudioManager()
		{
			// Shuts FMOD down if the client never called Dispose.
			this.Dispose();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Dispose method - cleans up the Object and releases resources.
		/// </summary>
		/// <remarks>Should always be called to free the object when work is completed.</remarks>
		public void Dispose()
		{
			if ( !_disposed ) {
				// Set before closing, so repeated calls, including the finalizer's, do nothing.
				_disposed = true;
				this.CloseFmod();
				// After an explicit Dispose the finalizer is not needed.
				GC.SuppressFinalize( this );	// tell the garbage collector not to call our destructor
			}
		}

		/// <summary>
		/// Indicates if FMOD has been initialized.
		/// </summary>
		public bool Initialized { get { return _fmodInit; } }

		/// <summary>
		/// Get a reference to the FMOD thread lock
		/// </summary>
		public object Lock { get { return _fmodLock; } }

		/// <summary>
		/// Reset the FMOD system. This will close and re-initialize FMOD.
		/// </summary>
		/// <remarks>
		/// This method will also reset the state of all mixer channels.  Any state or information associated 
		/// with the mixer channel (e.g. repeat count) will be reset to its default state.
		/// </remarks>
		public void Reset()
		{
			this.CloseFmod();
			this.OpenFmod();
		}

		#endregion

		#region Private Member Functions

		/// <summary>
		/// Initializes FMOD.
		/// </summary>
		private void OpenFmod()
		{
			// This is the same object handed out by Lock, so client audio calls holding it cannot
			// overlap an open or close.
			lock ( _fmodLock ) {
				try {
					FmodManaged.FSOUND.Function.Initialization.FSOUND_SetMixer( FmodManaged.FSOUND.Enums.FSOUND_MIXERTYPES.FSOUND_MIXER_AUTODETECT );
					// Initialized takes FSOUND_Init's return value, so a failed start that throws
					// nothing still leaves it false. This requests a 44100 Hz mix rate and 32
					// channels.
					_fmodInit = FmodManaged.FSOUND.Function.Initialization.FSOUND_Init( 44100, 32, FmodManaged.FSOUND.Enums.FSOUND_INIT_FLAGS.FSOUND_INIT_GLOBALFOCUS );

					Tracer.Debug( "FMOD initialized" );
				}
				catch ( Exception ex ) {
					Tracer.Error( "AudioEngine:AudioEngine(): Exception initializing FMOD" );
					Tracer.Error( ex.ToString( ) );
					_fmodInit = false;
				}
			}
		}

		/// <summary>
		/// Closes FMOD.
		/// </summary>
		private void CloseFmod()
		{
			lock ( _fmodLock ) {
				// Close only runs after a successful open.
				if ( _fmodInit ) {
					try {
						FmodManaged.FSOUND.Function.Initialization.FSOUND_Close( );
					}
					catch ( Exception ex ) {
						Tracer.Error( "AudioEngine:AudioEngine(): Exception closing FMOD" );
						Tracer.Error( ex.ToString( ) );
					}
					// Cleared even when closing threw, so Initialized stops reporting true and a
					// later close is skipped.
					_fmodInit = false;
				}
			}
		}

		#endregion
	}

	#endregion
}
