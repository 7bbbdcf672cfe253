namespace App.Controls
{
	/// <summary>
	/// Holds information about a drive volume
	/// </summary>
	public class DriveVolumeInfo
	{
		#region Member Variables
		/// <summary>
		/// The path of the drive
		/// </summary>
		private string drivePath = string.Empty;

		/// <summary>
		/// The volume's name
		/// </summary>
		private string volumeName = string.Empty;

		/// <summary>
		/// The volume's file system type
		/// </summary>
		private string fileSystemType = string.Empty;

		/// <summary>
		/// The volume's label
		/// </summary>
		private string volumeLabel = string.Empty;

		/// <summary>
		/// The volume's description
		/// </summary>
		private string description = string.Empty;

		/// <summary>
		/// The volume's total size in bytes.
		/// </summary>
		private long totalBytes = 0;

		/// <summary>
		/// The volume's free space in bytes.
		/// </summary>
		private long freeBytes = 0;

		/// <summary>
		/// The volume's available space in bytes.
		/// </summary>
		private long availableBytes = 0;

		/// <summary>
		/// The type of the drive
		/// </summary>
		private int driveType = 0;
        #endregion

        #region Constructors
        /// <summary>
		/// Initializes a new instance of the DriveVolumeInfo class.
		/// </summary>
		/// <param name="drivePath">The path of the drive.</param>
		/// <param name="volumeName">The volume's name.</param>
        internal DriveVolumeInfo(string drivePath, string volumeName)
		{
			// Stored as given, with no check; null replaces the empty default.
			this.drivePath = drivePath;
			this.volumeName = volumeName;
		}
        #endregion
        
		/// <summary>
		/// Gets the path of the volume (drive).
		/// </summary>
		/// <value>The drive's path.</value>
		public string DrivePath
		{
			get { return drivePath; }
		}

		/// <summary>
		/// Gets the volume's name.
		/// </summary>
		/// <value>The volume's name.</value>
        public string VolumeName
		{
			get { return this.volumeName; }
		}

		/// <summary>
		/// Gets or sets the label of the volume.
		/// </summary>
		/// <value>The volume's label.</value>
        public string VolumeLabel
		{
			get { return volumeLabel; }
            set { this.volumeLabel = value; }
		}

		/// <summary>
		/// Gets or sets the description of the volume.
		/// </summary>
		/// <value>The volume's description string.</value>
        public string Description
		{
			get { return description; }
            set { this.description = value; }
		}

		/// <summary>
		/// Gets or sets the file system type of the volume.
		/// </summary>
		/// <value>The volume's file system type string.</value>
        public string FileSystemType
		{
			get { return fileSystemType; }
			set { this.fileSystemType = value; }
		}

        /// <summary>
        /// Gets or sets the type of the drive.
        /// </summary>
        public int DriveType
        {
            // A raw integer code, kept as given with no range check.
            get { return driveType; }
            set { this.driveType = value; }
        }

		/// <summary>
		/// Gets or sets the volume's total size in bytes.
		/// </summary>
        public long TotalBytes
		{
			// Byte counts are not checked against each other; nothing enforces free or available
			// space being no greater than the total.
			get { return totalBytes; }
			set { this.totalBytes = value; }
		}

        /// <summary>
        /// Gets or sets the volume's free space in bytes.
        /// </summary>
        public long FreeBytes
        {
            get { return freeBytes; }
            set { this.freeBytes = value; }
        }
        
		/// <summary>
		/// Gets or sets the volume's available space in bytes.
		/// </summary>
        public long AvailableBytes
		{
			get { return availableBytes; }
			set { this.availableBytes = value; }
		}
    }
}
